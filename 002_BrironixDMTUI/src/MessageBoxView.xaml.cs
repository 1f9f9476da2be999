namespace Brironix.DMT.UI
{
    /// <summary>
    /// Interaction logic for MessageBoxView.xaml
    /// </summary>
    public partial class MessageBoxView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxView" /> class.
        /// </summary>
        public MessageBoxView()
        {
            // The named controls Message, Yes, No, OK and Cancel are bound through Caliburn.Micro
            // naming conventions, so no code-behind is needed.
            this.InitializeComponent();
        }
    }
}
