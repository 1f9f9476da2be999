namespace Ice.Api
{
    /// <summary>
    /// Names of properties used in REST request and response bodies.
    /// </summary>
    internal static class WellKnownRestPropertyNames
    {
        /// <summary>
        /// These JSON property names must match what both client and server put in REST bodies.
        /// </summary>
        public const string Parameters = "parameters";
        public const string ReturnObj = "returnObj";
    }
}
