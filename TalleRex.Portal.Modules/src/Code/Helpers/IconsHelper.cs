/*
 * Chooses themed 16-pixel icon paths and tooltip text for account rows in Exchange and Office 365
 * lists. Each image method picks a file name from flags or an account type, then passes
 * "Exchange/" plus that name to the owning module's GetThemedImage, so icons resolve under that
 * module's theme. The Office 365 methods fetch the user's licenses from the MicrosoftOnline
 * service when none are passed in, so callers rendering many rows can pass preloaded licenses to
 * avoid one service call per row.
 */
using System.Linq;
using TalleRex.Code;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Portal.Code.Helpers
{
    public class IconsHelper
    {
        private readonly TalleRexModuleBase _controlBase;

        public IconsHelper(TalleRexModuleBase controlBase)
        {
            _controlBase = controlBase;
        }

        public string GetEoArchiveImage(bool isArchiveEnabled)
        {
            // A false flag still yields an image path, the blank icon, rather than null.
            var url = "blank16.gif";

            if (isArchiveEnabled)
            {
                url = "archiving_16.png";
            }

            return _controlBase.GetThemedImage("Exchange/" + url);
        }

        public string GetEoLitigationHoldImage(bool isLitigationEnabled)
        {
            var url = "blank16.gif";

            if (isLitigationEnabled)
            {
                url = "litigation_16.png";
            }

            return _controlBase.GetThemedImage("Exchange/" + url);
        }

        public string GetEoForwardingImage(bool isForwardingEnabled)
        {
            var url = "blank16.gif";

            if (isForwardingEnabled)
            {
                url = "forwarding_16.png";
            }

            return _controlBase.GetThemedImage("Exchange/" + url);
        }

        public string GetO365Image(int accountId, bool isO365User, bool isPasswordSynced, bool isO365Cracked, O365UserLicense[] licenses = null, bool isAzureAdmin = false)
        {
            var url = "blank16.gif";

            if (isO365User)
            {
                url = "o365_16.png";

                // Licenses are fetched only for Office 365 users, using the current request's item
                // ID.
                licenses = licenses ?? ES.Services.MicrosoftOnline.GetUserO365Licenses(PanelRequest.ItemID, accountId, false, false); 

                if (licenses.Any())
                {
                    url = "o365_active_16.png";
                }

                // Later checks override earlier ones, so the priority is Azure admin (purple),
                // then missing user (red), then unsynced password (orange), then licensed
                // (active), then plain; for example, a licensed but unsynced user shows orange.
                url = isPasswordSynced ? url : "o365_orange_16.png";

                if (isO365Cracked)
                {
                    url = "o365_red_16.png";
                }

                if (isAzureAdmin)
                {
                    url = "o365_purple_16.png";
                }
            }

            return _controlBase.GetThemedImage("Exchange/" + url);
        }

        public string GetO365ImageTooltip(int accountId, bool isPasswordSynced, bool isO365Cracked, O365UserLicense[] licenses = null, bool isAzureAdmin = false)
        {
            var tooltip = _controlBase.GetSharedLocalizedString("Mos.o365.Office365");

            licenses = licenses ?? ES.Services.MicrosoftOnline.GetUserO365Licenses(PanelRequest.ItemID, accountId, false, false);

            if (licenses.Any())
            {
                // Each license becomes one line, with external ones prefixed by " External:", and
                // this replaces the default Office 365 caption rather than appending to it.
                tooltip = string.Join("\r\n", licenses.Select(x => (x.IsExternal ? " External:" : "") + x.Name));
            }

            tooltip += isPasswordSynced ? "" : "\r\n" + _controlBase.GetSharedLocalizedString("Mos.o365.PasswordNotSet");

            if (isO365Cracked)
            {
                // A missing user discards all license and password text.
                tooltip = _controlBase.GetSharedLocalizedString("Mos.o365.UserNotExistsOnOffice365");
            }

            if (isAzureAdmin)
            {
                tooltip = "Azure Admin User\r\n" + tooltip;
            }

            // Every "\r\n" becomes "; \n", so "A\r\nB" turns into "A; \nB".
            return tooltip.Replace("\r\n", "; \n");
        }

        public string GetThemedImage(string imagePath)
        {
            return _controlBase.GetThemedImage(imagePath);
        }

        public string GetPasswordResetImage()
        {
            var url = "error_icon_small.gif";

            return _controlBase.GetThemedImage("Exchange/" + url);
        }

        public string GetAccountTypeImage(int accountTypeId)
        {
            string url;

            // Any other account type value, including an undefined number, falls back to the
            // mailbox icon.
            switch ((Providers.HostedSolution.ExchangeAccountType)accountTypeId)
            {
                case Providers.HostedSolution.ExchangeAccountType.SharedMailbox:
                    url = "shared_16.gif";
                    break;
                case Providers.HostedSolution.ExchangeAccountType.Room:
                    url = "room_16.gif";
                    break;
                case Providers.HostedSolution.ExchangeAccountType.Equipment:
                    url = "equipment_16.gif";
                    break;
                default:
                    url = "mailbox_16.gif";
                    break;
            }

            return _controlBase.GetThemedImage("Exchange/" + url);
        }
    }
}
