using UnityEngine;

/// <summary>
/// The room's menu: spectating, and the scene to go back to when out of the room.
/// </summary>
public class bl_RoomMenu : MonoBehaviour
{
    public string LeftRoomReturnScene = "MainMenu";

    public bool isSpectating { get; private set; }

    public void JoinSpectator()
    {
        isSpectating = true;
        Debug.Log("Spectating");
    }
}
