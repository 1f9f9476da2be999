using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// Retrieves an assembly by querying the supplied retrievers.  The queries are performed in order of occurrence
    /// in the supplied retrievers, with the first non-null assembly being returned.
    /// </summary>
    public class CompositeAssemblyRetriever : IAssemblyRetriever
    {
        /// <summary>
        /// Copied at construction, so later changes to the caller's sequence do not affect lookup
        /// order.
        /// </summary>
        private readonly IList<IAssemblyRetriever> assemblyRetrievers;
            
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="assemblyRetrievers">The sequence of retrievers.  The retriever query results are examined in order,
        /// with the first non-null assembly being returned.</param>
        public CompositeAssemblyRetriever(params IAssemblyRetriever[] assemblyRetrievers)
        {
            this.assemblyRetrievers = new List<IAssemblyRetriever>(assemblyRetrievers);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="assemblyRetrievers">The sequence of retrievers.  The retriever query results are examined in order,
        /// with the first non-null assembly being returned.</param>
        public CompositeAssemblyRetriever(IEnumerable<IAssemblyRetriever> assemblyRetrievers)
        {
            this.assemblyRetrievers = new List<IAssemblyRetriever>(assemblyRetrievers);
        }

        /// <summary>
        /// Gets the sequence of retrievers used by this instance.
        /// </summary>
        /// <remarks>This property is exposed for inspection purposes only.</remarks>
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        public IList<IAssemblyRetriever> AssemblyRetrievers
        {
            get { return assemblyRetrievers; }
        }
        
        /// <summary>
        /// Constructs an assembly retriever given a sequence of zero or more assembly retrievers.  For zero retrievers
        /// null is returned.  For one retriever the supplied retriever is returned.  For more than one retriever
        /// an instance of <see cref="CompositeAssemblyRetriever"/> containing the supplied retrievers is returned.
        /// </summary>
        /// <param name="retrievers">The sequence of retrievers from which to construct the appropriate assembly
        /// retriever.</param>
        /// <returns>The assembly retriever constructed.</returns>
        public static IAssemblyRetriever BuildSimpleOrCompositeAssemblyRetriever( IEnumerable<IAssemblyRetriever> retrievers )
        {
            // Count() may enumerate the sequence, and First() or the constructor enumerates it
            // again, so a lazily built sequence is walked twice.
            switch( retrievers.Count() )
            {
                case 0:
                    // Callers must handle null when no retriever is supplied.
                    return null;

                case 1:
                    // A single retriever is returned unwrapped to avoid one level of indirection.
                    return retrievers.First();

                default:
                    return new CompositeAssemblyRetriever( retrievers );		// does not use any default search paths
            }
        }

        /// <summary>
        /// Attepts to retrieve the assembly by querying all of the assembly retrievers in the order they occur
        /// in the <see cref="AssemblyRetrievers"/> collection.
        /// </summary>
        /// <remarks>The first non-null result is returned.</remarks>
        /// <param name="assemblyIdentifier">See <see cref="IAssemblyRetriever.RetrieveAssembly"/> for more information.</param>
        /// <returns>The first non-null result from an inner retriever, or null if no such result was found.</returns>
        public Assembly RetrieveAssembly( string assemblyIdentifier )
        {
            // Order matters: the first retriever that finds the assembly wins, and later ones are
            // never queried.
            foreach( var inner in assemblyRetrievers )
            {
                // An inner retriever that throws, such as FileNameBasedAssemblyRetriever on a
                // missing file, stops the search instead of falling through to the next one.
                var ass = inner.RetrieveAssembly( assemblyIdentifier );
                if( ass != null )
                    return ass;
            }

            return null;
        }
    }
}
