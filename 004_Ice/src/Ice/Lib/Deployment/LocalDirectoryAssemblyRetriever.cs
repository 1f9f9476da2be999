using System;
using System.IO;
using System.Reflection;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// Retrieves an assembly by assuming the supplied identifer is a simple file name in the supplied directory.
    /// </summary>
    /// <remarks>If the identifier ends in ".dll" or ".exe" only the files with the exact file name is consider.
    /// Otherwise files with those extension as well as no extension are considered.</remarks>
    public class LocalDirectoryAssemblyRetriever : IAssemblyRetriever
    {
        /// <summary>
        /// Validated as non-blank at construction; its existence is not checked.
        /// </summary>
        readonly string searchDirectory;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <exception cref="System.ArgumentException">Thrown when <paramref name="searchDirectory"/> fails validation.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="searchDirectory"/> is null.</exception>
        /// <param name="searchDirectory">
        /// Directory to search for assemblies.
        /// </param>
        public LocalDirectoryAssemblyRetriever( string searchDirectory )
        {
            if( searchDirectory == null )
               throw new ArgumentNullException( "searchDirectory" );
            if( searchDirectory.Trim().Length == 0 )
                throw new ArgumentException( "The directory must be a non-empty string.", "searchDirectory" );

            this.searchDirectory = searchDirectory;
        }

        /// <summary>
        /// Gets the value which specifies the directory to use to search for assemblies.
        /// </summary>
        public string SearchDirectory
        {
            get { return searchDirectory; }
        }

        /// <summary>
        /// Attepts to retrieve the assembly by appending file names to the current search directory according to the
        /// rules specified in the remarks.
        /// </summary>
        /// <param name="assemblyIdentifier">File name of the assembly to find in the current search directory.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when 
        /// <paramref name="assemblyIdentifier"/> is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when 
        /// <paramref name="assemblyIdentifier"/> is an empty string.</exception>
        /// <returns>The assembly found at the hardcoded local path specified in the constructor, or null if no 
        /// assembly could be found with the given name in that directory.</returns>
        /// <seealso cref="LocalDirectoryAssemblyRetriever.SearchDirectory"/>
        public Assembly RetrieveAssembly( string assemblyIdentifier )
        {
            if( assemblyIdentifier == null )
                throw new ArgumentNullException( "assemblyIdentifier" );
            if( assemblyIdentifier.Trim().Length == 0 )
                throw new ArgumentException( "The assemblyIdentifier must be a non-empty string.", "assemblyIdentifier" );

            string assemblyPath;

            // Without a known extension, .dll, then .exe, then the bare name are tried, in that
            // order.
            if( !assemblyIdentifier.EndsWith( ".dll", StringComparison.OrdinalIgnoreCase ) 
                && !assemblyIdentifier.EndsWith( ".exe", StringComparison.OrdinalIgnoreCase ) )
            {
                assemblyPath = Path.Combine(SearchDirectory, assemblyIdentifier + ".dll");
                // Loading is delegated to FileNameBasedAssemblyRetriever, so a file that exists
                // but cannot load throws instead of returning null.
                if( File.Exists(assemblyPath) )
                    return (new FileNameBasedAssemblyRetriever()).RetrieveAssembly(assemblyPath);

                assemblyPath = Path.Combine(SearchDirectory, assemblyIdentifier + ".exe");
                if( File.Exists(assemblyPath) )
                    return (new FileNameBasedAssemblyRetriever()).RetrieveAssembly(assemblyPath);
            }

            assemblyPath = Path.Combine( SearchDirectory, assemblyIdentifier );
            if( File.Exists( assemblyPath ) )
                return (new FileNameBasedAssemblyRetriever()).RetrieveAssembly( assemblyPath );

            // Null here lets CompositeAssemblyRetriever move on to the next retriever.
            return null;
        }
    }
}
