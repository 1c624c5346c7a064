using System;

namespace TalleRex.EnterpriseServer.Base.Ecommerce.ApiClients.WellsFargo
{
    /// <summary>
    /// A request to the bank's API that did not succeed: WellsFargoRestApiCaller throws it with the errors the bank's
    /// answer lists, the gateway and the controllers copy WellsFargoErrors into their results.
    /// </summary>
    public class WellsFargoRequestException : Exception
    {
        public WellsFargoError[] WellsFargoErrors { get; }

        public WellsFargoRequestException(string message, WellsFargoError[] wellsFargoErrors)
            : base(message)
        {
            WellsFargoErrors = wellsFargoErrors ?? Array.Empty<WellsFargoError>();
        }
    }
}
