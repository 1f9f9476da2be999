/*
 * Holds the per-call client state shared by channel implementations: request and response header
 * collections, a session id and a weakly held session object, call settings, license type, trace
 * flags, a retry count and a BPM context dataset. BpmContextHeader converts that dataset to and
 * from a ContextHeader by copying its six tables. Static events let listeners observe thrown
 * exceptions and decide whether a communication failure is retried, and CalculateRetryWait
 * supplies the back-off delay. Derived classes supply credentials, timeouts, auth tokens, the
 * server URI and cloning. Disposing releases the context dataset.
 */
using Ice.Bpm;
using Ice.Bpm.Context;
using Ice.Shared;
using Ice.Shared.Wcf;
using Ice.Tablesets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Security.Principal;

namespace Brironix.ServiceModel.Channels
{
	using Brironix.ServiceModel.Extensions;
	using Brironix.Hosting;

	using Brironix.ServiceModel.Headers;

	public abstract class ImplBase : IDisposable
	{
		#region Constructors and Destructor

		protected ImplBase()
		{
		}

		#endregion Constructors and Destructor

		#region Fields

		private System.Guid sessionId;
		private CallSettings _callsettings;
		private ContextDataSet _contextDataSet;
		/// <summary>
		/// Both collections are keyed by each header's runtime type, so each holds at most one
		/// header per concrete type, and adding a second header of the same type throws
		/// ArgumentException.
		/// </summary>
		private readonly KeyedByTypeCollection<ICallHeader> requestHeaders = new KeyedByTypeCollection<ICallHeader>();
		private readonly KeyedByTypeCollection<ICallHeader> responseHeaders = new KeyedByTypeCollection<ICallHeader>();
		/// <summary>
		/// Held weakly so this object does not keep the session alive.
		/// </summary>
		private WeakReference sessionRef;

		internal bool _needToRefreshAccessToken = false;
		private string _licenseType;
		private IEnumerable<string> serverTraceFlags;
		/// <summary>
		/// Stays null until the first read or write; the getter then fills in the default.
		/// </summary>
		private int? _operationRetryCount;

		#endregion Fields 

		#region Properties

		/// <summary>
		/// This property is marked as Obsolete and will be removed in a future release. Use RequestHeaders instead.
		/// </summary>
		[Obsolete("Use RequestHeaders instead.")]
		public System.Collections.Generic.KeyedByTypeCollection<ICallHeader> Headers
		{
			get
			{
				return requestHeaders;
			}
		}

		/// <summary>
		/// Returns the same collection as the obsolete Headers, typed as the base KeyedCollection
		/// so items are looked up by their Type.
		/// </summary>
		public System.Collections.ObjectModel.KeyedCollection<Type, ICallHeader> RequestHeaders
		{
			get
			{
				return requestHeaders;
			}
		}

		public System.Collections.ObjectModel.KeyedCollection<Type, ICallHeader> ResponseHeaders
		{
			get
			{
				return responseHeaders;
			}
		}

		[Obsolete("Use ResponseHeaders instead.")]
		public System.Collections.Generic.KeyedByTypeCollection<ICallHeader> ReturnHeaders
		{
			get
			{
				return responseHeaders;
			}
		}

		public System.Guid SessionID
		{
			get
			{
				return this.sessionId;
			}
			set
			{
				this.sessionId = value;
			}
		}

		public object Session
		{
			get
			{
				// Yields null both when no session was assigned and when the session object has
				// been collected.
				if (sessionRef != null && sessionRef.IsAlive)
				{
					return sessionRef.Target;
				}
				else
					return null;
			}
			set
			{
				if (value != null)
				{
					// Assigning null drops the weak reference entirely instead of wrapping null.
					sessionRef = new WeakReference(value);
				}
				else
					sessionRef = null;
			}
		}

		public CallSettings CallSettings
		{
			get
			{
				return this._callsettings;
			}
			set
			{
				this._callsettings = value;
			}
		}

		public Func<bool, string> GetAccessTokenFunc { get; set; }

		[Obsolete]
		public abstract ClientCredentials ClientCredentials { get; }

		public string LicenseType
		{
			get
			{
				return _licenseType;
			}
			set
			{
				_licenseType = value;
			}
		}

		public Ice.Bpm.Context.ContextDataSet BpmContext
		{
			get
			{
				return this._contextDataSet;
			}
			set
			{
				this._contextDataSet = value;
			}
		}

		protected Ice.Bpm.ContextHeader BpmContextHeader
		{
			get
			{
				// With no context assigned there is no header, so callers get null.
				if (BpmContext == null)
					return null;

				// Each read builds a new header and fills it from the dataset's tables.
				Ice.Bpm.ContextHeader contextHeader = new Ice.Bpm.ContextHeader();

				// BpmData goes through the sparse copy, while the other five tables are converted
				// row type by row type.
				Ice.DatasetAdapter.CopySparsely(this.BpmContext.BpmData, contextHeader.Context.BpmData);
				Ice.DatasetAdapter.CopyDataTableToTSTable<Ice.Tablesets.CallStateRow>(this.BpmContext.CallState, contextHeader.Context.CallState);
				Ice.DatasetAdapter.CopyDataTableToTSTable<Ice.Tablesets.CallStackRow>(this.BpmContext.CallStack, contextHeader.Context.CallStack);
				Ice.DatasetAdapter.CopyDataTableToTSTable<Ice.Tablesets.ClientRow>(this.BpmContext.Client, contextHeader.Context.Client);
				Ice.DatasetAdapter.CopyDataTableToTSTable<Ice.Tablesets.ClientHandlerRow>(this.BpmContext.ClientHandler, contextHeader.Context.ClientHandler);
				Ice.DatasetAdapter.CopyDataTableToTSTable<Ice.Tablesets.InfoMessageRow>(this.BpmContext.InfoMessage, contextHeader.Context.InfoMessage);

				return contextHeader;
			}
			set
			{
				// An existing dataset is cleared rather than replaced, so rows from an earlier
				// header do not mix with the new ones.
				if (_contextDataSet == null)
					_contextDataSet = new Ice.Bpm.Context.ContextDataSet();
				else
					_contextDataSet.Clear();

				// The lambda hands each row's non-sparse field names to the sparse copy.
				Ice.DatasetAdapter.CopySparsely(value.Context.BpmData, _contextDataSet.BpmData, row => row.GetNonSparseFieldNames());
				Ice.DatasetAdapter.CopyTSTableToDataTable<CallStateRow, Ice.Bpm.Context.ContextDataSet.CallStateDataTable>(value.Context.CallState, _contextDataSet.CallState);
				Ice.DatasetAdapter.CopyTSTableToDataTable<CallStackRow, Ice.Bpm.Context.ContextDataSet.CallStackDataTable>(value.Context.CallStack, _contextDataSet.CallStack);
				Ice.DatasetAdapter.CopyTSTableToDataTable<ClientRow, Ice.Bpm.Context.ContextDataSet.ClientDataTable>(value.Context.Client, _contextDataSet.Client);
				Ice.DatasetAdapter.CopyTSTableToDataTable<ClientHandlerRow, Ice.Bpm.Context.ContextDataSet.ClientHandlerDataTable>(value.Context.ClientHandler, _contextDataSet.ClientHandler);
				Ice.DatasetAdapter.CopyTSTableToDataTable<InfoMessageRow, Ice.Bpm.Context.ContextDataSet.InfoMessageDataTable>(value.Context.InfoMessage, _contextDataSet.InfoMessage);
			}
		}

		public IEnumerable<string> ServerTraceFlags
		{
			get
			{
				// Created lazily, so readers always get an enumerable, even after null was
				// assigned.
				if (serverTraceFlags == null)
				{
					serverTraceFlags = new List<string>();
				}
				return serverTraceFlags;
			}
			set
			{
				serverTraceFlags = value;
			}
		}

		public System.Guid CorrelationId { get; protected set; }

		/// <summary>
		/// Retry count for operations (if supported by underlying channel). Default is 8.
		/// </summary>
		public int OperationRetryCount
		{
			get
			{
				// Default of 8 is applied only when nothing was set; any assigned value, including
				// zero or a negative one, is returned as is.
				if (!_operationRetryCount.HasValue)
				{
					_operationRetryCount = 8;
				}
				return _operationRetryCount.Value;
			}
			set
			{
				_operationRetryCount = value;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Calculates the wait time for a retry. This is a second order polynomial calculation to back off progressively on wait times until 7 retries reached, when time is 4.9 seconds, which will not change after that point.
		/// </summary>
		/// <param name="retryNumber">Do the first time, use value of 1. Next value calls will increment by one value for the retryNumber parameter.</param>
		/// <returns>Wait time in milliseconds per above calculation.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static int CalculateRetryWait(int retryNumber)
		{
			// A second order polynomial
			int x = System.Math.Min(retryNumber, 7);
			// Example: retry 1 gives 100 ms, 3 gives 900 ms, and 7 or more gives 4900 ms. Zero
			// gives 0; a negative number is squared, so -2 gives 400 ms.
			int retryWait = x * x * 100;
			return retryWait;
		}

		public static string GetUriPath(System.Type contractType)
		{
			// Defers to the shared WCF helper so all channels build contract paths the same way.
			return Ice.Shared.Wcf.WcfHelper.GetUriPath(contractType);
		}

		public static bool IsRetryableException(Exception exception)
		{
			// Defers to the shared WCF helper for deciding which exceptions are retryable.
			return Ice.Shared.Wcf.WcfHelper.IsRetryableException(exception);
		}

		public abstract void SetOperationTimeout(TimeSpan operationTimeout);
		public abstract void SetAuthToken(string authToken);

		#endregion Methods 

		protected void OnExceptionThrown(Exception ex)
		{
			// The event is static, so handlers receive exceptions from every instance and use
			// sender to tell them apart; with no subscribers nothing happens.
			if (ExceptionThrown != null)
				ExceptionThrown(this, ex);
		}

		protected bool OnCommunicationFailure(Exception ex)
		{
			// Returns false when no handler is subscribed. With several handlers, each runs, but
			// only the last one's return value decides the retry.
			return CommunicationFailureHasHandler() && CommunicationFailure(this, ex);
		}

		protected bool CommunicationFailureHasHandler()
		{
			return CommunicationFailure != null;
		}

		public delegate void ExceptionThrownHandler(ImplBase sender, Exception ex);

		public static event ExceptionThrownHandler ExceptionThrown;

		/// <summary>
		/// Bool return value indicating whether a retry should be made (true if retry should be made)
		/// </summary>
		public delegate bool CommunicationFailureHandler(ImplBase sender, Exception ex);

		public static event CommunicationFailureHandler CommunicationFailure;

		internal abstract string AppServerUri { get; }

		internal abstract TImpl Clone<TImpl>(Uri implUri) where TImpl : ImplBase;

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			// Runs the managed cleanup and tells the garbage collector not to finalize this
			// object.
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Cleanup happens only on an explicit Dispose. Nulling the field makes a second call a
			// no-op, and afterwards BpmContext reads null and BpmContextHeader returns null.
			if (disposing && _contextDataSet != null)
			{
				_contextDataSet.Dispose();
				_contextDataSet = null;
			}
		}

		#endregion IDisposable Members
	}
}
