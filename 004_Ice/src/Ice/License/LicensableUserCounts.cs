/*
 * Adds more named license IDs to the shared name-to-GUID dictionary owned by SessionTypes, and
 * looks them up in both directions. Calling the base class's static AddLicense runs the
 * SessionTypes initializer first, so the base entries and the dictionary exist before these are
 * added.
 */
using System;
using System.Linq;

namespace Ice.License
{
    public class LicensableUserCounts : SessionTypes
    {
        public static readonly Guid DefaultUser;
        public static readonly Guid MobileFramework;
        public static readonly Guid WebService;
        public static readonly Guid WebServiceShared;
        public static readonly Guid EnterpriseSocial;
        public static readonly Guid EnterpriseSearch;
        public static readonly Guid ECCWebService;
        public static readonly Guid ECCWebForm;
        static LicensableUserCounts()
        {
            // Dictionary.Add throws on a repeated name, so every name must be unique across this
            // class and SessionTypes together.
            DefaultUser = AddLicense(nameof(DefaultUser), "00000003-B615-4300-957B-34956697F040");
            MobileFramework = AddLicense(nameof(MobileFramework), "00000003-C084-43C0-978D-9790A7A3C902");
            WebService = AddLicense(nameof(WebService), "00000003-9439-4B30-A6F4-6D2FD4B9FD0F");
            WebServiceShared = AddLicense(nameof(WebServiceShared), "00000003-231B-4E2B-9B47-13F87EA9A0A3");
            EnterpriseSearch = AddLicense(nameof(EnterpriseSearch), "00000003-BDB7-43A3-949C-1F003E3ABCFA");
            EnterpriseSocial = AddLicense(nameof(EnterpriseSocial), "00000003-9F85-4C75-9A9D-B9198371275B");
            ECCWebService = AddLicense(nameof(ECCWebService), "00000003-079B-4C49-9D0A-EF8236247504");
            ECCWebForm = AddLicense(nameof(ECCWebForm), "00000003-C997-4D03-868E-31E510BDD87B");
        }

        /// <summary>
        /// An unknown ID comes back as the GUID's text rather than null. A known ID returns the
        /// first name mapped to it, so if two names share an ID, the dictionary's enumeration order
        /// decides which name is returned.
        /// </summary>
        public string GetUserCountName(Guid userCountID)
        {
            if (!UserCountList.ContainsValue(userCountID))
                return userCountID.ToString();

            return UserCountList.First(userCount => userCount.Value == userCountID).Key;
        }

        public Guid GetUserCountID(string userCountName)
        {
            if (!UserCountList.ContainsKey(userCountName))
                return Guid.Empty;

            return UserCountList.First(userCount => userCount.Key == userCountName).Value;
        }
    }
}
