/*
 * Template model that passes a user to the template as "user", together with an additional text
 * and four totals held as strings.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
	using CoreTemplates.Attributes;

	public class BelnetiaReport : StatementModel
	{
		[Statement(PropertyName = "user")]
		public UserInfo User { get; set; }
		public string AdditionalText { get; set; }
		public string TotalEndpoints { get; set; }
		public string NumberOfSites { get; set; }
		public string TotalInfected { get; set; }
		public string TotalNoContact { get; set; }
	}
}
