// Stand-in for Photon PUN 1's PhotonNetwork: one local client; the server and the other players
// are stood in (the host adds remote players and delivers their events through OnEventCall).
using System;
using System.Collections;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static partial class PhotonNetwork
{
    /// <summary>
    /// The form of OnEventCall's handlers: an event raised by another client.
    /// </summary>
    public delegate void EventCallback(byte eventCode, object content, int senderId);

    /// <summary>
    /// Handlers of the events other clients raise. Nothing raised locally comes back here; the
    /// host calls OnEventCall(code, content, senderId) to deliver a remote client's event.
    /// </summary>
    public static EventCallback OnEventCall;

    private static bool isConnected;
    private static Room currentRoom;
    private static PhotonPlayer localPlayer = new PhotonPlayer(-1, "");

    static PhotonNetwork()
    {
        isMessageQueueRunning = true;
        Engine.onReset += ResetState;
    }

    public static bool connected
    {
        get { return isConnected; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    /// <summary>
    /// The local player; its ID is -1 outside a room.
    /// </summary>
    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    /// <summary>
    /// The players of the room in join order (the local one included); empty outside a room.
    /// </summary>
    public static PhotonPlayer[] playerList
    {
        get { return currentRoom == null ? new PhotonPlayer[0] : currentRoom.players.ToArray(); }
    }

    public static PhotonPlayer masterClient
    {
        get { return currentRoom == null ? null : currentRoom.masterClient; }
    }

    public static bool isMasterClient
    {
        get { return currentRoom != null && currentRoom.masterClient == localPlayer; }
    }

    /// <summary>
    /// The server's clock: here the engine's Time.time.
    /// </summary>
    public static double time
    {
        get { return Time.time; }
    }

    public static bool isMessageQueueRunning { get; set; }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        isConnected = true;
        return true;
    }

    /// <summary>
    /// Creates the room and joins it at once: the local player gets ID 1 and is its master client.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        roomOptions = roomOptions ?? new RoomOptions();
        currentRoom = new Room(roomOptions.MaxPlayers);
        if (roomOptions.CustomRoomProperties != null)
        {
            MergeProperties(currentRoom.CustomProperties, roomOptions.CustomRoomProperties);
        }
        localPlayer.ID = ++currentRoom.lastActorId;
        currentRoom.players.Add(localPlayer);
        currentRoom.masterClient = localPlayer;
        return true;
    }

    /// <summary>
    /// Leaves the room: room becomes null, the local player stays connected.
    /// </summary>
    public static bool LeaveRoom()
    {
        currentRoom = null;
        localPlayer.ID = -1;
        return true;
    }

    /// <summary>
    /// Makes another player of the room its master client. Here the host may call it too, in the
    /// server's place.
    /// </summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (currentRoom == null || masterClientPlayer == null || !currentRoom.players.Contains(masterClientPlayer))
        {
            return false;
        }
        currentRoom.masterClient = masterClientPlayer;
        return true;
    }

    /// <summary>
    /// Sends an event to the other clients (nothing comes back locally) and keeps it in or
    /// removes it from the room's cache as options.CachingOption says.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        var caching = options == null ? EventCaching.DoNotCache : options.CachingOption;
        var cache = currentRoom.cachedEvents;
        switch (caching)
        {
            case EventCaching.AddToRoomCacheGlobal:
                cache.Add(new Room.CachedEvent(eventCode, eventContent));
                break;
            case EventCaching.RemoveFromRoomCache:
                cache.RemoveAll(x => x.Code == eventCode);
                break;
        }
        return true;
    }

    public static bool SendOutgoingCommands()
    {
        return true;
    }

    /// <summary>
    /// Stand-in only: another player joins the room (next ID, last in playerList); every
    /// Photon.PunBehaviour then gets OnPhotonPlayerConnected.
    /// </summary>
    public static PhotonPlayer AddRemotePlayer(string nickName)
    {
        var newPlayer = new PhotonPlayer(++currentRoom.lastActorId, nickName);
        currentRoom.players.Add(newPlayer);
        SendToPunBehaviours(x => x.OnPhotonPlayerConnected(newPlayer));
        return newPlayer;
    }

    /// <summary>
    /// Merges properties as the server does (a null value removes the key) and gives a copy of
    /// what was set, for the change callbacks.
    /// </summary>
    internal static Hashtable MergeProperties(Hashtable target, IDictionary propertiesToSet)
    {
        var changed = new Hashtable();
        foreach (DictionaryEntry entry in propertiesToSet)
        {
            changed[entry.Key] = entry.Value;
        }
        foreach (var pair in changed)
        {
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
        return changed;
    }

    /// <summary>
    /// Gives a Photon callback to every Photon.PunBehaviour of the scene.
    /// </summary>
    internal static void SendToPunBehaviours(Action<Photon.PunBehaviour> callback)
    {
        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            callback(behaviour);
        }
    }

    private static void ResetState()
    {
        isConnected = false;
        currentRoom = null;
        localPlayer = new PhotonPlayer(-1, "");
        isMessageQueueRunning = true;
        OnEventCall = null;
    }
}

public partial class RoomOptions
{
    public byte MaxPlayers;

    public Hashtable CustomRoomProperties;
}

public partial class TypedLobby
{
}

public partial class RaiseEventOptions
{
    public EventCaching CachingOption;
}

public enum EventCaching : byte
{
    DoNotCache = 0,
    AddToRoomCacheGlobal = 5,
    RemoveFromRoomCache = 6
}
