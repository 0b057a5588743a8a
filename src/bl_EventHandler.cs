/// <summary>
/// The game's global events.
/// </summary>
public static class bl_EventHandler
{
    public delegate void RoundEndEvent();

    public static event RoundEndEvent OnRoundEnd;

    public static void OnRoundEndEvent()
    {
        OnRoundEnd?.Invoke();
    }
}
