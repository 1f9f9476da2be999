using log4net;
using log4net.Config;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// The DMT's diagnostic log (log4net), configured from the program's configuration file.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Reads the log4net section of the program's .config file; without one, nothing is
        /// logged.
        /// </summary>
        public static void Configure()
        {
            XmlConfigurator.Configure();
        }
    }
}
