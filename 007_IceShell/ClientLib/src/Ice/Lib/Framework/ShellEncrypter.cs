namespace Ice.Lib.Framework
{
	/// <summary>
	/// Protects values the shell keeps for the user.
	/// </summary>
	public class ShellEncrypter
	{
	}
}
