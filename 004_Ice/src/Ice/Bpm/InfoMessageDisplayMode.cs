namespace Ice.Bpm
{
    using System.Linq;

    /// <summary>
    /// Specifies the mode info messages coming from BPM's should appear in
    /// (individual popups, or grid).
    /// </summary>
    /// <remarks>
    /// The ambiguity stems from the fact that an "Info Message" is a BO message
    /// type (how is the message classified . . info | warning | error | question), while
    /// an "InfoMessage" is how the (client's GUI) will handle the message when the BE pushes a message down for that purpose
    /// The names of these elements are unfortunate, and should be reconsidered to remove any consfusion the wildly
    /// differing terms can create
    /// </remarks>
    public enum InfoMessageDisplayMode
    {
        /// <summary>
        /// Each info message displayed in its own info panel (tab).
        /// Accepted (OK) as a batch (ProcessMessages action).
        /// This is the default behavior.
        /// </summary>
        Individual = 0,
        /// <summary>
        /// Opens the Info Panel to the Info Grid. Info messages are not displayed individually as they occur.
        /// User (or BPM) must do a Update... causing a refresh... and the messages are then retrieved into the grid,
        /// and classified at that time.
        /// </summary>
        Grid = 1
    }
}
