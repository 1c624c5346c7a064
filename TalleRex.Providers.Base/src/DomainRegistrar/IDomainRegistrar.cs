/*
 * Declares the contract a domain registrar provider fulfils: settings testing, shopper accounts,
 * availability and purchase checks, registration, renewal, transfer, privacy, DNS records,
 * contacts and name suggestions. Only signatures are declared, so all behaviour lives in
 * implementing classes. Most account-scoped methods take a shopperId string as their first
 * argument, and CreateShopper returns a string. DomainRegistrarEnv gives Test the value 0, so an
 * unset field of that type reads as Test.
 */
using TalleRex.Providers.Base.DNS;
namespace TalleRex.Providers.DomainRegistrar
{
	using TalleRex.Providers.DNS;
	using TalleRex.Providers.DomainRegistrar.Godaddy;

	public enum DomainRegistrarEnv
	{
		Test = 0,
		Prod = 1
	}

	/// <summary>
	/// MSMP Integration
	/// Documents:
	///	 http://api.staging.fwd.secureserver.net/MI/Doc/ac_BrilalinIntegrationDoc.aspx
	/// </summary>
	public interface IDomainRegistrar
	{
		/// <summary>
		/// Takes one concrete settings class from the registrar-specific namespace rather than an
		/// abstraction, so every implementation of this interface is bound to that class.
		/// </summary>
		void TestSettings(GodaddySettings settings);

		#region Shopper

		void UpdateShopper(
			string shopperId,
			Shopper shopper);

		string CreateShopper(
			Shopper shopper,
			string password);

		#endregion Shopper

		#region Domain Registration

		/// <summary>
		/// The forTransfer flag lets one method serve both new-registration checks and transfer
		/// checks.
		/// </summary>
		DomainAvailableResult CheckDomain(
			string domain,
			bool forTransfer);

		void ValidateContact(
			Contact contact,
			string domain);

		void ValidatePurchase(
			string domain,
			Contact registrant,
			bool autoRenew,
			int periodYears,
			bool privacy);

		int[] GetAvailablePeriods();

		TopLevelDomain[] GetAvailableTopLevelDomains();

		DomainAgreement[] GetAgreements(
			string domain,
			bool privacy,
			bool forTransfer);

		#endregion Domain Registration

		#region Domains

		RegistredDomain GetRegistredDomain(
			string shopperId,
			string domain);

		RegistredDomain[] GetRegistredDomains(
			string shopperId);

		string RegisterDomain(
			string shopperId,
			string domain,
			Contact registrant,
			bool autoRenew,
			int periodYears,
			bool privacy);

		/// <summary>
		/// Takes a single registrant, unlike UpdateContacts, which accepts separate registrant,
		/// admin, tech and billing contacts.
		/// </summary>
		void UpdateAllContacts(
			string shopperId,
			string domain,
			Contact registrant);

		void DeleteDomain(
			string shopperId,
			string domain);

		/// <summary>
		/// The locked and renewAuto parameters are nullable bools, so a caller may leave either one
		/// unspecified.
		/// </summary>
		void UpdateDomain(
			string shopperId,
			string domain,
			bool? locked,
			string[] nameServers,
			bool? renewAuto,
			string subaccountId);

		/// <summary>
		/// Identifies the account by a parameter named user, where the sibling order methods use
		/// shopperId.
		/// </summary>
		string OrderDomainRenewal(
			string user,
			string domain,
			int period);

		string OrderDomainTransfer(
			string shopperId,
			string domain,
			int period,
			bool renewAuto,
			bool privacy,
			string authInfo,
			string registratorName);

		void DeleteDomainPrivacy(
			string shopperId,
			string domain);

		string OrderDomainPrivacy(
			string shopperId,
			string domain,
			string registratorName);

		#endregion Domains

		#region DNS

		/// <summary>
		/// The type, offset and limit parameters are nullable, so callers can omit the type filter
		/// and the paging window.
		/// </summary>
		DnsRecord[] GetDnsRecords(
			string shopperId,
			string domain,
			DnsRecordType? type,
			string name,
			int? offset,
			int? limit);

		/// <summary>
		/// Targets one type and name pair, whereas UpdateDnsRecordsByType widens the scope to a
		/// whole type and UpdateAllDnsRecords to a whole domain.
		/// </summary>
		void UpdateDnsRecords(
			string shopperId,
			string domain,
			DnsRecordType type,
			string name,
			DnsRecord[] records);

		/// <summary>
		/// Update records by types (set needed type)
		/// Removes not specified records
		/// (removes records that not mathes update records)
		/// </summary>
		void UpdateAllDnsRecords(
			string shopperId,
			string domain,
			DnsRecord[] records);

		string[] GetDefaultNameServers();

		/// <summary>
		/// Update records by types (set needed type)
		/// Removes not specified records of specific type
		/// (removes records of specific type that not mathes update records)
		/// </summary>
		void UpdateDnsRecordsByType(
			string shopperId,
			string domain,
			DnsRecordType type,
			DnsRecord[] records);

		#endregion DNS

		#region Contacts

		void UpdateContacts(
			string shopperId,
			string domain,
			Contact contactRegistrant,
			Contact contactAdmin,
			Contact contactTech,
			Contact contactBilling);

		#endregion

		#region Suggestions
		/// <summary>
		/// The count parameter is nullable, so callers can omit a result limit, and tlds names the
		/// top-level domains to suggest within.
		/// </summary>
		string[] Suggest(
			string shopperId,
			string query,
			string country,
			string city,
			string[] tlds,
			int? count
			);
		#endregion
	}
}
