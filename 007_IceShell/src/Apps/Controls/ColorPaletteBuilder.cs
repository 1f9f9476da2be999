using System;
using System.Collections.Generic;
using System.Windows.Media;

using Newtonsoft.Json;
using Ice.Lib;

namespace IceShell.Apps.Controls
{
    /// <summary>
    /// To Build new Color Palette
    /// </summary>
    public class ColorPaletteBuilder
    {
        #region Properties..
        /// <summary>
        /// Stays the default Color (all channels zero) when the parameterless constructor is used.
        /// </summary>
        private readonly Color mainFontColor;
        private readonly Dictionary<string, ColorItem> palette;
        #endregion
        #region Public-Methods..
        /// <summary>
        /// Creates a new color builder
        /// </summary>
        public ColorPaletteBuilder()
        {
            this.palette = new Dictionary<string, ColorItem>();
        }

        /// <summary>
        /// Creates a new color builder
        /// </summary>
        /// <param name="mainFontColor">The specified main font Color</param>
        public ColorPaletteBuilder(string mainFontColor) : this()
        {
            this.mainFontColor = ColorUtilities.GetColorFromHex(mainFontColor);
        }

        /// <summary>
        /// Adds a specified color to the colorbuilder List.
        /// </summary>
        /// <param name="colorItemName">The ColorItem Name.</param>
        /// <param name="backgroundColor">The Color desired to add.</param>
        /// <returns>A new ColorBuilder.</returns>
        public ColorPaletteBuilder WithColorItem(string colorItemName, string backgroundColor)
        {
            this.palette.Add(colorItemName, new ColorItem(colorItemName, true) { BgColor = ColorUtilities.GetColorFromHex(backgroundColor), FgColor = this.mainFontColor });
            return this;
        }
        /// <summary>
        /// Adds a specified color to the colorbuilder List.
        /// </summary>
        /// <param name="colorItemName">The ColorItem Name.</param>
        /// <param name="backgroundColor">The desired background color to add.</param>
        /// <param name="foregroundColor">The desired foreground color to add.</param>
        /// <param name="alternateIconColor">The Alternate Icon color to add</param>
        /// <returns>A new ColorBuilder.</returns>
        public ColorPaletteBuilder WithColorItem(string colorItemName, string backgroundColor, string foregroundColor, bool alternateIconColor = false)
        {
            this.palette.Add(colorItemName, new ColorItem(colorItemName, true) { BgColor = ColorUtilities.GetColorFromHex(backgroundColor), FgColor = ColorUtilities.GetColorFromHex(foregroundColor), AlternateIconColor = alternateIconColor });
            return this;
        }

        /// <summary>
        /// Adds a list of <see cref="ColorItem"/> to a new palette
        /// </summary>
        /// <param name="colorItems">List of <see cref="ColorItem"/></param>
        /// <returns></returns>
        public ColorPaletteBuilder WithColorItem(ColorItem[] colorItems)
        {
            foreach (var colorItem in colorItems)
            {
                this.palette.Add(colorItem.ColorID, colorItem);
            }
            return this;
        }

        /// <summary>
        /// Builds a new Color List.
        /// </summary>
        /// <returns>A new Color Object.</returns>
        public Dictionary<string, ColorItem> BuildPalette()
        {
            return this.palette;
        }

        /// <summary>
        /// Serializes a Color Palette into a json string
        /// </summary>
        /// <param name="palette">The palette to serialize</param>
        /// <returns>The json representation of the palette</returns>
        public static string SerializePalette(Dictionary<string, ColorItem> palette)
        {
            return JsonConvert.SerializeObject(palette.Values);
        }


        /// <summary>
        /// Deseurializes a Json into the specified Color Palette.
        /// </summary>
        /// <param name="serializedPalette">The custom color json</param>
        /// <returns></returns>
        public static Dictionary<string, ColorItem> DeserializePalette(string serializedPalette)
        {
            Dictionary<string, ColorItem> customPalette = null;


            if (!String.IsNullOrEmpty(serializedPalette))
            {
                try
                {
                    var serializedPaletteObj = JsonConvert.DeserializeObject<ColorItem[]>(serializedPalette);


                    var builder = new ColorPaletteBuilder();
                    customPalette = builder.WithColorItem(serializedPaletteObj).BuildPalette();

                }
                catch
                {
                    // We are basically Eating the exception, 
                    // Json is not valid, or we were unable to deserialize.
                    // Worst scenario the user uses the default color palette.
                    return null;
                }
            }

            return customPalette;
        }

        #endregion
    }
}
