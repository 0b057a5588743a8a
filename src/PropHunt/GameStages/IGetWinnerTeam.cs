namespace PropHunt.GameStages
{
    /// <summary>
    /// A stage that can end the round with a winner.
    /// </summary>
    public interface IGetWinnerTeam
    {
        Team WinnerTeam { get; }
    }
}
