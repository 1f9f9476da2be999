using System.IO;


namespace Ice
{
    /// <summary>
    /// Interface of Data Contract Serializer.
    /// </summary>
    public interface IDCSerializer
    {
        /// <summary>
        /// Serializes to the specified stream.
        /// </summary>
        /// <param name="stream">The IO stream.</param>
        void Serialize(Stream stream);

        /// <summary>
        /// Deserializes from the specified stream.
        /// </summary>
        /// <param name="stream">The IO stream.</param>
        void Deserialize(Stream stream);
    }
}
