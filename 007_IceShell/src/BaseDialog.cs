/*
 * Templated in-place dialog whose look comes from the default style keyed to BaseDialog.
 * OnApplyTemplate finds the DialogBorder and ImageX template parts and applies the size,
 * background, overlay brush and close-button settings already set. After that, the size callback
 * and the CLR setters keep the border and close button in step. Open and Close toggle visibility,
 * hide and restore the shell's search panel, and set UIHelper.IsDialogOpen; Close also raises
 * DialogClosed. The close button responds to a mouse click or a gesture tap, and other taps are
 * passed on through the Tap event.
 */
using IceShell.Apps.Controls.Touch;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IceShell
{
    [TemplatePart(Name = "DialogBorder", Type = typeof(Border))]
    [TemplatePart(Name = "ImageX", Type = typeof(ImageButton))]
    
    public class BaseDialog : UserControl
    {
        private Border dialogBorder;
        private Grid dialogGrid;
        private ImageButton imageX;
        private GestureTrackerManager _gestureMgr;
        /// <summary>
        /// Search panel state saved by Open and restored by Close; calling Close without an earlier
        /// Open restores false, which closes the panel.
        /// </summary>
        private bool isSearchOpen;

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(BaseDialog), new UIPropertyMetadata(""));
        /// <summary>
        /// Both size properties default to 500, affect layout of the dialog and its parent, bind
        /// two-way by default and report changes to OnDialogSizeChanged.
        /// </summary>
        static FrameworkPropertyMetadata meta = new FrameworkPropertyMetadata(500, 
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure 
            | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDialogSizeChanged);
        public static readonly DependencyProperty DialogHeightProperty = DependencyProperty.Register("DialogHeightProperty", typeof(int), typeof(BaseDialog), meta);
        static FrameworkPropertyMetadata meta2 = new FrameworkPropertyMetadata(500, 
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure 
            | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDialogSizeChanged);
        public static readonly DependencyProperty DialogWidthProperty = DependencyProperty.Register("DialogWidthProperty", typeof(int), typeof(BaseDialog), meta2);
        public static readonly DependencyProperty DialogBackgroundProperty = DependencyProperty.Register("DialogBackgroundProperty", typeof(Brush), typeof(BaseDialog));
        public static readonly DependencyProperty DialogOverlayBorderProperty = DependencyProperty.Register("DialogOverlayBorder", typeof(Brush), typeof(BaseDialog));
        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register("CanCloseProperty", typeof(bool), typeof(BaseDialog), new PropertyMetadata(true));

        public event EventHandler DialogClosed;

        static BaseDialog()
        {
            // Makes the control look up a style keyed to the BaseDialog type, which supplies the
            // template and its named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseDialog), new FrameworkPropertyMetadata(typeof(BaseDialog)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            dialogBorder = Template.FindName("DialogBorder", this) as Border;
            // Sizes set before the template is applied are copied here; later changes go through
            // OnDialogSizeChanged.
            if (DialogWidth > 0 && DialogHeight > 0)
            {
                dialogBorder.Width = DialogWidth;
                dialogBorder.Height = DialogHeight;
            }

            imageX = Template.FindName("ImageX", this) as ImageButton;
            imageX.MouseLeftButtonUp += ImageX_MouseLeftButtonUp;
            
            if (dialogBorder != null)
            {
                dialogGrid = dialogBorder.Child as Grid;
            }
            // With a custom background, the border outline and the inner grid are made transparent
            // so that only this brush shows.
            if (DialogBackground != null)
            {
                if (dialogBorder != null)
                {
                    dialogBorder.BorderBrush = Brushes.Transparent;
                    dialogBorder.Background = DialogBackground;
                }

                if (dialogGrid != null)
                {
                    dialogGrid.Background = Brushes.Transparent;
                }
            }
            if (this.DialogOverlayBorder != null)
            {
                this.SetDialogOverlayBorderColor(this.DialogOverlayBorder);
            }
            // XAML and bindings set CanClose through the property system without running the CLR
            // setter, so its current value is applied here as well.
            if (!CanClose && imageX != null)
            {
                imageX.Visibility = Visibility.Hidden;
            }

            // A gesture manager is created each time the template is applied, and it sends taps to
            // BaseDialog_Tap.
            _gestureMgr = new GestureTrackerManager(this);
            _gestureMgr.Tap += BaseDialog_Tap;
        }

        void SetDialogOverlayBorderColor(Brush dialogOverlayBorder)
        {
            // Looks for a further template element named DialogOverlayBorder; if the template has
            // none, nothing happens.
            Border overlayBorder = Template.FindName("DialogOverlayBorder", this) as Border;

            if (overlayBorder != null)
            {
                overlayBorder.Background = dialogOverlayBorder;
            }
        }

        /// <summary>
        /// Does nothing until the template has been applied, because OnApplyTemplate copies the
        /// values at that point. Any registered property other than DialogHeightProperty that uses
        /// this callback is treated as the width.
        /// </summary>
        private static void OnDialogSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseDialog dialog = d as BaseDialog;
            if (dialog == null || dialog.dialogBorder == null)
            {
                return;
            }
            if (e.Property == DialogHeightProperty)
            {
                dialog.dialogBorder.Height = dialog.DialogHeight;
            }
            else
            {
                dialog.dialogBorder.Width = dialog.DialogWidth;
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public int DialogHeight
        {
            get { return (int)GetValue(DialogHeightProperty); }
            // The setter also updates the border directly, in addition to the property-changed
            // callback.
            set
            {
                SetValue(DialogHeightProperty, Convert.ToInt32(value));
                if (dialogBorder != null)
                {
                    dialogBorder.Height = DialogHeight;
                }
            }
        }
        public int DialogWidth
        {
            get { return (int)GetValue(DialogWidthProperty); }
            set
            {
                SetValue(DialogWidthProperty, Convert.ToInt32(value));
                if (dialogBorder != null)
                {
                    dialogBorder.Width = DialogWidth;
                }
            }
        }
        public Brush DialogBackground
        {
            get { return (Brush)GetValue(DialogBackgroundProperty); }
            set { SetValue(DialogBackgroundProperty, value); }
        }
        public Brush DialogOverlayBorder
        {
            get { return (Brush)GetValue(DialogOverlayBorderProperty); }
            set { SetValue(DialogOverlayBorderProperty, value); }
        }
        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            // Hidden rather than Collapsed, so the close button keeps its space in the layout.
            set
            {
                SetValue(CanCloseProperty, value);
                if (imageX != null)
                {
                    imageX.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Must be paired with Close, since the search panel state saved here is what Close
        /// restores.
        /// </summary>
        public void Open()
        {
            this.isSearchOpen = UIHelper.ShellApp.SearchPanel.IsOpen;
            UIHelper.ShellApp.SearchPanel.IsOpen = false;
            Visibility = Visibility.Visible;
            
            UIHelper.IsDialogOpen = true;
        }

        public void Close()
        {
            UIHelper.ShellApp.SearchPanel.IsOpen = this.isSearchOpen;
            Visibility = Visibility.Hidden;
            UIHelper.IsDialogOpen = false;
            // Raised after the dialog is hidden and the global flag is cleared.
            if (DialogClosed != null)
            {
                DialogClosed(this, EventArgs.Empty);
            }

        }

        void ImageX_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
            // Marking the event handled skips later handlers on the route unless they ask for
            // handled events.
            e.Handled = true;
        }

        /// <summary>
        /// A tap whose original source is the close button closes the dialog just as a click does;
        /// any other tap is forwarded to Tap subscribers with the sender unchanged.
        /// </summary>
        void BaseDialog_Tap(object sender, InputEventArgs e)
        {
            if (e.OriginalSource == imageX)
            {
                Close();
                e.Handled = true;
                return;
            }

            if (this.Tap != null)
            {
                this.Tap(sender, e);
            }
        }

        public event InputEventHandler Tap;
    }
}
