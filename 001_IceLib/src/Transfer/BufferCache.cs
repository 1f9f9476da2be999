using Ice.Lib.Properties;
using System;
using System.Collections;

namespace Ice.Lib.Transfer
{
	/// <summary>
	/// "Provides a thread-safe, simple buffer management scheme.")]
	/// </summary>
	public class BufferCache
	{
        #region Constructors
        /// <summary>
        /// "BufferCache constructor.")]
        /// </summary>
        /// <param name="bufferSize"></param>
        public BufferCache(int bufferSize)
		{
			_bufferSize = bufferSize;
		}
        #endregion Constructors

        #region Class variables
        // private data
        private readonly int _bufferSize;
		/// <summary>
		/// This is a stack, so the most recently released buffer is the next one handed out.
		/// </summary>
		private Stack _buffersFree = new Stack();
		/// <summary>
		/// A buffer is in exactly one of the two collections. This list lets ReleaseBuffer reject
		/// buffers it never handed out.
		/// </summary>
		private ArrayList _buffersInUse = new ArrayList();
		private readonly object _lockObject = new object();
        #endregion Class variables

        #region Properties
        /// <summary>
        /// "Number of buffers in the free pool.")]
        /// </summary>
        public int BuffersFree
        {
            get
			{
				return _buffersFree.Count;
			}
        }

        /// <summary>
        /// "Number of buffers currently in use.")]
        /// </summary>
        public int BuffersInUse
        {
            get
			{
				return _buffersInUse.Count;
			}
        }

        /// <summary>
        /// "Size of each buffer.")]
        /// </summary>
        public int BufferSize
        {
            get
			{
				return _bufferSize;
			}
        }
        #endregion Properties
        #region Public methods
        /// <summary>
        /// "AllocateBuffer.")]
        /// </summary>
        public byte[] AllocateBuffer()
		{
			byte[] buffer;

			// Moving a buffer between the collections happens under one lock, so concurrent
			// callers never get the same buffer.
			lock (_lockObject)
			{
				// Is there an available buffer?
				if (_buffersFree.Count == 0)
				{
					// No, allocate a new buffer
					buffer = new byte[BufferSize];
				}
				else
				{
					// Yes, remove first buffer from the buffers free stack.
					buffer = (byte[])_buffersFree.Pop();
				}

				// Add the buffer to the buffers in use list
				_buffersInUse.Add(buffer);
			}

			return buffer;
		}

		/// <summary>
		/// "Returns an allocated buffer to the buffers free stack.")]
		/// </summary>
		/// <param name="buffer"></param>
		/// <remarks>
		/// "Buffer is expected to be an allocated buffer.  If not, an exception will be
		/// thrown.")]
		/// </remarks>
		public void ReleaseBuffer(byte[] buffer)
		{
			lock (_lockObject)
			{
				// Try to remove the buffer from the inuse list
				int index = _buffersInUse.IndexOf(buffer);
				// Arrays compare by reference, so only the exact instance handed out is accepted.
				// Releasing it a second time throws.
				if (index >= 0)
				{
					// Put the buffer on the free list
					_buffersInUse.RemoveAt(index);
					_buffersFree.Push(buffer);
				}
				else
				{
					throw new ArgumentException(Resources.BufferNotInUse, "buffer");
				}
			}
		}
        #endregion Public methods
    }
}
