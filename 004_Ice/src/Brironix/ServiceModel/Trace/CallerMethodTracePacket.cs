/*
 * Times one call to a business method and renders that call as an XML trace packet. A derived
 * class is constructed when the call starts, which starts the stopwatch. The Mark methods record
 * elapsed milliseconds at each stage, and MarkComplete stops the clock and hands the packet to
 * TraceManager.Current. Write turns the type, method, return type, timings and the values of
 * simple arguments into a tracePacket element. The timing properties read zero until MarkComplete
 * has run.
 */
using System;
using System.Xml;
using System.Xml.Linq;

namespace Brironix.ServiceModel.Trace
{
    public class CallerMethodTracePacket : TraceContributor
    {
        private bool bComplete;

        /// <summary>
        /// Each stage field holds milliseconds since construction, not the length of a stage; the
        /// properties below get stage lengths by subtracting one field from another.
        /// </summary>
        private double _elapsedPreServiceCall;
        private double _elapsedPostServiceCall;
        private double _elapsedPreProcess;
        private double _elapsedToEnd;

        private readonly Type callingType;
        protected string MethodName { get; private set; }
        protected object[] Args { get; private set; }
        protected object ReturnArg { get; private set; }

        private readonly System.Diagnostics.Stopwatch _sw = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Write lists parameters only when Args has exactly as many entries as the named public
        /// method has parameters. A null returnArg is written as void.
        /// </summary>
        protected CallerMethodTracePacket(Type theType, String methodName, Object returnArg, params Object[] args)
        {
            callingType = theType;
            MethodName = methodName;
            Args = args;
            ReturnArg = returnArg;

            _sw.Start();
        }

        public void MarkPreProcessingComplete()
        {
            _elapsedPreProcess = _sw.Elapsed.TotalMilliseconds;
        }

        public void MarkPreServiceCall()
        {
            _elapsedPreServiceCall = _sw.Elapsed.TotalMilliseconds;
        }

        public void MarkPostServiceCall()
        {
            _elapsedPostServiceCall = _sw.Elapsed.TotalMilliseconds;
        }

        public void MarkComplete()
        {
            _sw.Stop();
            _elapsedToEnd = _sw.Elapsed.TotalMilliseconds;
            bComplete = true;
            TraceManager.Current.Write(this);
        }


        public double PreprocessingTime
        {
            get
            {
                if (bComplete)
                    return _elapsedPreProcess;

                return 0;
            }
        }

        /// <summary>
        /// With marks at 5 ms before and 45 ms after the service call, this gives 40. If
        /// MarkComplete lands at 50 ms, PostProcessingTime is 5 and TotalTime is 50.
        /// </summary>
        public double ServiceCallTime
        {
            get
            {
                if (bComplete)
                    return _elapsedPostServiceCall - _elapsedPreServiceCall;
                return 0;
            }
        }

        public double PostProcessingTime
        {
            get
            {
                if (bComplete)
                    return _elapsedToEnd - _elapsedPostServiceCall;

                return 0;
            }
        }

        public double TotalTime
        {
            get
            {
                if (bComplete)
                    return _elapsedToEnd;

                return 0;
            }
        }

        public override void Write(System.Xml.XmlWriter xw)
        {
            // localTime is taken when Write runs, not when the call was timed. returnType is the
            // runtime type of the returned value rather than the method's declared type.
            XElement xeTopLevel = new XElement("tracePacket",
                    new XElement("businessObject", callingType.FullName),
                    new XElement("methodName", MethodName),
                    new XElement("returnType", ReturnArg == null ? "void" : ReturnArg.GetType().FullName),
                    new XElement("localTime", DateTime.Now.ToString()),
                    //Method Time
                    new XElement("executionTime", TotalTime),
                    new XElement("serverWaitTime", ServiceCallTime));
            XElement xeParams = new XElement("parameters");
            xeTopLevel.Add(xeParams);

            // An overloaded name matches no single method, so no parameters are listed for it.
            // Parameters are listed only when the argument count matches.
            System.Reflection.MethodInfo m;
            try
            {
                // GetMethod with only a name searches public methods, so a non-public method
                // yields null and no parameters are listed.
                m = callingType.GetMethod(this.MethodName);
            }
            catch (System.Reflection.AmbiguousMatchException)
            {
                m = null;
            }
            if (m != null)
            {
                var methodParams = m.GetParameters();
                if (methodParams.Length == Args.Length)
                {
                    int index = 0;
                    foreach (var param in methodParams)
                    {
                        // Every parameter gets its name and type, but only value types and strings
                        // also get the argument text, with a null argument written as empty.
                        var xeCurParam = new XElement(
                            "parameter",
                            new XAttribute("name", param.Name),
                            new XAttribute("type", param.ParameterType.FullName));
                        xeParams.Add(xeCurParam);

                        // Let's save if it's a value type 
                        if ((param.ParameterType.IsValueType) || (param.ParameterType.FullName == "System.String"))
                        {
                            // Let's be sure that the write params method has the same number of incoming parameters as this method contract says.
                            xeCurParam.Value = Args[index]?.ToString() ?? string.Empty;
                        }
                        index++;
                    }
                }
            }
            // Flush pushes the packet out to the writer's target now instead of leaving it
            // buffered.
            xeTopLevel.WriteTo(xw);
            xw.Flush();
        }
    }
}
