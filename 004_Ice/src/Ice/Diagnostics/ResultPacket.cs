/*
 * A mutable, serializable value type that carries the trace data for one call: business object and
 * method, the parameter list, return type, timing figures, result and error state. The constructor
 * takes the call start from the local clock and fills every other field with a fixed starting
 * value, and callers then complete the packet through its properties. Because it is a struct, each
 * assignment makes a copy, so setting a property on a copy leaves the original unchanged, while
 * the parameter list stays one shared reference.
 */
using System;
using System.Collections;

namespace Ice.Diagnostics
{
    /// <summary>
    /// Provides tracing information on a method call including information about the executing routine, the 
    /// parameter values, the result, the execution time, and the server side trace data.
    /// /// </summary>
    [Serializable]
    public struct ResultPacket
    {
        private string blFullName;
        private bool continueOnError;
        private int dataSetUpdated;
        private SystemException error;
        private string exceptionText;
        private bool exceptionThrown;
        private DateTime initialCallTime;
        private bool logException;
        private string method;
        private int packetNo;
        private ArrayList parameterValues;
        private double preProcessingTime;
        private object result;
        private string returnType;
        private double serverExecutionTime;
        private bool success;

        /// <summary>
        /// Only four values come from the caller; each remaining field is given an explicit
        /// starting value here.
        /// </summary>
        public ResultPacket(string businessObject, string methodName, ArrayList parameters, string returnObjType)
        {
            this.blFullName = businessObject;
            this.method = methodName;
            // The list is stored as passed, not copied, so later changes the caller makes to it
            // show up in the packet.
            this.parameterValues = parameters;
            this.returnType = returnObjType;
            this.error = null;
            // DateTime.Now gives local time, and this field is what the LocalTime property reads
            // and writes.
            this.initialCallTime = DateTime.Now;
            this.preProcessingTime = 0;
            this.serverExecutionTime = 0;
            this.result = null;
            // PacketNo reads -1 until a caller assigns a number.
            this.packetNo = -1;
            this.success = false;
            // Exception logging starts on, while Success, ContinueOnError and ExceptionThrown all
            // start off, and ExceptionText starts as an empty string rather than null.
            this.logException = true;
            this.dataSetUpdated = 0;
            this.exceptionText = string.Empty;
            this.exceptionThrown = false;
            this.continueOnError = false;

        }

        public string BusinessObject
        {
            get { return blFullName; }
            set { blFullName = value; }
        }

        public bool ContinueOnError
        {
            get { return continueOnError; }
            set { continueOnError = value; }
        }

        public int DataSetUpdated
        {
            get { return dataSetUpdated; }
            set { dataSetUpdated = value; }
        }

        public SystemException Error
        {
            get { return error; }
            set { error = value; }
        }

        public string ExceptionText
        {
            get { return exceptionText; }
            set { exceptionText = value; }
        }

        public bool ExceptionThrown
        {
            get { return exceptionThrown; }
            set { exceptionThrown = value; }
        }

        /// <summary>
        /// The name differs from the field: this exposes initialCallTime, the moment the
        /// constructor ran unless it was set later.
        /// </summary>
        public DateTime LocalTime
        {
            get { return initialCallTime; }
            set { initialCallTime = value; }
        }

        public bool LogException
        {
            get { return logException; }
            set { logException = value; }
        }

        public string MethodName
        {
            get { return method; }
            set { method = value; }
        }

        public int PacketNo
        {
            get { return packetNo; }
            set { packetNo = value; }
        }

        public ArrayList Parameters
        {
            get { return parameterValues; }
            set { parameterValues = value; }
        }

        public double PreProcessingTime
        {
            get { return preProcessingTime; }
            set { preProcessingTime = value; }
        }

        public object Result
        {
            get { return result; }
            set { result = value; }
        }

        public string ReturnType
        {
            get { return returnType; }
            set { returnType = value; }
        }

        public double ServerExecutionTime
        {
            get { return serverExecutionTime; }
            set { serverExecutionTime = value; }
        }

        public bool Success
        {
            get { return success; }
            set { success = value; }
        }
    }
}
