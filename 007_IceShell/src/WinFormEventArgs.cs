/*
 * Takes a snapshot of a WinForms form for event handlers: its size, title, whether it supports
 * shell search, and a picture of it as a frozen WPF BitmapImage. All values are read once in the
 * constructor, so later changes to the form do not show here.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace IceShell
{
    public class WinFormEventArgs : EventArgs
    {
        private int formWidth;
        private int formHeight;
        private string formTitle;
        private bool canSearch;
        private BitmapImage formImage;

        public int FormWidth
        {
            get
            {
                return this.formWidth;
            }
        }

        public int FormHeight
        {
            get
            {
                return this.formHeight;
            }
        }

        public string FormTitle
        {
            get
            {
                return this.formTitle;
            }
        }

        public bool CanSearch
        {
            get
            {
                return this.canSearch;
            }
        }

        public BitmapImage FormImage
        {
            get
            {
                return this.formImage;
            }
        }

        /// <summary>
        /// uiForm must be non-null with positive width and height, since the image step builds a
        /// bitmap of that size.
        /// </summary>
        public WinFormEventArgs (Form uiForm)
            : base()
        {
            this.formWidth = uiForm.Width;
            this.formHeight = uiForm.Height;
            this.formTitle = uiForm.Text;
            
            // Only LormevexBaseForm forms can report search support; any other form gets false.
            if (uiForm is Ice.Lib.Framework.LormevexBaseForm)
            {
                this.canSearch = ((Ice.Lib.Framework.LormevexBaseForm)uiForm).CanShowSearchForShell();
            }
            else
            {
                this.canSearch = false;
            }

            this.formImage = this._getFormImage(uiForm);
        }

        /// <summary>
        /// Draws the form at its current outer size into a GDI+ bitmap, encodes that as PNG in
        /// memory, then decodes the PNG into a BitmapImage.
        /// </summary>
        private BitmapImage _getFormImage(Form uiForm)
        {
            int width;
            int height;

            width = uiForm.Width;
            height = uiForm.Height;

            Bitmap bitmapForCamera;
            MemoryStream memoryStream;

            using (Graphics graphicsForCamera = uiForm.CreateGraphics())
            {
                bitmapForCamera = new Bitmap(width, height, graphicsForCamera);
                uiForm.DrawToBitmap(bitmapForCamera, new Rectangle(0, 0, width, height));
            }

            BitmapImage bmi = new BitmapImage();

            memoryStream = new MemoryStream();
            bitmapForCamera.Save(memoryStream, ImageFormat.Png);
            bitmapForCamera.Dispose();
            // Save leaves the stream position at the end, so it is rewound before the decoder
            // reads from it.
            memoryStream.Seek (0, SeekOrigin.Begin);

            bmi.BeginInit();
            bmi.StreamSource = memoryStream;
            // Decoding at the form's own pixel size keeps the image the same size as the captured
            // bitmap.
            bmi.DecodePixelHeight = height;
            bmi.DecodePixelWidth = width;
            bmi.EndInit();
            // Freezing makes the image read-only, so threads other than the one that created it
            // can use it.
            bmi.Freeze();
             
            return bmi;
        }
    }
}
