/*
 * Runs the waiting lobby. It counts ready and not-ready players every frame and starts the stage
 * timer for the lobby duration, or for five seconds when the room is already full. It ends once
 * the timer has ended and at least minPlayers are in the room. On the master, a joining player can
 * reset the countdown to five seconds.
 */
using System.Linq;
using PropHunt;
using UnityEngine;
using Random = UnityEngine.Random;

public class RoomLobby : RoomStage
{
    [Header("Dependencies")]
    [SerializeField]
    private Timer _timer;

    [Header("Settings")]
    /// <summary>
    /// Ожидание игроков
    /// </summary>
    public float waitTime = 10f;

    private bool _runningTimer;

    /// <summary>
    /// Минимальное кол-во игроков
    /// </summary>
    public int minPlayers = 2;
    /// <summary>
    /// Overwritten with the room's MaxPlayers in _InitProperties; the full-room checks compare the
    /// player list length with it.
    /// </summary>
    private int _maxPlayers = 10;

    private int _playersReady;
    private int _playersNotReady;
    private const float k_waitPerPlayer = 5f;
    private GameUI UIReferences;

    public int playersConnected
    {
        // Returns the ready count, not the number of connected players.
        get { return _playersReady; }
    }

    public int playersWaiting
    {
        get { return _playersNotReady; }
    }

    protected void Update()
    {
        if (!_CanUpdate())
        {
            return;
        }

        _playersReady = PhotonNetwork.playerList
                                     .Where(PlayerProperties.IsReady)
                                     .Count();
        _playersNotReady = PhotonNetwork.playerList
                                        .Where(x => !PlayerProperties.IsReady(x))
                                        .Count();

        if (_ShouldEndLobby())
        {
            _TryEnd();
        }
    }

    public override void Launch()
    {
        base.Launch();

        var duration = waitTime;
        if (PhotonNetwork.playerList.Length == _maxPlayers)
        {
            duration = k_waitPerPlayer;
        }

        _timer.Launch(RoomProperties.GetStageStartRef(PhotonNetwork.room), duration);
        if (UIReferences == null)
        {
            UIReferences = GameUI.Instance;
        }

        UIReferences.ShowLobby();
    }

    public override void Stop()
    {
        // Stop can run on a stage that was never launched, for example from
        // StageChain.StopAllExcept, so the UI reference may still be unset.
        if (UIReferences == null)
        {
            UIReferences = GameUI.Instance;
        }

        UIReferences.ShowMenu(false);
    }

    private bool _ShouldStartTimer()
    {
        return true;
    }

    private bool _ShouldEndLobby()
    {
        // If the timer ends with too few players, the lobby keeps checking every frame until
        // enough players join.
        return _timer.isEnded && PhotonNetwork.playerList.Length >= minPlayers;
    }

    protected override void _InitProperties()
    {
        UIReferences = GameUI.Instance;
        waitTime = RoomProperties.GetLobbyDuration(PhotonNetwork.room);
        minPlayers = RoomProperties.GetMinPlayers(PhotonNetwork.room);
        _maxPlayers = PhotonNetwork.room.MaxPlayers;
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (_CanUpdate() && PhotonNetwork.isMasterClient)
        {
            // Traced on the master: m_currentTime at 12 with the join filling the room gives 5;
            // m_currentTime at 3 gives 5 again; m_currentTime at 8 with the room not full stays
            // unchanged.
            if (_timer.m_currentTime > k_waitPerPlayer
                && PhotonNetwork.playerList.Length == _maxPlayers)
            {
                _timer.SetDuration(k_waitPerPlayer, true);
            }
            else if (_timer.m_currentTime < k_waitPerPlayer)
            {
                _timer.SetDuration(k_waitPerPlayer, true);
            }
        }
    }
}
