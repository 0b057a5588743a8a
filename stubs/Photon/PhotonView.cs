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

    public int viewID { get; set; }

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

    public static PhotonView Get(GameObject gameObj)
    {
        return gameObj.GetComponent<PhotonView>();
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
    /// Calls a [PunRPC] method on every client the target names. Here only this client runs: for
    /// All, AllBuffered, AllViaServer, AllBufferedViaServer, and MasterClient when it is the
    /// master, the method of that name runs at once on each component of this GameObject that
    /// has one (a last PhotonMessageInfo parameter gets the call's info); Others runs nothing.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!RunsHere(target))
        {
            return;
        }
        var args = parameters ?? new object[0];
        var info = new PhotonMessageInfo(PhotonNetwork.player, (int)(PhotonNetwork.time * 1000), this);
        var found = false;
        foreach (var behaviour in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            var method = FindRpc(behaviour.GetType(), methodName, args);
            if (method == null)
            {
                continue;
            }
            found = true;
            var call = method.GetParameters().Length == args.Length ? args : args.Concat(new object[] { info }).ToArray();
            try
            {
                method.Invoke(behaviour, call);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName
                           + "\" marked with the [PunRPC] attribute that takes these arguments.");
        }
    }

    private static bool RunsHere(PhotonTargets target)
    {
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                return true;
            case PhotonTargets.MasterClient:
                return PhotonNetwork.isMasterClient;
            default:
                return false;
        }
    }

    /// <summary>
    /// The [PunRPC] method of that name, public or private, through the class hierarchy, whose
    /// parameters take the arguments (and maybe a last PhotonMessageInfo).
    /// </summary>
    private static MethodInfo FindRpc(Type type, string methodName, object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (var method in t.GetMethods(flags))
            {
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), false) && Takes(method, args))
                {
                    return method;
                }
            }
        }
        return null;
    }

    private static bool Takes(MethodInfo method, object[] args)
    {
        var ps = method.GetParameters();
        var withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != args.Length && !withInfo)
        {
            return false;
        }
        for (var i = 0; i < args.Length; i++)
        {
            var type = ps[i].ParameterType;
            if (args[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(args[i]))
            {
                return false;
            }
        }
        return true;
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public struct PhotonMessageInfo
{
    private readonly int timeInt;
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, int timestamp, PhotonView view)
    {
        sender = player;
        timeInt = timestamp;
        photonView = view;
    }

    /// <summary>
    /// When the message was sent, in seconds of PhotonNetwork.time.
    /// </summary>
    public double timestamp
    {
        get { return timeInt / 1000.0; }
    }
}
