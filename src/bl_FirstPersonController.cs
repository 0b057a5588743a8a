using UnityEngine;

public enum PlayerState
{
    Idle,
    Running
}

/// <summary>
/// The local player's first-person body: Running while the player holds run, Idle otherwise.
/// </summary>
public class bl_FirstPersonController : MonoBehaviour
{
    public PlayerState State { get; private set; }

    private void Update()
    {
        State = PropHunt.Input.Input.Run() ? PlayerState.Running : PlayerState.Idle;
    }
}
