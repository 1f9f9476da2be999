using System;
using System.Windows;
using System.Windows.Media;

using Ice.Lib;

namespace IceShell.Apps.Controls
{
    /// <summary>
    /// Optional font overrides: a null family or weight, or a size of 0, means the setting was not
    /// given.
    /// </summary>
    public class FontData
    {
        public FontData()
        {
            InitFontSettings("", "", 0);
        }

        public FontData(string fontFamily, string fontWeight, double fontSize)
        {
            InitFontSettings(fontFamily, fontWeight, fontSize);
        }

        /// <summary>
        /// Each setting is applied only when supplied; a family or weight that fails to parse is
        /// reported to the user and left null, so one bad value does not block the others.
        /// </summary>
        private void InitFontSettings(string fontFamily, string fontWeight, double fontSize)
        {
            try
            {
                if (!string.IsNullOrEmpty(fontFamily))
                {
                    this.CurrentFontFamily = new FontFamily(fontFamily);
                }
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
                this.CurrentFontFamily = null;
            }

            try
            {
                if (!string.IsNullOrEmpty(fontWeight))
                {
                    // The converter accepts weight names such as "Bold"; an unknown name throws
                    // and is caught below.
                    this.CurrentFontWeight = (FontWeight?)(new FontWeightConverter()).ConvertFromString(fontWeight);
                }
            }
            catch (Exception ex)
            {
                ExceptionBox.Show(ex);
                this.CurrentFontWeight = null;
            }

            // Zero or negative sizes are ignored, leaving CurrentFontSize at 0.
            if (fontSize > 0) { this.CurrentFontSize = fontSize; }
        }

        /// <summary>
        /// Gets or sets the FontFamily to apply to your controls.
        /// </summary>
        public FontFamily CurrentFontFamily
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the FontSize to apply to your controls.
        /// </summary>
        public double CurrentFontSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the FontWeight to apply to your controls.
        /// </summary>
        public FontWeight? CurrentFontWeight
        {
            get;
            set;
        }
    }

}
