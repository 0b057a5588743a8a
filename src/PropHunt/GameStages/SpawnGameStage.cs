using System.Linq;

namespace PropHunt.GameStages
{
  /// <summary>
  /// On the master, the players in the room become this round's players: Delta and Recon
  /// alternately in join order, playing, with no deaths.
  /// </summary>
  public class SpawnGameStage : GameStage
  {
    internal override void InitMasterBehavior() {
      if (PhotonNetwork.isMasterClient && PhotonNetwork.room != null) {
        PhotonNetwork.playerList.Enumerated().Each(x =>
          PlayerProperties.SetRoundPlayer(x.item, x.index % 2 == 0 ? Team.Delta : Team.Recon));
      }
      base.InitMasterBehavior();
    }
  }
}
