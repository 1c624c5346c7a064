/*
 * Missing domain mail record: DKIM 1, SPF 2, DMARC 3, each with its own name as Description.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    public enum ConnectWiseDomainRecordsDoesNotExistType
    {
        [Description("DKIM")]
        DKIM = 1,
        [Description("SPF")]
        SPF = 2,
        [Description("DMARC")]
        DMARC = 3
    }
}
