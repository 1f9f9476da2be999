namespace Ice.Core
{
	/// <summary>
	/// What identifies where a session works: its server, company and site.
	/// </summary>
	public interface ISession
	{
		string AppServer { get; }

		string CompanyID { get; }

		string PlantID { get; }
	}
}
