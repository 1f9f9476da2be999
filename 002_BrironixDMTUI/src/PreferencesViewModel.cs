/*
 * Edits application preferences held in a DMTAppPropertiesDocument. The constructor copies each
 * stored value into a bindable property, so edits change only this view model until Save runs.
 * Save accepts the values only when the delimiter passes validation: it writes every property
 * back, persists the document, pushes the stack-trace setting to the static Util flag and closes
 * the dialog. With an invalid delimiter it shows an error and leaves the dialog open with nothing
 * written. Cancel closes without writing.
 */
using Caliburn.Micro;
using System;
using System.Windows;

namespace Brironix.DMT.UI
{
    public class PreferencesViewModel : ViewModelBase, IHaveDisplayName, IDialogWindowViewModel
    {
        public char Delimiter { get; set; }
        public Boolean UseOdbc { get; set; }

        DMTAppPropertiesDocument _properties;

        public void Cancel()
        {
            this._close();
        }

        public void Save()
        {
            if (ValidationHelper.IsValidateDelimiter(Delimiter))
            {
                _properties.TextFileDelimiter = Delimiter;
                _properties.LoadExcelViaODBC = UseOdbc;
                _properties.ShowDMTHome = ShowDMTHome;
                _properties.SingleSignOn = SingleSignOn;
                _properties.LogDetailedException = LogExceptionStackTrace;

                // The values are copied onto the document before it is saved, so the saved file
                // holds the edited values.
                _properties.Save();
                Brironix.DMT.Lib.Util.LogExceptionStackTrace = this.LogExceptionStackTrace;

                this._close();
            }
            else
            {
                // The dialog stays open after this message, so the user can correct the delimiter
                // and save again.
                String ErrorMessage = String.Format("{0} is an invalid delimeter. \n Valid delimeters are: \n[': (Colon)',  '; (SemiColon)', ' (Space)', ', (Comma)', '= (Equals)']", Delimiter);
                MessageBox.Show(ErrorMessage, "DMT Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public PreferencesViewModel(DMTWindowManager windowManager, DMTAppPropertiesDocument properties)
            : base(windowManager)
        {
            this._properties = properties;
            this.DisplayName = "Preferences";
            this.Delimiter = properties.TextFileDelimiter;
            this.UseOdbc = properties.LoadExcelViaODBC;
            this.ShowDMTHome = properties.ShowDMTHome;
            this.SingleSignOn = properties.SingleSignOn;
            this.LogExceptionStackTrace = properties.LogDetailedException;
        }

        public bool ShowDMTHome { get; set; }
        public bool SingleSignOn { get; set; }
        public bool LogExceptionStackTrace { get; set; }

        public string DisplayName { get; set; }
    }
}
