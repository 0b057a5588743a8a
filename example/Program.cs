// The host's part: does what Unity and Photon do around the game's code (connects, creates the
// room, loads the scene's objects, ticks frames, other players joining and dying) and prints
// what the game's own code does with it.
using System;
using ExitGames.Client.Photon;
using PropHunt;
using PropHunt.GameStages;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The step handed to Engine.RunFrame on each pass of the loop in Main.
    /// </summary>
    private const float Frame = 0.1f;

    public static void Main()
    {
        // The order here gives the build indices: MainMenu 0, Warehouse 1, Harbor 2, so
        // LoadScene(1) starts in Warehouse.
        SceneManager.SetBuildScenes("Assets/Scenes/MainMenu.unity", "Assets/Scenes/Warehouse.unity", "Assets/Scenes/Harbor.unity");
        SceneManager.LoadScene(1);

        PhotonNetwork.ConnectUsingSettings("1.0");
        // RoomProps(1) copies the level whose "scene" entry is 1, Warehouse's build index; an
        // index with no level gives an empty table.
        var roomProps = Globals.gameConfig.RoomProps(1);
        // RoomProps copies only the level's int values, so the scene's name is added by hand under
        // the key RoomProperties.GetRoomScene reads.
        roomProps["SceneName"] = "Warehouse";
        PhotonNetwork.CreateRoom("Warehouse room", new RoomOptions { MaxPlayers = 10, CustomRoomProperties = roomProps }, null);
        Console.WriteLine("Room created; the local player is master: " + PhotonNetwork.isMasterClient);

        // The scene's objects exist before GameStageController.Instance is read below, as the
        // controller's object is created here.
        var ui = BuildScene();
        // Stays -1 until a sceneLoaded event arrives after this subscription, and the loop stops
        // on the first such event.
        var nextScene = -1;
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            nextScene = scene.buildIndex;
            Console.WriteLine($"[{Time.time,6:F1}s] next scene: {scene.name} ({scene.buildIndex}), round {RoomProperties.GetRoundNumber(PhotonNetwork.room)}");
        };
        var controller = GameStageController.Instance;
        controller.currentStage.Subscribe(x => Console.WriteLine($"[{Time.time,6:F1}s] stage: {x}"));
        controller.onGameEnded += () => Console.WriteLine($"[{Time.time,6:F1}s] game ended");

        var lobbyStatus = string.Empty;
        var finalText = string.Empty;
        var dead = false;
        // float.MaxValue keeps the death check from firing until the Gameplay stage sets a real
        // start time, since MaxValue + 60 is still far above any frame time.
        var huntStart = float.MaxValue;
        controller.currentStage.Where(x => x == GameStageController.StageType.Gameplay).Subscribe(_ => huntStart = Time.time);
        var joined = 0;
        // Runs until a scene loads or the clock reaches 400 seconds, whichever comes first.
        while (Time.time < 400 && nextScene < 0)
        {
            Engine.RunFrame(Frame);
            // Three more players join while the lobby counts down.
            if (joined < 3 && Time.time >= 3 + joined * 2)
            {
                // joined is raised before use: at 3 s it becomes 1 and the name is "Player2", then
                // "Player3" at 5 s and "Player4" at 7 s, after which the condition stays false.
                var player = PhotonNetwork.AddRemotePlayer("Player" + (++joined + 1));
                Console.WriteLine($"[{Time.time,6:F1}s] {player.NickName} joined");
            }
            // Prints only on a change of the text while the lobby is visible, so each status
            // appears once.
            if (ui.LobbyStatusText.text != lobbyStatus && ui.LobbyUI.activeSelf)
            {
                lobbyStatus = ui.LobbyStatusText.text;
                Console.WriteLine($"[{Time.time,6:F1}s] lobby: {lobbyStatus}");
            }
            if (ui.FinalText.text != finalText && ui.FinalUI.activeSelf)
            {
                finalText = ui.FinalText.text;
                Console.WriteLine($"[{Time.time,6:F1}s] final text: {finalText}");
            }
            // A minute into the hunt a remote prop dies, as its client would report it.
            if (!dead && Time.time >= huntStart + 60)
            {
                dead = true;
                // Index 2 is even, so SpawnGameStage's alternation gave this player Team.Delta.
                var prop = PhotonNetwork.playerList[2];
                Console.WriteLine($"[{Time.time,6:F1}s] {prop.NickName} ({PlayerProperties.GetPlayerTeam(prop).name()}) dies");
                // Sends only the DEATHS key, which PlayerProperties.GetDeaths reads as 1; the
                // player's team and other properties stay as they are.
                prop.SetCustomProperties(new Hashtable { { PlayerProperties.DEATHS, 1 } });
            }
        }
        // SetRewards joins the rewards with newlines; they are put on one line here.
        Console.WriteLine("Rewards: " + ui.RewardsText.text.Replace("\n", ", ") + "; money: " + PlayerInfo.Instance.money);
    }

    /// <summary>
    /// Stands in for a loaded scene: creates the game's objects and returns the GameUI with each of
    /// its views and texts wired.
    /// </summary>
    private static GameUI BuildScene()
    {
        var root = new GameObject("GameManager");
        root.AddComponent<bl_GameManager>();
        root.AddComponent<bl_RoomMenu>();

        var crosshair = new GameObject("Crosshair").AddComponent<bl_UCrosshair>();
        crosshair.Crosshair = new GameObject("Cross");
        crosshair.Crosshair.transform.SetParent(crosshair.transform);

        var door = new GameObject("Door").AddComponent<Animator>();
        door.runtimeAnimatorController = new RuntimeAnimatorController();
        // Gives the door's animator an "open" trigger parameter.
        door.runtimeAnimatorController.parameterList.Add(new AnimatorControllerParameter { name = "open", type = AnimatorControllerParameterType.Trigger });

        var ui = new GameObject("GameUI").AddComponent<GameUI>();
        ui.MenuUI = View("Menu", ui.transform);
        ui.LobbyUI = View("Lobby", ui.MenuUI.transform);
        ui.LobbyStatusText = View("LobbyStatus", ui.LobbyUI.transform).AddComponent<Text>();
        ui.FinalUI = View("Final", ui.transform);
        ui.FinalText = View("FinalText", ui.FinalUI.transform).AddComponent<Text>();
        ui.ResultsUI = View("Results", ui.transform);
        ui.RewardsText = View("Rewards", ui.ResultsUI.transform).AddComponent<Text>();
        // Final and Results start hidden; SetFinalText and ShowResults turn them on, and Main
        // prints the final text only while FinalUI is active.
        ui.FinalUI.SetActive(false);
        ui.ResultsUI.SetActive(false);

        var controllerObject = new GameObject("GameStageController");
        controllerObject.AddComponent<PhotonView>();
        controllerObject.AddComponent<GameStageController>();

        var room = new GameObject("RoomSettings");
        room.AddComponent<bl_RoomMenu>();
        room.AddComponent<PhotonView>();
        room.AddComponent<Timer>();
        room.AddComponent<RoomSettings>();
        return ui;
    }

    /// <summary>
    /// Creates an empty object named name under parent, used to nest the UI's views.
    /// </summary>
    private static GameObject View(string name, Transform parent)
    {
        var view = new GameObject(name);
        view.transform.SetParent(parent);
        return view;
    }
}
