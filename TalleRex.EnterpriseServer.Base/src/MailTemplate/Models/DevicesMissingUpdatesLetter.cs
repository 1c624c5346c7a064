/*
 * Mail model for devices missing updates, carrying only the report period as text.
 */
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class DevicesMissingUpdatesLetter : StatementModel
    {
        public string Period { get; set; }
    }
}
