/*
 * Customer-level variant that adds nothing to the base compliance report model.
 */
namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class EmsComplianceReportLetterCustomerLevel : EmsComplianceReportLetterBase
    {
        public EmsComplianceReportLetterCustomerLevel()
        {
        }
    }
}
