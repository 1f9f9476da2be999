using System;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;
using System.Web;
using Brironix.Social.DataContracts.ActivityStreams;
using System.Xml;

namespace IceShell
{
    /// <summary>
    /// Helpers for profile images and message content.
    /// </summary>
    public static class SocialUtility
    {
        public static BitmapImage BitmapImageFromBase64String(string base64String)
        {
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // The stream stays open because BitmapImage without OnLoad caching may read it lazily
            // after EndInit.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);
            ms.Position = 0;
            
            // Create new bitmap from the returned byte array
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = ms;
            bitmap.EndInit();

            return bitmap;
        }

        public static BitmapImage BitmapImageFromImage(System.Drawing.Image image)
        {
            // Create new stream and save the image
            MemoryStream ms = new MemoryStream();
            // Saving in the image's own RawFormat keeps its original encoding (PNG for in-memory
            // bitmaps, which have no encoder); the stream is rewound so the decoder reads from the start.
            image.Save(ms, image.RawFormat.Guid == System.Drawing.Imaging.ImageFormat.MemoryBmp.Guid
                ? System.Drawing.Imaging.ImageFormat.Png
                : image.RawFormat);
            ms.Seek(0, SeekOrigin.Begin);

            // Create new bitmap from the returned byte array
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.StreamSource = ms;
            bitmap.EndInit();

            return bitmap;
        }

        public static string MessageContent(MessageThumbnailBase messageThumbnailBase)
        {
            XmlDocument messageContent = new XmlDocument();
            messageContent.LoadXml(messageThumbnailBase.Content);

            // Returns the inner XML of the Content child of the first node, so a declaration or
            // comment before the root throws.
            string rslt = messageContent.FirstChild["Content"].InnerXml;
            return rslt;
        }

        public static string GetHtmlContent(string content)
        {
            var markdown = new MarkdownSharp.Markdown();
            var htmlContent = markdown.Transform(content);

            return htmlContent;
        }
    }
}
