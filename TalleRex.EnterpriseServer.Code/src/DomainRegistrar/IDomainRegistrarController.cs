/*
 * Declares domain registrar operations. These cover availability checks, registration, transfer,
 * privacy, renewal, contacts, locking and auto-renew, registrar DNS records and name servers,
 * top-level-domain policy, product lookup and pricing. Most calls are scoped by packageId. A few
 * address a domain directly by its cynedexDomainId instead.
 */
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;
using TalleRex.Providers.Base.DNS;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.DomainRegistrar;

public interface IDomainRegistrarController
{
    int[] GetAvailablePeriods(int packageId);
    /// <summary>
    /// The environment and provider settings are passed in directly, without a package id.
    /// </summary>
    void TestSettings(DomainRegistrarEnv env, GodaddySettings settings);
    DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer);
    bool ServiceExists(int packageId);
    void CreateOrUpdateShopper(int packageId, string password);
    /// <summary>
    /// The nullable int lets this return null as well as an id.
    /// </summary>
    int? GetRegistredDomainIdByCynedexDomainId(int id);
    void UpdateShopperInfo(int packageId);
    void UpdateShopperInfoByUserId(int userid);
    DomainRegistrarDomain[] GetRegistredDomains(int packageId);
    /// <summary>
    /// This is a separate member from RegisterDomain below. RegisterDomain also takes autoRenew,
    /// periodYears, contact and enableLocalDns.
    /// </summary>
    void RegiseterDomain(int packageId, string domain, int subscriptionId, bool privacy);
    void TransferrDomain(int packageId, string domain, string authInfo, int subscriptionId, bool privacy);
    void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId);
    void DeleteDomainByName(int packageId, string name);
    void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId);
    void OrderPrivacy(int packageId, int domainid);
    void DeletePrivacy(int packageId, int domainid);
    void OrderRenewal(int packageId, int domainid, int period);
    void UpdateDomainAllContacts(int packageId, int domainid, Contact contact);
    void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling);
    RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId);
    DomainRegistrarDomain GetRegistredDomain(int packageId, int id);
    DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name);
    RegistredDomain RefreshDomainInfoByName(int packageId, string name);
    void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords);
    void RefreshDomainDnsRecords(int packageId, int domainId);
    /// <summary>
    /// This pairs with RefreshDomainDnsRecords above, which takes the same package and domain ids.
    /// </summary>
    void AddRefreshDomainDnsRecordsTask(int packageId, int domainId);
    bool ShopperExists(int packageId);
    TopLevelDomain[] GetAvailableTopLevelDomains(int packageId);
    DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer);
    void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto);
    void UpdateDomainLocked(int packageId, int domainid, bool locked);
    void SetDomainDnsIsLocal(int packageId, int domainId, bool dnsIsLocal);
    /// <summary>
    /// type, name, offset and limit are all nullable, so each filter and paging value can be left
    /// out.
    /// </summary>
    DnsRecord[] GetDnsRecords(int packageId, int domainid, DnsRecordType? type, string name, int? offset, int? limit);
    void CreateRegistrarDnsRecord(int packageId, int domainid, DnsRecord record);
    /// <summary>
    /// Registrar record ids are strings, unlike the int domain ids.
    /// </summary>
    void UpdateRegistrarDnsRecord(int packageId, int domainid, string id, DnsRecord record);
    void UpdateNameServers(int cynedexDomainId, string[] nameServers);
    void DeleteRegistrarDnsRecord(int packageId, int domainid, string id);
    void ValidateContactByPackageId(int packageId, string domain);
    void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode);
    void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains);
    List<PolicyTopLevelDoman> GetPolicyTopLevelDomains();
    bool AnyEcProduct(int packageId);
    List<PolicyTopLevelDoman> GetEcProductTopLevelDomains(int packageId, int? planId);
    /// <summary>
    /// The top-level domain is identified here by a long flag value.
    /// </summary>
    int GetEcProductId(int packageId, long topLevelDomainFlag);
    List<TopLevelDomainProductInfo> GetAllEcProducts();
    void DeleteBySubscriptionId(int id);
    /// <summary>
    /// The optional cache parameter is a nested type of the concrete DomainRegistrarController, so
    /// the interface depends on that class.
    /// </summary>
    DomainPrice GetDomainPrice(int packageId, string domain, DomainRegistrarController.TopLevelDomainPriceCache cache = null);
    /// <summary>
    /// count is nullable and may be passed as null.
    /// </summary>
    DomainPrice[] Suggest(int packageId, string query, int? count);
    int GetQuotaIdByName(string quotaName);
    bool DomainExists(string domain);
}
