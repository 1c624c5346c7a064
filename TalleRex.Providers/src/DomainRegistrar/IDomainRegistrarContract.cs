namespace TalleRex.Providers.DomainRegistrar
{
	using System.ServiceModel;
	using System;
	
	
	/// <summary>
	/// Defines the domain registrar service contract.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[ServiceContractAttribute(Namespace="http://elvilio/TalleRex/server/", Name="DomainRegistrar")]
	[TalleRex.Core.Web.WCF.SoapHeadersAttribute()]
	public interface IDomainRegistrarContract
	{
		
		/// <summary>
		/// Test the service settings.
		/// </summary>
		/// <param name="stgs">The settings to test.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void TestSettings(TalleRex.Providers.DomainRegistrar.Godaddy.GodaddySettings stgs);
		
		/// <summary>
		/// Checks the domain availability.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <param name="forTransfer">Specifies whether the domain if for transfer.</param>
		/// <returns>The check result.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		DomainAvailableResult CheckDomain(string domain, bool forTransfer);
		
		/// <summary>
		/// Validates domain contact.
		/// </summary>
		/// <param name="contact">The contact to validate.</param>
		/// <param name="domain">The domain name.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void ValidateContact(Contact contact, string domain);
		
		/// <summary>
		/// Validates the domain purchase request.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <param name="registrant">The domain registrant.</param>
		/// <param name="autoRenew">Specifies whether to auto-renew the domain.</param>
		/// <param name="periodYears">The purchase period (in years).</param>
		/// <param name="privacy">Specifies whether to buy privacy protection for the domain.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy);
		
		/// <summary>
		/// Updates shopper contacts on the registrar service side.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <param name="registrant">The domain registrant.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateAllContacts(string shopperId, string domain, Contact registrant);
		
		/// <summary>
		/// Deletes domain from the registrar service side.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void DeleteDomain(string shopperId, string domain);
		
		/// <summary>
		/// Updates domain specific settings on the registrar service side.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="locked">Specifies whether to lock the domain.</param>
		/// <param name="nameServers">An array of domain name servers.</param>
		/// <param name="renewAuto">Specifies whether to auto-renew the domain.</param>
		/// <param name="subaccountId">The service subaccount id.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateDomain(string shopperId, string domain, System.Nullable<bool> locked, string[] nameServers, System.Nullable<bool> renewAuto, string subaccountId);
		
		/// <summary>
		/// Gets a registered domain info.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <returns>Registered domain info.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		RegistredDomain GetRegistredDomain(string shopperId, string domain);
		
		/// <summary>
		/// Orders the domain renewal.
		/// </summary>
		/// <param name="user">The user who is ordering the renewal.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="period">The renewal period (in years).</param>
		/// <returns>Order item id.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string OrderDomainRenewal(string user, string domain, int period);
		
		/// <summary>
		/// Orders the domain transfer.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="period">The renewal period (in years).</param>
		/// <param name="renewAuto">Specifies whether to auto-renew domain after transfer is completed.</param>
		/// <param name="privacy">Specifies whether to enable domain privacy protection.</param>
		/// <param name="authInfo">The authentication information to use for domain transfer.</param>
		/// <param name="registratorName">The name of the registrator.</param>
		/// <returns>Order item id.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string registratorName);
		
		/// <summary>
		/// Deletes the domain privacy protection.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void DeleteDomainPrivacy(string shopperId, string domain);
		
		/// <summary>
		/// Orders the domain privacy protection.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="registratorName">The name of the registrator.</param>
		/// <returns>Order item id.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string OrderDomainPrivacy(string shopperId, string domain, string registratorName);
		
		/// <summary>
		/// Gets the domain dns records.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="type">The dns-record type.</param>
		/// <param name="name">The dns-record name.</param>
		/// <param name="offset">The dns-record offset.</param>
		/// <param name="limit">The maximum number of dns-records.</param>
		/// <returns>An array of dns-records.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		TalleRex.Providers.DNS.DnsRecord[] GetDnsRecords(string shopperId, string domain, System.Nullable<TalleRex.Providers.DNS.DnsRecordType> type, string name, System.Nullable<int> offset, System.Nullable<int> limit);
		
		/// <summary>
		/// Updates dns records with the given type and name.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="type">The dns-record type.</param>
		/// <param name="name">The dns-record name.</param>
		/// <param name="records">An array of dns-records.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateDnsRecords(string shopperId, string domain, TalleRex.Providers.DNS.DnsRecordType type, string name, TalleRex.Providers.DNS.DnsRecord[] records);
		
		/// <summary>
		/// Updates domain dns records.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="records">An array of dns records.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateAllDnsRecords(string shopperId, string domain, TalleRex.Providers.DNS.DnsRecord[] records);
		
		/// <summary>
		/// Updates domain dns records with the given type.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="type">The dns-record type.</param>
		/// <param name="records">An array of dns-records.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateDnsRecordsByType(string shopperId, string domain, TalleRex.Providers.DNS.DnsRecordType type, TalleRex.Providers.DNS.DnsRecord[] records);
		
		/// <summary>
		/// Updates domain contacts.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="contactRegistrant">The domain name owner contact.</param>
		/// <param name="contactAdmin">The domain name administrator contact.</param>
		/// <param name="contactTech">The domain name technical contact.</param>
		/// <param name="contactBilling">The domain name billing contact.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling);
		
		/// <summary>
		/// Gets registred domains info.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <returns>An array of registred domains info.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		RegistredDomain[] GetRegistredDomains(string shopperId);
		
		/// <summary>
		/// Gets available renewal periods.
		/// </summary>
		/// <returns>An array of available periods (in years).</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		int[] GetAvailablePeriods();
		
		/// <summary>
		/// Gets the supported top level domains.
		/// </summary>
		/// <returns>An array of top level domains.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		TopLevelDomain[] GetAvailableTopLevelDomains();
		
		/// <summary>
		/// Gets the domain agreements.
		/// </summary>
		/// <param name="domain">The domain name.</param>
		/// <param name="privacy">Specifies whether the privacy protection is required.</param>
		/// <param name="forTransfer">Specifies whether the agreementss are required for domain transfer.</param>
		/// <returns>An array of domain agreements.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer);
		
		/// <summary>
		/// Creates a shopper account.
		/// </summary>
		/// <param name="shopper">The shopper information to use</param>
		/// <param name="password">The password to use for the shopper account.</param>
		/// <returns>The id of the created shopper.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string CreateShopper(Shopper shopper, string password);
		
		/// <summary>
		/// Updates a shopper account.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="shopper">The shopper info.</param>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		void UpdateShopper(string shopperId, Shopper shopper);
		
		/// <summary>
		///Initiates the domain registration process.
		/// </summary>
		/// <param name="shopperId">The shopper id.</param>
		/// <param name="domain">The domain name.</param>
		/// <param name="registrant">The domain name owner contact.</param>
		/// <param name="autoRenew">Specifies whether to auto-renew the domain name on expiry.</param>
		/// <param name="periodYears">The registration period (in years).</param>
		/// <param name="privacy">Specifies whether to enable domain privacy protection.</param>
		/// <returns>The order item id.</returns>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy);

		/// <summary>
		/// Gets the default name server name set.
		/// </summary>
		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string[] GetDefaultNameServers();

		[OperationContractAttribute()]
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, System.Nullable<int> count);
	}
}
