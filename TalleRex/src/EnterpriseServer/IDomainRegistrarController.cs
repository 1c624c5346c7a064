/*
 * Declares the domain registrar contract. It covers checking availability, agreements and prices,
 * then registering, transferring, renewing and deleting domains. It manages contacts, privacy,
 * locking and auto-renewal, keeps shopper accounts in step with packages and users, and edits
 * registrar-side DNS records and name servers. It also links top-level domains to e-commerce
 * products and subscriptions. Most calls are scoped by a packageId, while the rest are keyed by a
 * cynedexDomainId, a service, a user or a subscription ID, or take no scope at all.
 */
using TalleRex.Core.Common.Common;
using TalleRex.Core.Common.Common.Security;
using TalleRex.Core.Common.Interfaces;
using TalleRex.Core.Common.Providers.Base.DNS;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.Godaddy;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.MicrosoftDomain;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Ecommerce;
using TalleRex.CoreEnterpriseServer.Base.HostedSolution;
using TalleRex.CoreEnterpriseServer.Utils;
using TalleRex.Providers;
using TalleRex.Providers.DomainRegistrar;
using TalleRex.Providers.DNS;
using System.Collections.Generic;
using TalleRex.Core.Common.Providers;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Quotas;
using TalleRex.Core.Common.FileSystem;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.Enom;
using TalleRex.CoreEnterpriseServer.Base.DomainRegistrar;
using Newtonsoft.Json;
using TalleRex.Core.Common.Providers.Base.DomainRegistrar.ResellerClub;

namespace TalleRex.EnterpriseServer
{
    public interface IDomainRegistrarController
    {
        int[] GetAvailablePeriods(int packageId);
        /// <summary>
        /// Returns void, so a failed settings check can only be reported by throwing.
        /// </summary>
        void TestSettings(int serviceId, DomainRegistrarEnv env, GodaddySettings settings);
        /// <summary>
        /// One call serves both a new registration and a transfer, with forTransfer choosing
        /// between the two checks.
        /// </summary>
        DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer);
        bool ServiceExists(int packageId);
        void CreateOrUpdateShopper(int packageId, string password);
        /// <summary>
        /// The nullable return leaves room for an ID that has no registered domain behind it.
        /// </summary>
        int? GetRegistredDomainIdByCynedexDomainId(int id);
        void UpdateShopperInfo(int packageId);
        void UpdateShopperInfoByUserId(int userid);
        DomainRegistrarDomain[] GetRegistredDomains(int packageId);
        /// <summary>
        /// Takes only a domain name, a subscription and a privacy flag; the RegisterDomain overload
        /// below takes the full term, auto-renew, contact and local-DNS details instead.
        /// </summary>
        void RegiseterDomain(int packageId, string domain, int subscriptionId, bool privacy);
        void TransferrDomain(int packageId, string domain, string authInfo, int subscriptionId, bool privacy);
        /// <summary>
        /// periodYears gives the registration term in years, and enableLocalDns sets whether DNS
        /// for the new domain is kept locally from the start.
        /// </summary>
        void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId);
        void DeleteDomainByName(int packageId, string name);
        /// <summary>
        /// Carries the registrar's authInfo code needed for a transfer, alongside the term,
        /// auto-renew and privacy choices.
        /// </summary>
        void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy,
            string authInfo, int subscriptionId);
        void OrderPrivacy(int packageId, int domainid);
        void DeletePrivacy(int packageId, int domainid);
        void OrderRenewal(int packageId, int domainid, int period);
        /// <summary>
        /// Applies one Contact to every role, whereas UpdateDomainContacts takes a separate Contact
        /// for registrant, admin, tech and billing.
        /// </summary>
        void UpdateDomainAllContacts(int packageId, int domainid, Contact contact);
        void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling);
        RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId);
        DomainRegistrarDomain GetRegistredDomain(int packageId, int id);
        DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name);
        RegistredDomain RefreshDomainInfoByName(int packageId, string name);
        /// <summary>
        /// Keyed by cynedexDomainId rather than package and domain IDs; copyNsRecords controls
        /// whether name-server records are copied when the DNS location changes.
        /// </summary>
        void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords);
        void RefreshDomainDnsRecords(int packageId, int domainId);
        /// <summary>
        /// Takes the same arguments as RefreshDomainDnsRecords but adds a task for the refresh
        /// instead of returning after doing it.
        /// </summary>
        void AddRefreshDomainDnsRecordsTask(int packageId, int domainId);
        bool ShopperExists(int packageId);
        TopLevelDomain[] GetAvailableTopLevelDomains(int packageId);
        DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer);  
        void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto);
        void UpdateDomainLocked(int packageId, int domainid, bool locked);
        void SetDomainDnsIsLocal(int packageId, int domainId, bool dnsIsLocal);
        /// <summary>
        /// type, name, offset and limit are all nullable, so each filter and each paging bound may
        /// be left out.
        /// </summary>
        DnsRecord[] GetDnsRecords(int packageId, int domainid, DnsRecordType? type, string name, int? offset, int? limit);
        void CreateRegistrarDnsRecord(int packageId, int domainid, DnsRecord record);
        /// <summary>
        /// Addresses the record by the registrar's string id, not by an int, while the domain is
        /// still chosen by package and domain ID.
        /// </summary>
        void UpdateRegistrarDnsRecord(int packageId, int domainid, string id, DnsRecord record);
        void UpdateNameServers(int cynedexDomainId, string[] nameServers);
        void DeleteRegistrarDnsRecord(int packageId, int domainid, string id);
        void ValidateContactByPackageId(int packageId, string domain);
        /// <summary>
        /// Returns void, so a purchase that fails validation has to be signalled by an exception;
        /// authCode applies when forTranfer is set.
        /// </summary>
        void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode);
        void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains);
        List<PolicyTopLevelDoman> GetPolicyTopLevelDomains();
        bool AnyEcProduct(int packageId);
        /// <summary>
        /// planId is nullable, so the list can be asked for without naming a plan.
        /// </summary>
        List<PolicyTopLevelDoman> GetEcProductTopLevelDomains(int packageId, int? planId);
        int GetEcProductId(int packageId, long topLevelDomainFlag);
        List<TopLevelDomainProductInfo> GetAllEcProducts();
        void DeleteBySubscriptionId(int id);
        /// <summary>
        /// The cache parameter defaults to null, so single lookups may omit it, while callers
        /// pricing several domains can pass one cache through.
        /// </summary>
        DomainPrice GetDomainPrice(int packageId, string domain,
            DomainRegistrarController.TopLevelDomainPriceCache cache = null);
        /// <summary>
        /// count may be null when no limit on the number of suggestions is given.
        /// </summary>
        DomainPrice[] Suggest(int packageId, string query, int? count);
        int GetQuotaIdByName(string quotaName);
        bool DomainExists(string domain);
    }
}
