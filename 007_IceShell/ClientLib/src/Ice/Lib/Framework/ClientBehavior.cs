namespace Ice.Lib.Framework
{
	/// <summary>
	/// What a web page may ask of the client's session.
	/// </summary>
	public class ClientBehavior
	{
		/// <summary>
		/// Log on as another user, keeping the page's route and switching company when asked.
		/// </summary>
		public class ChangeSpecificUserArgs
		{
			public string UserId { get; set; }

			public bool PreserveRoute { get; set; }

			public bool SwitchCompany { get; set; }
		}
	}
}
