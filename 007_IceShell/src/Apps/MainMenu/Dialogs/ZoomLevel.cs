namespace IceShell.Apps.MainMenu.Dialogs
{

    /// <summary>
    /// ZoomLevel
    /// </summary>
    public class ZoomLevel : NotifyPropertyChangedBase
    {
        #region Members
        /// <summary>
        /// hold id sequence.
        /// </summary>
        private static int idIndex = 0;
        /// <summary>
        /// hold zoom value.
        /// </summary>
        private double _zoomValue;
        /// <summary>
        /// zoom selected or not.
        /// </summary>
        private bool _selected;
        /// <summary>
        /// hold id value.
        /// </summary>
        private int _id;
        /// <summary>
        /// hold tool tip value.
        /// </summary>
        private string _toolTip;
        #endregion Members
        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomLevel"/> class.
        /// </summary>
        /// <param name="scaleValue">scale value</param>
        /// <param name="isSelected">is selected</param>
        public ZoomLevel(double scaleValue, bool isSelected = false)
        {
            // The zoom value has no setter and is fixed for the lifetime of the instance.
            _zoomValue = scaleValue;
            _selected = isSelected;
            // The ID comes from a static counter shared by every instance and never reset, so IDs
            // keep rising across dialogs, for example 0, 1, 2 for the first three levels created.
            // The counter is not thread safe.
            _id = idIndex;
            idIndex++;

            // The tooltip uses the current culture's number format, so 1.5 gives "Scaled to: 1.5".
            this.TooltipValue = "Scaled to: " + this.ZoomValue;
        }

        #region Properties
        /// <summary>
        /// Gets ID.
        /// </summary>
        public int ID
        {
            get
            {
                return this._id;
            }
        }

        /// <summary>
        /// Gets ZoomValue.
        /// </summary>
        public double ZoomValue
        {
            get
            {
                return this._zoomValue;
            }
        }

        /// <summary>
        /// Gets or sets value indicating selected or not.
        /// </summary>
        public bool Selected
        {
            get
            {
                return this._selected;
            }
            set
            {
                RaiseAndSetIfChanged(ref _selected, value, "Selected");
            }
        }

        /// <summary>
        /// Gets or sets tool tip value.
        /// </summary>
        public string TooltipValue
        {
            get
            {
                return this._toolTip;
            }
            set
            {
                RaiseAndSetIfChanged(ref _toolTip, value, "TooltipValue");
            }
        }
        #endregion Properties
    }
}
