/*
 * Holds one breadcrumb entry: an ID that the navigator uses as its lookup key, the text to show,
 * an arbitrary tag handed back when the crumb is clicked, and a flag for drawing a separator.
 */
namespace IceShell
{
    /// <summary>
    /// Represents each breadcrumb like the url
    /// </summary>
    public class BreadcrumbItem
    {
        #region Private vars
        private string _displayName;
        private object _bRTag;
        private string _id;
        /// <summary>
        /// Starts false; the navigator's add methods set it to true for every crumb appended after
        /// the first, so the first crumb keeps whatever flag it already has.
        /// </summary>
        private bool _showSeparator = false;
        #endregion

        public BreadcrumbItem(string id,
            string displayName,
            object tag)
        {
            _id = id;
            _displayName = displayName;
            _bRTag = tag;
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public object BRTag
        {
            get { return _bRTag; }
            set { _bRTag = value; }
        }

        public bool ShowSeparator
        {
            get { return _showSeparator; }
            set { _showSeparator = value; }
        }

    }

}
