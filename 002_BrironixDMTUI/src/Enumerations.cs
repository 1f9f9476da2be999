/*
 * Enumerations for import and load run states, for menu sections whose Description attributes
 * carry display text, and for two serialized formats.
 */
namespace Brironix.DMT.UI
{
    using System.ComponentModel;

    internal enum ImportStatus
    {
        NotRunning,
        Running,
        Paused
    }

    public enum LoadStatus
    {
        NotRunning,
        Running
    }

    public enum MenuMode
    {
        [Description("Management")]
        Management,
        [Description("Migration")]
        Migration,
        /// <summary>
        /// The Description text differs from the member name here and on Extension, so readers of
        /// the attribute get Historical and Extensions.
        /// </summary>
        [Description("Historical")]
        Historic,
        [Description("Extensions")]
        Extension,
        [Description("PlayBooks")]
        PlayBooks,
        [Description("PlayLists")]
        PlayLists,
        [Description("Favorites")]
        Favorites
    }

    public enum SerializedFormat
    {
        Binary,
        Document
    }
}
