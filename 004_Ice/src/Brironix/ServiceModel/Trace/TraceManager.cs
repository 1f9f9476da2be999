using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Brironix.ServiceModel.Trace
{
    /// <summary>
    /// Service class that will provide the runtime tracing capabilities.
    /// </summary>
    public class TraceManager : IDisposable
    {
        /// <summary>
        /// Created once by the static constructor and exposed through Current; the constructor is
        /// private, so no other instance exists.
        /// </summary>
        private static readonly TraceManager _currentTraceManager;
        private Task backgroundTask;
        private CancellationToken cancelToken;

        static TraceManager()
        {
            _currentTraceManager = new TraceManager();
        }

        /// <summary>
        /// Streams are keyed by GetHashCode, so a stream whose hash code matches an enlisted one
        /// counts as already enlisted and is not added.
        /// </summary>
        private readonly ConcurrentDictionary<int, Stream> streams = new ConcurrentDictionary<int, Stream>();
        /// <summary>
        /// flushTrigger wakes the worker, and waitForFlush is set once after each pass. Both reset
        /// automatically, so each Set releases a single waiter.
        /// </summary>
        private readonly AutoResetEvent flushTrigger = new AutoResetEvent(false);
        private readonly AutoResetEvent waitForFlush = new AutoResetEvent(false);
        private CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
        private readonly XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();

        private ConcurrentQueue<TraceContributor> traceQueue = new ConcurrentQueue<TraceContributor>();

        /// <summary>
        /// Class constructor - builds the xml writer settings for optimum output on trace events.
        /// </summary>
        private TraceManager()
        {
            // Each entry is indented and has no XML declaration, so entries appended one after
            // another in a stream repeat no declaration.
            xmlWriterSettings.Indent = true;
            xmlWriterSettings.OmitXmlDeclaration = true;
        }

        /// <summary>
        /// Static initialization of the one big TraceManager that can run. Trace running is based on the number of
        /// streams that come and go or by explicit control call. Basically, if there is a stream to write to, then from
        /// queues to write to that RIGHT away, start the trace thread and work off the concurrent queue and then
        /// hand over the trace contributors to each stream to serialize out.
        /// </summary>
        public static TraceManager Current
        {
            get
            {
                return _currentTraceManager;
            }
        }

        /// <summary>
        /// If the trace manager is running and you want to start a new trace, call this and then any exist trace 
        /// contributors will come back as the new trace is running.
        /// </summary>
        public void ClearAndReset()
        {
            // Does nothing unless tracing is running.
            if (TraceRunning)
            {
                // There is some data that has not been written, just throw it away. All current streams will be no
                // longer available to receive trace contributors.
                cancelTokenSource.Cancel();

                // Flush anything remaining in the current queue, that's it.
                Flush();

                // Dischargr all of the streams, reset the state of the trace manager and get out.
                streams.Clear();
                cancelToken = new CancellationToken();
                TraceRunning = false;
                traceQueue = new ConcurrentQueue<TraceContributor>();
            }
        }

        /// <summary>
        /// Remove the stream from the internal list - if this is the last stream being removed, turn off tracing.
        /// This is an intrusive action and should only be done in the most favorable circumstances.
        /// </summary>
        /// <param name="stream">provided stream</param>
        public void DischargeStream(Stream stream)
        {
            if (stream != null)
            {
                var streamCode = stream.GetHashCode();
                if (streams.ContainsKey(streamCode))
                {
                    // Draining first means entries queued before removal still reach this stream.
                    DrainQueue();                                       // Awaken when the queue has been emptied
                    streams.TryRemove(streamCode, out stream);          // Remove the stream from our list of available streams
                    stream.Flush();                                     // Make sure you flush your results before throwing it away
                    // Only the local parameter is cleared; the caller's reference and the stream
                    // itself stay usable.
                    stream = null;                                      // The caller can still reference the stream themselves
                }

                // Put the state check at the end only after the thread is running for the streams
                TraceRunning = streams.Count > 0;
            }
        }

        /// <summary>
        /// Make sure that the stream being provided is part of the tracing system if the caller elects to trace to that stream
        /// of information. The stream should be one way only and capable of sending the data to the caller's endpoint, 
        /// collection or what not through interfacing with the streams system in .NET. When the caller is finished tracing,
        /// they should discharge the stream.
        /// </summary>
        /// <param name="stream">provided stream</param>
        public void EnlistStream(Stream stream, bool beginTracing = true)
        {
            // Make sure it's a valid stream before putting it in the pool
            if (stream != null)
            {
                var streamCode = stream.GetHashCode();
                if (!streams.ContainsKey(streamCode))
                {
                    // If it is already in there and we are trying to add it again, nothing changes
                    if (TraceRunning)
                    {
                        // Draining before adding keeps entries queued earlier from reaching the
                        // new stream.
                        DrainQueue();                   // Cause anything in the queue to be flushed and wait
                    }

                    streams.TryAdd(streamCode, stream);
                }

                // With beginTracing false the stream is enlisted but no worker starts, and Write
                // drops entries until tracing runs. The non-short-circuit & evaluates both
                // operands, which makes no difference here.
                if (!TraceRunning & beginTracing)
                    InternalStartTraceManager();       // Start the background trace task
            }
        }

        /// <summary>
        /// Hint to the tracing system that if it has anything remaining to be written the flush trigger should trip and he
        /// will flush out any tracing information he has AT ONCE, waiting until that has been done.
        /// </summary>
        public void Flush()
        {
            DrainQueue();                   // Wait until that has been done
        }

        private void DrainQueue()
        {
            if (backgroundTask == null || backgroundTask.IsCompleted)
                return;
            // A pass already under way can miss entries queued after it began, so the wait covers
            // one more whole pass; a worker cancelled before it ran releases the wait by ending.
            for (int pass = 0; pass < 2; pass++)
            {
                waitForFlush.Reset();
                flushTrigger.Set();
                WaitHandle.WaitAny(new[] { waitForFlush, ((IAsyncResult)backgroundTask).AsyncWaitHandle });
            }
        }

        /// <summary>
        /// Public method to queue up a data contributor. 
        /// </summary>
        /// <param name="tracePacket">provided contribution</param>
        public void Write(TraceContributor tracePacket)
        {
            // Entries written while tracing is not running are dropped, not queued.
            if (TraceRunning)
            {
                traceQueue.Enqueue(tracePacket);
                flushTrigger.Set();
            }
        }

        /// <summary>
        /// Sets the trace running bit - allows you to easily check if trace is being written or if contributions
        /// are being added from the calling method that is being traced "under the covers."
        /// </summary>
        public bool TraceRunning { get; private set; }

        /// <summary>
        /// Helper method to flush queues and write contributions to them.
        /// </summary>
        private void FlushQueues()
        {
            TraceContributor tracePacket;
            while (traceQueue.TryDequeue(out tracePacket))
            {
                // Every entry goes to every enlisted stream through its own XmlWriter, so each
                // stream receives one separate XML document per entry. Disposing the writer
                // flushes it without closing the stream, since CloseOutput defaults to false.
                var enumStreams = streams.Values.GetEnumerator();
                while (enumStreams.MoveNext())
                    if (enumStreams.Current.CanWrite)
                        using (XmlWriter writer = XmlWriter.Create(enumStreams.Current, xmlWriterSettings))
                            tracePacket.Write(writer);
            }
        }

        /// <summary>
        /// Start the background task to process queues while we still need to receive and process those streams. 
        /// We don't care WHAT the number of streams is, just that they have been provided.
        /// </summary>
        private void InternalStartTraceManager()
        {
            if (!TraceRunning)
            {
                if (backgroundTask == null || backgroundTask.IsCompleted || cancelTokenSource.IsCancellationRequested)
                {
                    if (cancelTokenSource.IsCancellationRequested)
                        cancelTokenSource = new CancellationTokenSource();
                    cancelToken = cancelTokenSource.Token;
                    var token = cancelToken;
                    backgroundTask = Task.Factory.StartNew(() =>
                        {
                            // Cancellation is checked only after a pass, so a cancelled worker still
                            // runs one more drain when triggered before it exits.
                            while (!token.IsCancellationRequested)
                            {
                                flushTrigger.WaitOne();
                                FlushQueues();
                                // The pause comes before waitForFlush is set, so each pass holds its
                                // waiter for at least about 20 ms.
                                System.Threading.Thread.Sleep(20); // Don't burn out, we'll take a deep breath
                                waitForFlush.Set();
                            }
                        }, cancelToken);
                }

                TraceRunning = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                flushTrigger.Dispose();
                waitForFlush.Dispose();
                cancelTokenSource.Dispose();
            }
        }
    }
}
