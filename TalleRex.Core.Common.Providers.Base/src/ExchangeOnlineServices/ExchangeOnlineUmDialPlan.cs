/*
 * Dial plan data: its name, digit count, whether a SIP resource identifier is required, and the
 * URI type.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    [AutoDataContract]
    public class ExchangeOnlineUmDialPlan
    {
        public string Name { get; set; }
        public int Digits { get; set; }
        public bool SipResourceIdentifierRequired { get; set; }
        public ExchangeOnlineUmDialPlanUriTypes UriType { get; set; }
     
    }
}
