/*
 * Runs the main round. Launch triggers the door animation and starts the stage timer for the
 * room's round duration. Update shows a one-time last-minute warning and ends the stage when a
 * team is wiped or the timer ends. A once-per-second _CheckPlayers poll calls _TryAbort when
 * either team has no playing members, and GetWinnerTeam decides the result from prop deaths alone.
 */
using System.Linq;
using UnityEngine;

public class GameRules_PH :  GameRules
{
    [Header("Dependencies")]
    [SerializeField]
    private Timer _timer;
    [SerializeField]
    private Animator doorAnimator;
    /// <summary>
    /// Latch that makes the warning appear once per stage object; it is set inside the warning
    /// window and Launch does not clear it.
    /// </summary>
    private bool _lastMinute;

    [Header("Settings")]
    /// <summary>
    /// Время раунда
    /// </summary>
    public float m_roundDuration = 600f;

    protected void Update()
    {
        if (!_CanUpdate())
        {
            return;
        }

        // Both bounds are exclusive, so if m_currentTime is already 50 or less when the stage
        // starts updating, no warning is shown for this stage.
        if (_timer.m_currentTime < 60f && _timer.m_currentTime > 50f && !_lastMinute)
        {
            _lastMinute = true;
            PropHunt.UI.Messaging.MessageSystem.AddSystemMessage(
                GameTexts.ONE_MINUTE_LEFT, 
                float.NaN,  
                PropHunt.UI.Messaging.MessageType.warning);
        }

        if (_ShouldFinishRound())
        {
            _TryEnd();
        }
    }

    public override void Launch()
    {
        base.Launch();
        _timer.Launch(RoomProperties.GetStageStartRef(PhotonNetwork.room),
            m_roundDuration);

        doorAnimator.SetTrigger("open");
        InvokeRepeating("_CheckPlayers", 1f, 1f);

        if (!PlayerProperties.IsPlaying(PhotonNetwork.player))
        {
            PropHunt.UI.Messaging.MessageSystem.SetConstantMessage(
                GameTexts.WAIT_FOR_A_GAME_TO_START);
        }
    }

    public override void Stop()
    {
        base.Stop();
        PropHunt.UI.Messaging.MessageSystem.HideConstantMessage();
    }

    public override Team GetWinnerTeam()
    {
        var filteredPlayers = PhotonNetwork.playerList.Where(
            PlayerProperties.IsPlaying);
        var propPlayers = filteredPlayers.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Delta);

        // All is true for an empty sequence, so with no playing props Recon wins. With props A at
        // 0 deaths and B at 1, Delta wins, which is also the result when the timer ends while any
        // prop still has 0 deaths.
        bool propTeamDied = propPlayers.All(pl => PlayerProperties.GetDeaths(pl) > 0);

        var reconWon = propTeamDied;

        var winner = reconWon ? Team.Recon : Team.Delta;
        return winner;
    }

    protected override void _InitProperties()
    {
        m_roundDuration = RoomProperties.GetRoundDuration(PhotonNetwork.room);
    }

    private bool _ShouldFinishRound()
    {
        var filteredPlayers = PhotonNetwork.playerList.Where(
            PlayerProperties.IsPlaying);
        var propPlayers = filteredPlayers.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Delta);
        var reconPlayers = filteredPlayers.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Recon);

        var allPropsDied = propPlayers.Count() > 0 && propPlayers.All(pl => PlayerProperties.GetDeaths(pl) > 0);
        var allReconDied = reconPlayers.Count() > 0 && reconPlayers.All(pl => PlayerProperties.GetDeaths(pl) > 0);
        return (allReconDied || allPropsDied || _timer.isEnded);
    }

    private void _CheckPlayers()
    {
        if (!_CanUpdate())
        {
            CancelInvoke("_CheckPlayers");

            return;
        }

        var filteredPlayers = PhotonNetwork.playerList.Where(PlayerProperties.IsPlaying);
        var propPlayers = filteredPlayers.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Delta);
        var reconPlayers = filteredPlayers.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Recon);

        if (propPlayers.Count() == 0 || reconPlayers.Count() == 0)
        {
            _TryAbort();
        }
    }
}
