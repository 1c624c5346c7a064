using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace TalleRex.EnterpriseServer {

    [ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esDomainRegistrar")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public interface IesDomainRegistrarContract {
        
        [OperationContractAttribute]
        void TestSettings(int serviceId, TalleRex.Providers.DomainRegistrar.DomainRegistrarEnv env, TalleRex.Providers.DomainRegistrar.Godaddy.GodaddySettings settings);
        
        [OperationContractAttribute]
        TalleRex.Providers.DomainRegistrar.DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer);
        
        [OperationContractAttribute]
        void ValidateContactByPackageId(int packageId, string domain);
        
        [OperationContractAttribute]
        void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode);
        
        [OperationContractAttribute]
        void CreateOrUpdateShopper(int packageId, string password);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain GetRegistredDomain(int packageId, int id);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name);
        
        [OperationContractAttribute]
        System.Nullable<int> GetRegistredDomainIdByCynedexDomainId(int id);
        
        [OperationContractAttribute]
        void UpdateShopperInfo(int packageId);
        
        [OperationContractAttribute]
        bool ShopperExists(int packageId);
        
        [OperationContractAttribute]
        bool ServiceExists(int packageId);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain[] GetRegistredDomains(int packageId);
        
        [OperationContractAttribute]
        void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, TalleRex.Providers.DomainRegistrar.Contact contact, bool enableLocalDns, int subscriptionId);
        
        [OperationContractAttribute]
        void OrderPrivacy(int packageId, int domainid);
        
        [OperationContractAttribute]
        void DeletePrivacy(int packageId, int domainid);
        
        [OperationContractAttribute]
        void OrderRenewal(int packageId, int domainid, int period);
        
        [OperationContractAttribute]
        int[] GetAvailablePeriods(int packageId);
        
        [OperationContractAttribute]
        void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId);
        
        [OperationContractAttribute]
        TalleRex.Providers.DomainRegistrar.TopLevelDomain[] GetAvailableTopLevelDomains(int packageId);
        
        [OperationContractAttribute]
        TalleRex.Providers.DomainRegistrar.DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer);
        
        [OperationContractAttribute]
        void UpdateDomainLocked(int packageId, int domainid, bool locked);
        
        [OperationContractAttribute]
        void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto);
        
        [OperationContractAttribute]
        TalleRex.Providers.DNS.DnsRecord[] GetDnsRecords(int packageId, int domainId, System.Nullable<TalleRex.Providers.DNS.DnsRecordType> type, string name, System.Nullable<int> offset, System.Nullable<int> limit);
        
        [OperationContractAttribute]
        void CreateRegistrarDnsRecord(int packageId, int domainId, TalleRex.Providers.DNS.DnsRecord record);
        
        [OperationContractAttribute]
        void UpdateRegistrarDnsRecord(int packageId, int domainId, string id, TalleRex.Providers.DNS.DnsRecord record);
        
        [OperationContractAttribute]
        void UpdateNameServers(int cynedexDomainId, string[] nameServers);
        
        [OperationContractAttribute]
        void DeleteRegistrarDnsRecord(int packageId, int domainId, string id);
        
        [OperationContractAttribute]
        void RefreshDomainDnsRecords(int packageId, int domainId);
        
        [OperationContractAttribute]
        void DeleteDomainByName(int packageId, string name);
        
        [OperationContractAttribute]
        void UpdateDomainContacts(int cynedexDomainId, TalleRex.Providers.DomainRegistrar.Contact contactRegistrant, TalleRex.Providers.DomainRegistrar.Contact contactAdmin, TalleRex.Providers.DomainRegistrar.Contact contactTech, TalleRex.Providers.DomainRegistrar.Contact contactBilling);
        
        [OperationContractAttribute]
        TalleRex.Providers.DomainRegistrar.RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId);
        
        [OperationContractAttribute]
        bool DomainExists(string domain);
        
        [OperationContractAttribute]
        void SetPolicyTopLevelDomains(TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[] domains);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[] GetPolicyTopLevelDomains();
        
        [OperationContractAttribute]
        bool AnyEcProduct(int packageId);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[] GetEcProductTopLevelDomains(int packageId, System.Nullable<int> planId);
        
        [OperationContractAttribute]
        int GetEcProductId(int packageId, long topLevelDomainFlag);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.TopLevelDomainProductInfo[] GetAllEcProducts();
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice[] Suggest(int packageId, string query, System.Nullable<int> count);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice GetDomainPrice(int packageId, string domain);
        
        [OperationContractAttribute]
        void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords);
        
        [OperationContractAttribute]
        int GetQuotaIdByName(string quotaName);
    }
}
