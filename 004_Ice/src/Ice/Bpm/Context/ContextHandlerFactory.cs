namespace Ice.Bpm.Context
{
	using System;
	using System.Collections.Concurrent;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Common base of the BPM client context handlers (<see cref="ICallContextHandler"/> and
	/// <see cref="ICallContextHandler2"/>).
	/// </summary>
	public interface ICallContextHandlerBase
	{
	}

	/// <summary>
	/// Finds the client handler for a handler id sent by the server. The id is the name of a class
	/// that implements <see cref="ICallContextHandlerBase"/> (simple or full name) in an assembly
	/// loaded in the process; one instance per id is created and kept.
	/// </summary>
	public static class ContextHandlerFactory
	{
		private static readonly ConcurrentDictionary<string, ICallContextHandlerBase> handlers = new ConcurrentDictionary<string, ICallContextHandlerBase>(StringComparer.OrdinalIgnoreCase);

		/// <returns>The handler, or null when no class of that name is loaded.</returns>
		public static ICallContextHandlerBase GetHandler(string handlerId)
		{
			if (string.IsNullOrEmpty(handlerId))
			{
				return null;
			}

			ICallContextHandlerBase handler;
			if (handlers.TryGetValue(handlerId, out handler))
			{
				return handler;
			}

			var handlerType = FindHandlerType(handlerId);
			if (handlerType == null)
			{
				return null;
			}

			return handlers.GetOrAdd(handlerId, id => (ICallContextHandlerBase)Activator.CreateInstance(handlerType));
		}

		private static Type FindHandlerType(string handlerId)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				catch (Exception)
				{
					continue;
				}

				var match = types.FirstOrDefault(t => !t.IsAbstract && !t.IsInterface
					&& typeof(ICallContextHandlerBase).IsAssignableFrom(t)
					&& t.GetConstructor(Type.EmptyTypes) != null
					&& (string.Equals(t.Name, handlerId, StringComparison.OrdinalIgnoreCase) || string.Equals(t.FullName, handlerId, StringComparison.OrdinalIgnoreCase)));
				if (match != null)
				{
					return match;
				}
			}

			return null;
		}
	}
}
