namespace Brironix.TransientFaults
{
    using System;

    /// <summary>
    /// Detects whether an error is transient.
    /// </summary>
    public interface ITransientErrorDetectionStrategy
    {
        /// <summary>
        /// Checks whether the given exception is transient.
        /// </summary>
        /// <param name="ex">The exception to check.</param>
        /// <returns><c>true</c> if the exception is transient, <c>false</c> otherwise.</returns>
        bool IsTransient(Exception ex);
    }

    /// <summary>
    /// Decides whether an operation should be retried and after which delay.
    /// </summary>
    /// <param name="retryCount">The number of retries made so far.</param>
    /// <param name="lastException">The last exception that occurred.</param>
    /// <param name="delay">The delay before the next retry.</param>
    /// <returns><c>true</c> if the operation should be retried, <c>false</c> otherwise.</returns>
    public delegate bool ShouldRetry(int retryCount, Exception lastException, out TimeSpan delay);
}
