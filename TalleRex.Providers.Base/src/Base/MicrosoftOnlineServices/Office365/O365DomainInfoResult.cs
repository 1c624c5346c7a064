using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Office365 {

    /// <summary>
    /// Result object wrapping the DomainInfo structure.
    /// </summary>
    public class O365DomainInfoResult : ValueResultObject<O365DomainInfo> {

        public O365DomainInfoResult() { }
    }
}
