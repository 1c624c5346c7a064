/*
 * Builds edit URLs for journaling rule listing, create and edit pages, each keyed by the current
 * ItemID and carrying the current SpaceID.
 */
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.Urls;

namespace TalleRex.Portal.Code.Helpers.Urls
{
    public class EoJournalingRuleUrlHelper : UrlHelper
    {
        public EoJournalingRuleUrlHelper(PortalControlBase controlBase) : base(controlBase)
        {
        }

        internal string GetListingUrl()
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_journaling_rules", "SpaceID=" + PanelSecurity.PackageId);
        }

        internal string GetCreatingUrl()
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_journaling_rule_create", "SpaceID=" + PanelSecurity.PackageId);
        }

        /// <summary>
        /// The rule id is passed to the edit page as its Name parameter.
        /// </summary>
        internal string GetEditUrl(string id)
        {
            return _controlBase.EditUrl("ItemID", PanelRequest.ItemID.ToString(), "eo_journaling_rule_edit", "SpaceID=" + PanelSecurity.PackageId, "Name=" + id);
        }
    }
}
