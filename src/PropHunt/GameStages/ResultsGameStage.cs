/*
 * Shows the room results and raises the round-end event; then, once the elapsed time (duration
 * minus the remaining value) exceeds matchResults, it shows the personal results.
 */
using System;
using UniRx;
using UnityEngine;


namespace PropHunt.GameStages 
{
  public class ResultsGameStage : GameStage
  {
    private int timeMatchResults;

    protected override void Awake() {
      base.Awake();
      this.timeMatchResults = Globals.gameConfig.matchResults;
    }

    internal override void Run(double timeStart, double duration) {
      base.Run(timeStart, duration);                  
      this.ShowRoomResults();
      bl_EventHandler.OnRoundEndEvent();

      if (this.timeStage != null) {        
        // E.g. with a duration of 20 and matchResults of 10, a remaining value of 9 gives 11
        // seconds elapsed, which is greater than 10, so personal results show once.
        this.timeStage
          .Where(_ => PhotonNetwork.room != null)
          .Select(x => duration - x)
          .Where(x => x > this.timeMatchResults)
          .Take(1)
          .Subscribe(_ => this.ShowPersonalResults())            
          .AddTo(this.disposable);
      }
    }

    private void ShowRoomResults() {      
      gameUI.SetFinalText(RoundStyle.Rounds, bl_GameManager.WonTeam, false);
      bl_UCrosshair.Instance.Show(false);      
    }

    private void ShowPersonalResults() {      
      this.gameUI.ShowResults();      
    }
  }
}
