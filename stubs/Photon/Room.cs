// Stand-in for Photon PUN 1's Room: the joined room, its players, custom properties and (a
// stand-in-only view) the events kept in its cache.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public partial class Room
{
    private readonly Hashtable customProperties = new Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<CachedEvent> cachedEvents = new List<CachedEvent>();
    internal PhotonPlayer masterClient;
    internal int lastActorId;

    internal Room(int maxPlayers)
    {
        MaxPlayers = maxPlayers;
    }

    /// <summary>
    /// 0 means no limit.
    /// </summary>
    public int MaxPlayers { get; set; }

    public int PlayerCount
    {
        get { return players.Count; }
    }

    public Hashtable CustomProperties
    {
        get { return customProperties; }
    }

    /// <summary>
    /// Stand-in only: the events the room keeps for players who join later, in the order they
    /// were raised (RaiseEvent with AddToRoomCacheGlobal adds one; only RaiseEvent with
    /// RemoveFromRoomCache removes any: those of its code).
    /// </summary>
    public IReadOnlyList<CachedEvent> CachedEvents
    {
        get { return cachedEvents; }
    }

    /// <summary>
    /// Merges the given properties into the room's (a null value removes the key); every
    /// Photon.PunBehaviour then gets OnPhotonCustomRoomPropertiesChanged(changed).
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        var changed = PhotonNetwork.MergeProperties(customProperties, propertiesToSet);
        if (PhotonNetwork.room == this)
        {
            PhotonNetwork.SendToPunBehaviours(x => x.OnPhotonCustomRoomPropertiesChanged(changed));
        }
    }

    /// <summary>
    /// Stand-in only: one event of the room's cache.
    /// </summary>
    public sealed class CachedEvent
    {
        internal CachedEvent(byte code, object content)
        {
            Code = code;
            Content = content;
        }

        public byte Code { get; private set; }

        public object Content { get; private set; }
    }
}
