using System;
using System.IO;

namespace Ice.Lib.Transfer
{
    /// <summary>
    /// Factory for getting <see cref="System.IO.Stream"/> instances relating to a <see cref="TransferFileInformation"/>.
    /// </summary>
    public abstract class FileFinderBase : IDisposable
    {
        protected FileFinderBase()
        {
        }
        /// <summary>
        /// Gets a <see cref="System.IO.Stream"/> associated with the <paramref name="transferInfo"/> item.
        /// </summary>
        /// <param name="transferInfo">Tranfer information to return data about.</param>
        /// <returns>A <see cref="System.IO.Stream"/> with at least &quot;Read&quot; acccess conataining data
        /// representing the given transfer information.</returns>
        public abstract Stream FindFile(TransferFileInformation transferInfo);

        /// <summary>
        /// The default just closes the stream. Override when FindFile returns a stream that needs
        /// other cleanup. A null stream throws.
        /// </summary>
        public virtual void CloseFile(Stream stream)
        {
            if (stream == null) { throw new ArgumentNullException("stream"); }
            stream.Close();
        }

        public void Dispose()
        {
            // Same pattern as the enumerator: derived finders put their cleanup in Dispose(bool).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
