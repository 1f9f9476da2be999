/*
 * Holds one named shell color entry: tile background and foreground colors, tile header colors and
 * opacity, and flags that choose dark or standard icons. Each Color setter first assigns a new
 * SolidColorBrush through its brush property and then stores the color, so bound views get
 * notified for both. The two icon flags rebuild pack URIs from a template through SetImageString.
 * Brush and image-path properties are left out of XML and JSON, so only colors, flags, opacity and
 * the ID are written out, and the derived values come from those setters rather than from stored
 * data.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Media;
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;

namespace IceShell.Apps.Controls
{
    /// <summary>
    /// Represents a s specified of shell color
    /// </summary>
    [Serializable]
    public class ColorItem : NotifyPropertyChangedBase
    {
        #region Member m_variabless
        /// <summary>
        /// Pack URI template: SetImageString fills {0} with an assembly name, so the same resource
        /// path is resolved from either the standard or the dark-icon assembly.
        /// </summary>
        private string imgSourceTemplate = "pack://application:,,,/{0};component/resources/Metro-Sett-Big-64.png";

        private string imgHeaderSourceTemplate = "pack://application:,,,/{0};component/resources/ShellNav-Home-24.png";
        private string colorID;
        private bool isTileColor;
        /// <summary>
        /// Each Color field is paired with a SolidColorBrush field that its property setter keeps
        /// in step.
        /// </summary>
        private Color bgColor;
        private Color fgColor;
        private bool alternateIconColor;
        private Color tileHeaderBgColor;
        private Color tileHeaderFgColor;
        private double tileHeaderOpacity;
        private bool alternateHeaderIconColor;
        private SolidColorBrush tileBg;
        private SolidColorBrush tileFg;
        private string imgSource;
        private string imgHeaderSource; 
        private SolidColorBrush tileHeaderBg;
        private SolidColorBrush tileHeaderFg;
        #endregion
        #region  Constructor..
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorItem"/> class.
        /// </summary>
        private ColorItem()
        {
            
        }

        /// <summary>
        /// bgColor and fgColor keep their default values, and tileBg and tileFg stay null, until
        /// BgColor or FgColor is assigned.
        /// </summary>
        public ColorItem(string colorID, bool isTileColor = false)
        {
            this.colorID = colorID;
            this.isTileColor = isTileColor;
            // Header defaults are written straight to the fields, bypassing the setters, so no
            // change notifications are raised while the object is being built.
            this.tileHeaderBgColor = ColorUtilities.GetColorFromHex("#FF202020");
            this.tileHeaderBg = new SolidColorBrush(this.tileHeaderBgColor);
            this.tileHeaderFgColor = ColorUtilities.GetColorFromHex("#FFFFFFFF");
            this.tileHeaderFg = new SolidColorBrush(this.tileHeaderFgColor);
            this.tileHeaderOpacity = 0.5;
            // Starts with the standard-icon assembly; setting AlternateIconColor to true swaps in
            // the dark one.
            this.imgSource = SetImageString(false, imgSourceTemplate);
            // Only tile colors get a header icon path here, so for other entries ImgHeaderSource
            // stays null until AlternateHeaderIconColor is set.
            if (isTileColor)
            {
                this.imgHeaderSource = SetImageString(false, imgHeaderSourceTemplate);
            }
        }
        #endregion
        #region Public-Properties..
        public string ColorID {
            get { return this.colorID; }
            set { this.colorID = value; }
        }

        public bool IsTileColor
        {
            get { return this.isTileColor; }
            set { this.isTileColor = value; }
        }

        public Color FgColor
        {
            get { return this.fgColor; }
            set 
            {
                // The brush is assigned before the color is stored, so a listener that reacts to
                // the FgColor change already sees the matching brush.
                this.TileFg = new SolidColorBrush(value);
                RaiseAndSetIfChanged(ref this.fgColor, value);
            }
        }

        /// <summary>
        /// Derived from FgColor and excluded from XML and JSON output, so it is rebuilt from the
        /// color and never persisted.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public SolidColorBrush TileFg
        {
            get { return this.tileFg; }
            set { RaiseAndSetIfChanged(ref this.tileFg, value); }
        }

        public Color BgColor
        {
            get { return this.bgColor; }
            set
            {
                this.TileBg = new SolidColorBrush(value);
                RaiseAndSetIfChanged(ref this.bgColor, value);
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public SolidColorBrush TileBg {
            get { return this.tileBg; }
            set { RaiseAndSetIfChanged(ref this.tileBg, value); }
        }

        public bool AlternateIconColor
        {
            get { return this.alternateIconColor; }
            set
            {
                // The path is rebuilt on every assignment: true selects the IceShell.DarkIcons
                // assembly and false selects IceShell.
                this.ImgSource = SetImageString(value, imgSourceTemplate);
                RaiseAndSetIfChanged(ref this.alternateIconColor, value);
            }
        }

        public bool AlternateHeaderIconColor
        {
            get { return this.alternateHeaderIconColor; }
            set
            {
                // Same rule as AlternateIconColor, but applied to the header icon template.
                this.ImgHeaderSource = SetImageString(value, imgHeaderSourceTemplate);
                RaiseAndSetIfChanged(ref this.alternateHeaderIconColor, value);
            }
        }

        /// <summary>
        /// Sets up the corresponding style resource.
        /// </summary>
        /// <param name="useDark"></param>
        private static string SetImageString(bool useDark, string imgUrlTemplate)
        {
            return string.Format(imgUrlTemplate, useDark ? "IceShell.DarkIcons" : "IceShell");
        }

        [XmlIgnore]
        [JsonIgnore]
        public string ImgSource 
        {
            get { return this.imgSource; }
            set { RaiseAndSetIfChanged(ref this.imgSource, value); }
            
        }

        [XmlIgnore]
        [JsonIgnore]
        public string ImgHeaderSource
        {
            get { return imgHeaderSource; }
            set { RaiseAndSetIfChanged(ref this.imgHeaderSource, value); }
        }

        public Color TileHeaderFgColor
        {
            get { return this.tileHeaderFgColor; }
            set 
            {
                this.TileHeaderFg = new SolidColorBrush(value);
                RaiseAndSetIfChanged(ref this.tileHeaderFgColor, value);
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public SolidColorBrush TileHeaderFg
        {
            get { return this.tileHeaderFg; }
            set { RaiseAndSetIfChanged(ref this.tileHeaderFg, value); }
        }

        public Color TileHeaderBgColor
        {
            get { return this.tileHeaderBgColor; }
            set
            {
                this.TileHeaderBg = new SolidColorBrush(value);
                RaiseAndSetIfChanged(ref this.tileHeaderBgColor, value);
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public SolidColorBrush TileHeaderBg
        {
            get { return this.tileHeaderBg; }
            set { RaiseAndSetIfChanged(ref this.tileHeaderBg, value); }
        }

        /// <summary>
        /// No range is enforced here; the constructor starts it at 0.5.
        /// </summary>
        public double TileHeaderOpacity
        {
            get { return this.tileHeaderOpacity; }
            set { RaiseAndSetIfChanged(ref this.tileHeaderOpacity, value); }
        }

        /// <summary>
        /// Builds a readable listing: the color ID on its own line, then "name: value" lines
        /// indented by five spaces. Brushes and image paths are not included.
        /// </summary>
        internal string Dump()
        {
            var sb = new StringBuilder();
            sb.AppendLine(this.colorID);
            var dumpTab = 5;
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "isTileColor", this.isTileColor);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "bgColor", this.bgColor);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "fgColor", this.fgColor);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "alternateIconColor", this.alternateIconColor);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "tileHeaderBgColor", this.tileHeaderBgColor);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "tileHeaderFgColor", this.tileHeaderFgColor);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "tileHeaderFgColor", this.tileHeaderFgColor);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "tileHeaderOpacity", this.tileHeaderOpacity);
            sb.AppendLine();
            sb.Append(' ', dumpTab);
            sb.AppendFormat("{0}: {1}", "alternateHeaderIconColor", this.alternateHeaderIconColor);
            sb.AppendLine();
            return sb.ToString();
        }
        #endregion
    }


}
