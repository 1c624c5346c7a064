/*
 * Data contract for a domain: authentication type, an integer capabilities value, default and
 * initial flags, name, root domain and a boolean status.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365DomainInfo
    {
        public MosDomainTypes Authentication { get; set; }

        public int Capabilities { get; set; }

        public bool IsDefault { get; set; }

        public bool IsInitial { get; set; }

        public string Name { get; set; }

        public string RootDomain { get; set; }

        public bool Status { get; set; }
    }
}
