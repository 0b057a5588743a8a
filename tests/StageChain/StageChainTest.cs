/*
 * Tests that room stages start, end and abort as a StageChain launches them in turn. Each test
 * joins a room and sets room and player custom properties. It then launches stages built by Stage,
 * steps the engine by frames or seconds, and checks timers, UI, messages and the shared _ended
 * list. The constructor sets up the scene's GameUI and crosshair before any stage is made, so
 * launching a stage can show or hide them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using PropHunt;
using PropHunt.UI.Messaging;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The room stages, wired as the scene does and launched through a StageChain.
/// </summary>
public class StageChainTest : EngineTest
{
    private readonly StageChain _chain = new StageChain();
    /// <summary>
    /// Every stage made by Stage adds itself here when its onStageEnded fires, so tests compare the
    /// exact order of ends.
    /// </summary>
    private readonly List<RoomStage> _ended = new List<RoomStage>();
    private readonly GameUI _ui;
    private readonly GameObject _crosshair;

    // After the engine's reset: the scene's UI and crosshair.
    public StageChainTest()
    {
        _ui = Make<GameUI>();
        _crosshair = new GameObject("Crosshair");
        _ui.MenuUI = new GameObject("Menu");
        _ui.LobbyUI = new GameObject("Lobby");
        _ui.FinalUI = new GameObject("Final");
        _ui.FinalText = Make<Text>();
        Make<bl_UCrosshair>().Crosshair = _crosshair;
    }

    /// <summary>
    /// Gives the stage a Timer on its own GameObject through the private _timer field, so TimerOf
    /// can find that same timer with GetComponent. It also records the stage's ends in _ended; call
    /// it before Init so the timer is in place at launch.
    /// </summary>
    private T Stage<T>() where T : RoomStage
    {
        var stage = Make<T>();
        Set(stage, "_timer", stage.gameObject.AddComponent<Timer>());
        stage.onStageEnded += _ended.Add;
        return stage;
    }

    /// <summary>
    /// Reflection reaches private instance fields only; a wrong name makes GetField return null,
    /// and SetValue then throws.
    /// </summary>
    private static void Set(object obj, string field, object value)
    {
        obj.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(obj, value);
    }

    private static Timer TimerOf(RoomStage stage) => stage.GetComponent<Timer>();

    /// <summary>
    /// Sets the room's start reference to now minus seconds. With a 300 second round,
    /// StartedAgo(245) leaves 55 seconds, which the rules test expects to be under the one-minute
    /// warning.
    /// </summary>
    private static void StartedAgo(double seconds)
    {
        RoomProperties.SetStartRef(PhotonNetwork.room, Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow) - seconds);
    }

    private static void Props(PhotonPlayer player, string key, object value)
    {
        player.SetCustomProperties(new Hashtable { { key, value } });
    }

    [Fact]
    public void ChainLaunchesStagesInTurnAndOnlyTheMasterEndsThem()
    {
        var bob = JoinRoom(null, "bob")[1];
        var first = Stage<RoomRestart>();
        var second = Stage<RoomRestart>();
        _chain.Init(first, second);
        // Before any launch, the first stage given to Init is the next one.
        Assert.Same(first, _chain.NextStage);

        _chain.Launch();
        Assert.Same(first, _chain.CurrentStage);
        Assert.Same(second, _chain.NextStage);
        Assert.Same(second, _chain[1]);
        // An index past the last stage gives null rather than throwing.
        Assert.Null(_chain[2]);

        // Launching the last stage directly leaves nothing after it.
        _chain.LaunchStage(second);
        Assert.Null(_chain.NextStage);
        Engine.RunFrame();
        Assert.Equal(new RoomStage[] { second }, _ended);

        // Once bob is master, the local client no longer ends the stage it launched.
        PhotonNetwork.SetMasterClient(bob);
        _chain.LaunchStage(first);
        Engine.RunFrame();
        Assert.Equal(new RoomStage[] { second }, _ended);
    }

    [Fact]
    public void LobbyWaitsItsTimeCountsPlayersAndAFullRoomWaitsFiveSeconds()
    {
        var players = JoinRoom(new Hashtable { { RoomProperties.LOBBY_DURATION, 30f }, { RoomProperties.MIN_PLAYERS, 3 } },
                               "a", "b", "c", "d", "e", "f", "g", "h");
        Props(players[1], PlayerProperties.READY, true);
        StartedAgo(0);
        var lobby = Stage<RoomLobby>();
        _chain.Init(lobby);
        _chain.Launch();
        Assert.True(_ui.LobbyUI.activeSelf);
        Assert.InRange(TimerOf(lobby).m_currentTime, 29f, 30f);

        Engine.RunFrame();
        // The single READY player is counted as connected, while all eight joined players count as
        // waiting.
        Assert.Equal(1, lobby.playersConnected);
        Assert.Equal(8, lobby.playersWaiting);

        // A ninth player makes the room full, which cuts the 30 second wait to about five.
        PhotonNetwork.AddRemotePlayer("i");
        Assert.InRange(TimerOf(lobby).m_currentTime, 4f, 5f);
        // Forcing the timer to zero lets the next frame end the stage without waiting out real
        // time.
        TimerOf(lobby).SetDuration(0, true);
        Engine.RunFrame();
        Assert.Equal(new RoomStage[] { lobby }, _ended);

        // Relaunching while the room is still full starts at five seconds, not the 30 second lobby
        // time.
        _chain.LaunchStage(lobby);
        Assert.InRange(TimerOf(lobby).m_currentTime, 4f, 5f);
    }

    [Fact]
    public void LobbyOutOfTimeWaitsForMinPlayersAndAJoinGivesFiveSeconds()
    {
        JoinRoom(new Hashtable { { RoomProperties.MIN_PLAYERS, 3 } }, "a");
        var lobby = Stage<RoomLobby>();
        _chain.Init(lobby);
        _chain.Launch();
        Engine.RunFrame();
        // With one player of a minimum of three, the lobby keeps waiting even with no time set.
        Assert.Empty(_ended);

        PhotonNetwork.AddRemotePlayer("b");
        Engine.RunFrame();
        Assert.Empty(_ended);
        Assert.InRange(TimerOf(lobby).m_currentTime, 4f, 5f);
    }

    [Fact]
    public void DelayEndsWhenASideIsAllDeadAndAbortsWhenOneIsEmpty()
    {
        var players = JoinRoom(new Hashtable { { RoomProperties.HIDE_DURATION, 60f } }, "bob");
        PlayerProperties.SetRoundPlayer(players[0], Team.Recon);
        PlayerProperties.SetRoundPlayer(players[1], Team.Delta);
        StartedAgo(0);
        var delay = Stage<GameDelay>();
        RoomStage aborted = null;
        delay.onStageAborted += x => aborted = x;
        _chain.Init(delay);
        _chain.Launch();
        Assert.Equal(GameTexts.WAIT_FOR_PROPS_TO_HIDE, MessageSystem.constantMessage);
        Assert.Equal(Team.None, delay.GetWinnerTeam());
        Engine.RunFrame();
        Assert.Empty(_ended);

        // Bob is the only Delta player, so one death leaves that side all dead.
        Props(players[1], PlayerProperties.DEATHS, 1);
        Engine.RunFrame();
        Assert.Equal(new RoomStage[] { delay }, _ended);

        // With both players on Delta, Recon is empty, and the abort fires after about one second:
        // not by 0.9, but by 1.1 seconds in all.
        PlayerProperties.SetRoundPlayer(players[0], Team.Delta);
        _chain.LaunchStage(delay);
        Assert.Contains(MessageSystem.messages, x => x.text == GameTexts.YOU_PROP);
        Engine.Run(0.9f);
        Assert.Null(aborted);
        Engine.Run(0.2f);
        Assert.Same(delay, aborted);
    }

    [Fact]
    public void RulesOpenTheDoorWarnOnceEndOnTimeAndNameTheWinner()
    {
        var players = JoinRoom(new Hashtable { { RoomProperties.ROUND_DURATION, 300f } }, "bob");
        PlayerProperties.SetRoundPlayer(players[0], Team.Recon);
        PlayerProperties.SetRoundPlayer(players[1], Team.Delta);
        StartedAgo(245);
        var rules = Stage<GameRules_PH>();
        var door = new GameObject("Door").AddComponent<Animator>();
        Set(rules, "doorAnimator", door);
        RoomStage aborted = null;
        rules.onStageAborted += x => aborted = x;
        _chain.Init(rules);
        _chain.Launch();
        Assert.True(door.GetBool("open"));

        Engine.RunFrame();
        Engine.RunFrame();
        // Two frames under one minute must still post the warning just once.
        Assert.Single(MessageSystem.messages, x => x.text == GameTexts.ONE_MINUTE_LEFT);
        Assert.Equal(Team.Delta, rules.GetWinnerTeam());
        TimerOf(rules).SetDuration(0, true);
        Engine.RunFrame();
        Assert.Equal(new RoomStage[] { rules }, _ended);

        // Killing the only Delta player turns the winner to Recon.
        Props(players[1], PlayerProperties.DEATHS, 1);
        Assert.Equal(Team.Recon, rules.GetWinnerTeam());
        // With bob no longer playing and the clock reset, a relaunch aborts within 1.1 seconds.
        Props(players[1], PlayerProperties.PLAYING, false);
        StartedAgo(0);
        _chain.LaunchStage(rules);
        Engine.Run(1.1f);
        Assert.Same(rules, aborted);
    }

    [Fact]
    public void RestartShowsTheFinalTextFlagsTheRoomAndEndsWithItsTimer()
    {
        JoinRoom(null);
        var roundEnds = 0;
        bl_EventHandler.RoundEndEvent onRoundEnd = () => roundEnds++;
        // OnRoundEnd is reached through the type, so the handler is removed right after launch to
        // keep it from counting round ends in later tests.
        bl_EventHandler.OnRoundEnd += onRoundEnd;
        StartedAgo(0);
        var restart = Stage<RoomRestart>();
        Set(restart, "_restartDuration", 10);
        _chain.Init(restart);
        _chain.Launch();
        bl_EventHandler.OnRoundEnd -= onRoundEnd;
        Assert.Equal(GameTexts.ROUND_RESTART, _ui.FinalText.text);
        Assert.False(_crosshair.activeSelf);
        Assert.Equal(1, roundEnds);
        Assert.Equal(true, PhotonNetwork.room.CustomProperties[RoomProperties.RESTARTING]);

        Engine.RunFrame();
        Assert.Empty(_ended);
        // Only a zeroed timer ends the restart stage; one frame alone did not.
        TimerOf(restart).SetDuration(0, true);
        Engine.RunFrame();
        Assert.Equal(new RoomStage[] { restart }, _ended);
    }
}
