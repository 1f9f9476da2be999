namespace Ice.Api.Serialization
{
    using Newtonsoft.Json;

    internal static class JsonSerializerFactory
    {
        /// <summary>
        /// Construct a new JsonSerializer based on the JsonSerializer default settings
        /// </summary>
        public static JsonSerializer Default
        {
            get 
            { 
                // Builds a new serializer on every access, so a caller may add converters without
                // affecting other callers.
                return BuildDefaultJsonSerializer(); 
            }
        }

        private static JsonSerializer BuildDefaultJsonSerializer()
        {
            var serializer = JsonSerializer.CreateDefault();
            // Contract datasets are read by deserializing their matching tableset through this
            // same serializer, which then uses the tableset converter below.
            serializer.Converters.Add(new JsonToContractDataSetConverter());
            serializer.Converters.Add(new IceTablesetConverter());

            // Write versions as strings
            const SafeVersionConverter.SerializeFormat SerializeCorrectly = SafeVersionConverter.SerializeFormat.String;
            serializer.Converters.Add(new SafeVersionConverter(() => SerializeCorrectly));

            // Write untyped datasets together with their schema
            serializer.Converters.Add(new UntypedDataSetConverter(() => true));

            return serializer;
        }
    }
}
