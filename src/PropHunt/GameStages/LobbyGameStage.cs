/*
 * Holds players in the lobby until enough have joined. Run writes the countdown, and then the
 * number of missing players, into uiStatus, and shows the lobby UI. When time runs out, Complete
 * either completes the stage or sets isWaiting, and the next player to connect on the master adds
 * timeWaitPlayers to the running time. On Stop, the master writes a UTC start reference into the
 * room properties.
 */
using System;
using System.Linq;
using Photon;
using PropHunt.UI.Messaging;
using UniRx;
using UnityEngine;

namespace PropHunt.GameStages 
{
  public class LobbyGameStage : GameStage
  {
    /// <summary>
    /// Seconds added to the stage when a player joins while the lobby is waiting.
    /// </summary>
    private double timeWaitPlayers = 6;
    private int minGamePlayers;    
    private GameStageController gameStageController;
    
    private IntReactiveProperty playersCount = new IntReactiveProperty(0);
    /// <summary>
    /// Status text the countdown writes; other code can read or subscribe to it.
    /// </summary>
    internal StringReactiveProperty uiStatus = new StringReactiveProperty(string.Empty);
    private bool isWaiting;

    protected override void Awake() {
      base.Awake();
      minGamePlayers = Globals.gameConfig.minGamePlayers;    
      this.gameStageController = GameStageController.Instance;   
    }

    internal override void Run(double timeStart, double duration) {
      base.Run(timeStart, duration);
      if (this.timeStage != null) {
        this.timeStage
          .Where(_ => PhotonNetwork.room != null)
          .Subscribe(x => {              
            // At zero it shows the time, then after one second it switches to the players-missing
            // text; e.g. a minimum of 4 with 3 in the room shows 1.
            if (x == 0)
               {           
                this.uiStatus.Value = string.Format(GameTexts.LobbyStatusTime, PH_Events.ToStringTime(x));                 
                // This timer is tied to the component's lifetime through AddTo(this), not to the
                // stage's disposable.
                Observable.Timer(TimeSpan.FromSeconds(1.0d)).Where(_ => PhotonNetwork.room != null).Take(1).Subscribe(_ => 
                  {                    
                    this.uiStatus.Value = string.Format(GameTexts.LobbyStatusPlayers, minGamePlayers - PhotonNetwork.room.PlayerCount).ToUpper();
                  }).AddTo(this);
               }
						else {
              this.uiStatus.Value = string.Format(GameTexts.LobbyStatusTime, PH_Events.ToStringTime(x));                            
            }
          })
          .AddTo(this.disposable);
      }
      this.gameUI.ShowLobby();      
    }

    internal override void Stop()
		{
			if (this.gameUI)
			{
				this.gameUI.ShowMenu(false);
				this.gameUI.FinalUI.SetActive(false);
			}
      // Only the master writes the start reference, as UTC seconds, when the lobby stops.
      if (PhotonNetwork.isMasterClient)       
        RoomProperties.SetStartRef(PhotonNetwork.room, Facebook.Unity.Utilities.TotalSeconds(DateTime.UtcNow));
			base.Stop();
		}

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
      base.OnPhotonPlayerConnected(newPlayer);
      Debug.Log("OnPhotonPlayerConnected isWaiting = " + isWaiting);
      // Clearing isWaiting first means only the first join after a wait extends the time.
      if (PhotonNetwork.isMasterClient && this.isWaiting) {
        this.isWaiting = false;        
        this.gameStageController.AddTimeToRunning(this.timeWaitPlayers);
      }
    }

    internal override void Complete() {
      this.isWaiting = false;
      // E.g. a minimum of 4 with 3 in the room leaves the stage waiting rather than completing.
      if (PhotonNetwork.room.PlayerCount >= this.minGamePlayers) 
        this.onCompleteStage.Execute(Tuple.Create(this.stageType, GameStageController.ResultStage.Complete));
      else {
        Debug.Log("isWaiting = true");
        this.isWaiting = true;
      }
    }

    [Obsolete]
    private void WaitPlayers() {
      // Emits true whenever the room's player count rises from the previous frame; Publish with
      // RefCount shares one watcher between both subscribers below.
      IObservable<bool> permissionWait = this
          .ObserveEveryValueChanged(_ => PhotonNetwork.room.PlayerCount)
          .StartWith(PhotonNetwork.room.PlayerCount)
          .Pairwise()
          .Where(x => x.Current > x.Previous)
          .Select(_ => true)
          .Publish()
          .RefCount();       
      // Emits false once no rise has come for timeWaitPlayers seconds.
      IObservable<bool> timeoutPermissionWait = permissionWait
        .Throttle(TimeSpan.FromSeconds(this.timeWaitPlayers))
        .Select(_ => false);   
      // Calls Complete on the first false, so each new arrival restarts the quiet period.
      permissionWait
        .Merge(timeoutPermissionWait)
        .DistinctUntilChanged()
        .Where(x => !x)
        .Take(1)
        .Subscribe(_ => this.Complete())
        .AddTo(disposable);
    }    
  }
}
