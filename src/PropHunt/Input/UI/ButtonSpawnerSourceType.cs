namespace PropHunt.Input.UI
{
    /// <summary>
    /// What makes a ButtonSpawner show its button: a joystick pointing at it or a held button.
    /// </summary>
    public enum ButtonSpawnerSourceType
    {
        joystick,
        button
    }
}
