/// <summary>
/// Base of the game's networked behaviours.
/// </summary>
public class bl_PhotonHelper : Photon.PunBehaviour
{
    public bool isMine => photonView != null && photonView.isMine;

    public GameMode GetGameMode => GameMode.PropHunt;

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }
}
