/*
 * Decides which status bar items show, using the user's saved flags; company and site are settable
 * flags that start true.
 */
using Ice.BO;
using Ice.Core;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// Which session values the status bar shows: the user's choices, where the session has a value.
	/// </summary>
	public class StatusPanelItemVisibilityDeterminer
	{
		private readonly UserFileDataSet.UserFileRow userRow;
		private readonly Session session;

		public StatusPanelItemVisibilityDeterminer(UserFileDataSet.UserFileRow userRow, Session session)
		{
			this.userRow = userRow;
			this.session = session;
		}

		public bool CanShowCompany { get; set; } = true;

		public bool CanShowSite { get; set; } = true;

		public bool ShowLanguage => this.userRow.ViewStatusPanelLanguage;

		public bool ShowServer => this.userRow.ViewStatusPanelServer;

		public bool ShowUserId => this.userRow.ViewStatusPanelUserID;

		/// <summary>
		/// Both the flag and a non-empty session value are needed: a null or empty WorkstationID
		/// hides the item even when the user's flag is set. ShowSolution works the same way with
		/// SolutionID.
		/// </summary>
		public bool ShowWorkstation => this.userRow.ViewStatusPanelWorkstationID && !string.IsNullOrEmpty(this.session.WorkstationID);

		public bool ShowSolution => this.userRow.ViewStatusPanelSolutionID && !string.IsNullOrEmpty(this.session.SolutionID);
	}
}
