using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using Ice.Diagnostics;
using System.Globalization;

namespace Ice.Lib.Deployment
{
    /// <summary>
    /// Retrieves an assembly by assuming that the identifier is a valid file path.
    /// </summary>
    /// <remarks>It also checks for matching files with the ".dll" or ".exe" extension has been added to the identifier.</remarks>
    public class FileNameBasedAssemblyRetriever : IAssemblyRetriever
    {
        /// <summary>
        /// Category tag written with the trace messages from this retriever.
        /// </summary>
        internal const string AssemblyReflectorTag = "AssemblyReflector";
        static readonly TraceSwitch traceAssemblyReflector = DataTracer.AssemblyReflector;
        /// <summary>
        /// Attepts to retrieve the assembly by treating the identifier as a complete file path or a file name
        /// without a extension.  In the latter case, the instance will also check for the existence of files
        /// with a ".dll" or ".exe" extension appended to the supplied identifier.
        /// 
        /// If the assembly cannot be found an exception will be thrown.
        /// </summary>
        /// <param name="assemblyIdentifier">Full path to the assembly file, or the assembly file name without
        /// a extension.</param>
        /// <exception cref="System.IO.FileNotFoundException">
        /// Thrown if the assembly cannot be found.
        /// </exception>
        /// <returns></returns>
        public Assembly RetrieveAssembly( string assemblyIdentifier )
        {
            try
            {
                // Throws FileNotFoundException when no candidate file exists; the outer catch
                // traces it and rethrows.
                string assemblyFilePath = GetFileNameToUseFromIdentifier( assemblyIdentifier );

                if (traceAssemblyReflector.TraceVerbose)
                    Trace.WriteLine("Loading assembly: " + assemblyFilePath, AssemblyReflectorTag);

                // Reads the assembly identity from the file without loading it, so it can be
                // compared with what Load actually returns.
                AssemblyName fileName = AssemblyName.GetAssemblyName(assemblyFilePath);
                Assembly assembly;
                try
                {
                    // Load by name may bind to a different copy with the same simple name, for
                    // example from the probing path, so the full name is checked next.
                    assembly = System.Reflection.Assembly.Load(fileName);
                    // Ordinal comparison: any difference in version, culture or public key token
                    // counts as a mismatch.
                    if (!assembly.FullName.Equals(fileName.FullName, StringComparison.Ordinal))
                    {
                        try
                        {
                            // Loads the exact file on a mismatch; if that fails, the assembly from
                            // Load is kept.
                            assembly = System.Reflection.Assembly.LoadFile(assemblyFilePath);
                        }
                        catch (Exception ex)
                        {
                            if (traceAssemblyReflector.TraceVerbose)
                                Trace.WriteLine("Attempt to load assembly by filename:" + assemblyFilePath + "error: " + ex.Message, AssemblyReflectorTag);
                            //ignore exception and use the strong name assembly
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    // When binding by name cannot find the assembly, loading straight from the
                    // located path is the fallback.
                    assembly = System.Reflection.Assembly.LoadFile(assemblyFilePath);
                }

                if (traceAssemblyReflector.TraceInfo)
                    Trace.WriteLine("Loaded assembly: " + fileName.FullName);
                return assembly;
            }
            catch( Exception ex )
            {
                if( traceAssemblyReflector.TraceError )
                    Trace.WriteLine( 
                        string.Format( CultureInfo.InvariantCulture, "Failed to load assembly: {0}\n\r{1}", 
                                       assemblyIdentifier, ex.ToString() ), AssemblyReflectorTag );

                // Rethrows after tracing, so callers see the original exception.
                throw;
            }
            
        }

        /// <summary>
        /// Returns all file names that the retriever will try to load the assembly from.
        /// </summary>
        /// <param name="assemblyFileName"></param>
        /// <returns></returns>
        public static IEnumerable<string> FileNamesToTry( string assemblyFileName )
        {
            // An identifier that already has a .dll or .exe extension is tried as-is with no extra
            // suffix, so "a.dll" never becomes "a.dll.dll".
            if( HasAssemblyExtension(assemblyFileName) )
            {
                yield return assemblyFileName;
                yield break;
            }

			// Otherwise .dll is tried before .exe; the bare name itself is never tried. For
			// example, "Foo" gives "Foo.dll", then "Foo.exe".
			yield return assemblyFileName + ".dll";
			yield return assemblyFileName + ".exe";
        }


        /// <summary>
        /// Returns true if the supplied string is a valid Portal assembly extension.
        /// </summary>
        /// <param name="assemblyFileName">String to test for assembly extension.</param>
        public static bool HasAssemblyExtension( string assemblyFileName )
        {
            // Extension matching ignores case, so ".DLL" counts too.
            string extension = Path.GetExtension( assemblyFileName );
			return string.Equals(extension, ".dll", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(extension, ".exe", StringComparison.OrdinalIgnoreCase);
        }

        
        /// <summary>
        /// Parses the assemblyIdentifier string into a file name that can be loaded into a byte stream.
        /// </summary>
        /// <param name="assemblyIdentifier">The assembly identifier.</param>
        /// <exception cref="System.IO.FileNotFoundException">Thrown if the target file does not exist.</exception>
        /// <returns>A fully qualified file name of an existing assembly file.</returns>
        private static string GetFileNameToUseFromIdentifier( string assemblyIdentifier )
        {
            string fileName;

            // A bare file name is resolved against the application base directory rather than the
            // current working directory.
            if( Path.GetDirectoryName( assemblyIdentifier ).Length == 0 )
                fileName = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, assemblyIdentifier );
            else
                fileName = assemblyIdentifier;

            // The first existing candidate wins.
            foreach( string name in FileNamesToTry( fileName ) )
            {
                if( File.Exists( name ) )
                    return name;
            }

            throw new FileNotFoundException(
                string.Format( CultureInfo.CurrentCulture, "The assembly '{0}' could not be found.", assemblyIdentifier ),
                assemblyIdentifier );
        }       

    }
}
