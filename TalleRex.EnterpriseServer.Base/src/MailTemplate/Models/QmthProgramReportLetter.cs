/*
 * Declares no properties, so StatementModel reflection lists no template statements for it.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class QmthProgramReportLetter : StatementModel
    {
    }
}
