using System;
using ExitGames.Client.Photon;
using PropHunt.UI.Messaging;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts from a clean engine, network and message list.
/// </summary>
public abstract class EngineTest
{
    protected EngineTest()
    {
        Engine.Reset();
        Debug.printLogs = false;
        MessageSystem.messages.Clear();
        MessageSystem.constantMessage = null;
    }

    /// <summary>
    /// Connects, creates a room with the given properties as master and adds remote players.
    /// </summary>
    protected static PhotonPlayer[] JoinRoom(Hashtable roomProps, params string[] remotes)
    {
        PhotonNetwork.ConnectUsingSettings("1.0");
        PhotonNetwork.CreateRoom("room", new RoomOptions { MaxPlayers = 10, CustomRoomProperties = roomProps ?? new Hashtable() }, null);
        Array.ForEach(remotes, x => PhotonNetwork.AddRemotePlayer(x));
        return PhotonNetwork.playerList;
    }

    protected static T Make<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }
}
