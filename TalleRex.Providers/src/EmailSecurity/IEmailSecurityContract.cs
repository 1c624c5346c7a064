namespace TalleRex.Providers.EmailSecurity
{
	using System.ServiceModel;
	using System;
	
	
	/// <summary>
	/// Defines an email security provider service contract.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[ServiceContractAttribute(Namespace="http://elvilio/TalleRex/server/", Name="EmailSecurity")]
	[TalleRex.Core.Web.WCF.SoapHeadersAttribute()]
	public interface IEmailSecurityContract
	{
		
		/// <summary>
		/// Adds an email security domain.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <param name="password">The password for the domain access.</param>
		/// <param name="email">An email to set as domain admin contact.</param>
		/// <param name="destinations">A list of domain email destinations.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult AddDomain(string domain, string password, string email, string[] destinations);
		
		/// <summary>
		/// Deletes an email security domain.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult DeleteDomain(string domain);
		
		/// <summary>
		/// Adds an email to an email security domain.
		/// </summary>
		/// <param name="name">The email namepart.</param>
		/// <param name="domain">The domain to add email to.</param>
		/// <param name="password">The password for the email access.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult AddEmail(string name, string domain, string password);
		
		/// <summary>
		/// Deletes the email.
		/// </summary>
		/// <param name="email">The email to delete.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult DeleteEmail(string email);
		
		/// <summary>
		/// Sets the email user password.
		/// </summary>
		/// <param name="email">The email to set password for.</param>
		/// <param name="password">The password to set.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult SetEmailUserPassword(string email, string password);
		
		/// <summary>
		/// Sets the domain password.
		/// </summary>
		/// <param name="name">The domain name.</param>
		/// <param name="password">The password to set.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult SetDomainUserPassword(string name, string password);
		
		/// <summary>
		/// Sets the domain destinations.
		/// </summary>
		/// <param name="name">The domain name.</param>
		/// <param name="destinations">The list of destinations to set.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult SetDomainDestinations(string name, string[] destinations);
		
		/// <summary>
		/// Gets the info of the users of specific role in the email security provider.
		/// </summary>
		/// <param name="role">The role of users to get.</param>
		/// <param name="domain">Domain name to filter results. Specify NULL to skip filtering by domain name.</param>
		/// <param name="filter">An array of field namessto filter results by. Specify NULL to not filter results by fields.</param>
		/// <returns>An array of user information objects.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityUser[] GetUsers(EmailSecurityUserRole role, string domain, string[] filter);
		
		/// <summary>
		/// Gets a secure authentication ticket to be used for email security provider console seamless login.
		/// </summary>
		/// <param name="name">The user login name to get ticket for.</param>
		/// <returns>An object containing the login name and security ticket to be used for seamless login.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult GetAuthticket(string name);
		
		/// <summary>
		/// Gets domain destinations.
		/// </summary>
		/// <param name="name">The domain name.</param>
		/// <returns>An array of destinations for the domain.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string[] GetDomainDestinations(string name);
		
		/// <summary>
		/// Gets the email security user information.
		/// </summary>
		/// <param name="id">The user id.</param>
		/// <param name="username">The user login.</param>
		/// <returns>The email security user information object. If both ID and name are specified - ID takes precedence.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityUser GetUser(System.Nullable<int> id, string username);
		
		/// <summary>
		/// Sets the domain user.
		/// </summary>
		/// <param name="domain">The domain to set user for.</param>
		/// <param name="password">The user password.</param>
		/// <param name="email">The user email (login).</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult SetDomainUser(string domain, string password, string email);
		
		/// <summary>
		/// Sets the domain admin contact.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <param name="email">The contact email.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult SetDomainAdminContact(string domain, string email);
		
		/// <summary>
		/// Gets the domain admin contact.
		/// </summary>
		/// <param name="domain">The domain to get contact for.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult GetDomainAdminContact(string domain);
		
		/// <summary>
		/// Sets the domain contact.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <param name="email">The contact email.</param>
		/// <returns>Request processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult SetDomainContact(string domain, string email);
		
		/// <summary>
		/// Enables the daily email security service user report with default report template and the given destination emails.
		/// </summary>
		/// <param name="domain">The domain name. The user must be a domain admin to use this method.</param>
		/// <param name="recipient">The email security service user who will be the report recipient.</param>
		/// <param name="destination">The email to receive report. If user which address was set is the actual recipient, omit this parameter. Otherwise specify the user email.</param>
		/// <param name="frequency">The report frequency to setup.</param>
		/// <returns>Email processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult EnableDailyRecipientProtectionReportWithServiceSettings(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency);
		
		/// <summary>
		/// Sets the report frequency for the recipient with the given parameters.
		/// </summary>
		/// <param name="domain">The domain name. The user must be a domain admin to use this method.</param>
		/// <param name="recipient">The email security service user who will be the report recipient.</param>
		/// <param name="destination">The email to receive report. If user which address was set is the actual recipient, omit this parameter. Otherwise specify the user email.</param>
		/// <param name="frequency">The report frequency to setup.</param>
		/// <param name="languageCode">The report language. Specify NULL to leave default language setting.</param>
		/// <param name="includeExtraSpamTable">Specify TRUE to include extra spam info.</param>
		/// <param name="reportFormat">The report file format: MSWord or MSExcel. Specify NULL to use default format.</param>
		/// <param name="reportTemplate">The report template content to use. Specify NULL to use default template.</param>
		/// <returns>Email processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult EnableRecipientProtectionReport(string domain, string recipient, string destination, EmailSecurityRecipientProtectionReportFrequencyEnum frequency, string languageCode, bool includeExtraSpamTable, string reportFormat, string reportTemplate);
		
		/// <summary>
		/// Disables the email security service user report with the given email.
		/// </summary>
		/// <param name="domain">The domain name. The user must be a domain admin to use this method.</param>
		/// <param name="recipient">The email security service user which reports to remove.</param>
		/// <returns>Email processing result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityResult DisableRecipientProtectionReport(string domain, string recipient);
		
		/// <summary>
		/// Gets the protection report for the specific recipient.
		/// </summary>
		/// <param name="domain">The domain name. The user must be a domain admin to use this method.</param>
		/// <param name="recipient">The email security service user to get report for.</param>
		/// <returns>An object containing information about the user report.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(string domain, string recipient);
		
		/// <summary>
		/// Gets the default email security protection report template.
		/// </summary>
		/// <param name="domain">The domain name. The user must be a domain admin to use this method.</param>
		/// <returns>String containing the default report template content.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string GetProtectionReportTemplate(string domain);
	}
}
