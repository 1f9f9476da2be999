namespace Ice.Lib.Framework
{
	/// <summary>
	/// The handling of search results the shell shows (its members are imported with "using static").
	/// </summary>
	public static class SearchResultsHandler
	{
	}
}
