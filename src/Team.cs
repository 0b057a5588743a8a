/// <summary>
/// Delta are the props, Recon the hunters.
/// </summary>
public enum Team
{
    Delta,
    Recon,
    None,
    All
}

/// <summary>
/// What follows a finished game: back to the lobby, the same level again, or the next level of
/// the cycle.
/// </summary>
public enum RoundStyle
{
    OneMacht,
    Rounds,
    Cycle
}

public enum GameMode
{
    PropHunt
}
