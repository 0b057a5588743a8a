/// <summary>
/// The local player's account: its money.
/// </summary>
public class PlayerInfo
{
    public static PlayerInfo Instance { get; } = new PlayerInfo();

    public int money;
}
