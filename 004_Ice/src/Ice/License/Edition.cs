namespace Ice.License
{
	using System;

	/// <summary>
	/// Identifiers of the product editions a session can report (its EditionID).
	/// </summary>
	public static class Edition
	{
		public static readonly Guid IceExtend = new Guid("00000001-B687-48F8-B0EC-B58DD5094F57");
	}
}
