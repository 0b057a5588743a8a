// Stand-in for Unity's UnityEngine.UI.Text: a label whose text the game sets.
namespace UnityEngine.UI
{
    public partial class Text : MonoBehaviour
    {
        public string text;
    }
}
