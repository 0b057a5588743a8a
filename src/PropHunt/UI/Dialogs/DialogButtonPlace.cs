namespace PropHunt.UI.Dialogs
{
    /// <summary>
    /// Where a Dialog puts a button.
    /// </summary>
    public enum DialogButtonPlace
    {
        left,
        center,
        right
    }
}
