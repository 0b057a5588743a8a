/*
 * Runs the hiding phase: on Run, playing Recons get a constant wait message, playing Deltas get a
 * 15-second prop notice, and everyone else joins as a spectator. Stop hides the constant message.
 * From InitMasterBehavior on, the master client checks the teams every timeCheckPlayers seconds
 * and completes the stage as GameplayGameStage does: Results with a winner when a team is wiped
 * out, or Restart when a team has no playing members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon;
using PropHunt.UI.Messaging;
using UniRx;
using UnityEngine;


namespace PropHunt.GameStages 
{
  public class HidingGameStage : GameStage, IGetWinnerTeam
  {    
    private Team winnerTeam;
    private double timeCheckPlayers = 1;
    public Team WinnerTeam => winnerTeam;

    internal override void Run(double timeStart, double duration) {
      base.Run(timeStart, duration);   

      // A playing client on any other team gets no message here.
      if (PlayerProperties.IsPlaying(PhotonNetwork.player)) {
        switch (PlayerProperties.GetPlayerTeam(PhotonNetwork.player)) {    
          case Team.Recon:
            MessageSystem.SetConstantMessage(GameTexts.WAIT_FOR_PROPS_TO_HIDE);
            break;

          case Team.Delta:
            // The 15 is passed as the message duration, where other calls pass NaN.
            MessageSystem.AddSystemMessage(GameTexts.YOU_PROP, 15, UI.Messaging.MessageType.Default);
            break;                
        }
      } else {
        gameManager.GetComponent<bl_RoomMenu>().JoinSpectator();
        MessageSystem.SetConstantMessage(GameTexts.WAIT_FOR_A_GAME_TO_START);
      }      
    }

    internal override void Stop() {
      MessageSystem.HideConstantMessage();
      base.Stop();
    }

    internal override void InitMasterBehavior() {
      base.InitMasterBehavior();
      // Runs on a timer that ignores time scale; it acts only while this client is master and
      // stops once the object is deactivated.
      Observable
        .Timer(TimeSpan.FromSeconds(this.timeCheckPlayers), TimeSpan.FromSeconds(this.timeCheckPlayers), Scheduler.MainThreadIgnoreTimeScale)
        .Where(_ => PhotonNetwork.isMasterClient)
        .TakeWhile(_ => this.gameObject.activeSelf)
        .Subscribe(_ => this.CheckPlayers())
        .AddTo(this.disposable);
    }

    private void CheckPlayers() {
      IEnumerable<PhotonPlayer> players = PhotonNetwork.playerList.Where(PlayerProperties.IsPlaying);
      IEnumerable<PhotonPlayer> deltas = players.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Delta);
      IEnumerable<PhotonPlayer> recons = players.Where(x => PlayerProperties.GetPlayerTeam(x) == Team.Recon);
      // The Count guard keeps an empty team from counting as dead, since All is true on empty.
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
      // No playing members on one side ends the stage with Restart instead of a winner.
      if (deltas.Count() == 0 || recons.Count() == 0) 
        onCompleteStage.Execute(Tuple.Create(stageType, GameStageController.ResultStage.Restart));     
    }
  }
}
