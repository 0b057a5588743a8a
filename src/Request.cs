/// <summary>
/// The backend's requests.
/// </summary>
public enum Request
{
    gameEnd
}
