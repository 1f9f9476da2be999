/*
 * Keeps the ordered trail of breadcrumbs that the XAML binds to, since the control is its own
 * DataContext, and raises BreadcrumbClicked with a crumb's ID and tag when its hyperlink is
 * clicked. The add methods keep IDs unique and mark each crumb after the first to show a
 * separator. Setting CurrentLocation starts the trail, cuts it back to an ID already present, or
 * swaps the last crumb for a new one. Storyboard_OnChanged zeroes storyboard durations when
 * UIHelper.ShowMenuAnimation is false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace IceShell
{
    /// <summary>
    /// Parses out a hyperlink list to navigate definitions kind of control
    /// </summary>
    public partial class BreadcrumbNavigator : UserControl
    {
        #region Public events
        public delegate void BreadcrumbClickedHandler(object sender, string ID, object brTag);
        public event BreadcrumbClickedHandler BreadcrumbClicked;
        #endregion

        #region Private vars
        private TimeSpan _AnimationLength = TimeSpan.FromMilliseconds(500);
        #endregion
        
        public ObservableCollection<BreadcrumbItem> _brItemsList;

        public BreadcrumbNavigator()
        {
            _brItemsList = new ObservableCollection<IceShell.BreadcrumbItem>();
            // Set before InitializeComponent so that bindings created by the XAML resolve against
            // this control and its BreadcrumbsList.
            this.DataContext = this;
            InitializeComponent();
        }

        public ObservableCollection<BreadcrumbItem> BreadcrumbsList
        {
            get { return _brItemsList; }
        }

        public BreadcrumbItem CurrentLocation
        {
            get
            {
                // Last() throws InvalidOperationException when the trail is empty.
                return _brItemsList.Last();
            }
            set
            {
                // Example: with the trail A, B, C, setting B removes C and leaves A, B, keeping
                // the existing B rather than the passed item; setting a new D instead gives A, B,
                // D.
                if (_brItemsList.Count == 0)
                {
                    AddBreadcrumb(value);
                }
                else if (GetBreadCrumb(value.ID) != null)
                {
                    var obj = GetBreadCrumb(value.ID);
                    int indexOfNew = _brItemsList.IndexOf(obj);
                    // Removes from the end down to just after the match, so the indices still to
                    // be visited are not shifted.
                    for (int i = _brItemsList.Count - 1; i > indexOfNew; i--)
                    {
                        _brItemsList.RemoveAt(i);
                    }
                }
                else
                {
                    RemoveBreadcrumb(_brItemsList.Last());
                    AddBreadcrumb(value);
                }
            }
        }

        private BreadcrumbItem GetBreadCrumb(string id)
        {
            // SingleOrDefault would throw if two crumbs shared an ID; the add methods keep IDs
            // unique, so this returns the crumb or null.
            return _brItemsList.Where(b => b.ID == id).SingleOrDefault();
        }

        public void AddBreadcrumb(BreadcrumbItem brItem)
        {
            // An item already in the list, or a different item with an existing ID, is skipped.
            if (_brItemsList.Contains(brItem) || _brItemsList.Any(b => b.ID == brItem.ID))
                return;
            
            // Each crumb after the first shows a separator.
            if (BreadcrumbsList.Count > 0)
            {
                brItem.ShowSeparator = true;
            }

            BreadcrumbsList.Add(brItem);
        }

        public void AddBreadcrumb(string id, string display, object tag)
        {
            if (GetBreadCrumb(id) != null)
                return;

            BreadcrumbItem brItem = new BreadcrumbItem(id, display, tag);

            if (BreadcrumbsList.Count > 0)
            {
                brItem.ShowSeparator = true;
            }
            
            BreadcrumbsList.Add(brItem);
        }

        public void RemoveBreadcrumb(string id)
        {
            // An unknown ID gives null, which the overload below ignores.
            BreadcrumbItem dlItem = _brItemsList.Where(b => b.ID == id).SingleOrDefault();
            RemoveBreadcrumb(dlItem);
        }

        public void RemoveBreadcrumb(BreadcrumbItem brItem)
        {
            if (brItem != null)
            {
                BreadcrumbsList.Remove(brItem);
            }
        }

        public void Clear()
        {
            BreadcrumbsList.Clear();
        }

        #region Breadcrumb clicked events        
        
        private void lnkBreadcrumb_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink lnk = sender as Hyperlink;
            // The clicked hyperlink's Tag is compared with each crumb ID, so the Tag must hold the
            // ID string; when nothing matches, no event is raised.
            BreadcrumbItem brItem = _brItemsList.Where(b => b.ID.Equals(lnk.Tag)).SingleOrDefault();
            if (BreadcrumbClicked != null && brItem != null)
            {
                BreadcrumbClicked(this, brItem.ID, brItem.BRTag);
            }
        }

        #endregion

        private void tbBreadcrumb_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Storyboard_OnChanged(object sender, EventArgs e)
        {
            if (UIHelper.ShowMenuAnimation)
            { 
                //nothing to do
            }
            else
            {
                if (sender is Storyboard)
                {
                    var sb = (Storyboard)sender;
                    // Setting Duration on the timelines of a sealed or frozen storyboard would
                    // throw, so such storyboards play as they are.
                    if (sb.IsSealed || sb.IsFrozen)
                        return;

                    // With animations off, each child timeline gets a zero duration, so the
                    // storyboard ends at once.
                    foreach (Timeline tline in sb.Children)
                    {
                        if (tline.Duration != TimeSpan.FromMilliseconds(0D))
                            tline.Duration = TimeSpan.FromMilliseconds(0D);
                    }
                }
            }
        }
    }
}
