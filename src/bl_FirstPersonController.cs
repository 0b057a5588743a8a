using UnityEngine;

public enum PlayerState
{
    Idle,
    Walking,
    Running
}

/// <summary>
/// The local player's first-person body: its state follows the player's input.
/// </summary>
public class bl_FirstPersonController : MonoBehaviour
{
    public PlayerState State { get; private set; }

    private void Update()
    {
        // Holding run runs; otherwise any move input walks.
        if (PropHunt.Input.Input.Run())
        {
            State = PlayerState.Running;
        }
        else if (PropHunt.Input.Input.MoveInput() != Vector3.zero)
        {
            State = PlayerState.Walking;
        }
        else
        {
            State = PlayerState.Idle;
        }
    }
}
