// Stand-in for Unity's Sprite: an image asset, referenced only.
namespace UnityEngine
{
    public partial class Sprite : Object
    {
    }
}
