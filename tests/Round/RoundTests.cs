/*
 * Drives GameStageController through whole rounds in a simulated Photon room. Each test joins the
 * room before calling LoadScene, which builds the objects the stages look up, attaches the
 * controller and records every stage it enters in _stages. Engine.Run advances time in 0.5 s
 * steps. The tests then check team assignment, shown messages, the door, UI text, room properties,
 * cached events and the winner kept in the static bl_GameManager.WonTeam. Client tests feed the
 * master's events in by hand. A small Counter checks that the update manager calls only enabled
 * behaviours.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using PropHunt;
using PropHunt.GameStages;
using PropHunt.UI.Messaging;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Stage = PropHunt.GameStages.GameStageController.StageType;

public class RoundTests : EngineTest
{
    private readonly List<Stage> _stages = new List<Stage>();
    private GameUI _ui;
    private Animator _door;
    private GameStageController _controller;

    /// <summary>
    /// The room scene's objects that the stages look up, then the controller, as the scene has them.
    /// </summary>
    private void LoadScene()
    {
        var root = new GameObject("GameManager");
        root.AddComponent<bl_GameManager>();
        root.AddComponent<bl_RoomMenu>();
        Make<bl_UCrosshair>().Crosshair = new GameObject("Cross");
        _door = Make<Animator>("Door");
        _door.runtimeAnimatorController = new RuntimeAnimatorController();
        // GetBool("open") in the tests needs this parameter to exist.
        _door.runtimeAnimatorController.parameterList.Add(new AnimatorControllerParameter { name = "open" });
        _ui = Make<GameUI>();
        _ui.MenuUI = new GameObject("Menu");
        _ui.LobbyUI = new GameObject("Lobby");
        _ui.LobbyStatusText = Make<Text>();
        _ui.FinalUI = new GameObject("Final");
        _ui.FinalText = Make<Text>();
        _ui.ResultsUI = new GameObject("Results");
        // Starts hidden so the tests can see when the results screen appears.
        _ui.ResultsUI.SetActive(false);
        new GameObject("Controller").AddComponent<PhotonView>();
        // The controller goes on the same object as the PhotonView, found through the scene
        // search.
        _controller = Object.FindObjectOfType<PhotonView>().gameObject.AddComponent<GameStageController>();
        // Values equal to Count are left out of the recorded sequence.
        _controller.currentStage.Where(x => x != Stage.Count).Subscribe(_stages.Add);
        // WonTeam is static and would otherwise carry over from an earlier test.
        bl_GameManager.WonTeam = Team.None;
        _controller.onRoundEnded += (master, winner) => bl_GameManager.WonTeam = winner;
    }

    /// <summary>
    /// One death marks the player as dead for the stage checks.
    /// </summary>
    private static void Die(PhotonPlayer player) => player.SetCustomProperties(new Hashtable { { "Deaths", 1 } });

    private static IEnumerable<string> Shown => MessageSystem.Shown.Select(x => x.text);

    [Fact]
    public void MasterRunsRoundToResultsOnTime()
    {
        var players = JoinRoom(null, "r1", "r2", "r3");
        LoadScene();
        bool? started = null;
        var ended = Team.All;
        var gameEnded = false;
        _controller.onRoundStarted += x => started = x;
        _controller.onRoundEnded += (master, winner) => ended = winner;
        _controller.onGameEnded += () => gameEnded = true;

        Engine.Run(Globals.gameConfig.lobbyTime + 2, 0.5f);
        // Teams alternate by join order, starting with Delta (props), so the local player at index
        // 0 is a prop and sees YOU_PROP.
        Assert.Equal(new[] { Team.Delta, Team.Recon, Team.Delta, Team.Recon }, players.Select(PlayerProperties.GetPlayerTeam));
        Assert.All(players, x => Assert.True(PlayerProperties.IsPlaying(x) && PlayerProperties.GetDeaths(x) == 0));
        Assert.True(started);
        Assert.Contains(GameTexts.YOU_PROP, Shown);

        Engine.Run(Globals.gameConfig.startDelay, 0.5f);
        Assert.Equal(Stage.Gameplay, _controller.currentStage.Value);
        Assert.True(_door.GetBool("open"));
        Assert.Contains(GameTexts.GAME_STARTED, Shown);
        // The one-minute warning appears between 61 and 59 seconds before the match ends.
        Engine.Run(Globals.gameConfig.matchTime - 61, 0.5f);
        Assert.DoesNotContain(GameTexts.ONE_MINUTE_LEFT, Shown);
        Engine.Run(2, 0.5f);
        Assert.Contains(GameTexts.ONE_MINUTE_LEFT, Shown);

        Engine.Run(60, 0.5f);
        // When time runs out with props alive, Delta (props) wins.
        Assert.Equal(Team.Delta, ended);
        Assert.Equal("Props won", _ui.FinalText.text);
        Assert.False(_ui.ResultsUI.activeSelf);
        // The results screen opens once matchResults has passed after the round ends.
        Engine.Run(Globals.gameConfig.matchResults + 1, 0.5f);
        Assert.True(_ui.ResultsUI.activeSelf);
        Engine.Run(Globals.gameConfig.personalResults, 0.5f);
        Assert.True(gameEnded);
        Assert.Equal(new[] { Stage.Start, Stage.Lobby, Stage.Spawn, Stage.Hiding, Stage.Gameplay, Stage.Results }, _stages);
        var cached = PhotonNetwork.room.CachedEvents;
        // The room caches only the latest stage change, so exactly one is left, and it is Results.
        Assert.Equal(Stage.Results, cached.Single(x => x.Code == PH_Events.NAME_CHANGE_GAME_STAGE).Content.ToStageParam().type);
        Assert.Equal(Team.Delta, cached.Single(x => x.Code == PH_Events.NAME_ANNOUNCE_THE_WINNING_TEAM).Content.ToTeam());
    }

    [Fact]
    public void LobbyWaitsForPlayersAndJoinAddsTime()
    {
        JoinRoom(null);
        LoadScene();
        Engine.Run(2, 0.5f);
        // With a single player, the lobby countdown still runs for the first seconds.
        Assert.StartsWith("Game starts in 00:1", _ui.LobbyStatusText.text);
        Engine.Run(Globals.gameConfig.lobbyTime + 5, 0.5f);
        Assert.Equal(Stage.Lobby, _controller.currentStage.Value);
        Assert.Equal("WAITING FOR 1 MORE PLAYERS", _ui.LobbyStatusText.text);
        // Once the countdown runs out without enough players, the stage start is cleared to 0.
        Assert.Equal(0d, RoomProperties.GetStageStartRef(PhotonNetwork.room));

        // A late join is expected to restart the lobby count: still Lobby after 5 s, Hiding by 8
        // s.
        PhotonNetwork.AddRemotePlayer("late");
        Engine.Run(5, 0.5f);
        Assert.Equal(Stage.Lobby, _controller.currentStage.Value);
        Engine.Run(3, 0.5f);
        Assert.Equal(Stage.Hiding, _controller.currentStage.Value);
        // The stage start is measured in seconds, and it must be under 5 s old.
        Assert.InRange(Facebook.Unity.Utilities.TotalSeconds(System.DateTime.UtcNow) - RoomProperties.GetStageStartRef(PhotonNetwork.room), 0, 5);
    }

    [Fact]
    public void DeathsEndTheHuntWithWarningsAndWinner()
    {
        var players = JoinRoom(null, "r1", "r2", "r3");
        LoadScene();
        Engine.Run(Globals.gameConfig.lobbyTime + Globals.gameConfig.startDelay + 2, 0.5f);
        // Players 0 and 2 are props, so this death leaves one prop alive.
        Die(players[2]);
        Assert.Contains(GameTexts.LAST_PROP_ALIVE, Shown);
        // Players 1 and 3 are hunters; this death leaves one hunter, and the last one's death ends
        // the round for Delta.
        Die(players[1]);
        Assert.Contains(GameTexts.LAST_HUNTER_ALIVE, Shown);
        Die(players[3]);
        Engine.Run(3, 0.5f);
        Assert.Equal(Stage.Results, _controller.currentStage.Value);
        Assert.Equal(Team.Delta, bl_GameManager.WonTeam);
    }

    [Theory]
    [InlineData(false, Stage.Results)]
    [InlineData(true, Stage.Restart)]
    public void HidingEndsOnDeadOrEmptySide(bool leaves, Stage next)
    {
        var players = JoinRoom(null, "r1");
        LoadScene();
        Engine.Run(Globals.gameConfig.lobbyTime + 2, 0.5f);
        Assert.Equal(Stage.Hiding, _controller.currentStage.Value);
        // r1 is the only hunter. Leaving empties that side and restarts the round with no winner;
        // dying ends it with Delta winning.
        players[1].SetCustomProperties(leaves ? new Hashtable { { "IsPlaying", false } } : new Hashtable { { "Deaths", 1 } });
        Engine.Run(3, 0.5f);
        Assert.Equal(next, _controller.currentStage.Value);
        Assert.Equal(leaves ? Team.None : Team.Delta, bl_GameManager.WonTeam);
    }

    [Fact]
    public void EmptySideInGameplayRestartsTheRound()
    {
        var players = JoinRoom(null, "r1");
        LoadScene();
        var aborted = false;
        _controller.onGameAborted += () => aborted = true;
        Engine.Run(Globals.gameConfig.lobbyTime + Globals.gameConfig.startDelay + 2, 0.5f);
        players[1].SetCustomProperties(new Hashtable { { "IsPlaying", false } });
        Engine.Run(2, 0.5f);
        Assert.Equal(Stage.Restart, _controller.currentStage.Value);
        Assert.Equal(GameTexts.ROUND_RESTART, _ui.FinalText.text);
        // The restart flag in the room properties stays set until the abort follows about 6 s
        // later.
        Assert.Equal(true, PhotonNetwork.room.CustomProperties[RoomProperties.RESTARTING]);
        Assert.False(aborted);
        Engine.Run(6, 0.5f);
        Assert.True(aborted);
        Assert.Equal(false, PhotonNetwork.room.CustomProperties[RoomProperties.RESTARTING]);
    }

    [Theory]
    [InlineData(Team.Recon, true, GameTexts.WAIT_FOR_PROPS_TO_HIDE)]
    [InlineData(Team.None, false, GameTexts.WAIT_FOR_A_GAME_TO_START)]
    public void ClientFollowsMastersEvents(Team team, bool playing, string message)
    {
        var players = JoinRoom(null, "master");
        // Makes the remote player master, so the local controller acts only on events it receives.
        PhotonNetwork.SetMasterClient(players[1]);
        LoadScene();
        var ended = Team.All;
        _controller.onRoundEnded += (master, winner) => ended = master ? Team.All : winner;
        if (playing)
        {
            PlayerProperties.SetRoundPlayer(players[0], team);
        }
        Engine.Run(1, 0.5f);
        // Without master events, the client enters no stage.
        Assert.Empty(_stages);

        PhotonNetwork.OnEventCall(PH_Events.NAME_CHANGE_GAME_STAGE, new GameStageController.StageParam(Stage.Hiding, PhotonNetwork.time, 30, null).ToHashtable(), 2);
        Engine.Run(1, 0.5f);
        Assert.Equal(message, MessageSystem.constantMessage);
        // After 1 s of a 30 s stage, 29 s remain.
        Assert.Equal(29, _controller.TimeCurrentStage.Value, 0);
        // Moving the stage start 20 s earlier leaves 9 s after another second.
        PhotonNetwork.OnEventCall(PH_Events.NAME_CORRECT_TIME, new GameStageController.StageParam(Stage.Hiding, PhotonNetwork.time - 20, 30, null).ToHashtable(), 2);
        Engine.Run(1, 0.5f);
        Assert.Equal(9, _controller.TimeCurrentStage.Value, 0);

        // The winner is announced before the Results stage event, and the client shows "Hunters
        // won".
        PhotonNetwork.OnEventCall(PH_Events.NAME_ANNOUNCE_THE_WINNING_TEAM, Team.Recon.ToHashtable(), 2);
        PhotonNetwork.OnEventCall(PH_Events.NAME_CHANGE_GAME_STAGE, new GameStageController.StageParam(Stage.Results, PhotonNetwork.time, 10, null).ToHashtable(), 2);
        Engine.Run(1, 0.5f);
        Assert.Equal(new[] { Stage.Hiding, Stage.Results }, _stages);
        Assert.Equal(Team.Recon, ended);
        Assert.Equal("Hunters won", _ui.FinalText.text);
    }

    [Fact]
    public void TeamNamesAndHashtable()
    {
        Assert.Equal(new[] { "Props", "Hunters", bl_GameTexts.NoOneWonName }, new[] { Team.Delta, Team.Recon, Team.None }.Select(x => x.name()));
        Assert.Equal(Team.Recon, Team.Recon.ToHashtable().ToTeam());
        // Recon is stored in the hashtable as 1.
        Assert.Equal(1, Team.Recon.ToHashtable()[TeamExtension.PARAM_TEAM]);
    }

    /// <summary>
    /// Counts each update callback it receives from the update manager.
    /// </summary>
    private class Counter : bl_MonoBehaviour
    {
        public int updates;
        public int fixedUpdates;
        public int lateUpdates;

        public override void OnUpdate() => updates++;

        public override void OnFixedUpdate() => fixedUpdates++;

        public override void OnLateUpdate() => lateUpdates++;
    }

    [Fact]
    public void UpdateManagerCallsOnlyEnabledBehaviours()
    {
        var counter = Make<Counter>();
        Engine.Run(0.1f);
        // 0.1 s of 0.02 s frames gives 5 of each callback.
        Assert.Equal(new[] { 5, 5, 5 }, new[] { counter.updates, counter.fixedUpdates, counter.lateUpdates });
        counter.enabled = false;
        // A disabled behaviour gets no calls, so the count reaches 10, not 15, after it is
        // re-enabled.
        Engine.Run(0.1f);
        counter.enabled = true;
        Engine.Run(0.1f);
        Assert.Equal(10, counter.updates);
        Object.Destroy(counter.gameObject);
        // Destroy takes effect at the end of the frame, so exactly one more update arrives (11).
        Engine.Run(0.1f);
        Assert.Equal(11, counter.updates);
    }
}
