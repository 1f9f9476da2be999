/*
 * Abstract access to a resource at a URI, where each subclass supplies opening, copying, existence
 * and error classification for its schemes. The timed OpenReadOnlyStream runs the subclass opener
 * through WaitDialog; on an access failure it may ask the user for credentials and then retry
 * once. The static CopyFile picks a helper from the source path's scheme through
 * StreamHelperFactory. The protected CopyFile gives subclasses a copy that writes to a temp file
 * and then moves it into place.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Ice.Lib.Deployment;

namespace Ice.Lib.Utilities
{
    public abstract class StreamHelperBase
    {
        private readonly Uri uri;

        private ICredentials credentials;

        public abstract bool CanAskUserForCredentials { get; }

        public abstract bool Exists { get; }

        public ICredentials Credentials
        {
            get
            {
                return credentials;
            }
            set
            {
                credentials = value;
            }
        }

        public Uri Uri => uri;

        protected StreamHelperBase(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            this.uri = uri;
        }

        public abstract DialogResult AskUserForCredentials();

        public static Uri BuildUri(string baseUri, string path)
        {
            return BuildUri(new Uri(baseUri), path);
        }

        public static Uri BuildUri(Uri baseUri, string path)
        {
            string url = baseUri.AbsoluteUri;
            if (!url.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                url += Path.AltDirectorySeparatorChar;
            }

            return new Uri(
                url
                + path.Replace(
                    Path.DirectorySeparatorChar,
                    Path.AltDirectorySeparatorChar));
        }

        public abstract void CopyFile(string toFileName);

        public static void CopyFile(string fromPath, string toPath)
        {
            StreamHelperFactory
                .Create(new Uri(fromPath))
                .CopyFile(toPath);
        }

        /// <summary>
        /// Returns null when WaitDialog.DoAction reports false.
        /// </summary>
        public Stream OpenReadOnlyStream(
            int millisecondsForWaitingDialog,
            bool askForCredentialsIfNeeded)
        {
            try
            {
                Stream stream = null;
                return WaitDialog
                    .DoAction(
                        millisecondsForWaitingDialog,
                        _ => stream = OpenReadOnlyStream()) ? stream : null;
            }
            catch (TargetInvocationException exception)
            {
                // Only failures that arrive wrapped in TargetInvocationException are handled here;
                // the inner exception is what gets classified.
                if (askForCredentialsIfNeeded
                    && IsAccessViolationException(exception.InnerException)
                    && CanAskUserForCredentials)
                {
                    // After OK, the opener is called once more directly, with no wait dialog, and
                    // a second failure propagates unwrapped. Any other dialog result falls through
                    // to the rethrow.
                    switch (AskUserForCredentials())
                    {
                        case System.Windows.Forms.DialogResult.OK:
                            return OpenReadOnlyStream();

                        case System.Windows.Forms.DialogResult.Cancel:
                            return null;
                    }
                }

                // Throwing the existing inner exception object replaces its original stack trace.
                throw exception.InnerException;
            }
        }

        public abstract bool IsAccessViolationException(Exception exception);

        public abstract bool IsFileNotFoundException(Exception exception);

        public abstract Stream OpenReadOnlyStream();

        /// <summary>
        /// The caller's action writes to a uniquely named temp file in the target folder, and the
        /// target is replaced only after that write succeeds.
        /// </summary>
        protected static void CopyFile(
            string toFileName,
            Action<string> copyFileAction)
        {
            string directory = Path.GetDirectoryName(toFileName);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // The temp file sits beside the target, so the final File.Move stays on one volume.
            string tempFile = Path.Combine(
                directory,
                "A" + Guid.NewGuid().ToString("N") + ".tmp");

            try
            {
                copyFileAction(tempFile);
                FileInfo copyFileInfo = new FileInfo(toFileName);
                // File.Move fails if the destination exists, so any old target is made writable
                // and deleted first.
                if (copyFileInfo.Exists)
                {
                    copyFileInfo.IsReadOnly = false;
                    copyFileInfo.Delete();
                }

                File.Move(tempFile, toFileName);
            }
            finally
            {
                // Also runs on success; after the move the temp path is gone, and File.Delete does
                // nothing for a missing file.
                File.Delete(tempFile);
            }
        }
    }
}
