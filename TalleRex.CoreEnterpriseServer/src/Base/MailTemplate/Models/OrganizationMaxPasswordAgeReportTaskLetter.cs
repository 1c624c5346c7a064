/*
 * Template model that carries password and lockout policy values: length bounds, history,
 * notification days, minimum and maximum age, change notification, lockout duration, threshold and
 * counter reset, and complexity with its uppercase, number and symbol settings. Every value is a
 * string, so numbers and flags reach the template in exactly the text form the caller set.
 */
namespace TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models
{
	using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

	public class OrganizationMaxPasswordAgeReportTaskLetter : StatementModel
    {
        public string Minimumlength { get; set; }

        public string Maximumlength { get; set; }

        public string EnforcePasswordHistory { get; set; }

        public string NotificationDays { get; set; }

        public string MaxPasswordAge { get; set; }

        public string MinPasswordAge { get; set; }

        public string SendPasswordChangeNotification { get; set; }

        public string EnableLockoutSettings { get; set; }

        public string AccountLockoutDuration { get; set; }

        public string AccountLockoutThreshold { get; set; }

        public string ResetAccountLockoutCounterAfter { get; set; }

        public string EnablePasswordComplexity { get; set; }

        public string UppercaseLetters { get; set; }

        public string Numbers { get; set; }

        public string NonAlphanumericSymbols { get; set; }
	}
}
