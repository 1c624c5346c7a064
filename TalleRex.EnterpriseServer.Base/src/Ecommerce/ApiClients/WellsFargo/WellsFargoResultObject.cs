using System.Collections.Generic;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    /// <summary>
    /// The result of a Wells Fargo gateway call: the gateway's own errors beside the error codes, and what the call
    /// read back (AdditionalInfo: the hello-wellsfargo reply).
    /// </summary>
    public class WellsFargoResultObject : ResultObject
    {
        public List<WellsFargoError> WellsFargoErrors { get; set; } = new List<WellsFargoError>();
        public string AdditionalInfo { get; set; }
    }
}
