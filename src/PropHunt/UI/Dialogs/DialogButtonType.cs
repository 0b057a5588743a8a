namespace PropHunt.UI.Dialogs
{
    /// <summary>
    /// The buttons a Dialog holds.
    /// </summary>
    public enum DialogButtonType
    {
        ok,
        cancel,
        close
    }
}
