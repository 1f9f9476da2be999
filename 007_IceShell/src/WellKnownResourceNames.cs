/*
 * Collects image file names used as resource keys into string constants, and groups some of them
 * into three public arrays: one for the navigation bar, one for the application bar and one for
 * the menu. The constants are compile-time values, so an assembly that references them keeps the
 * old string until it is rebuilt. The arrays copy those values once, when the class is first used,
 * and each array lists every name in it only once.
 */
using System.Collections.Generic;

namespace IceShell
{
    /// <summary>
    /// Static-only holder with no instances; its only state is the three arrays at the end.
    /// </summary>
    public static class WellKnownResourceNames
    {
        // Image names.
        public const string Company16 = "Company-16.png";
        /// <summary>
        /// The trailing number in each constant's name repeats the number in its file name, as
        /// FormGeneral16 maps to Form-General-16.png, so keep the two in step when adding entries.
        /// </summary>
        public const string FavsAddto32 = "FavsAddto-32.png";
        public const string Folder16 = "Folder-16.png";
        public const string Folder32 = "Folder-32.png";
        public const string FormGeneral16 = "Form-General-16.png";
        public const string FormGeneral32 = "Form-General-32.png";
        public const string FormMaintenance16 = "Form-Maintenance-16.png";
        public const string FormMaintenance32 = "Form-Maintenance-32.png";
        public const string FormProcess16 = "Form-Process-16.png";
        public const string FormProcess32 = "Form-Process-32.png";
        public const string FormReport16 = "Form-Report-16.png";
        public const string FormReport32 = "Form-Report-32.png";
        public const string FormTracker16 = "Form-Tracker-16.png";
        public const string FormTracker32 = "Form-Tracker-32.png";
        public const string Home24 = "Home-24.png";
        public const string IconView24 = "IconView-24.png";
        /// <summary>
        /// Not every constant is grouped. Company16, Home24, IconView24, the four List names and
        /// several others appear in none of the arrays below.
        /// </summary>
        public const string ListApps9 = "List-Apps-9.png";
        public const string ListBullet9 = "List-Bullet-9.png";
        public const string ListCheck9 = "List-Check-9.png";
        public const string ListDiamond9 = "List-Diamond-9.png";
        public const string ListView24 = "ListView-24.png";
        public const string MetroAddToHome32 = "Metro-AddToHome-32.png";
        public const string MetroAdobeAcrobat32 = "Metro-Adobe-Acrobat-32.png";
        public const string MetroAdobeAcrobat64 = "Metro-Adobe-Acrobat-64.png";
        public const string MetroApps464 = "Metro-Apps4-64.png";
        public const string MetroBack32 = "Metro-Back-32.png";
        public const string MetroCustomizeOff32 = "Metro-CustomizeOff-32.png";
        public const string MetroCustomizeOn32 = "Metro-CustomizeOn-32.png";
        public const string MetroDelete32 = "Metro-Delete-32.png";
        public const string MetroEmpty32 = "Metro-Empty-32.png";
        public const string MetroEmpty64 = "Metro-Empty-64.png";
        public const string MetroExcel32 = "Metro-Excel-32.png";
        public const string MetroExcel64 = "Metro-Excel-64.png";
        public const string MetroHelp64 = "Metro-Help-64.png";
        public const string MetroIE16 = "Metro-Ie-16.png";
        public const string MetroIE32 = "Metro-Ie-32.png";
        public const string MetroIE64 = "Metro-Ie-64.png";
        public const string MetroInfo32 = "Metro-Info-32.png";
        public const string MetroLanguage32 = "Metro-Language-32.png";
        public const string MetroPost32 = "Metro-Post-32.png";
        public const string MetroSave32 = "Metro-Save-32.png";
        public const string MetroSearch32 = "Metro-Search-32.png";
        public const string MetroSettBig64 = "Metro-Sett-Big-64.png";
        public const string MetroSolution32 = "Metro-Solution-32.png";
        public const string MetroTools32 = "Metro-Tools-32.png";
        public const string MetroTracing32 = "Metro-Tracing-32.png";
        public const string MetroUser32 = "Metro-User-32.png";
        public const string MetroWorkstation32 = "Metro-Workstation-32.png";
        public const string MetroWord32 = "Metro-Word-32.png";
        public const string MetroWord64 = "Metro-Word-64.png";
        public const string MetroX32 = "Metro-X-32.png";
        public const string Plant16 = "Plant-16.png";
        public const string Previous24 = "Previous-24.png";
        public const string ResizeBigger32 = "ResizeBigger-32.png";
        public const string ResizeSmaller32 = "ResizeSmaller-32.png";
        public const string ShellNavHome24 = "ShellNav-Home-24.png";
        public const string ShellNavHomeWeb24 = "ShellNav-HomeWeb-24.png";
        public const string ShellNavNext24 = "ShellNav-Next-24.png";
        public const string ShellNavPrev24 = "ShellNav-Prev-24.png";
        public const string TileAdd32 = "Tile-Add-32.png";
        public const string TileCollapse11 = "TileCollapse-11.png";
        public const string TileExpand11 = "TileExpand-11.png";
        public const string TreeView24 = "TreeView-24.png";
        public const string ZoomView24 = "ZoomView-24.png";

        // AppBar images.
        public const string ScrollArrowUp19 = "Scroll-ArrowUp-19.png";

        /// <summary>
        /// Four names: the previous, next and home navigation images, followed by MetroSearch32.
        /// </summary>
        public static string[] NavigationBarImages = { ShellNavPrev24, ShellNavNext24, ShellNavHome24, MetroSearch32 };
        /// <summary>
        /// Sixteen names. ScrollArrowUp19, the only name declared under the AppBar heading, comes
        /// last, after the fifteen Metro, Tile and Favs images.
        /// </summary>
        public static string[] ApplicationBarImages = { MetroUser32, MetroLanguage32, MetroWorkstation32, MetroSolution32, MetroSave32, MetroDelete32, MetroCustomizeOff32, MetroCustomizeOn32, MetroTracing32, TileAdd32, FavsAddto32, MetroAddToHome32, MetroX32, MetroInfo32, MetroTools32, ScrollArrowUp19 };
        /// <summary>
        /// Fourteen names: seven kinds in their 32 variant, then the same seven kinds in their 16
        /// variant. FormMaintenance is second among the 32 names but sixth among the 16 names, so a
        /// position in one half does not match the same kind in the other half.
        /// </summary>
        public static string[] MenuImages = { FormGeneral32, FormMaintenance32, FormProcess32, FormReport32, FormTracker32, MetroIE32, Folder32, FormGeneral16, FormProcess16, FormReport16, FormTracker16, MetroIE16, FormMaintenance16, Folder16 };
    }
}
