using System.Windows;
using System.Windows.Controls;

namespace IceShell.Apps.Search
{
    /// <summary>
    /// Shows the details of a menu item found by the search: its description, menu id, menu
    /// type, kind of form and place in the menu.
    /// </summary>
    public class MenuInfoDialog : UserControl
    {
        private readonly BaseDialog dialog = new BaseDialog();
        private readonly StackPanel details = new StackPanel { Margin = new Thickness(8) };

        public MenuInfoDialog()
        {
            dialog.Content = details;
            Content = dialog;
            Canvas.SetZIndex(this, 10000);
        }

        /// <summary>
        /// Opens the dialog for the menu item.
        /// </summary>
        public void Open(Menu menu)
        {
            details.Children.Clear();
            dialog.Title = menu.MenuDesc;
            AddLine(menu.MenuID);
            AddLine(menu.MenuType);
            AddLine(menu.GetMenuFormType().ToString());
            AddLine(menu.Path);
            dialog.Open();
        }

        private void AddLine(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                details.Children.Add(new TextBlock { Text = text, Margin = new Thickness(0, 2, 0, 2) });
            }
        }
    }
}
