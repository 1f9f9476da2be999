using System;
using System.Collections;
using System.Collections.Generic;

namespace Ice.Lib.Transfer
{
    /// <summary>
    /// Base class for file enumerators.
    /// </summary>
    public abstract class FileEnumeratorBase : IEnumerator<TransferFileInformation>
    {
        /// <summary>
        /// Dispose of any outsanding data in this instance. 
        /// </summary>
        public void Dispose()
        {
            // Cleanup belongs in Dispose(bool), which this calls with true. Suppressing
            // finalization only matters if a derived class adds a finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <Summary>When overriden it gets the current item in the enumorable.</Summary>
        /// <value>A struct containing infomration about the file</value>
        public abstract TransferFileInformation Current { get; }

        /// <summary>
        /// When overridden it moves the pointer in the enumarable.
        /// </summary>
        /// <returns>True if the move was successful, otherwise false.</returns>
        public abstract bool MoveNext();

        /// <summary>
        /// When overridden it resets the pointer in the enumerable.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Gets the current item in the enumerator.
        /// </summary>
        /// <value>A object containing data about the current file item in the sequence.</value>
        object IEnumerator.Current { get { return Current; } }

        /// <summary>
        /// Dispose of any outstanding data in this instance.
        /// </summary>
        /// <param name="disposing">Specifies whether the outstanding data should be disposed. Should only be false is called by a finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
