/*
 * Names of the shell's colour settings: five favorite colours, four backgrounds, the bars colour
 * and the highlight colour.
 */
namespace IceShell.Apps.Controls
{
	public static class ColorNames
	{
		public const string Color1 = "FaveColor1";
		public const string Color2 = "FaveColor2";
		public const string Color3 = "FaveColor3";
		public const string Color4 = "FaveColor4";
		public const string Color5 = "FaveColor5";
		public const string Background1 = "MainBackground";
		public const string Background2 = "Background2";
		public const string Background3 = "Background3";
		public const string Background4 = "Background4";
		public const string ColorBars = "ShellBarsColor";
		public const string HighlightColor = "HighlightColor";
	}
}
