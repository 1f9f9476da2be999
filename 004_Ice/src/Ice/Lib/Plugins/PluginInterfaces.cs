namespace Ice.Lib.Plugins
{
    using System;

    /// <summary>
    /// Base interface of plugins.
    /// </summary>
    public interface IPluginBase : IDisposable
    {
        /// <summary>
        /// Gets or sets the product code of the plugin.
        /// </summary>
        string ProductCode { get; set; }
    }

    /// <summary>
    /// Provides plugin data.
    /// </summary>
    public interface IPluginData
    {
        /// <summary>
        /// Gets the property name.
        /// </summary>
        object PropertyName { get; }
    }
}
