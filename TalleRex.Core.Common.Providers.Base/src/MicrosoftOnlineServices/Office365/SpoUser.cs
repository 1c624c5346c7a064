/*
 * Describes a SharePoint Online user or group by display name and login name, with a site admin
 * flag.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class SpoUser
    {
        public string DisplayName { get; set; }

        public string LoginName { get; set; }

        public bool IsSiteAdmin { get; set; }

        public bool IsGroup { get; set; }
    }
}
