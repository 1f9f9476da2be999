// Stand-in for Infragistics' XamComboEditor (Infragistics.Controls.Editors), built on the plain
// WPF ComboBox: ItemsSource, DisplayMemberPath, SelectedItem/SelectedIndex, IsEditable and
// SelectionChanged come from ComboBox; AutoComplete, DropDownOpening and the wrapped Items are
// what the shell adds to it.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// A combo box whose Items are <see cref="ComboEditorItem"/> wrappers around the bound data.
    /// </summary>
    public class XamComboEditor : ComboBox
    {
        public static readonly DependencyProperty AutoCompleteProperty = DependencyProperty.Register(
            "AutoComplete", typeof(bool), typeof(XamComboEditor),
            new PropertyMetadata(false, (d, e) => ((XamComboEditor)d).IsTextSearchEnabled = (bool)e.NewValue));

        public XamComboEditor()
        {
            // Typed text completes from the item texts only when AutoComplete is set.
            IsTextSearchEnabled = false;
        }

        /// <summary>
        /// Completes typed text from the items' display texts.
        /// </summary>
        public bool AutoComplete
        {
            get { return (bool)GetValue(AutoCompleteProperty); }
            set { SetValue(AutoCompleteProperty, value); }
        }

        /// <summary>
        /// Raised when the drop-down is about to open; setting Cancel keeps it closed.
        /// </summary>
        public event EventHandler<CancelEventArgs> DropDownOpening;

        /// <summary>
        /// One <see cref="ComboEditorItem"/> per item, its Data being the item itself.
        /// </summary>
        public new ComboEditorItemCollection Items
        {
            get { return new ComboEditorItemCollection(this, base.Items.Cast<object>().Select(data => new ComboEditorItem(this, data)).ToList()); }
        }

        /// <summary>
        /// The wrapped items; Clear empties the combo (unbinding its ItemsSource when bound).
        /// </summary>
        public class ComboEditorItemCollection : ReadOnlyCollection<ComboEditorItem>
        {
            private readonly XamComboEditor owner;

            internal ComboEditorItemCollection(XamComboEditor owner, System.Collections.Generic.IList<ComboEditorItem> items)
                : base(items)
            {
                this.owner = owner;
            }

            public void Clear()
            {
                if (owner.ItemsSource != null)
                {
                    owner.ItemsSource = null;
                }
                else
                {
                    ((ComboBox)owner).Items.Clear();
                }
            }
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            var args = new CancelEventArgs();
            DropDownOpening?.Invoke(this, args);
            if (args.Cancel)
            {
                IsDropDownOpen = false;
                return;
            }

            base.OnDropDownOpened(e);
        }
    }
}
