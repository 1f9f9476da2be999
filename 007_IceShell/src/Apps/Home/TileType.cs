/*
 * Three sets of one-letter codes for home page tiles: the tile's kind, how it is displayed, and
 * what its link opens. The same letter means different things in different sets; for example, U is
 * UnknownU, Url and Url, and F is UnknownF and Form.
 */
namespace IceShell.Apps.Home
{
	public static class TileType
	{
		public const string Favorite = "V";
		public const string General = "G";
		public const string Baq = "B";
		public const string Link = "K";
		public const string Metric = "M";
		public const string UnknownD = "D";
		public const string UnknownA = "A";
		public const string UnknownU = "U";
		public const string UnknownF = "F";
		public const string DataDiscovery = "Y";
	}

	public static class TileDisplayType
	{
		public const string Image = "I";
		public const string Url = "U";
		public const string Default = "D";
	}

	public static class TileLinkType
	{
		public const string File = "P";
		public const string Form = "F";
		public const string Url = "U";
		public const string NoAction = "N";
	}
}
