using UnityEngine;

/// <summary>
/// The room scene's game manager: the round's winner and the local player's state.
/// </summary>
public class bl_GameManager : MonoBehaviour
{
    public static Team WonTeam = Team.None;

    /// <summary>
    /// The local player plays this round and has not died.
    /// </summary>
    public static bool isAlive => PlayerProperties.IsPlaying(PhotonNetwork.player) && PlayerProperties.GetDeaths(PhotonNetwork.player) == 0;
}
