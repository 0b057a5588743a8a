/*
 * Wraps the room's Photon custom properties under fixed keys: each setter sends a one-entry table
 * through SetCustomProperties, and each getter reads its key and falls back to zero when it is
 * missing. ResetProperties clears the round's keys in one call, leaving the round number, scene
 * and durations.
 */
using System;
using ExitGames.Client.Photon;

/// <summary>
/// The room's round and level state, kept in its Photon custom properties.
/// </summary>
public static class RoomProperties
{
    public const string STAGE = "RoomStage";
    public const string START_REF = "StartRef";
    public const string RESTARTING = "Restarting";
    public const string TEAM1_SCORE = "Team1Score";
    public const string TEAM2_SCORE = "Team2Score";
    public const string ROUND_NUMBER = "RoundNumber";
    public const string SCENE = "SceneName";
    public const string LOBBY_DURATION = "LobbyDuration";
    public const string HIDE_DURATION = "HideDuration";
    public const string ROUND_DURATION = "RoundDuration";
    public const string MIN_PLAYERS = "MinPlayers";

    public static void SetRoomStage(Room room, int stage) => Set(room, STAGE, stage);

    /// <summary>
    /// The stage's start, in UTC seconds since 1970.
    /// </summary>
    public static void SetStartRef(Room room, double startRef) => Set(room, START_REF, startRef);

    public static double GetStageStartRef(Room room) => Convert.ToDouble(room.CustomProperties[START_REF] ?? 0d);

    public static void SetRestarting(Room room, bool restarting) => Set(room, RESTARTING, restarting);

    /// <summary>
    /// Team.Delta reads TEAM1_SCORE; any other team, Team.None included, reads TEAM2_SCORE.
    /// </summary>
    public static int GetScore(Room room, Team team) => Convert.ToInt32(room.CustomProperties[team == Team.Delta ? TEAM1_SCORE : TEAM2_SCORE] ?? 0);

    public static int GetRoundNumber(Room room) => Convert.ToInt32(room.CustomProperties[ROUND_NUMBER] ?? 0);

    public static void SetRoundNumber(Room room, int number) => Set(room, ROUND_NUMBER, number);

    /// <summary>
    /// Null when the key is missing or holds something other than a string.
    /// </summary>
    public static string GetRoomScene(Room room) => room.CustomProperties[SCENE] as string;

    /// <summary>
    /// An int stored in the room, such as 30, reads as 30f; a missing key gives 0.
    /// </summary>
    public static float GetLobbyDuration(Room room) => Convert.ToSingle(room.CustomProperties[LOBBY_DURATION] ?? 0);

    public static float GetHideDuration(Room room) => Convert.ToSingle(room.CustomProperties[HIDE_DURATION] ?? 0);

    public static float GetRoundDuration(Room room) => Convert.ToSingle(room.CustomProperties[ROUND_DURATION] ?? 0);

    public static int GetMinPlayers(Room room) => Convert.ToInt32(room.CustomProperties[MIN_PLAYERS] ?? 0);

    /// <summary>
    /// Clears the round's state; the level's properties stay.
    /// </summary>
    public static void ResetProperties(Room room)
    {
        // Setting a Photon custom property to null removes it, so the getters above read 0 for
        // these keys afterwards.
        room.SetCustomProperties(new Hashtable
        {
            { STAGE, null },
            { START_REF, null },
            { RESTARTING, null },
            { TEAM1_SCORE, null },
            { TEAM2_SCORE, null }
        });
    }

    /// <summary>
    /// Sends just the one key, so the room's other properties are left untouched.
    /// </summary>
    private static void Set(Room room, string key, object value)
    {
        room.SetCustomProperties(new Hashtable { { key, value } });
    }
}
