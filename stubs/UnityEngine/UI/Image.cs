// Stand-in for Unity's UnityEngine.UI.Image: shows a sprite.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }
}
