/*
 * Connects the game-stage controller's events to the room's scene flow on each client. Round start
 * launches a local timer and match metrics, and round end records the winner, rewards and stats.
 * Game end picks the next scene by the room's round style, and an abort reloads the current scene.
 * Scene changes go out as an all-clients RPC after room and player properties are reset, and
 * _FinishGame_Local does the loading. It also keeps cached team scores in step with room
 * properties and hands photonView ownership to the master client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Facebook.Unity;
using PropHunt;
using PropHunt.Advertisement;
using PropHunt.Analytics;
using PropHunt.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class RoomSettings : bl_MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private GameObject TwoTeamsScoreboard;

    #region Private members
    private bl_RoomMenu RoomMenu;

    private RoundStyle _roomRoundStyle = RoundStyle.Rounds;

    /// <summary>
    /// The mode that this room currently has.
    /// </summary>
    [HideInInspector]
    public GameMode m_GameMode;

    private GameUI UIReferences;

    [HideInInspector]
    public int Team_1_Score = 0;

    [HideInInspector]
    public int Team_2_Score = 0;

    private GameData GameData;

    private PropHunt.GameStages.GameStageController stageController;

    private Timer _timer;

    #endregion

    #region Initialization Systems
    protected override void Awake()
    {

        RoomMenu = GetComponent<bl_RoomMenu>();
        // Without a connection there is no room to read, so the scene switches before base.Awake
        // and nothing below runs.
        if (!PhotonNetwork.connected)
        {
            bl_UtilityHelper.LoadLevel(RoomMenu.LeftRoomReturnScene);
            return;
        }
        base.Awake();
        // Checked again because the room can be missing even while connected, and GetRoomInfo
        // reads it.
        if (!PhotonNetwork.connected || PhotonNetwork.room == null)
        {
            return;
        }

        UIReferences = GameUI.Instance;

        GameData = global::GameData.Instance;
        
        _timer = GetComponent<Timer>();
        
        stageController = PropHunt.GameStages.GameStageController.Instance;
        stageController.onRoundStarted += LaunchedGame;
        stageController.onRoundEnded += EndedRound;
        stageController.onGameEnded += FinishedGame;
        stageController.onGameAborted += RestartedGame;
        
        _ResetLocalRoom();
        GetRoomInfo();

        // isFirstRound is cleared in _FinishGame_Local, so every scene loaded after a finished or
        // restarted game takes the ad branch.
        if (RoomsManager.Instance.isFirstRound)
        {
            Metrica.StartWaitingTimer();
        }
        else
        {
            AdManager.RoundEnd(null);
        }
    }

    void Start()
    {
        PhotonNetwork.isMessageQueueRunning = true;
        PhotonHandler.SP.Update();
    }

    /// <summary>
    /// Reset de room (destroy all ragdolls)
    /// </summary>
    void _ResetLocalRoom()
    {
        var ragdolls = FindObjectsOfType<bl_Ragdoll>();
        foreach (var v in ragdolls)
        {
            Destroy(v.gameObject);
        }
    }
    #endregion

    #region Get Room & Player Info

    /// <summary>
    /// Get and set all info about the room scene to playe
    /// </summary>
    void GetRoomInfo()
    {
        ExitGames.Client.Photon.Hashtable r = PhotonNetwork.room.CustomProperties;
        m_GameMode = GetGameMode;

        // Precondition: the room must carry a GamePerRounds entry that holds a RoundStyle, because
        // the cast unboxes it and fails otherwise.
        _roomRoundStyle  = (RoundStyle) r["GamePerRounds"];
        AudioListener.volume = PlayerPrefs.GetFloat("ph.settings.volume", 1f);
    }
    #endregion

    #region Updates
    public override void OnUpdate()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Whichever client is master takes ownership of the view, so after a master switch the
            // new master becomes owner on its next update.
            if (this.photonView.owner != PhotonNetwork.player)
                this.photonView.TransferOwnership(PhotonNetwork.player);
        }
    }

    #endregion

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
    {
        base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);

        // Only keys present in this change are refreshed; TEAM1 maps to Delta and TEAM2 to Recon.
        if(propertiesThatChanged.ContainsKey(RoomProperties.TEAM1_SCORE))
        {
            Team_1_Score = RoomProperties.GetScore(PhotonNetwork.room, Team.Delta);
        }
        if(propertiesThatChanged.ContainsKey(RoomProperties.TEAM2_SCORE))
        {
            Team_2_Score = RoomProperties.GetScore(PhotonNetwork.room, Team.Recon);
        }
    }
    
    public void LaunchedGame(bool isMaster)
    {
        // The round's length, reported when it ends, is counted from here.
        _timer.Launch(
            Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow),
            Globals.gameConfig.startDelay + Globals.gameConfig.matchTime);

        if (isMaster)
        {
            Metrica.RoomMatchStart(PhotonNetwork.playerList.Length);
        }

        if (!PlayerProperties.IsPlaying(PhotonNetwork.player))
        {
            Metrica.StartWaitingTimer();
        }
        else
        {
            Metrica.MatchStart(
                PlayerProperties.GetPlayerTeam(PhotonNetwork.player),
                RoomsManager.Instance.isFirstRound,
                PhotonNetwork.playerList.Length);
        }
    }

    public void EndedRound(bool isMaster, Team wonTeam)
    {
        if (isMaster) //who's responsible for the room uperates
        {
            Globals.RefreshConfig(1);
            Metrica.RoomMatchEnd(wonTeam, _timer.TimePassed);
        }

        // Set before _GetRoundRewards because that method reads bl_GameManager.WonTeam for its win
        // flag.
        bl_GameManager.WonTeam = wonTeam;
        // Only playing clients mark the level as played and request rewards, but spectators still
        // reach _SaveRoundStat.
        if (PlayerProperties.IsPlaying(PhotonNetwork.player))
        {
            RoomsManager.Instance.HasPlayedLevel(RoomProperties.GetRoomScene(PhotonNetwork.room));
            _GetRoundRewards();
        }

        _SaveRoundStat(wonTeam);
    }

    /// <summary>
    /// call from gameStages event
    /// </summary>
    public void FinishedGame()
    {
        // next holds a build index for _FinishGame_Local, where -1 means leave the room and load
        // scene 0; a style not listed below keeps 0.
        int next = 0;
        // Determine round style and load according level
        switch (_roomRoundStyle)
        {
            case RoundStyle.OneMacht:
                // Return to the lobby
                next = -1;
                break;

            case RoundStyle.Rounds:
                // Play the same level again
                next = SceneManager.GetActiveScene().buildIndex;
                break;

            case RoundStyle.Cycle:
                // Below 2, the level repeats and the number goes up by one. At 2 or more, the
                // first of the ordered levels is loaded and the number is set back to 1.
                if (RoomProperties.GetRoundNumber(PhotonNetwork.room) < 2)
                {
                    // Play the same level again
                    next = SceneManager.GetActiveScene().buildIndex;

                    RoomProperties.SetRoundNumber(
                        PhotonNetwork.room,
                        RoomProperties.GetRoundNumber(PhotonNetwork.room) + 1);
                }
                else
                {
                    // Play the next level in the cycle
                    var levels = RoomsManager.Instance.GetOrderedLevels();
                    var nextLevel = levels[0];

                    int find = -1;
                    // Scans every build scene and matches by file name. The loop has no break, so
                    // the last match wins, and with no match find stays -1, which sends everyone
                    // out of the room.
                    for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
                    {
                        var scenePath = SceneUtility.GetScenePathByBuildIndex(i);

                        // For a path like Assets/Scenes/Farm.unity this keeps Farm: first the text
                        // after the last slash, then the text before the last dot.
                        var lastSlash = scenePath.LastIndexOf('/');
                        var sceneName = scenePath.Substring(lastSlash + 1);

                        var lastDot = sceneName.LastIndexOf('.');
                        sceneName = sceneName.Substring(0, lastDot);

                        if (sceneName == nextLevel)
                        {
                            find = i;
                        }

                    }
                    next = find;

                    var props = new ExitGames.Client.Photon.Hashtable()
                    {
                        {
                            RoomProperties.SCENE, levels[0]
                        },
                        {
                            "LevelName", levels[0]
                        },
                        {
                            RoomProperties.ROUND_NUMBER, 1
                        }
                    };
                    // The game config's properties for that build index are merged into the scene,
                    // name and round entries before they are sent.
                    props.Merge(Globals.gameConfig.RoomProps(find));
                    PhotonNetwork.room.SetCustomProperties(props);
                }
                break;
        }

        // Room and player properties are reset after the new scene entries are sent and before the
        // load RPC goes out.
        RoomProperties.ResetProperties(PhotonNetwork.room);

        foreach (var p in PhotonNetwork.playerList)
        {
            PlayerProperties.ResetProperties(p);
        }

        // AllViaServer delivers the RPC to every client, the sender included, through the server;
        // SendOutgoingCommands pushes it out immediately instead of waiting for the next send
        // cycle.
        photonView.RPC("_FinishGame_Local", PhotonTargets.AllViaServer, next, false);

        PhotonNetwork.SendOutgoingCommands();
    }

    public void RestartedGame()
    {
        RoomProperties.ResetProperties(PhotonNetwork.room);
        // This is the same reset as in FinishedGame, but the current scene is reloaded whatever
        // the round style.
        PhotonNetwork.playerList.Each(x => PlayerProperties.ResetProperties(x));

        var activeScene = SceneManager.GetActiveScene().buildIndex;
        photonView.RPC("_FinishGame_Local", PhotonTargets.AllViaServer, activeScene, true);
        PhotonNetwork.SendOutgoingCommands();
        Metrica.RoomMartchRestart();
    }

    [PunRPC]
    protected virtual void _FinishGame_Local(int nextLevel, bool restart)
    {
        // Clearing this routes the next Awake to the ad call instead of the waiting-timer metric.
        RoomsManager.Instance.isFirstRound = false;
        if (nextLevel == -1)
        {
            PhotonNetwork.LeaveRoom();

            bl_UtilityHelper.LoadLevel(0);

            return;
        }

        // A client that lost its connection falls back to scene 0 instead of the requested level.
        if (PhotonNetwork.connected)
        {
            bl_UtilityHelper.LoadLevel(nextLevel);
        }
        else
        {
            bl_UtilityHelper.LoadLevel(0);
        }
    }

    private void _SaveRoundStat(Team winner)
    {
        var player = PhotonNetwork.player;
        // A spectator gets Team.None, so its win flag below is true only if the winner is also
        // Team.None.
        var team = PlayerProperties.IsPlaying(player)
                       ? PlayerProperties.GetPlayerTeam(player)
                       : Team.None;

        var condition = Metrica.PlayerCondition.healthy;
        // Condition priority: any death means dead. Otherwise the local player's damage manager
        // decides between damaged and healthy, and healthy stays when none is found.
        if (PlayerProperties.GetDeaths(PhotonNetwork.player) > 0)
        {
            condition = Metrica.PlayerCondition.dead;
        }
        else
        {
            var allDmg = FindObjectsOfType<bl_PlayerDamageManager>();
            var mine = allDmg.FirstOrDefault(x => x.isMine);
            if (mine != null && mine.isDamaged)
            {
                condition = Metrica.PlayerCondition.damaged;
            }
        }

        Metrica.MatchEnd(team, winner == team, condition);
    }

    private void _GetRoundRewards()
    {
        var args = new Dictionary<string, string>();
        var player = PhotonNetwork.player;
        var team = PlayerProperties.GetPlayerTeam(player);
        var alive = bl_GameManager.isAlive;
        var winner = bl_GameManager.WonTeam;

        // Values are sent as strings. team is 0 for Delta and 1 for every other team, and kills is
        // added only for Recon players with at least one kill.
        args["team"] = (team == Team.Delta ? 0 : 1).ToString();
        args["win"] = (winner == team ? 1 : 0).ToString();
        args["alive"] = (alive ? 1 : 0).ToString();
        if (team == Team.Recon)
        {
            var kills = PlayerProperties.GetKills(player);
            if (kills > 0)
            {
                args["kills"] = kills.ToString();
            }
        }

        ApiManager.SendRequest<Reward[]>(Request.gameEnd, args)
                  .Then(rewards =>
                        {
                            Debug.Log("success gameend request");
                            if (UIReferences == null)
                            {
                                UIReferences = GameUI.Instance;
                            }

                            UIReferences.SetRewards(rewards);

                            // Rewards are summed into the local money total; for example, values
                            // 10 and 25 add 35. A failed request only logs, so money stays
                            // unchanged.
                            var money = 0;

                            foreach (var r in rewards)
                            {
                                money += r.value;
                            }

                            PlayerInfo.Instance.money += money;
                        })
                  .Catch(e =>
                         {
                             Debug.Log("failed gameend request: " + e.Message);
                         });
    }

}
