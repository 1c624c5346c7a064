/*
 * Builds edit URLs for a mailbox's general and feature pages. Each call first asks the enterprise
 * server for the account id that matches the user principal name, so every URL costs one service
 * call.
 */
using TalleRex.WebPortal;
using TalleRex.WebPortal.Code.Urls;

namespace TalleRex.Portal.Code.Helpers.Urls
{
    public class EoMailboxesUrlHelper : UrlHelper
    {
        public EoMailboxesUrlHelper(PortalControlBase controlBase) : base(controlBase) { }

        public string GetGeneralSettingsUrl(string identity, string upn)
        {
            var eoAccountId = ES.Services.ExchangeOnline.GetAccountIdByEoIdentity(PanelRequest.ItemID, upn);

            // These URLs are keyed by SpaceID rather than ItemID. ItemID, the account id and
            // Context=EO are added as extra parameters.
            return _controlBase.EditUrl("SpaceID", PanelSecurity.PackageId.ToString(),
                "eo_mailbox_edit_general",
                "Name=" + identity,
                "ItemID=" + PanelRequest.ItemID,
                "AccountId=" + eoAccountId,
                "Context=EO");
        }

        public string GetMailboxSettingsUrl(string identity, string upn)
        {
            var eoAccountId = ES.Services.ExchangeOnline.GetAccountIdByEoIdentity(PanelRequest.ItemID, upn);

            return _controlBase.EditUrl("SpaceID", PanelSecurity.PackageId.ToString(), 
                "eo_mailbox_edit_features",
                "Name=" + identity,
                "ItemID=" + PanelRequest.ItemID,
                "AccountId=" + eoAccountId,
                "Context=EO");
        }
    }
}
