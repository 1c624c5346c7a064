/*
 * Builds absolute portal URLs for documentation pages. A module's numeric key is found by matching
 * its definition ID, ignoring case, in the site's module collection. That key and a set of
 * "name=value" query parameters go to EditUrlStat, and the returned virtual path is made absolute.
 * Other helpers prefix a path with the request's scheme and authority.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;

namespace TalleRex.WebPortal.Code.Documentation
{
    public class AccessItemsHelper
    {

        /// <summary>
        /// First throws InvalidOperationException when no module matches, so the DocumentationNotes
        /// module must be configured on the site.
        /// </summary>
        public static int GetModuleId()
        {
            return PortalConfiguration.Site.Modules.First(x =>
                string.Equals(x.Value.ModuleDefinitionID, "DocumentationNotes",
                    StringComparison.CurrentCultureIgnoreCase)).Key;
        }

        /// <summary>
        /// Same lookup for any definition ID the caller passes.
        /// </summary>
        public static int GetModuleId(string currentModule)
        {
            return PortalConfiguration.Site.Modules.First(x =>
                string.Equals(x.Value.ModuleDefinitionID, currentModule, StringComparison.CurrentCultureIgnoreCase)).Key;
        }

        /// <summary>
        /// For noteId 5, loggedUserId 7 and selectedUserId 9 the parameters read "accessItemId=5",
        /// "requestAccessUserId=7" and "selectedUserId=9", and the enum is sent as its integer
        /// value.
        /// </summary>
        public static string GetConfirmationPageUrl(int noteId, int loggedUserId, LinkedItemType linkedItemType, TagType tagType, int tagTypeId, int selectedUserId)
        {
            string[] parameters = new string[4];
            parameters[0] = "accessItemId=" + noteId.ToString();
            parameters[1] = "requestAccessUserId=" + loggedUserId.ToString();
            parameters[2] = "linkedItemType=" + ((int)linkedItemType).ToString();
            parameters[3] = "selectedUserId=" + selectedUserId.ToString();
            return System.Web.VirtualPathUtility.ToAbsolute(PortalControlBase.EditUrlStat("DocumentationConfirmation", GetModuleId("DocumentationConfirmation"), string.Empty, string.Empty, "confirm_request", parameters));
        }

        public static string CreateFullUrl(Uri currentUrl, string url)
        {
            return currentUrl.Scheme + "://" + currentUrl.Authority + url;
        }

        public static string GetHomePage(Uri url, int userId)
        {
            return $"{url.Scheme}://{url.Authority}{url.AbsolutePath}?pid=Home&UserID={userId}";
        }

        /// <summary>
        /// Builds the same kind of URL as GetConfirmationPageUrl, but under the DocumentationNotes
        /// module.
        /// </summary>
        private static string CreateUrl(string ctrl, string[] @params)
        {
            return System.Web.VirtualPathUtility.ToAbsolute(PortalControlBase.EditUrlStat("DocumentationNotes", GetModuleId(), string.Empty, string.Empty,
                ctrl, @params));
        }
    }
}
