// Stand-in for Photon PUN 1's IPunObservable, PhotonStream (a plain queue of values) and
// PhotonHandler (whose Update here has nothing to dispatch).
using System.Collections.Generic;
using UnityEngine;

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public partial class PhotonStream
{
    private readonly bool write;
    private readonly Queue<object> data;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new Queue<object>() : new Queue<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public bool isReading
    {
        get { return !write; }
    }

    public int Count
    {
        get { return data.Count; }
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("SendNext() only works on a writing stream.");
            return;
        }
        data.Enqueue(obj);
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("ReceiveNext() only works on a reading stream.");
            return null;
        }
        return data.Count == 0 ? null : data.Dequeue();
    }

    public object PeekNext()
    {
        return data.Count == 0 ? null : data.Peek();
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}

public partial class PhotonHandler : MonoBehaviour
{
    private static PhotonHandler sp;

    /// <summary>
    /// The handler object ("PhotonMono", kept across scene loads), made when first asked for.
    /// </summary>
    public static PhotonHandler SP
    {
        get
        {
            if (sp == null)
            {
                var go = new GameObject("PhotonMono");
                sp = go.AddComponent<PhotonHandler>();
                DontDestroyOnLoad(go);
            }
            return sp;
        }
    }

    /// <summary>
    /// Dispatches incoming messages in PUN; here there are none (remote events come through
    /// PhotonNetwork.OnEventCall), so it does nothing.
    /// </summary>
    public void Update()
    {
    }
}
