namespace Brironix.Security.DataMasking
{
    /// <summary>
    /// Masks text data.
    /// </summary>
    public interface IDataMask
    {
        /// <summary>
        /// Applies the mask to the raw data.
        /// </summary>
        /// <param name="rawData">The data to mask.</param>
        /// <returns>The masked data.</returns>
        string Apply(string rawData);

        /// <summary>
        /// Checks whether the mask has been applied to the text data.
        /// </summary>
        /// <param name="textData">The data to check.</param>
        /// <returns><c>true</c> if the mask is applied, <c>false</c> otherwise.</returns>
        bool IsApplied(string textData);
    }
}
