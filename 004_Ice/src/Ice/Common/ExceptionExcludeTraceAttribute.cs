using System;

namespace Ice.Common
{
	/// <summary>
	/// This attribute can be applied to methods in the App Server.  It has
	/// no significance in other clients.  And it tells the App Server to automatically
	/// excluded stack trace information when sending an exception back to the client.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Struct)]
	public class ExceptionExcludeTraceAttribute : Attribute
	{
		private readonly ExceptionExcludeTraceAttribute.Options _options;

		public enum Options
		{
			/// <summary>
			/// This is the only option, so both constructors store the same value.
			/// </summary>
			Enabled // <-- Default
		}

		public ExceptionExcludeTraceAttribute()
		{
			// The stored option is never exposed; only the presence of the attribute is visible.
			_options = ExceptionExcludeTraceAttribute.Options.Enabled;
		}

		public ExceptionExcludeTraceAttribute(ExceptionExcludeTraceAttribute.Options options)
		{
			_options = options;
		}
	}
}
