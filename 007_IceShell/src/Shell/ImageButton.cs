using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IceShell.Apps.Controls.Touch;

namespace IceShell
{
    /// <summary>
    /// A clickable image of the shell's bars and dialogs. It carries the key of the action it
    /// stands for and the app whose context it belongs to; a click or tap raises ButtonClick
    /// while the button is enabled.
    /// </summary>
    public class ImageButton : UserControl
    {
        private readonly System.Windows.Controls.Image image = new System.Windows.Controls.Image();
        private readonly GestureTrackerManager gestureMgr;
        private string imageName;
        private string bgColorName = string.Empty;
        private string tooltipString;

        public ImageButton()
        {
            image.Stretch = Stretch.Uniform;
            Content = image;
            Cursor = Cursors.Hand;
            Background = Brushes.Transparent;
            MouseLeftButtonUp += ImageButton_MouseLeftButtonUp;
            IsEnabledChanged += ImageButton_IsEnabledChanged;
            gestureMgr = new GestureTrackerManager(this);
            gestureMgr.Tap += ImageButton_Tap;
        }

        public ImageButton(BaseApp contextApp, string key, string imageName, string toolTip, string bgColorName)
            : this()
        {
            ContextApp = contextApp;
            Key = key;
            BgColorName = bgColorName ?? string.Empty;
            Image = imageName;
            TooltipString = toolTip;
        }

        /// <summary>
        /// Raised on click or tap while the button is enabled.
        /// </summary>
        public event InputEventHandler ButtonClick;

        /// <summary>
        /// The action key handed to AppBarButtonClicked.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The app the button acts on when it is one of the app bar's context buttons.
        /// </summary>
        public BaseApp ContextApp { get; set; }

        /// <summary>
        /// The image file name (under the shell's images) or an absolute image URI.
        /// </summary>
        public string Image
        {
            get { return imageName; }
            set
            {
                imageName = value;
                LoadImage();
            }
        }

        /// <summary>
        /// The theme colour the button is drawn on; it picks the light or dark icon set.
        /// </summary>
        public string BgColorName
        {
            get { return bgColorName; }
            set
            {
                bgColorName = value ?? string.Empty;
                LoadImage();
            }
        }

        public double ImageHeight
        {
            get { return image.Height; }
            set { image.Height = value; }
        }

        public double ImageWidth
        {
            get { return image.Width; }
            set { image.Width = value; }
        }

        /// <summary>
        /// The button's IsEnabled: a disabled button is dimmed and raises no ButtonClick.
        /// </summary>
        public bool Enabled
        {
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public string TooltipString
        {
            get { return tooltipString; }
            set
            {
                tooltipString = value;
                ToolTip = string.IsNullOrEmpty(value) ? null : value;
            }
        }

        /// <summary>
        /// Repaints the image: every pixel of the old colour (whatever its transparency) takes the
        /// new colour, keeping its transparency.
        /// </summary>
        public void ChangeColor(System.Drawing.Color oldColor, System.Drawing.Color newColor)
        {
            var source = image.Source as BitmapSource;
            if (source == null)
            {
                return;
            }

            var converted = new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0);
            int stride = converted.PixelWidth * 4;
            var pixels = new byte[stride * converted.PixelHeight];
            converted.CopyPixels(pixels, stride, 0);

            for (int i = 0; i < pixels.Length; i += 4)
            {
                if (pixels[i] == oldColor.B && pixels[i + 1] == oldColor.G && pixels[i + 2] == oldColor.R)
                {
                    pixels[i] = newColor.B;
                    pixels[i + 1] = newColor.G;
                    pixels[i + 2] = newColor.R;
                }
            }

            var recolored = new WriteableBitmap(converted.PixelWidth, converted.PixelHeight, converted.DpiX, converted.DpiY, PixelFormats.Bgra32, null);
            recolored.WritePixels(new Int32Rect(0, 0, converted.PixelWidth, converted.PixelHeight), pixels, stride, 0);
            image.Source = recolored;
        }

        private void LoadImage()
        {
            if (string.IsNullOrEmpty(imageName))
            {
                image.Source = null;
                return;
            }

            try
            {
                string path = Uri.IsWellFormedUriString(imageName, UriKind.Absolute)
                    ? imageName
                    : UIHelper.GetResolvedImagePathForColorName(UIHelper.IMG_PATH, imageName, bgColorName, false);
                image.Source = new BitmapImage(new Uri(path));
            }
            catch (Exception)
            {
                image.Source = null;
            }
        }

        private void ImageButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Opacity = IsEnabled ? 1.0 : 0.4;
            Cursor = IsEnabled ? Cursors.Hand : Cursors.Arrow;
        }

        private void ImageButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnButtonClick(e);
        }

        private void ImageButton_Tap(TouchGesture gesture, StylusEventArgs e)
        {
            OnButtonClick(e);
        }

        private void OnButtonClick(InputEventArgs e)
        {
            if (IsEnabled)
            {
                ButtonClick?.Invoke(this, e);
            }
        }
    }
}
