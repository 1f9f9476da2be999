/*
 * Produces the Help page's About link caption: the configured title text when one is set,
 * otherwise the localized About string built around the menu title.
 */
using Ice.Lib;
using Ice.Lib.UI;

#nullable enable

namespace IceShell.Apps.Help
{
    internal static class HelpAboutCaption
    {
        internal static string GetAboutLinkText(string productName, bool mobileConnect)
        {
            var menuUITitle = MenuForm.GetMenuUITitle(productName, MenuForm.GetCustomTitle(), mobileConnect);
            var helpAboutTitleText = AppSettingsHandler.HelpAboutTitleText;

            return BuildAboutLinkText(helpAboutTitleText, menuUITitle);
        }

        /// <summary>
        /// A null or whitespace-only title counts as unset and falls back to the formatted menu
        /// title.
        /// </summary>
        internal static string BuildAboutLinkText(string? helpAboutTitleText, string? menuUITitle)
        {
            if (string.IsNullOrWhiteSpace(helpAboutTitleText)) {
                return Resources.Strings.About(menuUITitle);
            }

            return helpAboutTitleText;
        }
    }
}
