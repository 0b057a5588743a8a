using ExitGames.Client.Photon;

/// <summary>
/// A player's round state, kept in its Photon custom properties.
/// </summary>
public static class PlayerProperties
{
    public const string PLAYING = "IsPlaying";
    public const string READY = "IsReady";
    public const string DEATHS = "Deaths";
    public const string KILLS = "Kills";

    public static bool IsPlaying(PhotonPlayer player)
    {
        return player.CustomProperties[PLAYING] is bool playing && playing;
    }

    public static bool IsReady(PhotonPlayer player)
    {
        return player.CustomProperties[READY] is bool ready && ready;
    }

    /// <summary>
    /// The team stored by TeamExtension.ToHashtable; a player with none is Team.None.
    /// </summary>
    public static Team GetPlayerTeam(PhotonPlayer player)
    {
        return player.CustomProperties.ContainsKey(TeamExtension.PARAM_TEAM) ? player.CustomProperties.ToTeam() : Team.None;
    }

    public static int GetDeaths(PhotonPlayer player)
    {
        return player.CustomProperties[DEATHS] is int deaths ? deaths : 0;
    }

    public static int GetKills(PhotonPlayer player)
    {
        return player.CustomProperties[KILLS] is int kills ? kills : 0;
    }

    /// <summary>
    /// Makes the player one of this round's players, on the given team, with no deaths or kills.
    /// </summary>
    public static void SetRoundPlayer(PhotonPlayer player, Team team)
    {
        var props = team.ToHashtable();
        props[PLAYING] = true;
        props[DEATHS] = 0;
        props[KILLS] = 0;
        player.SetCustomProperties(props);
    }

    /// <summary>
    /// Clears the round's state so the next scene starts from defaults.
    /// </summary>
    public static void ResetProperties(PhotonPlayer player)
    {
        player.SetCustomProperties(new Hashtable
        {
            { TeamExtension.PARAM_TEAM, null },
            { PLAYING, null },
            { READY, null },
            { DEATHS, null },
            { KILLS, null }
        });
    }
}
