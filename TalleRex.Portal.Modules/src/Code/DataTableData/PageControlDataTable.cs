/*
 * Helpers shared by the portal's data-table builders: page-size handling and building module edit
 * URLs. UserPageSize reads the user's stored items-per-page preference and snaps it, or an
 * explicitly requested size, onto one of 10, 25, 50 or 100. It writes the result back through
 * UsersHelper when it was given a size or had to change the stored one. The EditUrl methods
 * resolve a module id and assemble a Default.aspx-style query string of pid, mid, ctl, an optional
 * key pair and any extra parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TalleRex.WebPortal;
using TalleRex.Portal.Code.Helpers;

namespace TalleRex.Portal.Code.DataTableData
{
    public abstract class PageControlDataTable
    {
        #region Parrent Methods

        /// <summary>
        /// Leaves 10, 25, 50 and 100 unchanged and rounds anything else to a nearby allowed size:
        /// below 20 gives 10, below 40 gives 25, below 80 gives 50, otherwise 100. For example, 30
        /// becomes 25, 75 becomes 50, and 0 or a negative value becomes 10.
        /// </summary>
        private int CheckUserPageSize(int userPageSize)
        {
            if (!new[] { 10, 25, 50, 100 }.Contains(userPageSize))
            {
                if (userPageSize < 20)
                {
                    userPageSize = 10;
                }
                else if (userPageSize < 40)
                {
                    userPageSize = 25;
                }
                else if (userPageSize < 80)
                {
                    userPageSize = 50;
                }
                else
                {
                    userPageSize = 100;
                }
            }

            return userPageSize;
        }

        protected int UserPageSize(int? pageSize)
        {
            // Falls back to 10 when reading the stored preference throws, because the empty catch
            // swallows the exception.
            var curUserPage = 10;
            try
            {
                curUserPage = UsersHelper.GetDisplayItemsPerPage();
            }
            catch { }

            // An explicit request overrides the stored preference and is saved as the new
            // preference.
            if (pageSize.HasValue)
            {
                var checkedPageSize = CheckUserPageSize(pageSize.Value);
                UsersHelper.SetDisplayItemsPerPage(checkedPageSize);

                return checkedPageSize;
            }

            int checkedUserPage = CheckUserPageSize(curUserPage);

            // Rewrites the stored value only when snapping changed it. For example, a stored 30 is
            // saved as 25, while a stored 50 is returned without a write.
            if (checkedUserPage != curUserPage)
            {
                UsersHelper.SetDisplayItemsPerPage(checkedUserPage);
                return checkedUserPage;
            }

            return curUserPage;
        }

        /// <summary>
        /// The parameter order differs from EditUrlStat: pid is passed as the page id and mid as
        /// the module id.
        /// </summary>
        public string EditUrl(string keyName, string keyValue, string controlKey, string pid, int mid,
                              params string[] additionalParams)
        {
            return EditUrlStat(pid, mid, keyName, keyValue, controlKey, additionalParams);
        }

        public static string EditUrlStat(string pageId, string moduleName, string keyName, string keyValue, string controlKey,
                               params string[] additionalParams)
        {
            // Takes the first configured module whose ModuleDefinitionID matches moduleName,
            // ignoring case under the current culture. First throws InvalidOperationException when
            // no module matches.
            var ModuleID = PortalConfiguration.Site.Modules.First(o => string.Equals(o.Value.ModuleDefinitionID, moduleName, StringComparison.CurrentCultureIgnoreCase)).Key;

            return EditUrlStat(pageId, ModuleID, keyName, keyValue, controlKey, additionalParams);
        }

        public static string EditUrlStat(string pageId, int ModuleID, string keyName, string keyValue, string controlKey,
                               params string[] additionalParams)
        {
            var itemURL = new List<string>();

            // Parameters are added in a fixed order. pid is only added when non-empty, mid and ctl
            // are always added, and the key pair only when both name and value are non-empty. For
            // example, page "Home", module 5, control "edit" and key ItemID=3 give
            // "pid=Home&mid=5&ctl=edit&ItemID=3".
            if (!string.IsNullOrEmpty(pageId))
                itemURL.Add("pid" + "=" + pageId);

            itemURL.Add("mid" + "=" + ModuleID);
            itemURL.Add("ctl" + "=" + controlKey);

            if (!string.IsNullOrEmpty(keyName) && !string.IsNullOrEmpty(keyValue))
                itemURL.Add(keyName + "=" + keyValue);

            if (additionalParams != null)
            {
                // Extra parameters are expected to already be in "name=value" form; they are
                // appended as given, skipping null or empty entries.
                foreach (var param in additionalParams.Where(o => !string.IsNullOrEmpty(o)))
                {
                    itemURL.Add(param);
                }
            }

            // The configured default page is used only when the site setting DefaultPageURI
            // exists; otherwise the app-relative ~/Default.aspx is used.
            if (PortalConfiguration.SiteSettings["DefaultPageURI"] != null)
                return DefaultPage.DEFAULT_PAGE + "?" + string.Join("&", itemURL.ToArray());
            else
                return "~/Default.aspx?" + string.Join("&", itemURL.ToArray());
        }
        #endregion
    }
}
