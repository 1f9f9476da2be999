/*
 * Defines the attached property Image, of type ImageSource with a default of null, registered in
 * the static constructor so it exists before GetImage or SetImage runs. Those accessors wrap
 * GetValue and SetValue, which lets any DependencyObject carry BtnImage.Image.
 */
using System.Windows;
using System.Windows.Media;

namespace IceShell
{
    /// <summary>
    /// Custome attached property to hold the button image
    /// </summary>
    public class BtnImage
    {
        public static readonly DependencyProperty ImageProperty;

        public static ImageSource GetImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(ImageProperty);
        }

        public static void SetImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(ImageProperty, value);
        }

        static BtnImage()
        {
            var propMetaData = new FrameworkPropertyMetadata(null);
            ImageProperty = DependencyProperty.RegisterAttached("Image", typeof(ImageSource), typeof(BtnImage), propMetaData);
        }
    }
}
