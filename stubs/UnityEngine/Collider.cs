// Stand-in for Unity's UnityEngine.Collider: only its type here, which AutoFire requires and gets
// in its trigger messages; the physics stand-in is to add the rest to this partial class.
namespace UnityEngine
{
    public partial class Collider : Component
    {
    }
}
