/*
 * Shows the final screen after a round and fires the round-end event. It then waits out the stage
 * timer for _restartDuration and ends through _TryEnd, while the master also marks the room as
 * restarting.
 */
using PropHunt;
using UnityEngine;

public class RoomRestart : RoomStage
{
    [Header("Dependencies")]
    [SerializeField]
    private Timer _timer;

    [Header("Settings")]
    [SerializeField]
    private int _restartDuration;

    private GameUI UIReferences;

    protected void Update()
    {
        if (!_CanUpdate())
        {
            return;
        }

        if (_timer.isEnded)
        {
            _TryEnd();
        }
    }

    public override void Launch()
    {
        base.Launch();

        _ShowFinal();
        bl_EventHandler.OnRoundEndEvent();
        _timer.Launch(
            RoomProperties.GetStageStartRef(PhotonNetwork.room),
            _restartDuration);

        if (PhotonNetwork.isMasterClient)
        {
            RoomProperties.SetRestarting(PhotonNetwork.room, true);
        }
    }

    protected override void _InitProperties()
    {
        UIReferences = GameUI.Instance;
    }

    private void _ShowFinal()
    {
        if (UIReferences == null)
        {
            UIReferences = GameUI.Instance;
        }
        UIReferences.SetFinalText(RoundStyle.Rounds, Team.None, true);
        bl_UCrosshair.Instance.Show(false);
    }

    /// <summary>
    /// Lets other code request the end, but the request takes effect only after the timer has ended
    /// and, through _TryEnd, only on the master.
    /// </summary>
    internal void TryEnd()
    {
        if (_timer.isEnded)
        {
            _TryEnd();
        }
    }
}
