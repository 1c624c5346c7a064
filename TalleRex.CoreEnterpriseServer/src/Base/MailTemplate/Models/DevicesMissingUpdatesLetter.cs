/*
 * Template model that adds only a period string to StatementModel.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class DevicesMissingUpdatesLetter : StatementModel
    {
        public string Period { get; set; }
    }
}
