namespace Brironix.Assemblies
{
    using System.Reflection;

    /// <summary>
    /// Loads assemblies by their identifier.
    /// </summary>
    public interface IAssemblyLoader
    {
        /// <summary>
        /// Loads the assembly with the specified identifier.
        /// </summary>
        /// <param name="assemblyId">The assembly identifier.</param>
        /// <returns>The loaded assembly.</returns>
        Assembly LoadAssembly(string assemblyId);
    }
}
