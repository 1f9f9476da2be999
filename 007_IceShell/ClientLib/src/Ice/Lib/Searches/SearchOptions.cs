namespace Ice.Lib.Searches
{
	public enum SearchMode
	{
		Normal,
		AutoSearch,
	}

	/// <summary>
	/// What a search returns: the rows picked (RowSet) or their list.
	/// </summary>
	public enum DataSetMode
	{
		RowSet,
		ListDataSet,
	}

	public enum SelectMode
	{
		Single,
		Multi,
	}

	/// <summary>
	/// How a search runs and what it returns.
	/// </summary>
	public class SearchOptions
	{
		public SearchOptions(SearchMode searchMode)
		{
			this.SearchMode = searchMode;
		}

		public SearchMode SearchMode { get; }

		public DataSetMode DataSetMode { get; set; }

		public SelectMode SelectMode { get; set; }
	}
}
