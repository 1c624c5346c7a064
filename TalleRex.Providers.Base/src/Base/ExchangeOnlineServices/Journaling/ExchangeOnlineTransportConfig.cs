/*
 * Transport configuration holding only JournalingReportNdrTo, mapped with a null attribute
 * argument.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Journaling
{
    public class ExchangeOnlineTransportConfig
    {
        [PsObjectProperty(null)]
        public string JournalingReportNdrTo { get; set; }
    }
}
