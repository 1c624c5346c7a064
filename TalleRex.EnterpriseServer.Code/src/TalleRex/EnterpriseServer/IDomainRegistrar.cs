/*
 * Declares domain registrar operations. These cover testing Godaddy settings for a service,
 * managing a package's shopper, and checking, registering, transferring and renewing domains. They
 * also cover privacy, auto-renew and lock flags, agreements, contacts and the registrar's DNS
 * records. Most members take a packageId; several take only a cynedexDomainId, a serviceId or a
 * domain name.
 */
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.Providers.DNS;
using TalleRex.Providers.DomainRegistrar;
using TalleRex.Providers.DomainRegistrar.Godaddy;

namespace TalleRex.EnterpriseServer
{
    public interface IDomainRegistrar
    { 
        void TestSettings(int serviceId, DomainRegistrarEnv env, GodaddySettings settings);

        void CreateOrUpdateShopper(int packageId, string password);

        DomainRegistrarDomain GetRegistredDomain(int packageId, int id);
        DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name);
        /// <summary>
        /// The result is a nullable int, so callers must handle the case where no id comes back.
        /// </summary>
        int? GetRegistredDomainIdByCynedexDomainId(int id);
        void UpdateShopperInfo(int packageId);

        bool ShopperExists(int packageId);
        bool ServiceExists(int packageId);
        DomainRegistrarDomain[] GetRegistredDomains(int packageId);
        void RegisterDomain(int packageId, string name, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId);
        DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer);
        void OrderPrivacy(int packageId, int domain);
        void DeletePrivacy(int packageId, int domainid);
        void OrderRenewal(int packageId, int domainid, int period);
        int[] GetAvailablePeriods(int packageId);
        TopLevelDomain[] GetAvailableTopLevelDomains(int packageId);
        DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer);
        void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId);
        void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto);
        void UpdateDomainLocked(int packageId, int domainid, bool locked);
        /// <summary>
        /// type, offset and limit are nullable, so each can be omitted; name is a plain string.
        /// </summary>
        DnsRecord[] GetDnsRecords(int packageId, int domainId, DnsRecordType? type, string name, int? offset, int? limit);
        void CreateRegistrarDnsRecord(int packageId, int domainId, DnsRecord record);
        /// <summary>
        /// Registrar DNS records are addressed by a string id, while domains use int ids.
        /// </summary>
        void UpdateRegistrarDnsRecord(int packageId, int domainId, string id, DnsRecord record);
        void DeleteRegistrarDnsRecord(int packageId, int domainId, string id);
        void RefreshDomainDnsRecords(int packageId, int domainId);
        void DeleteDomainByName(int packageId, string name);
        void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling);
        RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId);
        bool DomainExists(string domain);
    }
}
