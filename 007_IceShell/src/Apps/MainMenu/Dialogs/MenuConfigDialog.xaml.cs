/*
 * Lets the user pick a menu tree zoom level from a fixed list, previewing each choice live on a
 * TreeNavigator and writing it to the session only on save. The list is built and the session's
 * current level is marked before InitializeComponent, so the bindings find them. Open supplies the
 * navigator, and closing without saving the chosen level puts the session's level back on the
 * navigator. Level buttons, the default panel and taps on it all go through one selection path
 * that moves the Selected flag.
 */
using IceShell.Apps.MainMenu.TreeView;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;

namespace IceShell.Apps.MainMenu.Dialogs
{
    /// <summary>
    /// Interaction logic for MenuConfigDialog.xaml
    /// </summary>
    public partial class MenuConfigDialog : UserControl
    {
        public const double SystemDefaultZoomLevel = 1.0;
        private ObservableCollection<ZoomLevel> _zoomLevelsCollection;
        private TreeNavigator _treeNavigator;
        private ZoomLevel _selectedLevel;

        public MenuConfigDialog()
        {
            // The control is its own data context, so the XAML binds to the text properties and
            // ZoomLevelsCollection.
            this.DataContext = this; // allow binding to work

            _initLevels();

            //unit test tool throws exception if inititialize is done first - but needs binding
            InitializeComponent();

            // dialog is a named element from the XAML, so these handlers can attach only after
            // InitializeComponent.
            dialog.DialogClosed += new System.EventHandler(dialog_DialogClosed);
            dialog.Tap += new InputEventHandler(MenuConfigDialog_Tap);
        }

        void dialog_DialogClosed(object sender, System.EventArgs e)
        {
            //if we aren't saving then reset back to what it was on Open
            if (_selectedLevel != null && (BaseApp.SessionMgr.MenuTreeZoomLevel != _selectedLevel.ZoomValue) && _treeNavigator != null)
            {
                _treeNavigator.GotoZoomState(BaseApp.SessionMgr.MenuTreeZoomLevel);
            }
        }

        public string SelectZoomLevelText
        {
            get { return IceShell.Resources.Strings.App_MenuConfigDlg_SelectZoomLevel; }
        }
        public string SystemDefaultText
        {
            get { return IceShell.Resources.Strings.App_MenuConfigDlg_SystemDefault; }
        }
        public string MainMenuConfig
        {
            get { return IceShell.Resources.Strings.App_MenuConfigDlg_MainMenuConfig; }
        }

        public ObservableCollection<ZoomLevel> ZoomLevelsCollection
        {
            get { return this._zoomLevelsCollection; }
        }
        public void Open(TreeNavigator treeNav)
        {
            _treeNavigator = treeNav;
            dialog.Open();
        }

        private void _initLevels()
        {
            _zoomLevelsCollection = new ObservableCollection<ZoomLevel>();
            _zoomLevelsCollection.Add(new ZoomLevel(0.8));
            _zoomLevelsCollection.Add(new ZoomLevel(SystemDefaultZoomLevel));
            _zoomLevelsCollection.Add(new ZoomLevel(1.2));
            _zoomLevelsCollection.Add(new ZoomLevel(1.4));
            _zoomLevelsCollection.Add(new ZoomLevel(1.6));
            _zoomLevelsCollection.Add(new ZoomLevel(1.8));
            _zoomLevelsCollection.Add(new ZoomLevel(2.0));

            // If the session level is not in the list, e.g. 1.1, no level is marked and
            // _selectedLevel stays null.
            ZoomLevel level = _zoomLevelsCollection.Where(m => m.ZoomValue == BaseApp.SessionMgr.MenuTreeZoomLevel).SingleOrDefault();
            if (level != null)
            {
                _selectedLevel = level;
                _selectedLevel.Selected = true;
            }
        }

        private void ImageSave_ButtonClick(object sender, System.Windows.Input.InputEventArgs e)
        {
            //only window that saves anything right now is zoom level
            if (_selectedLevel != null)
            {
                BaseApp.SessionMgr.MenuTreeZoomLevel = _selectedLevel.ZoomValue;
            }

            //saves settings - prevent user from doing it again.
            ImageSave.Enabled = false;

            dialog.Close();
        }

        //selected a level in our xaml so use it!
        private void ImageButton_ButtonClick(object sender, System.Windows.Input.InputEventArgs e)
        {
            ImageButton imgBtn = sender as ImageButton;
            if (imgBtn != null)
            {
                // The button's Tag is unboxed as an int and matched against ZoomLevel.ID.
                int id = (int)imgBtn.Tag;

                //binding data in xaml should keep them in sync.
                ZoomLevel level = _zoomLevelsCollection
                    .Where(m => m.ID == id)
                    .SingleOrDefault(); //either returns null or the level we were looking for.

                _selectItem(level);
            }
        }

        private void _selectItem(ZoomLevel levelToSelect)
        {
            // Any selection enables Save, even picking the level that is already selected.
            ImageSave.Enabled = true;

            // The old flag is cleared first, so at most one level is marked at a time.
            if (_selectedLevel != null)
            {
                _selectedLevel.Selected = false;
            }

            _selectedLevel = levelToSelect;
            _selectedLevel.Selected = true;

            // live select zoom level
            if (_treeNavigator != null)
            {
                _treeNavigator.GotoZoomState(_selectedLevel.ZoomValue);
            }
        }

        private void StackPanel_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            setDefaultZoom(e);
        }

        private void setDefaultZoom(InputEventArgs e)
        {
            // Finds the entry whose value is 1.0.
            ZoomLevel level = _zoomLevelsCollection.Where(m => m.ZoomValue == SystemDefaultZoomLevel).SingleOrDefault();
            if (level != null)
            {
                _selectItem(level);
            }
            // Marking the event handled keeps it from going any further.
            e.Handled = true;
        }

        private void MenuConfigDialog_Tap(object sender, InputEventArgs e)
        {
            object obj;
            // The Tap handler covers the whole control and acts only when the hovered StackPanel
            // is DefaultZoomStack, giving taps the same default reset as a mouse-up.
            if (UIHelper.FindHoveredControl<StackPanel>(this, e, out obj) == DefaultZoomStack)
            {
                setDefaultZoom(e);
            }
        }
    }
}
