/*
 * Dialog view model for switching the session's company. The constructor loads the available
 * companies from DMTSession and preselects the current one. OK passes the chosen key and its
 * dictionary value to ChangeCompany.
 */
using Caliburn.Micro;
using Brironix.DMT.Lib;
using System.Collections.Generic;

namespace Brironix.DMT.UI
{
    public class ChangeCompanyViewModel : ViewModelBase, IHaveDisplayName, IDialogWindowViewModel
    {
        private DMTSession _dmtSession;

        public string DisplayName { get; set; }

        public IDictionary<string, string> Companies { get; private set; }

        public string SelectedCompany { get; set; }

        public void OK()
        {
            // SelectedCompany must be a key of Companies, or the indexer lookup fails.
            this._dmtSession.ChangeCompany(this.SelectedCompany, this.Companies[this.SelectedCompany]);

            this._close();
        }

        public void Cancel()
        {
            this._close();
        }

        public ChangeCompanyViewModel(DMTWindowManager windowManager, DMTSession dmtSession) : base(windowManager)
        {
            this.DisplayName = "Change company";
            this._dmtSession = dmtSession;
            this.Companies = this._dmtSession.GetAvailableCompanies();
            this.SelectedCompany = this._dmtSession.SessionCompany;
        }
    }
}
