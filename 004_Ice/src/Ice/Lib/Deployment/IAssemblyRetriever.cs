namespace Ice.Lib.Deployment
{
    using System.Reflection;

    /// <summary>
    /// Retrieves assemblies by their identifier.
    /// </summary>
    public interface IAssemblyRetriever
    {
        /// <summary>
        /// Retrieves the assembly with the specified identifier.
        /// </summary>
        /// <param name="assemblyIdentifier">The assembly identifier.</param>
        /// <returns>The retrieved assembly.</returns>
        Assembly RetrieveAssembly(string assemblyIdentifier);
    }
}
