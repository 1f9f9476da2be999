/*
 * Holds the data for replacing a license: the license id, the new content, and the old and new lot
 * ids.
 */
using System;

namespace Brironix.Licensing
{
    public class LicenseUpdate
    {
        public string NewLicenseContent { get; set; }

        public string NewLotId { get; set; }

        public string OldLotId { get; set; }

        public Guid LicenseId { get; set; }
        public LicenseUpdate()
        {
        }
    }
}
