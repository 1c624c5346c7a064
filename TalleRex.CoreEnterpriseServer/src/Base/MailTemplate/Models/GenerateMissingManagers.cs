/*
 * Template model that adds only a result text to StatementModel.
 */
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
    public class GenerateMissingManagers : StatementModel
    {
        public string Result { get; set; }
    }
}
