// Stand-in for Photon PUN 1's PhotonView (owner, isMine, RPC), PunRPC, PhotonTargets and
// PhotonMessageInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public partial class PhotonView : Photon.MonoBehaviour
{
    public List<Component> ObservedComponents = new List<Component>();

    /// <summary>
    /// The ID of the owning player; 0 for a scene view that no one owns (the master acts for it).
    /// </summary>
    public int ownerId { get; set; }

    /// <summary>
    /// The owning player; a view with no owner set acts as owned by the master client.
    /// </summary>
    public PhotonPlayer owner
    {
        get
        {
            if (ownerId == 0)
            {
                return PhotonNetwork.masterClient;
            }
            if (PhotonNetwork.player.ID == ownerId)
            {
                return PhotonNetwork.player;
            }
            return PhotonNetwork.playerList.FirstOrDefault(x => x.ID == ownerId);
        }
    }

    public bool isMine
    {
        get
        {
            var player = owner;
            return player != null && player == PhotonNetwork.player;
        }
    }

    public static PhotonView Get(Component component)
    {
        return component.GetComponent<PhotonView>();
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        TransferOwnership(newOwner == null ? 0 : newOwner.ID);
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
    }

    /// <summary>
    /// Calls a [PunRPC] method on every client (both targets name all of them). Here only this
    /// client runs: the method of that name runs at once on each component of this GameObject
    /// that has one.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        var found = false;
        foreach (var behaviour in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            var method = FindRpc(behaviour.GetType(), methodName);
            if (method == null)
            {
                continue;
            }
            found = true;
            try
            {
                method.Invoke(behaviour, parameters);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView of " + name + " has no method \"" + methodName
                           + "\" marked with the [PunRPC] attribute.");
        }
    }

    /// <summary>
    /// The [PunRPC] method of that name, public or private, through the class hierarchy (no RPC
    /// name of the game is overloaded).
    /// </summary>
    private static MethodInfo FindRpc(Type type, string methodName)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (var method in t.GetMethods(flags))
            {
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), false))
                {
                    return method;
                }
            }
        }
        return null;
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    AllViaServer
}

/// <summary>
/// The type of OnPhotonSerializeView's info; nothing calls that method here, so it has no members.
/// </summary>
public struct PhotonMessageInfo
{
}
