using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;

namespace Ice.Common
{
	/// <summary>
	/// FaultException declaration 
	/// </summary>
	[Serializable]
	[ExceptionExcludeTrace]
	[DataContract]
	public class BrironixFaultDetail
	{
		#region Private/Public Members

		private List<BrironixExceptionData> m_ListData;
		private string m_Message = "";

		/// <summary>
		/// Fully-qualified name of the .NET exception type, for example: "System.FormatException".
		/// </summary>
		[DataMember]
		private string m_exceptionQualifiedName;
		/// <summary>
		/// Assembly-qualified enum type name, paired with m_exKindValue to rebuild the kind on the
		/// other side.
		/// </summary>
		[DataMember]
		private string m_exKindQualifiedName;
		
		/// <summary>
		/// Enumeration exception that was thrown.  For example, "CommunicationIssue".
		/// Where the fully-qualified enumeration type is stored in "m_exKindQualifiedName"
		/// member variable.
		/// </summary>
		private string m_exKindValue;

		/// <summary>
		/// If there is an inner exception available, this will be the serializable fault detail.
		/// </summary>
		[DataMember]
		public BrironixFaultDetail InnerFaultDetail{ get; private set; }

        /// <summary>
        /// Unique identifier that can be used to trace an exception occurring within Brironix app server.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Guid CorrelationId { get; internal set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public BrironixFaultDetail()
		{
			// The default kind is UnknownException and the default type is BrironixServerException,
			// with no trace.
			init("");
		}

		/// <summary>
		/// A constructor that will take the message for the exception.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="innerExceptionMessage"></param>
		public BrironixFaultDetail(string message, string innerExceptionMessage = null)
		{			
			init(message);

			// A whitespace-only inner message does not create an inner detail.
			if(!string.IsNullOrWhiteSpace(innerExceptionMessage))
			{
				InnerFaultDetail = new BrironixFaultDetail(innerExceptionMessage);
			}
		}

		/// <summary>
		/// Another constructor that takes the exception message, and a flag 
		/// to include StackTrace information.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="getTrace"></param>
		public BrironixFaultDetail(string message, bool getTrace)
		{
			init(message, getTrace);
		}

		/// <summary>
		/// Another constructor which accepts an exception.  The BrironixFaultDetail
		/// will store the exception message and specified type.
		/// This constructor also takes a flag to include StackTrace information
		/// with the exception.
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="getTrace"></param>
		public BrironixFaultDetail(Exception ex, bool getTrace)
		{
			// The recursion below builds one detail for each level of the inner exception chain.
			init(ex.Message, getTrace, ex.GetType());

			if (ex.InnerException != null)
			{
				InnerFaultDetail = new BrironixFaultDetail(ex.InnerException, getTrace);
			}
		}
		#endregion

		#region Private/Internal Methods

		/// <summary>
		/// Internal initialization method for common functionality and default values.
		/// </summary>
		/// <param name="message"></param>
		private void init(string message, bool getTrace = false)
		{
			// Without a concrete exception type, the client rebuilds an BrironixServerException.
			init(message, getTrace,  typeof(BrironixServerException));
		}

		/// <summary>
		/// this initialization method takes a type as a parameter which is specific to
		/// the type of exception being thrown.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="getTrace"></param>
		/// <param name="type"></param>
		private void init(string message, bool getTrace, Type type)
		{			
			m_Message = message;
			m_ListData = new List<BrironixExceptionData>();
			// The kind is reset to UnknownException on every init; callers set the real kind
			// afterwards.
			this.SetExceptionKind<ServerExceptionType>(ServerExceptionType.UnknownException);
			SetExceptionType(type);

			if(getTrace)
			{
				// Trace info is captured at this point, so it describes where the fault detail was
				// built.
				BrironixExceptionData dataItem = ExceptionFunctions.GetTraceInfo(null);
				dataItem.Message = message;
				m_ListData.Add(dataItem);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// DataList property is newed up with BrironixExceptionData.
		/// </summary>
		[DataMember]
		public List<BrironixExceptionData> DataList
		{
			get { return m_ListData; }
			set { m_ListData = value; }
		}

		/// <summary>
		/// Typically this is some form of the name of the enumeration which indicates the type
		/// of exception thrown, i.e. "CommunicationIssue"
		/// </summary>
		[DataMember]
		public string ExceptionKindValue
		{
			get { return m_exKindValue; }
			set { m_exKindValue = value; }
		}

        /// <summary>
        /// Full error message from the remote site BrironixException
        /// </summary>
		[DataMember]
		public string Message
		{
			get { return m_Message; }
			set { m_Message = value; }
		}

		/// <summary>
		/// Specifies the type named by specified string.
		/// </summary>
		/// <param name="type"></param>
		internal void SetExceptionType(Type type)
		{
			m_exceptionQualifiedName = type.AssemblyQualifiedName;
		}

		/// <summary>
		/// Specifies a type string, i.e. System.ApplicationException
		/// </summary>
		/// <param name="typeName"></param>
		internal void SetExceptionType(string typeName)
		{
			m_exceptionQualifiedName = typeName;
		}

		/// <summary>
		/// This method is used to get the type that was passed in the constructor.
		/// If the type was a common class, i.e. System.DivideByZeroException, then
		/// you can get the Type by using Type.GetType.  If the type was custom, i.e.
		/// Ice.Common.BrironixException, then you have to look for the type in the 
		/// loaded assemblies. 
		/// </summary>
		/// <returns></returns>
		public Type GetExceptionType()
		{
			// Type.GetType resolves assembly-qualified names and returns null rather than throwing
			// on failure.
			Type m_type = Type.GetType(m_exceptionQualifiedName, false);
			if(m_type == null)
			{
				try
				{
					// Failures here are swallowed, so an unresolvable type leaves m_type null.
					m_type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(m_exceptionQualifiedName, false)).FirstOrDefault(t => t != null);
				}
				catch{}
			}

			// A resolved type that does not derive from Exception is treated as unknown.
			if (m_type != null && !typeof(Exception).IsAssignableFrom(m_type))
			{
				return null;
			}

			return m_type;
		}

		/// <summary>
		/// This method uses a lot of reflection to create objects at run time.  The outcome
		/// of this method is to create a .NET Exception based on the type and message
		/// which were passed in the Constructor.
		/// </summary>
		/// <returns></returns>
		public Exception GetExceptionInstance()
		{
			Exception retVal = null;
			Type m_type = GetExceptionType();

			if (m_type == null)
			{
				return null;
			}

			if(InnerFaultDetail != null)
			{
				try
				{
					// First tries a (string, Exception) constructor to keep the inner chain; a
					// type without one falls through to the single-string path.
					return (Exception)Activator.CreateInstance(m_type, m_Message, InnerFaultDetail.GetExceptionInstance());
				}
				catch(MissingMethodException)
				{
				}
			}

			// Types without a string constructor become ApplicationException, so only the message
			// survives.
			if(m_type.GetConstructor(new Type[] { typeof(string)}) != null)
			{
				retVal = (Exception)Activator.CreateInstance(m_type, m_Message);
			}
			else
			{
				retVal = new ApplicationException(m_Message);
			}			

			return retVal;
		}

		/// <summary>
		/// Used in specifying a custom type of exception.  For example, 
		/// SetKind<CustomException>(CustomException.UserNameExists).  This would give
		/// you a typed exception on the otherside when you read the FaultException.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="val"></param>
		public void SetExceptionKind<T>(T val) where T : struct
		{
			// The enum is carried as its type name plus its member name, which is what lets
			// GetExceptionKind rebuild it.
			m_exKindQualifiedName = val.GetType().AssemblyQualifiedName;
			m_exKindValue = val.ToString();
		}

		/// <summary>
		/// Gets the enumeration based on the enumeration information passed to the 
		/// SetKind(T val) method.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public T GetExceptionKind<T>() where T : struct
		{
			// An unresolvable kind returns null, and unboxing null to T throws here.
			return (T)GetExceptionKind();
		}

		/// <summary>
		/// This method loads an enumeration whose fully-qualified name and value
		/// were passed to the constructor.  Since there is no indication into what 
		/// data type the value will be resolved, this method is implemented to return object.
		/// </summary>
		public object GetExceptionKind()
		{
			object retVal = null;

			Type m_type = Type.GetType(m_exKindQualifiedName, false);

			if(m_type != null)
			{
				FieldInfo m_enumField = m_type.GetField(m_exKindValue);

				if(m_enumField != null)
				{
					// Reads the static enum field, so the value is returned boxed as the original
					// enum type.
					retVal = m_enumField.GetValue(m_type);
				}
			}

			return retVal;
		}

		internal void FixStackTrace(Exception ex)
		{
			// Only the first data item's trace is used.
			if(m_ListData.Any())
			{					
				if(m_ListData[0] != null && !string.IsNullOrEmpty(m_ListData[0].TraceStack))
				{
					// Writes the runtime's private remote-stack field so that the server trace
					// appears ahead of the local StackTrace; if the field does not exist, nothing
					// changes.
					var fieldInfo = typeof (Exception).GetField("_remoteStackTraceString", BindingFlags.Instance | BindingFlags.NonPublic);
					if(fieldInfo != null)
					{
                        fieldInfo.SetValue(ex, m_ListData[0].TraceStack + Environment.NewLine + ex.StackTrace);
					}
				}
			}
		}

		#endregion
	}
}
