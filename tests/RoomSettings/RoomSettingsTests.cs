/*
 * Tests the room object that runs a level. It covers what the room does on start, with or without
 * a connection, and what the round and game-end callbacks report and pay. It also covers which
 * scene and room properties follow a game's end or an abort. Setup registers three build scenes
 * and loads index 1. It creates the room with the round style, scene name and round number, fills
 * the game UI, and puts the stage controller on its single photon view. Reported reads Metrica's
 * events as strings.
 */
using System.Linq;
using ExitGames.Client.Photon;
using PropHunt;
using PropHunt.Advertisement;
using PropHunt.Analytics;
using PropHunt.GameStages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RoomSettingsTests : EngineTest
{
    private GameUI _ui;
    private GameStageController _controller;

    /// <summary>
    /// The level's scene is loaded, the room joined and the scene's UI and stage controller made.
    /// </summary>
    private PhotonPlayer[] Setup(RoundStyle style, int round, params string[] remotes)
    {
        // Index 0 is the menu, 1 is Warehouse and 2 is Harbor; the scene tests compare build
        // indices against this order.
        SceneManager.SetBuildScenes("Assets/MainMenu.unity", "Assets/Warehouse.unity", "Assets/Harbor.unity");
        SceneManager.LoadScene(1);
        var players = JoinRoom(new Hashtable { { "GamePerRounds", (int)style }, { "SceneName", "Warehouse" }, { "RoundNumber", round } }, remotes);
        _ui = Make<GameUI>();
        foreach (var f in typeof(GameUI).GetFields())
        {
            // Each public field gets a Text if it is typed as Text, and otherwise a new object
            // named after the field.
            f.SetValue(_ui, f.FieldType == typeof(Text) ? Make<Text>(f.Name) : new GameObject(f.Name));
        }
        new GameObject("Controller").AddComponent<PhotonView>();
        _controller = Object.FindObjectOfType<PhotonView>().gameObject.AddComponent<GameStageController>();
        return players;
    }

    /// <summary>
    /// The room's object as the scene has it.
    /// </summary>
    private static RoomSettings Room()
    {
        var go = new GameObject("Room");
        go.AddComponent<bl_RoomMenu>();
        go.AddComponent<PhotonView>();
        go.AddComponent<Timer>();
        return go.AddComponent<RoomSettings>();
    }

    private static string[] Reported => Metrica.events.Select(x => x.ToString()).ToArray();

    private static void Props(PhotonPlayer p, object key, object value) => p.SetCustomProperties(new Hashtable { { key, value } });

    [Fact]
    public void NotConnectedGoesToTheReturnScene()
    {
        SceneManager.SetBuildScenes("Assets/MainMenu.unity", "Assets/Warehouse.unity");
        SceneManager.LoadScene(1);
        // Without JoinRoom there is no connection, so the room sends the game to scene 0.
        Room();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SceneStartClearsRagdollsAndWaitsOrShowsTheAd(bool first)
    {
        // A first round reports StartWaitingTimer and shows no ad; any later round shows one ad
        // and reports nothing. Either way the ragdoll is gone after a frame and the stored volume
        // is applied.
        RoomsManager.Instance.isFirstRound = first;
        PlayerPrefs.SetFloat("ph.settings.volume", 0.25f);
        Setup(RoundStyle.Rounds, 0);
        var ragdoll = Make<bl_Ragdoll>();
        Room();
        Engine.RunFrame();
        Assert.True(ragdoll == null);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(first ? new[] { "StartWaitingTimer()" } : new string[0], Reported);
        Assert.Equal(first ? 0 : 1, AdManager.shown);
    }

    [Fact]
    public void MasterAndPlayerReportTheRound()
    {
        var players = Setup(RoundStyle.Rounds, 0, "r1");
        var room = Room();
        PlayerProperties.SetRoundPlayer(players[0], Team.Recon);
        // The round timer starts between 265 and 270.
        _controller.onRoundStarted(true);
        Assert.InRange(room.GetComponent<Timer>().m_currentTime, 265, 270);
        _controller.onRoundEnded(true, Team.Recon);
        // Two players are counted: the local master and r1.
        Assert.Equal(new[] { "StartWaitingTimer()", "RoomMatchStart(players=2)", "MatchStart(team=Recon, firstRound=True, players=2)" }, Reported.Take(3));
        Assert.Equal(Team.Recon, Metrica.events[3].values["winner"]);
        Assert.Equal("MatchEnd(team=Recon, win=True, condition=healthy)", Reported[4]);
    }

    [Theory]
    [InlineData(1, true, true, Metrica.PlayerCondition.dead)]
    [InlineData(0, true, true, Metrica.PlayerCondition.damaged)]
    [InlineData(0, true, false, Metrica.PlayerCondition.healthy)]
    public void PlayerEndReportsItsCondition(int deaths, bool damaged, bool mine, Metrica.PlayerCondition condition)
    {
        var players = Setup(RoundStyle.Rounds, 0, "r1");
        Room();
        PlayerProperties.SetRoundPlayer(players[0], Team.Delta);
        // Deaths are checked first: one death gives dead. Otherwise a damaged manager owned by the
        // local player gives damaged, while one owned by r1 is ignored, giving healthy.
        Props(players[0], "Deaths", deaths);
        var health = Make<bl_PlayerDamageManager>();
        health.isDamaged = damaged;
        health.gameObject.AddComponent<PhotonView>().TransferOwnership(mine ? players[0] : players[1]);
        _controller.onRoundEnded(false, Team.Recon);
        Assert.Equal($"MatchEnd(team=Delta, win=False, condition={condition})", Reported.Last());
    }

    [Fact]
    public void SpectatorWaitsAndGetsNoRewards()
    {
        Setup(RoundStyle.Rounds, 0, "r1");
        Room();
        var money = PlayerInfo.Instance.money;
        // With no round team, the player is a spectator: the round start reports waiting again,
        // the end reports team None, and money stays the same.
        _controller.onRoundStarted(false);
        _controller.onRoundEnded(false, Team.Delta);
        Assert.Equal(new[] { "StartWaitingTimer()", "StartWaitingTimer()", "MatchEnd(team=None, win=False, condition=healthy)" }, Reported);
        Assert.Equal(money, PlayerInfo.Instance.money);
        Assert.Equal("Warehouse", RoomsManager.Instance.GetOrderedLevels()[0]);
    }

    [Fact]
    public void RewardsComeBackAsMoneyAndAFailureChangesNothing()
    {
        var players = Setup(RoundStyle.Rounds, 0, "r1");
        Room();
        PlayerProperties.SetRoundPlayer(players[0], Team.Recon);
        Props(players[0], "Kills", 2);
        Props(players[0], "Deaths", 1);
        var money = PlayerInfo.Instance.money;
        // Offline, the rewards request fails, so money and the rewards text stay unchanged.
        ApiManager.online = false;
        _controller.onRoundEnded(false, Team.Recon);
        Assert.Equal(money, PlayerInfo.Instance.money);
        Assert.Equal("", _ui.RewardsText.text);

        ApiManager.online = true;
        // A Recon player with 2 kills and 1 death loses to Delta and gets team 1, win 0, alive 0
        // and kills 2. Money rises by 3, the sum of those values.
        _controller.onRoundEnded(false, Team.Delta);
        Assert.Equal("team 1\nwin 0\nalive 0\nkills 2", _ui.RewardsText.text);
        Assert.Equal(money + 3, PlayerInfo.Instance.money);
    }

    /// <summary>
    /// Rounds stays on Warehouse at round 1. Cycle at round 1 stays on Warehouse and moves to round
    /// 2. Cycle at round 2 moves to Harbor, index 2, back at round 1, with a round duration of 300
    /// instead of 0.
    /// </summary>
    [Theory]
    [InlineData(RoundStyle.Rounds, 1, 1, 1)]
    [InlineData(RoundStyle.Cycle, 1, 1, 2)]
    [InlineData(RoundStyle.Cycle, 2, 2, 1)]
    public void GameEndLoadsTheNextScene(RoundStyle style, int round, int scene, int nextRound)
    {
        var players = Setup(style, round, "r1");
        var room = Room();
        PlayerProperties.SetRoundPlayer(players[0], Team.Delta);
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Team1Score", 1 } });
        _controller.onRoundEnded(true, Team.Delta);
        _controller.onGameEnded();
        // Loading the scene destroys the room object; the score and the player's playing flag are
        // cleared too.
        Assert.True(room == null);
        Assert.Equal(scene, SceneManager.GetActiveScene().buildIndex);
        Assert.False(RoomsManager.Instance.isFirstRound);
        var r = PhotonNetwork.room;
        Assert.Equal(nextRound, RoomProperties.GetRoundNumber(r));
        Assert.Equal(scene == 2 ? "Harbor" : "Warehouse", RoomProperties.GetRoomScene(r));
        Assert.Equal(scene == 2 ? 300 : 0, RoomProperties.GetRoundDuration(r));
        Assert.Null(r.CustomProperties["Team1Score"]);
        Assert.False(PlayerProperties.IsPlaying(players[0]));
    }

    [Fact]
    public void OneMatchLeavesTheRoomForTheLobby()
    {
        // OneMacht ends by leaving the room and going to the menu scene.
        Setup(RoundStyle.OneMacht, 0);
        Room();
        _controller.onGameEnded();
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void AbortReloadsTheSceneWithPropertiesReset()
    {
        var players = Setup(RoundStyle.Cycle, 1, "r1");
        var room = Room();
        PlayerProperties.SetRoundPlayer(players[1], Team.Recon);
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Team2Score", 1 } });
        // Aborting reloads the same scene at the same round number, clears scores and playing
        // flags, and reports a restart.
        _controller.onGameAborted();
        Assert.True(room == null);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, RoomProperties.GetRoundNumber(PhotonNetwork.room));
        Assert.Null(PhotonNetwork.room.CustomProperties["Team2Score"]);
        Assert.False(PlayerProperties.IsPlaying(players[1]));
        Assert.Equal("RoomMatchRestart()", Reported.Last());
    }

    [Fact]
    public void ScoresFollowTheRoomAndTheMasterOwnsTheView()
    {
        var players = Setup(RoundStyle.Rounds, 0, "r1");
        var room = Room();
        // Ownership handed to r1 returns to the local master within a frame.
        room.photonView.TransferOwnership(players[1]);
        Engine.RunFrame();
        Assert.Equal(PhotonNetwork.player, room.photonView.owner);
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Team1Score", 3 } });
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Team2Score", 2 } });
        Assert.Equal(new[] { 3, 2 }, new[] { room.Team_1_Score, room.Team_2_Score });
    }
}
