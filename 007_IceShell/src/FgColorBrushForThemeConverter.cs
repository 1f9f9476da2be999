using System;
using System.Windows.Data;
using System.Windows.Media;

namespace IceShell
{
	/// <summary>
	/// Converts ("borrowed" from BgColorForThemeConverter) the Property BackgroundColorName, a String, into a Brush
	/// So that Widgets can use simpler Bindings to specify FontColor, which this converter then uses to override Theme,
	/// so all that is needed is to put:
	/// <para>&lt;TextBlock Text="{Binding Description}"</para>
	/// <para> Foreground="{Binding Path=fontColorName, Converter={x:Static Ice:StaticClassGlobalResources.FgColorBrushForTheme} }"&gt;</para>
	/// <para>in a data template</para>
	/// </summary>
	public sealed class FgColorBrushForThemeConverter : IValueConverter
	{
		/// <summary>
		/// In this case we don't even need convert the value of the biding (which should be the ThemeContext "Fluff"),
		/// 
		/// we we just look up the provided color (from ThemeContext.FontColorName via binding)in the current ColorPalette,
		/// which produces a Brush which should "fit" into ThemeContext
		///
		/// Note that if no color palette is available, the result will be a bright red
		/// </summary>
		/// <param name="themeContext">the value returned by the binding which triggered this convert</param>
		/// <param name="targetType">not used, it is the type of the bound property, Brush in our usage</param>
		/// <param name="bgColorName">the name of the color to be used from SessionMgr.LastColorPalette Property</param>
		/// <param name="culture">not used</param>
		/// <returns>A def color from the current SessionMg.LastColorPalette, or Red (i.e. no color palette available)</returns>
		public object Convert(object themeContext, Type targetType, object bgColorName, System.Globalization.CultureInfo culture)
		{
			// use an empty name as default
			var colName = (bgColorName != null ? bgColorName.ToString() : "");

			// The bound value is ignored; only the converter parameter chooses the color, and a
			// null parameter is sent as an empty name. Both the session manager and its palette
			// may be null, so both are checked before use.
			if (BaseApp.SessionMgr != null && BaseApp.SessionMgr.LastColorPalette != null)
			{
				// since we have the current theme from the ctl, we can call the ctl's GetColor method to get not just a string or color, but
				// the relavant Brush resource from the theme...
				return BaseApp.SessionMgr.LastColorPalette.GetFgColor(colName);
			}

			// A new brush is built on each call that has no palette.
			return new SolidColorBrush(Colors.Red);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Bindings using this converter must be one-way, because any write back to the source
			// throws.
			throw new NotImplementedException(); // NEVER NEEDED
		}
	}
}
