/*
 * Supplies period, extra text and preformatted device information strings to a devices report
 * mail.
 */
namespace TalleRex.EnterpriseServer.MailTemplate.Models 
{
    public class DevicesReportLetter : StatementModel
    {
        public string Period { get; set; }

        public string AdditionalText { get; set; }

        public string DevicesInfo { get; set; }
    }
}
