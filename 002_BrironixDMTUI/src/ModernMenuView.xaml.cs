using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for ModernMenuView.xaml
    /// </summary>
    public partial class ModernMenuView : UserControl
    {
        public ModernMenuView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A right click on an import adds it to Favorites, or removes it when it is there.
        /// </summary>
        private void Import_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var import = (sender as TextBlock)?.DataContext as ImportMenuItem;
            if (import != null)
            {
                var viewModel = this.DataContext as ModernMenuViewModel;
                viewModel.AddRemoveFavorite(import);

                // Children is a plain list: the Favorites folder is told to rebind its items.
                FolderMenuItem favorites = viewModel.MenuItems.FirstOrDefault(x => x.Description == EnumHelper.Description(MenuMode.Favorites));
                if (favorites != null)
                {
                    favorites.ReloadChildren();
                }
                e.Handled = true;
            }
        }
    }
}
