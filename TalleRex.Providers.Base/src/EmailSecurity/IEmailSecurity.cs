/*
 * Declares an email-security provider contract covering domains, mailboxes, user passwords and
 * contacts, staff lookups, auth tickets and recipient protection reports. Most operations return
 * an EmailSecurityResult, while a few lookups return strings, users or report objects directly.
 * The nested constant classes hold string keys and default values for report configuration.
 */
using TalleRex.Providers.Base.EmailSecurity;
namespace TalleRex.Providers.EmailSecurity
{
	using System;
	
	/// <summary>
	/// Logical structure represents service methods
	/// </summary>
    public interface IEmailSecurity
    {
		#region Domain

		EmailSecurityResult AddDomain(string domain, string password,
			string email, string[] destinations);

		EmailSecurityResult DeleteDomain(string domain);

        #endregion Domain

        #region Email

		EmailSecurityResult AddEmail(string name, string domain, string password);

		EmailSecurityResult DeleteEmail(string email);

        #endregion Email

        #region User

		EmailSecurityResult SetEmailUserPassword(string email, string password);

		EmailSecurityResult SetDomainUserPassword(string name, string password);

		EmailSecurityResult SetDomainDestinations(string name, string[] destinations);

        string[] GetDomainDestinations(string name);
        
		EmailSecurityResult SetDomainAdminContact(string domain, string email);

		EmailSecurityResult GetDomainAdminContact(string domain);

		EmailSecurityResult SetDomainContact(string domain, string email);

		EmailSecurityResult SetDomainUser(string domain, string password, string email);

		#endregion User

		#region Staff

		/// <summary>
		/// The role parameter picks domain or email users from EmailSecurityUserRole, and filter is
		/// a string array.
		/// </summary>
		EmailSecurityUser[] GetUsers(
			EmailSecurityUserRole role,
			string domain,
			string[] filter);

		/// <summary>
		/// The id parameter is nullable, so a lookup can be made by username alone.
		/// </summary>
		EmailSecurityUser GetUser(int? id, string username);
		
		#endregion Staff

		EmailSecurityResult GetAuthticket(string name);

		#region Recipient Protection Report

		/// <summary>
		/// Differs from EnableRecipientProtectionReport by omitting the language, spam table,
		/// format and template arguments; the ServiceSettings keys name those same settings.
		/// </summary>
		EmailSecurityResult EnableDailyRecipientProtectionReportWithServiceSettings(
			string domain,
			string recipient,
			string destination,
			EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

		EmailSecurityResult EnableRecipientProtectionReport(
			string domain,
			string recipient,
			string destination,
			EmailSecurityRecipientProtectionReportFrequencyEnum frequency,
			string languageCode,
			bool includeExtraSpamTable,
			string reportFormat,
			string reportTemplate);

		EmailSecurityResult DisableRecipientProtectionReport(string domain, string recipient);

		EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(string domain, string recipient);

		string GetProtectionReportTemplate(string domain);

		#endregion Recipient Protection Report
    }

	/// <summary>
	/// DefaultLanguageCode, DefaultReportTemplate, ReportFormat and DefaultFrequency line up by
	/// name with the parameters of EnableRecipientProtectionReport.
	/// </summary>
	public static class EmailSecurityRecipientProtectionReportConstants
	{
		public static class ServiceSettings
		{
			public const string EnableDailyJournalEmails = "enabledailyjournalemails";

			public const string Language = "language";

			public const string Format = "format";

			public const string IncludeExtraSpamTable = "includeetraspamtable";

			public const string Frequency = "frequency";
		}

		public static class ReportFormat
		{
			public const string Html = "html";

			public const string Pdf = "pdf";
		}

		public const string DefaultLanguageCode = "en";

		public const string DefaultReportTemplate = "Generic";

		public const EmailSecurityRecipientProtectionReportFrequencyEnum DefaultFrequency = EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;
	}

	/// <summary>
	/// Values are explicit and not consecutive: Daily is 1 and Weekly is 7, so an int cast of
	/// Weekly gives 7, not 2; Disabled is 0 and thus the default.
	/// </summary>
	public enum EmailSecurityRecipientProtectionReportFrequencyEnum
	{
		Disabled = 0,
		Daily = 1,
		Weekly = 7
	}

	/// <summary>
	/// Numbers are fixed explicitly, so reordering members does not change stored or cast values;
	/// Success is 0 and the default.
	/// </summary>
	[Serializable]
	public enum EmailSecurityStatus
	{
		Success = 0,
		Error = 1,
		AlreadyExists = 2,
		NotFound = 3,
		None = 4,
		PermissionsError = 5,
		Warning = 6,
		Unauthorized = 7
	}

	/// <summary>
	/// Member names are lowercase, so ToString() yields "domain" or "email".
	/// </summary>
	public enum EmailSecurityUserRole
	{
		domain = 0,
		email = 1
	}
}
