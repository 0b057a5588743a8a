// Stand-in for Unity's UnityEngine.UI.Image: shows a sprite tinted by a colour.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }
}
