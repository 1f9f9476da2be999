/*
 * Holds the selectable themes and the current theme for binding.
 */
namespace IceShell.Apps.Settings
{
    using System.Collections.Generic;

    public class EddThemeViewModel : NotifyPropertyChangedBase
    {
        private IEnumerable<EddThemeComboBoxItem> _eddThemesList;
        private EddThemes _currentTheme;

        public IEnumerable<EddThemeComboBoxItem> EddThemesList => _eddThemesList;

        public EddThemeViewModel()
        {
            // Stores the unevaluated Select query, so each enumeration of EddThemesList builds new
            // item objects from the theme dictionary.
            _eddThemesList = EddThemeHelper.GetThemeList();
        }

        public EddThemes CurrentTheme
        {
            get { return _currentTheme; }
            set { RaiseAndSetIfChanged(ref _currentTheme, value); }
        }    
    }
}
