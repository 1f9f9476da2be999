/*
 * Resolves a module GUID to a name by checking the ERP licensable module list first and then the
 * country-specific functionality list. If neither list has the ID, it returns the GUID's text.
 * Both lists are created on first access and then reused through the shared Instance.
 */
using Erp.License;

using System;
using System.Linq;

namespace Ice.License
{
    public class Module
    {
        private LicensableModules _licensableModules;
        private LicensableCountrySpecificFunctionality _licensableCSF;

        public static Module Instance { get; private set; } = new Module();

        public LicensableModules LicensableModules
        {
            get
            {
                if (_licensableModules == null)
                {
                    _licensableModules = new ErpLicensableModules();
                }
                return _licensableModules;
            }
        }

        public LicensableCountrySpecificFunctionality LicensableCSF
        {
            get
            {
                if (_licensableCSF == null)
                {
                    _licensableCSF = new LicensableCountrySpecificFunctionality();
                }
                return _licensableCSF;
            }
        }

        public string GetName(Guid moduleID)
        {
            if (LicensableModules.ModuleList.Values.Any(moduleValues => moduleValues == moduleID))
            {
                // Modules are searched first, so an ID that appears in both lists resolves to the
                // module name.
                return LicensableModules.ModuleList.First(module => module.Value == moduleID).Key;
            }
            else if (LicensableCSF.CSFList.Values.Any(moduleValues => moduleValues == moduleID))
            {
                return LicensableCSF.CSFList.First(module => module.Value == moduleID).Key;
            }
            return moduleID.ToString();

        }
    }
}
