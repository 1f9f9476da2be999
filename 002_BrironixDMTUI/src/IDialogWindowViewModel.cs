namespace Brironix.DMT.UI
{
    /// <summary>
    /// Marks a view model shown as a fixed-size dialog window (no resizing, not in the task bar).
    /// </summary>
    public interface IDialogWindowViewModel
    {
    }
}
