using TalleRex.Providers.Base.DomainRegistrar.Godaddy;
using TalleRex.Providers.Base.DNS;

namespace TalleRex.Providers.Base.DomainRegistrar
{
    /// <summary>
    /// DomainRegistrar
    /// </summary>
    public interface IDomainRegistrar
    {
        /// <summary>
        /// TestSettings
        /// </summary>
        /// <param name="settings"></param>
        void TestSettings(GodaddySettings settings);

        /// <summary>
        /// UpdateShopper 
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="shopper"></param>
        void UpdateShopper(string shopperId, Shopper shopper);

        /// <summary>
        /// CreateShopper 
        /// </summary>
        /// <param name="shopper"></param>
        /// <param name="password"></param>
        string CreateShopper(Shopper shopper, string password);

        /// <summary>
        /// CheckDomain
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="forTransfer"></param>
        /// <returns></returns>
        DomainAvailableResult CheckDomain(string domain, bool forTransfer);

        /// <summary>
        /// ValidateContact
        /// </summary>
        /// <param name="contact"></param>
        /// <param name="domain"></param>
        void ValidateContact(Contact contact, string domain);

        /// <summary>
        /// ValidatePurchase
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="registrant"></param>
        /// <param name="autoRenew"></param>
        /// <param name="periodYears"></param>
        /// <param name="privacy"></param>
        void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy);

        /// <summary>
        /// GetAvailablePeriods
        /// </summary>
        /// <returns></returns>
        int[] GetAvailablePeriods();

        /// <summary>
        /// GetAvailableTopLevelDomains
        /// </summary>
        /// <returns></returns>
        TopLevelDomain[] GetAvailableTopLevelDomains();

        /// <summary>
        /// GetAgreements
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="privacy"></param>
        /// <param name="forTransfer"></param>
        /// <returns></returns>
        DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer);

        /// <summary>
        /// GetRegistredDomain
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        RegistredDomain GetRegistredDomain(string shopperId, string domain);

        /// <summary>
        /// GetRegistredDomains
        /// </summary>
        /// <param name="shopperId"></param>
        /// <returns></returns>
        RegistredDomain[] GetRegistredDomains(string shopperId);

        /// <summary>
        /// RegisterDomain
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="registrant"></param>
        /// <param name="autoRenew"></param>
        /// <param name="periodYears"></param>
        /// <param name="privacy"></param>
        /// <returns></returns>
        string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy);

        /// <summary>
        /// UpdateAllContacts
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="registrant"></param>
        void UpdateAllContacts(string shopperId, string domain, Contact registrant);

        /// <summary>
        /// DeleteDomain
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        void DeleteDomain(string shopperId, string domain);

        /// <summary>
        /// UpdateDomain
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="locked"></param>
        /// <param name="nameServers"></param>
        /// <param name="renewAuto"></param>
        /// <param name="subaccountId"></param>
        void UpdateDomain(string shopperId, string domain, bool? locked, string[] nameServers, bool? renewAuto, string subaccountId);

        /// <summary>
        /// OrderDomainRenewal
        /// </summary>
        /// <param name="user"></param>
        /// <param name="domain"></param>
        /// <param name="period"></param>
        /// <returns>operationId</returns>
        string OrderDomainRenewal(string user, string domain, int period);

        /// <summary>
        /// OrderDomainTransfer
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="period"></param>
        /// <param name="renewAuto"></param>
        /// <param name="privacy"></param>
        /// <param name="authInfo"></param>
        /// <param name="registratorName"></param>
        /// <returns>operationId</returns>
        string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string registratorName);

        /// <summary>
        /// DeleteDomainPrivacy
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        void DeleteDomainPrivacy(string shopperId, string domain);

        /// <summary>
        /// OrderDomainPrivacy
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="registratorName"></param>
        /// <returns>operationId</returns>
        string OrderDomainPrivacy(string shopperId, string domain, string registratorName);

        /// <summary>
        /// GetDnsRecords
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        DnsRecord[] GetDnsRecords(string shopperId, string domain, DnsRecordType? type = null, string name = null, int? offset = null, int? limit = null);

        /// <summary>
        /// UpdateDnsRecords
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="type"></param>
        /// <param name="name"></param>
        /// <param name="records"></param>
        void UpdateDnsRecords(string shopperId, string domain, DnsRecordType type, string name, DnsRecord[] records);

        /// <summary>
        /// UpdateAllDnsRecords
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="records"></param>
        void UpdateAllDnsRecords(string shopperId, string domain, DnsRecord[] records);

        /// <summary>
        /// GetDefaultNameServers
        /// </summary>
        /// <returns></returns>
        string[] GetDefaultNameServers();

        /// <summary>
        /// UpdateDnsRecordsByType
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="type"></param>
        /// <param name="records"></param>
        void UpdateDnsRecordsByType(string shopperId, string domain, DnsRecordType type, DnsRecord[] records);

        /// <summary>
        /// UpdateContacts
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="domain"></param>
        /// <param name="contactRegistrant"></param>
        /// <param name="contactAdmin"></param>
        /// <param name="contactTech"></param>
        /// <param name="contactBilling"></param>
        void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling);

        /// <summary>
        /// Suggest
        /// </summary>
        /// <param name="shopperId"></param>
        /// <param name="query"></param>
        /// <param name="country"></param>
        /// <param name="city"></param>
        /// <param name="tlds"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, int? count);
    }

}
