/*
 * Runs the hiding phase before a round. Launch starts the shared stage timer for the room's hide
 * duration and posts a message that depends on the local player's team, then Update and a
 * once-per-second _CheckPlayers poll watch the playing players. The phase ends through _TryEnd
 * when either team is fully dead or the timer has ended. _CheckPlayers calls _TryAbort as soon as
 * either team has no playing members. Both checks stop once _CanUpdate turns false, which happens
 * after Stop or a master-side _TryEnd.
 */
using System.Linq;
using UnityEngine;

public class GameDelay :  GameRules
{
    [Header("Dependencies")]
    [SerializeField]
    private Timer _timer;

    [Header("Settings")]
    /// <summary>
    /// Время ожидания начала раунда
    /// </summary>
    public float m_delayDuration = 600f;

    protected void Update()
    {
        if (!_CanUpdate())
        {
            return;
        }

        if (_ShouldFinishRound())
        {
            _TryEnd();
        }
    }

    public override void Launch()
    {
        base.Launch();
        _timer.Launch(
            RoomProperties.GetStageStartRef(PhotonNetwork.room),
            m_delayDuration);

        // The poll cancels itself when the stage can no longer update, so a stopped stage leaves
        // no repeating invoke behind.
        InvokeRepeating("_CheckPlayers", 1f, 1f);
        if (PlayerProperties.IsPlaying(PhotonNetwork.player))
        {
            if (PlayerProperties.GetPlayerTeam(PhotonNetwork.player) == Team.Recon)
            {
                PropHunt.UI.Messaging.MessageSystem.SetConstantMessage(
                    GameTexts.WAIT_FOR_PROPS_TO_HIDE);
            }
            else if (PlayerProperties.GetPlayerTeam(PhotonNetwork.player) == Team.Delta)
            {
                PropHunt.UI.Messaging.MessageSystem.AddSystemMessage(
                    GameTexts.YOU_PROP,
                    15f,
                    PropHunt.UI.Messaging.MessageType.Default);
            }
        }
        else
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
        return Team.None;
    }

    protected override void _InitProperties()
    {
        m_delayDuration = RoomProperties.GetHideDuration(PhotonNetwork.room);
    }

    private bool _ShouldFinishRound()
    {
        var filteredPlayers = PhotonNetwork.playerList.Where(
            PlayerProperties.IsPlaying);
        var propPlayers = filteredPlayers.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Delta);
        var reconPlayers = filteredPlayers.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Recon);

        // A team counts as wiped only if it has at least one playing member and every one of them
        // has a death. With no props, allPropsDied stays false, and only the timer or a wiped
        // Recon side can end the phase.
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
