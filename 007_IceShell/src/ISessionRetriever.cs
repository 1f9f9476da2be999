/*
 * Read-only access to the session's application server and external identity.
 */
namespace IceShell
{
	internal interface ISessionRetriever
	{
		string AppServer { get; }
		string ExternalIdentity { get; }
	}
}
