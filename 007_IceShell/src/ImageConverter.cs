using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace IceShell
{
    #region Image Converter

    /// <summary>
    /// Converts an absolute path to a bitmap image.
    /// </summary>
    public sealed class ImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts an absolute path to a BitmapImage.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // An unreadable or missing image path throws here; the catch below returns an
                // empty bitmap so the binding still gets an image instead of failing.
                return new BitmapImage(new Uri(UIHelper.MakeAbsoluteImagePath(value as string, string.Empty + parameter)));
            }
            catch
            {
                return new BitmapImage();
            }
        }

        /// <summary>
        /// Converts a BitmapImage back into an absolute path.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a BitmapImage with a source, including null, converts back to
            // an empty string.
            BitmapImage theImg = value as BitmapImage;
            if (theImg != null && theImg.UriSource != null)
                return theImg.UriSource.AbsoluteUri;
            else
                return string.Empty;
        }
    }
    #endregion
}
