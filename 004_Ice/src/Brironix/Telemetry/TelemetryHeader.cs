namespace Brironix.Telemetry
{
    using System.Runtime.Serialization;
    using Brironix.ServiceModel.Headers;

    /// <summary>
    /// Response header in which the server reports a company's telemetry state. Reading the header
    /// records that state in <see cref="TelemetryShared"/>.
    /// </summary>
    [DataContract]
    public class TelemetryHeader : ICallHeader
    {
        public string Name { get { return @"Telemetry"; } }

        public string Namespace { get { return @"urn:epic:headers:Telemetry"; } }

        [DataMember]
        public string CompanyID { get; set; }

        [DataMember]
        public bool HasTelemetry { get; set; }

        [DataMember]
        public string TelemetryKey { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            TelemetryShared.SetTelemetryStatus(this.CompanyID, new TelemetryStatus { HasTelemetry = this.HasTelemetry, TelemetryKey = this.TelemetryKey });
        }
    }
}
