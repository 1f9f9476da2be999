/*
 * Serves a file URI, either a local path or a UNC share, through the StreamHelperBase members by
 * working on its LocalPath: existence check, copy and read-only stream. It also sorts exceptions
 * into access failures and not-found failures. When credentials are asked for, it calls the
 * Windows WNetAddConnection2A API against the share root with prompting flags, so Windows shows
 * its own logon dialog, and maps the outcome to a DialogResult. The constructor rejects every
 * other scheme, so the other members can rely on LocalPath.
 */
namespace Ice.Lib.Utilities
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// Wraps usage to a local file name for use by other classes.
	/// </summary>
	public class FileStreamHelper : StreamHelperBase
	{
		#region fx_network_win32_api

		private const int NO_ERROR = 0;

		private const int CONNECT_INTERACTIVE = 0x00000008;
		private const int CONNECT_PROMPT = 0x00000010;
		private const int RESOURCEDISPLAYTYPE_SHARE = 0x00000003;
		private const int RESOURCEUSAGE_CONNECTABLE = 0x00000001;
		private const int ERROR_CANCELLED = 1223; // User cancelled
		private const int RESOURCE_GLOBALNET = 0x00000002;
		private const int ERROR_BAD_NETPATH = unchecked((int)0x80070035);
		private const int ERROR_LOGON_FAILURE = unchecked((int)0x8007052E);
		private const int ERROR_POLICY_OBJECT_NOT_FOUND = unchecked((int)0x800704F1);
		private const int RESOURCETYPE_DISK = 0x00000001;

		[DllImport("mpr.dll", EntryPoint = "WNetAddConnection2A")]
		private static extern int WNetAddConnection2A(ref NETRESOURCEA netResource, string password, string userName, int flags);

		/// <summary>
		/// Sequential layout with ANSI strings so the struct marshals field by field as the
		/// NETRESOURCEA the ANSI entry point expects; reordering fields would break the call.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
		private struct NETRESOURCEA
		{
			public int scope; // dword
			public int type; // dword
			public int displayType; // dword
			public int usage; // dword
			public string localName; // strlpstr
			public string remoteName; // strlpstr
			public string comment; // strlpstr
			public string provider; // strlpstr
		}
		#endregion

		/// <summary>
		/// Initialize the instance.
		/// </summary>
		/// <param name="uri">The URI that refers to an file or UNC share.</param>
		public FileStreamHelper(Uri uri)
			: base(uri)
		{
			if (uri.Scheme != "file")
			{
				throw new NotSupportedException(UtilitiesResources.UriNotSupported);
			}
		}

		/// <inheritdoc/>
		public override bool CanAskUserForCredentials
		{
			get { return true; }
		}

		/// <inheritdoc/>
		public override bool Exists
		{
			get
			{
				return File.Exists(this.Uri.LocalPath);
			}
		}

		/// <inheritdoc/>
		public override DialogResult AskUserForCredentials()
		{
			return AddNetworkConnection(this.Uri.LocalPath);
		}

		/// <inheritdoc/>
		public override void CopyFile(string toFileName)
		{
			StreamHelperBase.CopyFile(toFileName, fileName => File.Copy(this.Uri.LocalPath, fileName));
		}

		/// <inheritdoc/>
		public override bool IsAccessViolationException(Exception exception)
		{
			// The HRESULT is taken once; an IOException counts as an access violation only when it
			// equals one of the two constants, while UnauthorizedAccessException always counts.
			int errorNumber = Marshal.GetHRForException(exception);

			return exception is UnauthorizedAccessException
				|| (exception is IOException && (errorNumber == ERROR_LOGON_FAILURE || errorNumber == ERROR_POLICY_OBJECT_NOT_FOUND));
		}

		/// <inheritdoc/>
		public override bool IsFileNotFoundException(Exception exception)
		{
			return exception is FileNotFoundException
				|| exception is DirectoryNotFoundException
				|| (exception is IOException && Marshal.GetHRForException(exception) == ERROR_BAD_NETPATH);
		}

		/// <inheritdoc/>
		public override Stream OpenReadOnlyStream()
		{
			// FileShare.Read lets other readers open the file while the stream is open, but not
			// writers.
			return new FileStream(this.Uri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		private static DialogResult AddNetworkConnection(string path)
		{
			try
			{
				Uri uri = new Uri(path);
				// Only UNC paths can take a network connection; a local path returns Ignore
				// without calling the API.
				if (!uri.IsUnc)
				{
					return DialogResult.Ignore;
				}

				NETRESOURCEA netResource = new NETRESOURCEA
				{
					scope = RESOURCE_GLOBALNET,
					type = RESOURCETYPE_DISK,
					displayType = RESOURCEDISPLAYTYPE_SHARE,
					usage = RESOURCEUSAGE_CONNECTABLE,
					remoteName = Path.GetPathRoot(path),
					localName = null,
				};

				// Null password and user name with these flags let Windows prompt the user:
				// success gives OK, cancel gives Cancel, any other code gives Ignore.
				switch (WNetAddConnection2A(ref netResource, null, null, CONNECT_PROMPT | CONNECT_INTERACTIVE))
				{
					case NO_ERROR:
						return DialogResult.OK;

					case ERROR_CANCELLED:
						return DialogResult.Cancel;

					default:
						return DialogResult.Ignore;
				}
			}
			catch
			{
				// Any exception, such as a path the Uri constructor rejects, also yields Ignore.
				return DialogResult.Ignore;
			}
		}
	}
}
