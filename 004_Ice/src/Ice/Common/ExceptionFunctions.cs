namespace Ice.Common
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Data;
    using System.Reflection;
    using System.ServiceModel;
    using System.Text;
    using System.Data.SqlClient;

    /// <summary>
    /// Extension functions used to translate exceptions.
    /// </summary>
    [ExceptionExcludeTrace]
    public static class ExceptionFunctions
    {
        #region  Public Functions

        /// <summary>
        /// Gets the exception from fault detail.
        /// </summary>
        /// <param name="faultDetail">The fault detail.</param>
        /// <returns>Exception from fault detail.</returns>
        internal static Exception GetExceptionFromFault(BrironixFaultDetail faultDetail)
        {
            // The fault's own message is used as the exception text when no reconstructed
            // exception type is available.
            return GetExceptionFromFault(faultDetail, faultDetail.Message);
        }

        /// <summary>
        /// Gets the exception from fault detail.
        /// </summary>
        /// <param name="faultDetail">The fault detail.</param>
        /// <param name="message">The message.</param>
        /// <returns>An exception translated from the detail.</returns>
        internal static Exception GetExceptionFromFault(BrironixFaultDetail faultDetail, String message)
        {
            // A null result means the detail names no exception type this side can build, so a
            // generic server exception is created instead.
            Exception ex = faultDetail.GetExceptionInstance();

            if (ex != null)
            {
                // Template exceptions rebuild their message list and data from the detail; other
                // types only get the server stack trace attached.
                var templEx = ex as BrironixTemplateExceptionBase;
                if(templEx != null)
                    templEx.StartCopyFromData(faultDetail); //not ideal, but needed for backward compatibility.
                else
                    faultDetail.FixStackTrace(ex);
            }
            else
            {
                // Fallback wrapper so the caller always receives an exception carrying the fault
                // data, never null.
                var e = new BrironixServerException(message);
                e.StartCopyFromData(faultDetail);
                ex = e;
            }

            return ex;
        }

        /// <summary>
        /// Gets the exception from fault detail.
        /// </summary>
        /// <param name="faultDetail">The fault detail.</param>
        /// <param name="ex">The ex.</param>
        /// <param name="dataSets">The data sets.</param>
        /// <returns>An exception translated from the detail.</returns>
        internal static Exception GetExceptionFromFault(this BrironixFaultDetail faultDetail, Exception ex, DataSet[] dataSets)
        {
            // Business-object errors are written into every supplied dataset before the exception
            // is translated; an empty array skips this step.
            foreach (DataSet ds in dataSets)
            {
                SetErrorsToDataset(ex, ds);
            }

            // The message comes from the wrapping exception, not from the detail, so the text the
            // caller saw is kept.
            return GetExceptionFromFault(faultDetail, ex.Message);
        }

        /// <summary>
        /// Determines whether [is restricted exception] [the specified ex].
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <returns>
        ///   <c>true</c> if [is restricted exception] [the specified ex]; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean IsRestrictedException(Exception ex)
        {
            // Only the two SQL-related types count as restricted here; the whole inner-exception
            // chain is searched, so a SQL error wrapped at any depth still marks the outer
            // exception.
            if (ex is SqlException)
                return true;
            if(ex is SqlSecurityException)
                return true;
            if (ex.InnerException != null)
                return IsRestrictedException(ex.InnerException);

            return false;
        }

        /// <summary>
        /// Gets the trace info.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <returns>Tracing information.</returns>
        public static BrironixExceptionData GetTraceInfo(Exception ex)
        {
            // Builds trace data pointing at the first frame outside this class and outside any
            // type or method marked ExceptionExcludeTrace.
            BrironixExceptionData data = new BrironixExceptionData();

            StackTrace trace;
            // With no exception, the current call stack is captured instead, so the report still
            // has a location.
            if (ex == null)
                trace = new StackTrace(true);
            else
                trace = new StackTrace(ex, true);

            data.TraceStack = trace.ToString();

            int FWIndex = -1;
            int returnPoint = -1;

            for (int index = 0; index < trace.FrameCount; index++)
            {
                Boolean excludeMethod = false;
                StackFrame frame = trace.GetFrame(index);

                //Exclude anything from this class, and anything with ExceptionExcludeTrace
                if (frame.GetMethod().DeclaringType != null)
                {
                    // Compared by simple type name, so any class named ExceptionFunctions in
                    // another namespace is skipped too.
                    if (frame.GetMethod().DeclaringType.Name.Equals(typeof(ExceptionFunctions).Name,
                                                                    StringComparison.OrdinalIgnoreCase))
                        continue;

                    foreach (object attribute in frame.GetMethod().DeclaringType.GetCustomAttributes(false))
                    {
                        // Matched by name prefix rather than by type, so attributes of that name
                        // from other assemblies are also honoured.
                        if (attribute.GetType().Name.StartsWith("ExceptionExcludeTrace"))
                        {
                            excludeMethod = true;
                            break;
                        }
                    }
                    if (excludeMethod)
                    {
                        continue;
                    }
                }

                foreach (object attribute in frame.GetMethod().GetCustomAttributes(false))
                {
                    if (attribute.GetType().Name.StartsWith("ExceptionExcludeTrace"))
                    {
                        excludeMethod = true;
                        break;
                    }
                }

                if (!excludeMethod)
                {
                    // The first frame that is not excluded becomes the reported location, and the
                    // stack text is cut to start there. Example: frames 0 and 1 excluded, so index
                    // 2 gives the method, line and a trace from frame 2.
                    if (returnPoint == -1)
                    {
                        returnPoint = index;
                        data.Method = frame.GetMethod().Name;
                        data.Program = frame.GetMethod().Module.ScopeName;
                        data.LineNumber = frame.GetFileLineNumber();
                        data.ColumnNumber = frame.GetFileColumnNumber();

                        StackTrace returnTrace;
                        if (ex == null)
                            returnTrace = new StackTrace(index, true);
                        else
                            returnTrace = new StackTrace(ex, index, true);

                        data.TraceStack = returnTrace.ToString();
                    }
                    if (returnPoint > -1)
                    {
                        //Find first Ice.Bpl place we've called something from (so we can
                        //  get the line number in the Ice.Bpl).
                        if (frame.GetMethod().DeclaringType != null)
                        {
                            string declaringType = frame.GetMethod().DeclaringType.FullName;

                            // Looks for the first framework frame at or after the reported
                            // location; substring matching means any type name containing these
                            // words qualifies.
                            if (declaringType.IndexOf("Brironix", StringComparison.OrdinalIgnoreCase) > -1
                                || declaringType.IndexOf("Ice", StringComparison.OrdinalIgnoreCase) > -1
                                || declaringType.IndexOf("Erp", StringComparison.OrdinalIgnoreCase) > -1)
                            {
                                FWIndex = index;
                                // Extra FW properties are added only when the framework frame lies
                                // strictly below the reported frame; an equal index just ends the
                                // search.
                                if (FWIndex > returnPoint)
                                {
                                    data.AddProperty("FWMethod", frame.GetMethod().Name);
                                    data.AddProperty("FWLineNumber", frame.GetFileLineNumber().ToString());
                                    data.AddProperty("FWColumnNumber", frame.GetFileColumnNumber().ToString());
                                    data.AddProperty("FWSource", frame.ToString());
                                    data.AddProperty("FWFile", frame.GetFileName());
                                }
                            }
                        }

                        // Scanning stops at the first matching framework frame, so at most one set
                        // of FW properties is added.
                        if (FWIndex > -1)
                            break;
                    }
                }

            }
            trace = null;

            return data;
        }

        /// <summary>
        /// Sets the errors to the dataset from the exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="ds">The ds.</param>
        public static void SetErrorsToDataset(Exception ex, DataSet ds)
        {
            // Only business-object exceptions carry row errors; any other exception leaves the
            // dataset untouched.
            if (!(ex is BusinessObjectException boex))
                return;
            boex.SetErrors(ds);
        }

        #endregion Public Functions

        #region  Internal Functions

        /// <summary>
        /// Copies the exception trace to the fault data list
        /// </summary>
        /// <param name="faultDetail">The fault detail.</param>
        /// <param name="data">The data.</param>
        /// <param name="includeStackTrace">if set to <c>true</c> [include stack trace].</param>
        internal static void CopyExceptionToDataList(BrironixFaultDetail faultDetail, BrironixExceptionData data, Boolean includeStackTrace)
        {
            // When the stack trace is excluded, a copy is cleared so the caller's data object
            // keeps its TraceStack.
            if (includeStackTrace)
            {
                faultDetail.DataList.Add(data);
            }
            else
            {
                BrironixExceptionData detailData = data.Copy();
                detailData.TraceStack = null;
                faultDetail.DataList.Add(detailData);
            }
        }

        /// <summary>
        /// Adds the item to the text if it's not empty.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="value">The value.</param>
        internal static void AddItemToText(StringBuilder text, String caption, String value)
        {
            // Null or empty values add no line at all, so captions never appear without a value.
            if (!String.IsNullOrEmpty(value))
                text.AppendLine(String.Format("\t{0}: {1}", caption, value));
        }

        #endregion Internal Functions

        #region Obsolete

        /// <summary>
        /// Converts the exception from a FaultException{BrironixFaultDetail} to a strong-typed Ice exception.
        /// </summary>
        /// <param name="faultEx">A FaultException containing BrironixFaultDetail.</param>
        /// <returns>A strongly-typed Brironix exception of Ice.Common.ExceptionBase.</returns>
        [Obsolete("Use Ice.Shared.Wcf.Exceptions.FaultHelper.GetExceptionFromFault() instead.")]
        public static Exception GetExceptionFromFault(FaultException<BrironixFaultDetail> faultEx)
        {
            return GetExceptionFromFault(faultEx.Detail, faultEx.Message);
        }

        [Obsolete("Use Ice.Shared.Wcf.Exceptions.FaultHelper.GetExceptionFromFault() instead.")]
        public static Exception GetExceptionFromFault(FaultException<BrironixFaultDetail> ex, params DataSet[] dataSets)
        {
            return GetExceptionFromFault(ex.Detail, ex, dataSets);
        }

        #endregion

    }
}
