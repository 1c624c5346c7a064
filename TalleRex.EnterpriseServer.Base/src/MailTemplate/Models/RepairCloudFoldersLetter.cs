/*
 * Exposes one Result string to the mail template under the statement name "Result".
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class RepairCloudFoldersLetter : StatementModel
    {
        [Statement(PropertyName = "Result")]
        public string Result { get; set; }
    }
}
