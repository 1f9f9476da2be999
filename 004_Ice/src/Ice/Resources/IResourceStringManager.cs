namespace Ice.Resources
{
    using System.Resources;

    /// <summary>
    /// Provides centralized management for all application UI string resources.
    /// </summary>
    public interface IResourceStringManager
    {
        /// <summary>
        /// Retrieves a resource string.
        /// </summary>
        /// <param name="id">The key that identifies the resource. </param>
        /// <param name="programID">The program the string is required by.</param>
        /// <returns>The string value or string id if the value does not exist.</returns>
        string GetString(string id, string programID);

        /// <summary>
        /// Registers a mapping between an ice program and a global ResourceManager.
        /// </summary>
        /// <param name="resourceManager"></param>
        /// <param name="programID">The Ice Program Platform object who's class is expected to have the resources.</param>
        void Register(ResourceManager resourceManager, string programID);

        /// <summary>
        /// Retrieves the ResourceManager associatd with the specificed program.
        /// </summary>
        /// <param name="programID">The program the resource manager is required by.</param>
        /// <returns>The <see cref="ResourceManager"/>, otherwise null.</returns>
        ResourceManager GetResourceManager(string programID);
    }
}
