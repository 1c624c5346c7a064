/*
 * Run input: the package whose organizations are scanned, plus the admin address. A blank address
 * skips the admin letter.
 */
namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.GlobalQuarantineReport.Models
{
    public class GlobalQuarantineReportTaskInputDataModel
    {
        public int PackageId { get; set; }
        public string EmailAddressToNotify { get; set; }
    }
}
