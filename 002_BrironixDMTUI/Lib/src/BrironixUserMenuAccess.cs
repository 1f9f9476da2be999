using System.Collections.Generic;
using System.Linq;
using Brironix.DMT.Lib.Contracts;
using Brironix.DMT.Lib.Proxy;
using Brironix.ServiceModel.Channels;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// The user's menu rights on the application server, applied to the imports' menu ids.
    /// </summary>
    public static class BrironixUserMenuAccess
    {
        /// <summary>
        /// The menu names of the imports whose server menu the session's user has no rights to.
        /// </summary>
        public static List<string> GetDisabledMenus(List<DMTImportAttribute> brironixMenuMap, DMTSession dmtSession)
        {
            var disabled = new List<string>();
            string[] menuIDs = brironixMenuMap
                .Where(a => !string.IsNullOrEmpty(a.BrironixMenuID))
                .Select(a => a.BrironixMenuID)
                .Distinct()
                .ToArray();

            if (menuIDs.Length == 0)
            {
                return disabled;
            }

            string[] withoutAccess;
            using (var dmt = dmtSession.CreateImpl<DMTImpl>(ImplBase<DMTSvcContract>.UriPath))
            {
                withoutAccess = dmt.GetMenusWithoutAccess(menuIDs) ?? new string[0];
            }

            foreach (DMTImportAttribute attribute in brironixMenuMap)
            {
                if (withoutAccess.Contains(attribute.BrironixMenuID) && !disabled.Contains(attribute.Menu))
                {
                    disabled.Add(attribute.Menu);
                }
            }

            return disabled;
        }
    }
}
