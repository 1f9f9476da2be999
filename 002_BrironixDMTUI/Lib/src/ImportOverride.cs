using System.Collections.Generic;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Imports that stay enabled for a licence type although a DMTLicence attribute hides them.
    /// </summary>
    public class ImportOverride
    {
        public string LicenseType { get; set; }

        public List<string> Imports { get; set; }
    }
}
