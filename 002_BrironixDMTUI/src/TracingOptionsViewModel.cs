/*
 * Binds a tracing options dialog to a TraceLogger created in the constructor, passing the logging
 * and verbosity switches straight to it and offering actions to clear or open the log file.
 */
using System.Diagnostics;
using System.IO;
using Brironix.DMT.Lib;

namespace Brironix.DMT.UI
{
    public class TracingOptionsViewModel : ViewModelBase, Caliburn.Micro.IHaveDisplayName, IDialogWindowViewModel
    {
        TraceLogger _logger;

        public bool EnableTraceLogging
        {
            get { return _logger.GetLogging(); }
            set
            {
                if (value)
                {
                    _logger.EnableLogging();
                }
                else
                {
                    _logger.DisableLogging();
                    // Turning logging off also turns verbose off, through the LogVerbose setter so
                    // its change notification is raised too.
                    LogVerbose = false;
                }
                OnPropertyChanged("EnableTraceLogging");
            }
        }

        public bool LogVerbose
        {
            get { return _logger.Verbose; }
            set
            {
                _logger.Verbose = value;
                OnPropertyChanged("LogVerbose");
            }
        }

        public void ClearLog()
        {
            _logger.ClearLog();
        }

        public void ViewLog()
        {
            var logFileName = _logger.GetLogFileName();
            // The log is opened with the program registered for its file type, and only when the
            // file exists.
            if (File.Exists(logFileName))
            {
                Process.Start(logFileName);
            }

        }

        public string DisplayName
        {
            get { return "Tracing Options"; }
            // Assignments are ignored; the title is fixed.
            set { }
        }

        public void Close()
        {
            _close();
        }

        public TracingOptionsViewModel(DMTWindowManager windowManager) : base(windowManager)
        {
            _logger = new TraceLogger();
        }
    }
}
