/*
 * Supplies only a period string to a devices missing updates mail.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class DevicesMissingUpdatesLetter : StatementModel
    {
        public string Period { get; set; }
    }
}
