// Stand-in for Photon PUN 1's PhotonPlayer: a player of the room, the local one or a stood-in
// remote one, with its custom properties.
using ExitGames.Client.Photon;

public partial class PhotonPlayer
{
    private readonly Hashtable customProperties = new Hashtable();

    public PhotonPlayer(int actorID, string name)
    {
        ID = actorID;
        NickName = name;
    }

    /// <summary>
    /// The actor number in the room: 1, 2, 3... in join order; -1 outside a room.
    /// </summary>
    public int ID { get; internal set; }

    public string NickName { get; set; }

    public Hashtable CustomProperties
    {
        get { return customProperties; }
    }

    /// <summary>
    /// Merges the given properties into this player's (a null value removes the key); inside the
    /// room every Photon.PunBehaviour then gets OnPhotonPlayerPropertiesChanged({player, changed}).
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        var changed = PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
        var room = PhotonNetwork.room;
        if (room != null && room.players.Contains(this))
        {
            var playerAndUpdatedProps = new object[] { this, changed };
            PhotonNetwork.SendToPunBehaviours(x => x.OnPhotonPlayerPropertiesChanged(playerAndUpdatedProps));
        }
    }
}
