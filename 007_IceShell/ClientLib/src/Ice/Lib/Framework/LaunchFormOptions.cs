using Ice.BO;

namespace Ice.Lib.Framework
{
	/// <summary>
	/// What a launched form is handed: who launched it, its menu row and the values passed in.
	/// </summary>
	public class LaunchFormOptions
	{
		public ILaunch Sender { get; set; }

		/// <summary>
		/// A one-row menu set holding the menu row the form was launched from.
		/// </summary>
		public System.Data.DataSet MenuDataSet { get; set; }

		public object ValueIn { get; set; }

		public object ContextValue { get; set; }
	}
}
