/// <summary>
/// The game's fixed data: the teams' names.
/// </summary>
public class GameData
{
    public static GameData Instance { get; } = new GameData();

    public string Team1Name = "Props";
    public string Team2Name = "Hunters";
}

public static class bl_GameTexts
{
    public const string NoOneWonName = "No one";
}

/// <summary>
/// The lines the game shows; the lobby status lines are formats.
/// </summary>
public static class GameTexts
{
    public const string WAIT_FOR_PROPS_TO_HIDE = "Wait for the props to hide";
    public const string YOU_PROP = "You are a prop: hide!";
    public const string WAIT_FOR_A_GAME_TO_START = "Wait for a game to start";
    public const string GAME_STARTED = "The hunt has begun";
    public const string ONE_MINUTE_LEFT = "One minute left";
    public const string LAST_PROP_ALIVE = "Last prop alive";
    public const string LAST_HUNTER_ALIVE = "Last hunter alive";
    public const string TEAM_WON = "{0} won";
    public const string ROUND_RESTART = "Round restarts";
    public const string LobbyStatusTime = "Game starts in {0}";
    public const string LobbyStatusPlayers = "Waiting for {0} more players";
}
