// Stand-in for Unity's UnityEngine.Sprite: an image asset, only passed around (the host makes
// one with new Sprite()).
namespace UnityEngine
{
    public partial class Sprite : Object
    {
    }
}
