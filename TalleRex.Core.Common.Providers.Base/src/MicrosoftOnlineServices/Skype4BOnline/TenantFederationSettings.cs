/*
 * Holds a tenant's federation settings: the external access type, whether public users are
 * allowed, and the federated domains.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    public class TenantFederationSettings
    {
        public TenantFederationSettings()
        {
            // Domains starts as an empty array, so a new instance lists no domains rather than
            // null.
            Domains = new FederationDomain[0];
        }

        public FederationExternalAccessType ExternalAccessType { get; set; }

        [PsObjectProperty]
        public bool AllowPublicUsers { get; set; }

        public FederationDomain[] Domains { get; set; }

        /// <summary>
        /// Only the access type and public-user flag appear in the text; the Domains array is left
        /// out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ExternalAccessType={0}; AllowPublicUsers={1}", ExternalAccessType, AllowPublicUsers);
        }
    }
}
