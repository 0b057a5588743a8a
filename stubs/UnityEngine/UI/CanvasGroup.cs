// Stand-in for Unity's UnityEngine.CanvasGroup: the opacity of a piece of UI.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }
}
