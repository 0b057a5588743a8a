// Stand-in for Photon PUN 1's IPunObservable, PhotonStream and PhotonHandler (whose Update here
// has nothing to dispatch).
using UnityEngine;

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>
/// The type of OnPhotonSerializeView's stream; nothing calls that method here (PhotonHandler
/// serializes no views), so it has no members.
/// </summary>
public partial class PhotonStream
{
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
