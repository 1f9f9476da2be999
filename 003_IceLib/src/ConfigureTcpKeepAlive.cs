/*
 * Enables TCP keep-alive for ServicePointManager when given a positive constant-format duration.
 * For example, 00:00:30 sets both the time and the interval to 30000 ms, and any other input is
 * ignored.
 */
using System;
using System.Globalization;
using System.Net;

namespace Ice.Lib
{
   internal static class ConfigureTcpKeepAlive
   {
      public static void Configure(string keepAliveValue)
      {
         if (!string.IsNullOrWhiteSpace(keepAliveValue) &&
             TimeSpan.TryParseExact(keepAliveValue.Trim(), "c", CultureInfo.InvariantCulture, out TimeSpan timespanValue)
             && timespanValue.TotalMilliseconds > 0)
         {
            ServicePointManager.SetTcpKeepAlive(true, (int)timespanValue.TotalMilliseconds, (int)timespanValue.TotalMilliseconds);
         }
      }
   }
}
