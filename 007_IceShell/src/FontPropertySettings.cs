/*
 * Holds the shell's font family, size and weight as change-notifying properties and resets them
 * from a color theme. ApplyCurrentTheme first sets defaults, then replaces each one for which the
 * theme gives its own value.
 */
using System.Windows;
using IceShell.Apps.Controls;
using Media = System.Windows.Media;

namespace IceShell
{
	public class FontPropertySettings : Apps.NotifyPropertyChangedBase
	{
		private Media.FontFamily _currentFontFamily;
		public Media.FontFamily CurrentFontFamily
		{
			get => _currentFontFamily;
			set => RaiseAndSetIfChanged(ref _currentFontFamily, value, nameof(CurrentFontFamily));
		}

		private double _currentFontSize;
		public double CurrentFontSize
		{
			get => _currentFontSize;
			set => RaiseAndSetIfChanged(ref _currentFontSize, value, nameof(CurrentFontSize));
		}

		private FontWeight _currentFontWeight;
		public FontWeight CurrentFontWeight
		{
			get => _currentFontWeight;
			set => RaiseAndSetIfChanged(ref _currentFontWeight, value, nameof(CurrentFontWeight));
		}

		internal void ApplyCurrentTheme(ColorTheme currentTheme, SettingsApp settings)
		{
			// Defaults are set first so that any value the theme leaves unset falls back to Segoe
			// UI, Light, 14 rather than keeping an earlier theme's value.
			CurrentFontFamily = new Media.FontFamily("Segoe UI");
			CurrentFontWeight = FontWeights.Light;
			CurrentFontSize = 14;

			if (currentTheme.FontSettings.CurrentFontFamily != null)
			{
				CurrentFontFamily = currentTheme.FontSettings.CurrentFontFamily;
			}
			if (currentTheme.FontSettings.CurrentFontWeight.HasValue)
			{
				CurrentFontWeight = currentTheme.FontSettings.CurrentFontWeight.Value;
			}
			// A size of zero counts as unset. For example, a theme with size 0 leaves the size at
			// 14.
			if (currentTheme.FontSettings.CurrentFontSize != 0)
			{
				CurrentFontSize = currentTheme.FontSettings.CurrentFontSize;
			}
		}
	}
}
