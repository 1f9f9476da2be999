/*
 * Runs an asynchronous delegate and blocks the calling thread until its task completes, returning
 * the result.
 */
using System;
using System.Threading.Tasks;

namespace Brironix.Utilities
{
	public static class AsyncHelper
	{
		public static TResult RunSync<TResult>(Func<Task<TResult>> method)
			=> method().GetAwaiter().GetResult();

		public static void RunSync(Func<Task> method)
			=> method().GetAwaiter().GetResult();
	}
}
