/*
 * Bundles the settings one run works with: parsed command arguments, local configuration, running
 * path, a pool of 131072-byte transfer buffers and the company name taken from the assembly's
 * attributes.
 */
using Ice.Lib.Transfer;
using System;
using System.Linq;
using System.Reflection;

namespace Ice.Lib
{
	public class ProgramSettings
	{
        #region Class variables
        public Ice.Lib.Transfer.BufferCache Buffers = new Ice.Lib.Transfer.BufferCache(BufferSize);
        #endregion Class variables

        #region Constructors
        public ProgramSettings()
        {
            //do nothing
        }
        #endregion Constructors
        private const int BufferSize = 131072;
		public AutoUpdateCommandArguments CommandArguments { get; set; }
		public Configuration LocalConfiguration { get; set; }
		public string RunningPath { get; set; }

		private static string DetermineCompany()
		{
			// Single throws unless the assembly carries exactly one company attribute, and because
			// Company is initialized per instance, constructing ProgramSettings fails in that
			// case.
			return typeof(ProgramSettings).Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false).Cast<AssemblyCompanyAttribute>().Single().Company;
		}

		public string Company { get; } = DetermineCompany();
	}
}
