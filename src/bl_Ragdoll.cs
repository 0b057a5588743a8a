using UnityEngine;

/// <summary>
/// The body a dead player leaves in the scene.
/// </summary>
public class bl_Ragdoll : MonoBehaviour
{
}
