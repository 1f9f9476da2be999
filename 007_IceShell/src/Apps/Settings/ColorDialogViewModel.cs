/*
 * Holds the selection state for the color settings dialog: a list of color items, a parallel list
 * of ten tooltip strings, and one shared index into both. Setting CurrentColorIndex moves
 * CurrentColorItem and CurrentColorToolTip together, while replacing ColorItems re-reads the item
 * at the current index. The constructor starts with a single item at index 0, so callers must
 * replace ColorItems with a list covering every index they will select before moving the index
 * past 0.
 */
using System.Collections.ObjectModel;
using IceShell.Apps.Controls;
using static IceShell.Resources.Strings;

namespace IceShell.Apps.Settings
{
    /// <summary>
    /// View model <see cref="ColorSettingsDialog"/>.
    /// </summary>
    internal class ColorDialogViewModel : NotifyPropertyChangedBase
    {
        #region Fields

        /// <summary>
        /// Replaced as a whole through ColorItems. Its positions line up with _colorToolTips, so
        /// index 5 names both the sixth color item and the MainBgColor tooltip.
        /// </summary>
        private ObservableCollection<ColorItem> _colorItems;
        private ObservableCollection<string> _colorToolTips;
        private string _currentColorToolTip;
        /// <summary>
        /// This is the shared index into both lists, and nothing here range-checks it: a value
        /// outside either list throws when the CurrentColorIndex setter indexes with it.
        /// </summary>
        private int _colorIndex;
        private ColorItem _currentColorItem;
        private string _title;
        private string _tileColorGroupTitle;

        #endregion Fields

        public ColorDialogViewModel()
        {
            _colorIndex = 0;
            _colorItems = new ObservableCollection<ColorItem>()
            {
                new ColorItem("FaveColor1", false)
            };

            //plug in the default selection
            _currentColorItem = ColorItems[_colorIndex];

            //populate color tooltips
            _colorToolTips = new ObservableCollection<string>()
            {
                MainTileColor,
                TileColor1,
                TileColor2,
                TileColor3,
                TileColor4,
                MainBgColor,
                TreeContentBgColor,
                IconToolTipBgColor,
                ListViewBgColor,
                ShellbarBgColor
            };
        }
        public ObservableCollection<ColorItem> ColorItems
        {
            get
            {
                return _colorItems;
            }
            set
            {
                RaiseAndSetIfChanged(ref _colorItems, value);

                //plug in the default selection
                CurrentColorItem = ColorItems[_colorIndex];
            }
        }

        /// <summary>
        /// These tooltips always have the color string they represent and can be set inside the VM instead of a custom iconheader
        /// </summary>
        public ObservableCollection<string> ColorToolTips
        {
            get
            {
                return _colorToolTips;
            }
            set
            {
                RaiseAndSetIfChanged(ref _colorToolTips, value);
            }
        }
        public string CurrentColorToolTip
        {
            get
            {
                return _currentColorToolTip;
            }
            set
            {
                RaiseAndSetIfChanged(ref _currentColorToolTip, value);
            }
        }
        public int CurrentColorIndex
        {
            get
            {
                return _colorIndex;
            }
            set
            {
                RaiseAndSetIfChanged(ref _colorIndex, value);
                // This reads _colorIndex after the set, so the item and the tooltip follow the new
                // index. For example, index 5 selects ColorItems[5] and the MainBgColor tooltip.
                CurrentColorItem = ColorItems[_colorIndex];

                CurrentColorToolTip = ColorToolTips[_colorIndex];
            }
        }

        public ColorItem CurrentColorItem
        {
            get
            {
                return _currentColorItem;
            }
            set
            {
                RaiseAndSetIfChanged(ref _currentColorItem, value);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                RaiseAndSetIfChanged(ref _title, value);
            }
        }

        public string TileColorGroupTitle
        {
            get
            {
                return _tileColorGroupTitle;
            }
            set
            {
                RaiseAndSetIfChanged(ref _tileColorGroupTitle, value);
            }
        }
    }
}
