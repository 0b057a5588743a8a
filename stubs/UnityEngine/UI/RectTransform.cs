// Stand-in for Unity's UnityEngine.RectTransform: a UI transform with its anchors (fractions of
// the parent's rect) and the offsets of its corners from them.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 offsetMin { get; set; }

        public Vector2 offsetMax { get; set; }
    }
}
