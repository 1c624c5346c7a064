/*
 * Builds edit URLs for the contact listing, create and general settings pages, each keyed by the
 * current ItemID and carrying the current SpaceID.
 */
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.Urls;

namespace TalleRex.Portal.Code.Helpers.Urls
{
    public class EoContactsUrlHelper : UrlHelper
    {
        public EoContactsUrlHelper(PortalControlBase  controlBase) : base(controlBase)
        {
        }

        internal string GetListingUrl()
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_contacts","SpaceID="+ PanelSecurity.PackageId);
        }

        internal string GetCreatingUrl()
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_contact_create", "SpaceID=" + PanelSecurity.PackageId);
        }

        /// <summary>
        /// The contact identity is passed to the settings page as its Name parameter.
        /// </summary>
        internal string GetGeneralSettingsUrl(string identity)
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_contact_general_settings", "SpaceID=" + PanelSecurity.PackageId, "Name=" + identity);
        }
    }
}
