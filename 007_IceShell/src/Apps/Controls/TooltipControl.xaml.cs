using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace IceShell.Apps.Controls {
    /// <summary>
    /// Interaction logic for TooltipControl.xaml
    /// </summary>
    public partial class TooltipControl : Popup {

        /// <summary>
        /// Event raised when the popup is clicked
        /// </summary>
        public event EventHandler TooltipClick;

        /// <summary>
        /// Constructor
        /// </summary>
        public TooltipControl()
            : base() {
            InitializeComponent();
        }

        /// <summary>
        /// Update the tooltip with the values specified
        /// </summary>
        public void UpdateTooltip(RenderTargetBitmap image, string title, string tipInfo) {
            this.Image.Source = image;
            this.Title.Text = title;
            this.TipInfo.Text = tipInfo;
        }

        /// <summary>
        /// Show the tooltip popup
        /// </summary>
        public void Show() {

            // Opens the popup at once, then fades the content in over 0.2 seconds.
            Storyboard popupAnimation = this.FindResource("ShowPopupState") as Storyboard;
            popupAnimation.Begin();

        }

        /// <summary>
        /// Hide the TooltipControl popup
        /// </summary>
        /// <param name="force">Hide even when the mouse is over the popup</param>
        public void Hide(bool force = false) {

            // Don't hide the tooltip if the mouse is over it, but only if this
            // is not a forced hide
            if (this.IsMouseOver && !force) {
                return;
            }

            // Fades out over 0.2 seconds and closes the popup when the fade ends.
            Storyboard popupAnimation = this.FindResource("HidePopupState") as Storyboard;
            popupAnimation.Begin();
        }

        #region EventHandlers

        /// <summary>
        /// Hide the tooltip when the MouseLeave event is reached
        /// </summary>
        private void RootPopup_MouseLeave(object sender, MouseEventArgs e) {
            Hide();
        }

        /// <summary>
        /// Raise the TooltipClick event on MouseLeftButtonUp
        /// </summary>
        private void RootPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (this.TooltipClick != null) {
                // Raised with null args; handlers read the sender's Tag instead.
                this.TooltipClick(this, null);
            }
        }
        #endregion
    }
}
