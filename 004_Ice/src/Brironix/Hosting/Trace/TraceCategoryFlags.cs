namespace Brironix.Hosting.Trace
{
    using System;

    /// <summary>
    /// Specifies the types of trace logging that occurs throughout the system.
    /// </summary>
    [Flags]
    public enum Category
    {
        /// <summary>
        /// No logging.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Logs security messages.
        /// </summary>
        Security = 1,

        /// <summary>
        /// Logs database messages.
        /// </summary>
        Database = 2,

        /// <summary>
        /// Logs framework messages.
        /// </summary>
        Framework = 4,

        /// <summary>
        /// Logs activity messages.
        /// </summary>
        CallActivity = 8,
        
        /// <summary>
        /// Logs hosting messages.
        /// </summary>
        Hosting = 16,
        
        /// <summary>
        /// Logs application messages.
        /// </summary>
        Application = 32,
        
        /// <summary>
        /// Logs performance messages.
        /// </summary>
        Benchmark = 64
    }

    /// <summary>
    /// Specifies the level of detail of trace logging.
    /// </summary>
    public enum Level
    {
        /// <summary>
        /// No logging.
        /// </summary>
        None = 0,

        /// <summary>
        /// Logs critical messages only.
        /// </summary>
        Critical = 1,

        /// <summary>
        /// Logs informational messages.
        /// </summary>
        Info = 2,

        /// <summary>
        /// Logs all messages.
        /// </summary>
        Verbose = 3
    }
}
