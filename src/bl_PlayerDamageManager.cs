/// <summary>
/// A player's health on the network.
/// </summary>
public class bl_PlayerDamageManager : bl_PhotonHelper
{
    /// <summary>
    /// The player has taken damage this round.
    /// </summary>
    public bool isDamaged;
}
