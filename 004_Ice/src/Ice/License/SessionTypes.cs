/*
 * Keeps one static dictionary from license name to GUID, filled through AddLicense, and registers
 * four session-type IDs in it when the class is first used. Derived classes add their own entries
 * through the same protected method, and UserCountList on every instance returns that one shared
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace Ice.License
{
    public class SessionTypes
    {
        private static readonly Dictionary<string, Guid> _userCountList;
        public static readonly Guid EnterpriseProcessing;
        public static readonly Guid DataAdministration;
        public static readonly Guid GlobalUser;
        public static readonly Guid ProcessServer;

        static SessionTypes()
        {
            _userCountList = new Dictionary<string, Guid>();
            EnterpriseProcessing = AddLicense(nameof(EnterpriseProcessing), "00000003-C071-4FD8-900D-F58EE96BBCCE");
            DataAdministration = AddLicense(nameof(DataAdministration), "00000003-94E7-4DCB-BAFD-A6CA7F21AA9B");
            GlobalUser = AddLicense(nameof(GlobalUser), "00000003-793F-43CF-BB16-90D181DA4E54");
            ProcessServer = AddLicense(nameof(ProcessServer), "00000003-AC58-48D4-8B68-D24CCD251151");
        }

        /// <summary>
        /// The text must be in a format the Guid constructor accepts; otherwise it throws before
        /// anything is added to the dictionary.
        /// </summary>
        protected static Guid AddLicense(string name, string id)
        {
            var licenseID = new Guid(id);
            _userCountList.Add(name, licenseID);
            return licenseID;
        }

        public Dictionary<string, Guid> UserCountList => _userCountList;
    }
}
