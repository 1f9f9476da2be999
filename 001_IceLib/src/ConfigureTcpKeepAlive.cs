using System;
using System.Globalization;
using System.Net;

namespace Ice.Lib
{
    internal static class ConfigureTcpKeepAlive
    {
        #region Public Methods

        /// <summary>
        /// The 
        /// <see cref="Configuration"/>
        /// is read and the keep alive is extracted and set
        /// as the 
        /// <see cref="ServicePointManager"/>
        /// ' keep alive timeout value, in milliseconds.
        /// Does not alter this value if the value is a value we don't understand.
        /// </summary>
        /// <param name="keepAliveValue">The raw value read from the configuration.</param>
        public static void Configure(string keepAliveValue)
        {
            TimeSpan timeSpan;
            // We expect a TimeSpan format so defer to what .Net provides as TryParseExact.
            //  Invalid? Do nothing and move on.
            if (!string.IsNullOrWhiteSpace(keepAliveValue)
                && TimeSpan.TryParseExact(keepAliveValue.Trim(), "c", CultureInfo.InvariantCulture, out timeSpan)
                && timeSpan.TotalMilliseconds > 0)
            {
                // This changes a process-wide ServicePointManager setting, so it affects every
                // connection opened afterwards. A span longer than int.MaxValue milliseconds
                // overflows the cast.
                ServicePointManager.SetTcpKeepAlive(true, (int)timeSpan.TotalMilliseconds, (int)timeSpan.TotalMilliseconds);
            }
        }
        #endregion
    }
}
