/*
 * Model deriving from StatementModel that adds no members, and its constructor does nothing.
 */
namespace TalleRex.CoreEnterpriseServer.MailTemplate.Models
{
    public class QmthProgramReportLetter : StatementModel
    {
        public QmthProgramReportLetter()
        {
        }
    }
}
