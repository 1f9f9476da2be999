/*
 * Backs a message box dialog. The constructor maps the requested button set to visibility flags
 * for OK, Cancel, Yes and No. Each button handler records its MessageBoxResult and then calls
 * _close. Result starts as None, and only the four handlers change it. The second constructor also
 * sets Width and Height for use as a default size.
 */
namespace Brironix.DMT.UI
{
    using System.Windows;

    /// <summary>
    /// Class that implements properties that are data bound to views
    /// </summary>
    public class MessageBoxViewModel : ViewModelBase, Caliburn.Micro.IHaveDisplayName, IDialogWindowViewModel, IHaveDefaultWidth, IHaveDefaultHeight
    {
        public string Message { get; private set; }

        public string DisplayName { get; set; }

        public Visibility ShowOK { get; private set; }
        public Visibility ShowCancel { get; private set; }
        public Visibility ShowYes { get; private set; }
        public Visibility ShowNo { get; private set; }

        public MessageBoxResult Result { get; private set; }

        public void OK()
        {
            // Result is set before _close runs, so it already holds the chosen button when the
            // dialog closes.
            Result = MessageBoxResult.OK;
            _close();
        }

        public void Cancel()
        {
            Result = MessageBoxResult.Cancel;
            _close();
        }

        public void Yes()
        {
            Result = MessageBoxResult.Yes;
            _close();
        }

        public void No()
        {
            Result = MessageBoxResult.No;
            _close();
        }

        public MessageBoxViewModel(string message, string caption, MessageBoxButton button, DMTWindowManager windowManager) : base(windowManager)
        {
            this.Message = message;
            this.DisplayName = caption;
            // A value outside these four cases leaves every flag at default(Visibility), which is
            // Visible.
            switch (button)
            {
                case MessageBoxButton.OK:
                    ShowYes = Visibility.Collapsed;
                    ShowNo = Visibility.Collapsed;
                    ShowOK = Visibility.Visible;
                    ShowCancel = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    ShowYes = Visibility.Collapsed;
                    ShowNo = Visibility.Collapsed;
                    ShowOK = Visibility.Visible;
                    ShowCancel = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    ShowYes = Visibility.Visible;
                    ShowNo = Visibility.Visible;
                    ShowOK = Visibility.Collapsed;
                    ShowCancel = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    ShowYes = Visibility.Visible;
                    ShowNo = Visibility.Visible;
                    ShowOK = Visibility.Collapsed;
                    ShowCancel = Visibility.Visible;
                    break;
            }

            this.Result = MessageBoxResult.None;
        }

        /// <summary>
        /// The size arrives as height then width, the reverse of the property order. The chained
        /// constructor runs first, so message, caption and button flags are set before the size.
        /// </summary>
        public MessageBoxViewModel(string message, string caption, MessageBoxButton button, DMTWindowManager windowManager, int defaultHeight, int defaultWidth) : this(message, caption, button, windowManager)
        {
            this.Width = defaultWidth;
            this.Height = defaultHeight;
        }

        /// <summary>
        /// Width and Height stay 0 unless the six-argument constructor supplies them.
        /// </summary>
        public int Width { get; private set; }

        public int Height { get; private set; }
    }
}
