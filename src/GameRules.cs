/// <summary>
/// A stage of the round itself: it names the winner, and the master aborts it when the round
/// cannot go on.
/// </summary>
public abstract class GameRules : RoomStage
{
    /// <summary>
    /// Raised on the master when the stage is aborted rather than ended.
    /// </summary>
    public event StageEvent onStageAborted;

    public abstract Team GetWinnerTeam();

    /// <summary>
    /// Like _TryEnd: only the master aborts a stage.
    /// </summary>
    protected void _TryAbort()
    {
        if (PhotonNetwork.isMasterClient)
        {
            _finished = true;
            if (onStageAborted != null)
            {
                onStageAborted(this);
            }
        }
    }
}
