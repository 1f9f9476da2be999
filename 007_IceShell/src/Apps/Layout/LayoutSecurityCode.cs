/*
 * Holds one security code and its description as a bindable item, raising change notifications for
 * the selection flag and the code so a bound list can follow which codes are picked.
 */
namespace IceShell.Apps.Layout
{
    public class LayoutSecurityCode : NotifyPropertyChangedBase
    {
        private bool isSelected = false;
        public bool Selected
        {
            get { return isSelected; }
            set { RaiseAndSetIfChanged(ref isSelected, value); }
        }

        private string securityCode;
        public string SecurityCode
        {
            get { return securityCode; }
            set { RaiseAndSetIfChanged(ref securityCode, value); }
        }

        private string description;
        public string Description
        {
            get { return description; }
            // Description writes its field directly, so unlike Selected and SecurityCode it raises
            // no change notification.
            set { description = value; }
        }

        public override string ToString()
        {
            return SecurityCode + "\t" + Description;
        }
        

        /// <summary>
        /// Fields are assigned directly, so building an item fires no notifications.
        /// </summary>
        public LayoutSecurityCode(string securityCode, string description)
        {
            this.securityCode = securityCode;
            this.description = description;
        }
    }
}
