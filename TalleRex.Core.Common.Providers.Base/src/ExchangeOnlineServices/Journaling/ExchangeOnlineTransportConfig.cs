/*
 * Holds only JournalingReportNdrTo from the transport configuration, tagged PsObjectProperty.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Journaling
{
    [AutoDataContract]
    public class ExchangeOnlineTransportConfig
    {
        [PsObjectProperty]
        public string JournalingReportNdrTo { get; set; }
    }
}
