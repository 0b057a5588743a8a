/*
 * Shows the round-end screen with no winning team, hides the crosshair and raises the round-end
 * event; the master client marks the room as restarting on Run and clears the mark on Complete.
 */
using Photon;
using PropHunt.UI.Messaging;
using UnityEngine;


namespace PropHunt.GameStages 
{
  public class RestartGameStage : GameStage
  {
    internal override void Run(double timeStart, double duration) {
      base.Run(timeStart, duration);

      this.gameUI.ShowMenu(false);
      this.gameUI.SetFinalText(RoundStyle.Rounds, Team.None, true);
      bl_UCrosshair.Instance.Show(false);  
      bl_EventHandler.OnRoundEndEvent(); 
      if (PhotonNetwork.isMasterClient)
        RoomProperties.SetRestarting(PhotonNetwork.room, true);
    }

    internal override void Complete()
    {
      base.Complete();
      if (PhotonNetwork.isMasterClient)
        RoomProperties.SetRestarting(PhotonNetwork.room, false);
    }
    internal override void Stop() {
      MessageSystem.HideConstantMessage();
      base.Stop();
    }
  }
}
