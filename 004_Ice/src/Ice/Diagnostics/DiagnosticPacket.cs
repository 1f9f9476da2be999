namespace Ice.Diagnostics
{
    /// <summary>
    /// This should be considered deprecated.  The client side tracing does not record all information about
    /// Business method calls, only the client side WCF call, information previously kept in 
    /// the DiagnosticPacket does not apply.  Client datatrace information is contained in a new object called
    /// TracePacket, as well as the new client datatrace infrastructure.
    /// </summary>
    public class DiagnosticPacket
    {
        /// <summary>
        /// Kept only for compatibility and is never filled by client tracing; see TracePacket.
        /// </summary>
        public long TotalTime { get; set; }
        public long BpmTime { get; set; }
        public long BpmDataFormTime { get; set; }
        public long ChannelTime { get; set; }
        public int Retries { get; set; }

    }
}
