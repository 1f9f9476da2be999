using System;

namespace Ice.Common
{
	/// <summary>
	/// This is a template of a message that can be thrown by any Brironix MessageException
	/// </summary>
	[Serializable]
	[ExceptionExcludeTrace]
	public class BrironixServerMessage : BrironixTemplateMessage<BrironixServerMessage>
	{
        /// <summary>
        /// Used for serialization and Exception caching
        /// </summary>
        public BrironixServerMessage()
        {
            // collectTrace is false, so the default construction skips gathering trace info.
            init("", null, null, null, false);
        }


        public BrironixServerMessage(BrironixExceptionData data)
        {
            // Uses the supplied data as given; no trace is gathered and no message text is set.
            Data = data;
        }

		/// <summary>
		/// Creates new exception with specified message
		/// </summary>
		/// <param name="message"></param>
		public BrironixServerMessage(string message)
		{
			this.init(message, null, null, null);
		}

        public BrironixServerMessage(string message, string program, string method, Exception ex)
        {
			this.init(message, program, method, ex);
        }

	}
}
