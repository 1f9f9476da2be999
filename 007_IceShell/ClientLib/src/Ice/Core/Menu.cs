namespace Ice.Core
{
	/// <summary>
	/// The menu entry a form was started from.
	/// </summary>
	public class Menu
	{
	}
}
