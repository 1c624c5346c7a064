/*
 * Looks up a localized string for the audit log module from the resource file named by its default
 * control's Src under the desktop modules folder. When there is no default control or its Src is
 * empty, it returns an empty string.
 */
using System.Web;
using TalleRex.WebPortal;

namespace TalleRex.Portal.Code.DataTableData.Helpers
{
    public class AuditLogControlHelper
    {
        private static readonly string _resourceFolderPath = "~/DesktopModules/";
        private static readonly string _moduleName = "auditlog";

        public static string GetLocalizedString(string resourceKey)
        {
            var defaultControlDefinition = PortalConfiguration.ModuleDefinitions[_moduleName].DefaultControl;
            string result;
            if (defaultControlDefinition != null && !string.IsNullOrEmpty(defaultControlDefinition.Src))
            {
                result = PortalUtils.GetLocalizedString(_resourceFolderPath + defaultControlDefinition.Src, resourceKey);
            }
            else
            {
                result = string.Empty;
            }

            return result;
        }
    }
}
