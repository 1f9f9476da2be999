/*
 * Loads assemblies by id through an inner IAssemblyLoader and keeps each result, keyed
 * case-insensitively, so repeated or concurrent requests for one id share a single load.
 * Invalidate drops one id, or all ids, so that the next request loads again.
 */
namespace Brironix.ServiceModel.Assemblies
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;
    using System.Threading;

    using Brironix.Assemblies;

    public class CachingAssemblyLoader: IAssemblyLoader
    {
        private readonly IAssemblyLoader assemblyLoader;

        private readonly ConcurrentDictionary<string, Lazy<Assembly>> cache = new ConcurrentDictionary<string, Lazy<Assembly>>(StringComparer.OrdinalIgnoreCase);

        public CachingAssemblyLoader(IAssemblyLoader assemblyLoader)
        {
            ParamGuard.NotNull(assemblyLoader, "assemblyLoader");
            this.assemblyLoader = assemblyLoader;
        }

        public virtual Assembly LoadAssembly(string assemblyId)
        {
            ParamGuard.Specified(assemblyId, "assemblyId");
            // Under contention GetOrAdd may build extra Lazy wrappers, but only the stored one is
            // returned and run, and ExecutionAndPublication runs the inner load once per stored
            // wrapper. A load that throws keeps rethrowing for that id until it is invalidated.
            return this.cache.GetOrAdd(assemblyId, LazyLoadAssembly).Value;
        }

        public virtual void Invalidate(string assemblyId = null)
        {
            if (string.IsNullOrEmpty(assemblyId))
            {
                this.cache.Clear();
            }
            else
            {
                Lazy<Assembly> removedItem;
                this.cache.TryRemove(assemblyId, out removedItem);
            }
        }

        private Lazy<Assembly> LazyLoadAssembly(string assemblyId)
        {
            return new Lazy<Assembly>(() => this.assemblyLoader.LoadAssembly(assemblyId), LazyThreadSafetyMode.ExecutionAndPublication);
        }
    }
}
