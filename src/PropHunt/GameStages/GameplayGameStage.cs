/*
 * Runs the live hunting round: Run fires the door trigger on a scene animator, moves clients who
 * are not playing into spectator mode and drives timed system messages from the inherited
 * timeStage stream, whose filters treat each value as seconds remaining. From InitMasterBehavior
 * on, the master client polls the roster every timeCheckPlayers seconds. The round ends with
 * Results when one team is wiped out, or with Restart when a team has no playing members. Complete
 * picks the winner when time runs out, and death updates from any player raise "last alive"
 * warnings. Every subscription is added to the inherited disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon;
using PropHunt.UI.Messaging;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Linq;
using Facebook.Unity;


namespace PropHunt.GameStages 
{
  public class GameplayGameStage : GameStage, IGetWinnerTeam
  {
    /// <summary>
    /// One name is used both to fire the door animation and to find the animator that has that
    /// parameter.
    /// </summary>
    private readonly string TRIGGER_FOR_OPEN_DOOR = "open";
    private Animator doorAnimator;
    private Team winnerTeam;
    /// <summary>
    /// Seconds remaining at or below which the last-minute warning applies.
    /// </summary>
    private double timeLastMinute = 60;   
    /// <summary>
    /// Polling interval in seconds for the master client's team check.
    /// </summary>
    private double timeCheckPlayers = 1;
    public Team WinnerTeam => winnerTeam;

    protected override void Awake() {
      base.Awake();
      // SearchAnimator returns null when no animator in the active scene has a parameter with the
      // trigger's name.
      this.doorAnimator = SearchAnimator();
    }

    internal override void Run(double timeStart, double duration) {
      base.Run(timeStart, duration);      
      this.doorAnimator.SetTrigger(TRIGGER_FOR_OPEN_DOOR);           
      // The constant wait message set here stays up for spectators, because the subscription below
      // hides it only for playing clients.
      if (!PlayerProperties.IsPlaying(PhotonNetwork.player)) {
        gameManager.GetComponent<bl_RoomMenu>().JoinSpectator();
        MessageSystem.SetConstantMessage(GameTexts.WAIT_FOR_A_GAME_TO_START);
      }      
      if (this.timeStage != null) {      
        // Emits true on every tick at or below the threshold; Share lets the merge below reuse one
        // upstream subscription.
        IObservable<bool> lastMinute = this.timeStage
          .Where(_ => PhotonNetwork.room != null)      
          .Where(x => x <= this.timeLastMinute)
          .Select(_ => true)
          .Share();                   
        // Fires within the first ten seconds of the round, and Take(1) makes sure the start
        // message appears only once.
        this.timeStage
          .Where(_ => PhotonNetwork.room != null)
          .Where(x => x >= duration - 10)
          .Take(1)
          .Subscribe(_ => MessageSystem.AddSystemMessage(GameTexts.GAME_STARTED, Single.NaN, UI.Messaging.MessageType.success))
          .AddTo(this.disposable);
        // Ticks above the threshold become false and are merged with lastMinute;
        // DistinctUntilChanged passes only changes, so with ticks 61, 60, 59 the client gets false
        // and then a single true, which shows one warning.
        this.timeStage
          .Where(_ => PhotonNetwork.room != null)
          .Where(x => x > this.timeLastMinute)
          .Select(_ => false)          
          .Merge(lastMinute)
          .DistinctUntilChanged()
          .Subscribe(x =>   {
            if (x)            
              MessageSystem.AddSystemMessage(GameTexts.ONE_MINUTE_LEFT, Single.NaN, UI.Messaging.MessageType.warning);
            else if (PlayerProperties.IsPlaying(PhotonNetwork.player))
              MessageSystem.HideConstantMessage();
          })
          .AddTo(this.disposable);
      }   
      // Unity's bool conversion also treats a destroyed gameUI as absent.
      if (this.gameUI)
        this.gameUI.FinalUI.SetActive(false); 
    }

    internal override void Complete() {
      // All returns true on an empty sequence, so when no Delta is playing, Recon is the winner on
      // timeout.
      bool isDeltasDead = PhotonNetwork.playerList
        .Where(x => PlayerProperties.IsPlaying(x) && PlayerProperties.GetPlayerTeam(x) == Team.Delta)
        .All(x => PlayerProperties.GetDeaths(x) > 0);     
      this.winnerTeam = isDeltasDead ? Team.Recon : Team.Delta;
      this.onCompleteStage.Execute(Tuple.Create(this.stageType, GameStageController.ResultStage.Results));   
    }

    internal override void InitMasterBehavior() {
      base.InitMasterBehavior();
      // The first tick comes after one interval, and later ticks repeat at that interval, ignoring
      // time scale; TakeWhile ends the loop on the first tick after the object is deactivated.
      Observable
        .Timer(TimeSpan.FromSeconds(this.timeCheckPlayers), TimeSpan.FromSeconds(this.timeCheckPlayers), Scheduler.MainThreadIgnoreTimeScale)
        .Where(_ => PhotonNetwork.isMasterClient)
        .TakeWhile(_ => this.gameObject.activeSelf)
        .Subscribe(_ => this.CheckPlayers())
        .AddTo(this.disposable);
    }

    private void CheckPlayers() {
      // These queries are lazy, so each Count and All enumerates playerList again with its current
      // state.
      IEnumerable<PhotonPlayer> players = PhotonNetwork.playerList.Where(PlayerProperties.IsPlaying);
      IEnumerable<PhotonPlayer> deltas = players.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Delta);
      IEnumerable<PhotonPlayer> recons = players.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Recon);
      // The Count guard keeps an empty team from counting as wiped out, since All is true on
      // empty; e.g. two Deltas with one death each give Recon the win.
      bool isAllDeltaDead = deltas.Count() > 0 && deltas.All(x => PlayerProperties.GetDeaths(x) > 0);
      if (isAllDeltaDead) {
        this.winnerTeam = Team.Recon;
        this.onCompleteStage.Execute(Tuple.Create(this.stageType, GameStageController.ResultStage.Results));
        return;
      }        
      bool isAllReconsDead = recons.Count() > 0 && recons.All(x => PlayerProperties.GetDeaths(x) > 0);
      if (isAllReconsDead) {
        this.winnerTeam = Team.Delta;
        this.onCompleteStage.Execute(Tuple.Create(this.stageType, GameStageController.ResultStage.Results));
        return;
      }    
      // Reached only if neither team was wiped out; a side with no playing members restarts the
      // round instead of awarding a win.
      if (deltas.Count() == 0 || recons.Count() == 0) 
        onCompleteStage.Execute(Tuple.Create(stageType, GameStageController.ResultStage.Restart));     
    }

    internal override void Stop() {
      MessageSystem.HideConstantMessage();
      base.Stop();
    }
    
    /// <summary>
    /// This handler runs on every client, so each client shows its own warnings.
    /// </summary>
    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
      base.OnPhotonPlayerPropertiesChanged(playerAndUpdatedProps);
      PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
      Hashtable changedProps = playerAndUpdatedProps[1] as Hashtable;
      // Only a positive deaths value in the changed properties counts; the cast expects that value
      // to be an int.
      if (player != null && changedProps != null && changedProps.ContainsKey(PlayerProperties.DEATHS) && (int) changedProps[PlayerProperties.DEATHS] > 0) {        
        IEnumerable<PhotonPlayer> playersAlive = PhotonNetwork.playerList.Where(PlayerProperties.IsPlaying);
        // A player with zero deaths counts as alive.
        IEnumerable<PhotonPlayer> deltasAlive = playersAlive.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Delta && PlayerProperties.GetDeaths(x) == 0);
        IEnumerable<PhotonPlayer> reconsAlive = playersAlive.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Recon && PlayerProperties.GetDeaths(x) == 0);
        // Warns when the player's team has exactly one survivor left; e.g. three Deltas, two with
        // deaths, leave one alive and show the warning.
        if (PlayerProperties.GetPlayerTeam(player) == Team.Delta && deltasAlive.Count() == 1)
          MessageSystem.AddSystemMessage(GameTexts.LAST_PROP_ALIVE, Single.NaN, UI.Messaging.MessageType.warning);
          
        if (PlayerProperties.GetPlayerTeam(player) == Team.Recon && reconsAlive.Count() == 1)
          MessageSystem.AddSystemMessage(GameTexts.LAST_HUNTER_ALIVE, Single.NaN, UI.Messaging.MessageType.warning);        
      }
    }

    /// <summary>
    /// Walks every root object of the active scene and its descendants, and returns the first
    /// Animator that declares a parameter named by the trigger, or null if there is none.
    /// </summary>
    private Animator SearchAnimator() {
      var animators = SceneManager.GetActiveScene().GetRootGameObjects()
        .DescendantsAndSelf()
        .OfComponent<Animator>()
        .Select(x => Tuple.Create(
            x, 
            x.parameters.Where(n => n.name == TRIGGER_FOR_OPEN_DOOR).FirstOrDefault()
        ));

      return animators
        .Where(x => x.Item2 != null)      
        .Select(x => x.Item1)
        .FirstOrDefault();
    }
  }
}
