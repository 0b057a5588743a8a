// Stand-in for Photon PUN 1's Photon.MonoBehaviour (photonView) and Photon.PunBehaviour (the
// callbacks PhotonNetwork gives to every one of them in the scene).
using ExitGames.Client.Photon;

namespace Photon
{
    public partial class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }

    public partial class PunBehaviour : MonoBehaviour
    {
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
        }

        /// <summary>
        /// playerAndUpdatedProps is { PhotonPlayer player, Hashtable changedProps }.
        /// </summary>
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
        }
    }
}
