/*
 * Mail model carrying only the result text of generating missing managers.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class GenerateMissingManagers : StatementModel
    {
        public string Result { get; set; }
    }
}
#pragma warning restore 1591
