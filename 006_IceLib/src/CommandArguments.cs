namespace Ice.Lib
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Represents a collection of commandline arguments that were passed to this process.
	/// </summary>
	public class CommandArguments
	{
		/// <summary>
		/// Characters that will be ignored in command lines.
		/// </summary>
		private static readonly char[] IgnoreCommandLineCharacters = new char[] { '/', '-' };

		/// <summary>
		/// Created lazily from the process command line on first read of Current; the setter can
		/// replace it, and setting null makes the next read parse the process command line again.
		/// </summary>
		private static CommandArguments current;
		private readonly Dictionary<string, Action<string[]>> argumentLookups;
		private readonly IList<string> arguments;
		private string configurationFileName;
		private bool forceUpdate;
		private LaunchType launchType;
		private string launchTypeText;
		private bool memory;
		private bool optimize;
		private bool skipCheck;
		private bool unoptimize;
		private string subAppId;
		private string layoutId;
		private string appMode;

		/// <summary>
		/// Initialize arguments using the given command line arguments.
		/// </summary>
		/// <param name="args">
		/// The command line arguments that were passed to this process,
		/// without the executable image file name, as Main receives them.
		/// </param>
		public CommandArguments(params string[] args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			// Keep a copy of the raw arguments so the property setters can add or remove entries
			// and RebuildCommandLine reflects those changes.
			this.arguments = new List<string>(args);
			this.argumentLookups = this.BuildArgumentLookup();

			// Parse out known patterns from the command line.
			foreach (string item in args)
			{
				// Only the text before the first '=' picks the handler, and the whole split array
				// is passed on, so "/Config=a=b" yields parts ["/Config", "a", "b"] and only "a"
				// is used.
				string[] argParts = item.Split('=');
				Action<string[]> handler = this.GetArgumentHandler(argParts[0]);
				if (handler != null)
				{
					handler(argParts);
				}
			}
		}

		/// <summary>
		/// Gets or sets the current instance as stored in a global location.
		/// </summary>
		public static CommandArguments Current
		{
			get
			{
				if (CommandArguments.current == null)
				{
					CommandArguments.current = new CommandArguments(Environment.GetCommandLineArgs().Skip(1).ToArray());
				}
				return CommandArguments.current;
			}

			set
			{
				CommandArguments.current = value;
			}
		}

		/// <summary>
		/// Gets a read-only collection of arguments stored here.
		/// </summary>
		public IEnumerable<string> Arguments
		{
			get { return this.arguments; }
		}

		/// <summary>
		/// Gets or sets the main configuration file that is specified on the command line.
		/// </summary>
		public string ConfigurationFileName
		{
			get
			{
				return this.configurationFileName;
			}

			set
			{
				// Remove older argument if we had one.
				this.RemoveArgumentsWithHandler(HandleMultiplePartConfigArgument);
				// A bare token that supplied the current name is removed as well.
				this.arguments.Remove(this.configurationFileName);

				// Add it back after we've cleaned up the old argument.
				if (!string.IsNullOrEmpty(value))
				{
					this.arguments.Add("/Config=" + value);
				}
				this.configurationFileName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether an update should be forced on startup.
		/// </summary>
		public bool ForceUpdate
		{
			get
			{
				return this.forceUpdate;
			}

			set
			{
				// Changing only on a real difference avoids adding a duplicate "/UPD" when the
				// flag is already set.
				if (this.forceUpdate != value)
				{
					if (value)
					{
						this.arguments.Add("/UPD");
					}
					else
					{
						this.RemoveArgumentsWithHandler(HandleForceUpdateArgument);
					}
					this.forceUpdate = value;
				}
			}
		}

		/// <summary>
		/// Gets the type of menu being launched.
		/// </summary>
		public LaunchType LaunchType
		{
			get
			{
				return this.launchType;
			}
		}

		/// <summary>
		/// Gets the text that was used to represent the type of menu being launched.
		/// </summary>
		public string LaunchTypeText
		{
			get
			{
				return this.launchTypeText;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the memory profiler active?
		/// </summary>
		public bool Memory
		{
			get
			{
				return this.memory;
			}
		}

		/// <summary>
		/// Gets a value indicating whether optimization was requested.
		/// </summary>
		public bool Optimize
		{
			get
			{
				return this.optimize;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether error checking that should be skipped on startup.
		/// </summary>
		public bool SkipCheck
		{
			get
			{
				return this.skipCheck;
			}

			set
			{
				// Same rule as ForceUpdate: no duplicate "/SKI" is added when the flag is already
				// true.
				if (this.skipCheck != value)
				{
					if (value)
					{
						this.arguments.Add("/SKI");
					}
					else
					{
						this.RemoveArgumentsWithHandler(HandleSkipCheckArgument);
					}
					this.skipCheck = value;
				}
			}
		}

		/// <summary>
		/// Gets the SubApp ID that was specified.
		/// </summary>
		public string SubAppId
		{
			get
			{
				return this.subAppId;
			}
		}

		/// <summary>
		/// Gets the Layout ID that was specified.
		/// </summary>
		public string LayoutId
		{
			get
			{
				return this.layoutId;
			}
		}

		/// <summary>
		/// Gets the app mode that was specified.
		/// </summary>
		public string AppMode
		{
			get
			{
				return this.appMode;
			}
		}

		/// <summary>
		/// Gets a value indicating whether unoptimization was requested.
		/// </summary>
		public bool Unoptimize
		{
			get
			{
				return this.unoptimize;
			}
		}

		/// <summary>
		/// Searches the command-line arguments for the first argument with the given name.
		/// </summary>
		/// <param name="argument">Name to search for on the command line.</param>
		/// <returns>The first argument in the command line that matches the given argument name.</returns>
		/// <remarks>
		/// The argument name is the portion of the argument before the equal sign (if any).
		/// Thus the argument name for /Config=bat_qa is /Config.
		/// </remarks>
		public string FindArgument(string argument)
		{
			// Matching compares only the first three characters after leading '/' or '-', so
			// "/Configuration" and "-con" both match "Config".
			return this.arguments.Where(arg => IsMatchingArgument(argument.Trim().TrimStart(CommandArguments.IgnoreCommandLineCharacters), arg.Split('=')[0])).FirstOrDefault();
		}

		/// <summary>
		/// Gets a command line that matches the current set of arguments.
		/// </summary>
		/// <returns>Command line with the current arguments.</returns>
		public string RebuildCommandLine()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string argument in this.arguments)
			{
				if (sb.Length > 0)
				{
					sb.Append(' ');
				}

				// Arguments containing a space are wrapped in quotes so the rebuilt line splits
				// back into the same arguments.
				if (argument.Contains(" "))
				{
					sb.Append('"').Append(argument).Append('"');
				}
				else
				{
					sb.Append(argument);
				}
			}
			return sb.ToString();
		}

		private static bool IsMatchingArgument(string argumentName, string argumentValue)
		{
			// Example: "/MEMORY" becomes "MEMORY", then "MEM", which matches the key "MEMORY"
			// (also cut to "MEM") but not "MES".
			string testArgument = argumentValue.TrimStart(CommandArguments.IgnoreCommandLineCharacters);
			// Names shorter than three characters are compared whole, so "D" matches only "/D" or
			// "D", and "DB" only "/DB" or "DB".
			if (testArgument.Length > 3)
			{
				testArgument = testArgument.Substring(0, 3);
			}
			if (argumentName.Length > 3)
			{
				argumentName = argumentName.Substring(0, 3);
			}
			return string.Equals(testArgument, argumentName, StringComparison.OrdinalIgnoreCase);
		}

		private static bool StartsWithEscapeCharacter(string argument)
		{
			foreach (char cmdChar in CommandArguments.IgnoreCommandLineCharacters)
			{
				if (argument.StartsWith(cmdChar.ToString()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Keys are compared by their first three characters only, so keys sharing a prefix
		/// compete: "MENUID" and "MEMORY" differ ("MEN" vs "MEM"), but "MainMenu" ("MAI") and
		/// "MODE" do not collide with others. A null value marks a recognised argument that this
		/// class ignores.
		/// </summary>
		private Dictionary<string, Action<string[]>> BuildArgumentLookup()
		{
			// Expected formats:
			//		/<first 3 characters>
			//		-<first 3 characters>
			//		/<flagname>=<value>
			return new Dictionary<string, Action<string[]>>
			{
				{ "AUT", null },
				{ "BAS", null },
				{ "CON", HandleMultiplePartConfigArgument }, // Config
				{ "D", null },
				{ "DB", this.HandleDashboardArgument }, // Dashboard
				{ "HH", this.HandleHandheldArgument },
				{ "HHC", this.HandleHandheldArgument },
				{ "MEMORY", this.HandleMemoryArgument },
				{ "MES", this.HandleMESArgument }, // MES
				{ "SD", this.HandleServiceDesignerArgument },
				{ "Optimize", this.HandleOptimizeArgument },
				{ "PER", null },
				{ "RPT", null },
				{ "SKI", this.HandleSkipCheckArgument },
				{ "TEC", this.HandleSkipCheckArgument },
				{ "Unoptimize", this.HandleUnoptimizeArgument },
				{ "UPD", this.HandleForceUpdateArgument },
				{ "Casper", null },
				{ "MENUID", null },
				{ "TE", null },
				{ "CRM", null },
				{ "SHELL", this.HandleIceShellArgument },
				{ "CLASSIC", this.HandleClassicArgument },
				{ "MainMenu", this.HandleClassicArgument },
				{ "KINETICHOME", this.HandleKineticHomeArgument },
				{ "APP", this.HandleAppArgument },
				{ "LAYOUT", this.HandleLayoutArgument },
				{ "MODE", this.HandleAppModeArgument },
			};
		}

		private Action<string[]> GetArgumentHandler(string argument)
		{
			// A bare token such as "/TE" matches the key "TE", but "/TEC" matches "TE" too when
			// "TE" is found first, since "TEC" is cut to "TEC" and "TE" stays "TE"; they differ,
			// so only the exact three-letter prefix decides.
			foreach (KeyValuePair<string, Action<string[]>> pair in this.argumentLookups)
			{
				if (IsMatchingArgument(pair.Key, argument))
				{
					return pair.Value;
				}
			}

			// Any token matching no key is treated as a possible configuration file name, which
			// the handler accepts unless it starts with '/' or '-'.
			return HandleSinglePartConfigArgument;
		}

		private void HandleIceShellArgument(string[] argumentParts)
		{
			this.launchTypeText = argumentParts[0];
			this.launchType = LaunchType.Shell;
		}

		private void HandleClassicArgument(string[] argumentParts)
		{
			this.launchTypeText = argumentParts[0];
			this.launchType = LaunchType.MainMenu;
		}

		private void HandleKineticHomeArgument(string[] argumentParts)
		{
			this.launchTypeText = argumentParts[0];
			this.launchType = LaunchType.KineticHome;
		}

		private void HandleDashboardArgument(string[] argumentParts)
		{
			this.launchTypeText = argumentParts[0];
			this.launchType = LaunchType.DashBoard;
		}

		private void HandleForceUpdateArgument(string[] argumentParts)
		{
			this.forceUpdate = true;
		}

		private void HandleHandheldArgument(string[] argumentParts)
		{
			this.launchTypeText = argumentParts[0];
			this.launchType = LaunchType.HandHeld;
		}

		private void HandleMemoryArgument(string[] argumentParts)
		{
			this.memory = true;
		}

		private void HandleMESArgument(string[] argumentParts)
		{
			this.launchTypeText = argumentParts[0];
			this.launchType = LaunchType.MESMenu;
		}

		private void HandleMultiplePartConfigArgument(string[] argumentParts)
		{
			// A bare "/Config" without '=' sets nothing; a bare token without a leading switch
			// character is taken as the file name.
			if (argumentParts.Length == 1)
			{
				// Not an argument at all.
				if (StartsWithEscapeCharacter(argumentParts[0]))
				{
					return;
				}

				this.SetConfigurationFileNameIfNotEmpty(argumentParts[0]);
			}
			else
			{
				this.SetConfigurationFileNameIfNotEmpty(argumentParts[1]);
			}
		}

		private void HandleServiceDesignerArgument(string[] argumentParts)
		{
			this.launchTypeText = argumentParts[0];
			this.launchType = LaunchType.ServiceDesigner;
		}

		private void HandleAppArgument(string[] argumentParts)
		{
			// Any app, layout or mode argument switches the launch to KineticHome even when no
			// value follows.
			this.launchType = LaunchType.KineticHome;

			if (argumentParts.Length == 1)
			{
				// Not an argument at all.
				if (StartsWithEscapeCharacter(argumentParts[0]))
				{
					return;
				}

				this.SetSubAppIdIfNotEmpty(argumentParts[0]);
			}
			else
			{
				this.SetSubAppIdIfNotEmpty(argumentParts[1]);
			}
		}

		private void HandleLayoutArgument(string[] argumentParts)
		{
			this.launchType = LaunchType.KineticHome;

			if (argumentParts.Length == 1)
			{
				// Not an argument at all.
				if (StartsWithEscapeCharacter(argumentParts[0]))
				{
					return;
				}

				this.SetLayoutIfNotEmpty(argumentParts[0]);
			}
			else
			{
				this.SetLayoutIfNotEmpty(argumentParts[1]);
			}
		}

		private void HandleAppModeArgument(string[] argumentParts)
		{
			this.launchType = LaunchType.KineticHome;

			if (argumentParts.Length == 1)
			{
				// Not an argument at all.
				if (StartsWithEscapeCharacter(argumentParts[0]))
				{
					return;
				}

				this.SetAppModeIfNotEmpty(argumentParts[0]);
			}
			else
			{
				this.SetAppModeIfNotEmpty(argumentParts[1]);
			}
		}

		private void HandleOptimizeArgument(string[] argumentParts)
		{
			this.optimize = true;
		}

		private void HandleSinglePartConfigArgument(string[] argumentParts)
		{
			// Ignore arguments.
			if (argumentParts.Length > 1)
			{
				return;
			}

			// Not an argument at all.
			if (StartsWithEscapeCharacter(argumentParts[0]))
			{
				return;
			}

			this.SetConfigurationFileNameIfNotEmpty(argumentParts[0]);
		}

		private void HandleSkipCheckArgument(string[] argumentParts)
		{
			this.skipCheck = true;
		}

		private void HandleUnoptimizeArgument(string[] argumentParts)
		{
			this.unoptimize = true;
		}

		private void RemoveArgumentsWithHandler(Action<string[]> handler)
		{
			List<string> foundArguments = new List<string>();
			foreach (string arg in this.arguments)
			{
				string[] argParts = arg.Split('=');
				Action<string[]> argHandler = this.GetArgumentHandler(argParts[0]);
				// Handlers are compared as delegates; method-group delegates over the same method
				// and target compare equal, so this finds the arguments this handler would parse.
				if (handler == argHandler)
				{
					foundArguments.Add(arg);
				}
			}

			// Removal happens after the scan because removing items while enumerating the list
			// would throw.
			foreach (string item in foundArguments)
			{
				this.arguments.Remove(item);
			}
		}

		private void SetConfigurationFileNameIfNotEmpty(string fileName)
		{
			string trimmedFileName = fileName.Trim();
			// Empty or whitespace values keep the previous name, so a later "/Config=" does not
			// clear an earlier one.
			if (!string.IsNullOrEmpty(trimmedFileName))
			{
				this.configurationFileName = trimmedFileName;
			}
		}

		private void SetSubAppIdIfNotEmpty(string subAppId)
		{
			string trimmedSubAppId = subAppId.Trim();
			if (!string.IsNullOrEmpty(trimmedSubAppId))
			{
				this.subAppId = trimmedSubAppId;
			}
		}

		private void SetLayoutIfNotEmpty(string layoutId)
		{
			string trimmedLayoutId = layoutId.Trim();
			if (!string.IsNullOrEmpty(trimmedLayoutId))
			{
				this.layoutId = trimmedLayoutId;
			}
		}

		private void SetAppModeIfNotEmpty(string appMode)
		{
			string trimmedAppMode = appMode.Trim();
			if (!string.IsNullOrEmpty(trimmedAppMode))
			{
				this.appMode = trimmedAppMode;
			}
		}
	}
}
