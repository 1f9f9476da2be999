// Stand-in for Infragistics' ComboEditorItem (Infragistics.Controls.Editors): the wrapper the
// XamComboEditor hands out for each of its items.
namespace Infragistics.Controls.Editors
{
    /// <summary>
    /// One item of a <see cref="XamComboEditor"/>.
    /// </summary>
    public class ComboEditorItem
    {
        private readonly XamComboEditor owner;

        internal ComboEditorItem(XamComboEditor owner, object data)
        {
            this.owner = owner;
            Data = data;
        }

        /// <summary>
        /// The data item (an element of ItemsSource).
        /// </summary>
        public object Data { get; }

        /// <summary>
        /// True while the item is the editor's selected item; setting it selects the item.
        /// </summary>
        public bool IsSelected
        {
            get { return Equals(owner.SelectedItem, Data); }
            set
            {
                if (value)
                {
                    owner.SelectedItem = Data;
                }
                else if (Equals(owner.SelectedItem, Data))
                {
                    owner.SelectedItem = null;
                }
            }
        }
    }
}
