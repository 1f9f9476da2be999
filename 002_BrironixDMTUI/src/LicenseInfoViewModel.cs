/*
 * Builds the read-only texts for the license information dialog from the current session. The
 * constructor fills every property once: the expiry date, or "Perpetual" when the session has
 * none; the record limit, or "Unlimited" when it is 0; the licensed companies; and an about text
 * that joins a fixed list of third-party notices. Close is the only action, and it closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Brironix.DMT.UI
{
    public class LicenseInfoViewModel : ViewModelBase, IHaveDisplayName, IDialogWindowViewModel
    {
        public String ExpiryDate { get; private set; }
        public String MaxRecords { get; private set; }
        public IList<String> Companies { get; private set; }
        public String AboutText { get; private set; }
        List<String> Licenses = new List<String>();

        public void Close()
        {
            this._close();
        }

        public LicenseInfoViewModel(DMTWindowManager windowManager, Brironix.DMT.Lib.DMTSession session)
            : base(windowManager)
        {

            Licenses.Add("Caliburn Micro under the MIT license (https://raw.githubusercontent.com/Caliburn-Micro/Caliburn.Micro/master/License.txt)");
            Licenses.Add("Fody Costura under the MIT license (https://github.com/Fody/Costura/blob/master/license.txt)");
            Licenses.Add("LumenWorks.Framework.IO under the MIT license (https://www.nuget.org/packages/LumenWorks.Framework.IO)");
            Licenses.Add("Log4Net under the Apache license (https://logging.apache.org/log4net/license.html)");

            // ToShortDateString formats the date in the current culture's short date pattern.
            this.ExpiryDate = (!session.LicenseExpiry.HasValue ? "Perpetual" : session.LicenseExpiry.Value.ToShortDateString());
            // A record limit of 0 is shown as "Unlimited"; any other value is shown as its number.
            this.MaxRecords = session.RecordLimit == 0 ? "Unlimited" : session.RecordLimit.ToString();
            this.Companies = session.LicensedCompanies;
            this.AboutText = "Parts of this software utilize:";
            foreach (var item in Licenses)
            {
                // Each pass adds two line breaks and then one notice, so each notice sits in its
                // own paragraph below the heading sentence.
                this.AboutText = string.Format("{0}\r\n\r\n{1}", this.AboutText, item);
            }
        }

        public string DisplayName
        {
            get
            {
                // The title is fixed, and the empty setter ignores any value assigned to it.
                return "License Information";
            }
            set
            {
            }
        }
    }
}
