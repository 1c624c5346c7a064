/*
 * Template model that adds a period, an additional text and a devices info string to
 * StatementModel.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class DevicesReportLetter: StatementModel
    {
        public string Period { get; set; }

        public string AdditionalText { get; set; }

        public string DevicesInfo { get; set; }
    }
}
