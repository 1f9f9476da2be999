using System.Reflection;

namespace Brironix.DMT.Lib.Extensions
{
    /// <summary>
    /// The loaded historical imports' library, whose [DMTImport] types fill the historical menu.
    /// </summary>
    public static class HistoricalData
    {
        public static Assembly ExtensionAssembly { get; internal set; }
    }
}
