/*
 * Builds edit URLs for distribution group pages, keyed by the current ItemID and carrying the
 * current SpaceID. The two constants hold the control keys for the create and report pages.
 */
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.Urls;

namespace TalleRex.Portal.Code.Helpers.Urls
{
    public class EoDistributionGroupsUrlHelper : UrlHelper
    {
        public const string ActionDistributionListCreate = "eo_dlist_create";
        public const string ActionDistributionListReport = "eo_dlist_report";

        public EoDistributionGroupsUrlHelper(PortalControlBase controlBase) : base(controlBase) { }

        /// <summary>Control key of the general settings page.</summary>
        public string GeneralSettings
        {
            // Matches the control key hard-coded in GetGeneralSettingsUrl below.
            get { return "eo_dlists_general_settings"; }
        }

        public string GetGeneralSettingsUrl(string name)
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dlists_general_settings", "SpaceID=" + PanelSecurity.PackageId, "Name=" + name);
        }

        internal string GetListingUrl()
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_dlists", "SpaceID=" + PanelSecurity.PackageId);
        }

        /// <summary>
        /// Passes straight through to the control's EditUrl, so callers can target other keys and
        /// control keys, such as the two constants.
        /// </summary>
        internal string EditUrl(string keyName, string keyValue, string controlKey, params string[] additionalParams)
        {
            return _controlBase.EditUrl(keyName, keyValue, controlKey, additionalParams);
        }
    }
}
