namespace Ice.Lib.Framework
{
	/// <summary>
	/// The launcher handed to client code: it carries the session the code runs in.
	/// </summary>
	public class ILauncher : ILaunch
	{
		public ILauncher(Ice.Core.Session session)
		{
			this.Session = session;
		}

		public Ice.Core.Session Session { get; }

		object ILaunch.Session
		{
			get { return this.Session; }
		}

		string ILaunch.WhoAmI
		{
			get { return this.GetType().Assembly.GetName().Name; }
		}
	}
}
