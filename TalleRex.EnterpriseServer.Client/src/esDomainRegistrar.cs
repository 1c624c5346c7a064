using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web.Services;
using System.Web.Services.Protocols;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.Providers.DomainRegistrar;
using TalleRex.Providers.DomainRegistrar.Godaddy;
using TalleRex.Providers.DNS;
using System.Xml.Serialization;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer
{
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [WebServiceBindingAttribute(Name="esDomainRegistrarSoap", Namespace="http://elvilio/TalleRex/enterpriseserver")]
    public class esDomainRegistrar : ServiceProxy, IesDomainRegistrarContract {


        public esDomainRegistrar()
        {
            this.Url = "http://localhost/esDomainRegistrar.asmx";
            this.Configure((IServiceProxyConfiguration)null);
        }

        public esDomainRegistrar(IServiceProxyConfiguration config)
        {
            this.Url = "http://localhost/esDomainRegistrar.asmx";
            this.Configure(config);
        }

        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/TestSettings", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void TestSettings(int serviceId, DomainRegistrarEnv env, GodaddySettings settings) {
            this.Invoke("TestSettings", new object[] {
                        serviceId,
                        env,
                        settings});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CheckDomain", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.DomainRegistrar.DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer) {
            object[] results = this.Invoke("CheckDomain", new object[] {
                        packageId,
                        domain,
                        forTransfer});
            return ((TalleRex.Providers.DomainRegistrar.DomainAvailableResult)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ValidateContactByPackageId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ValidateContactByPackageId(int packageId, string domain) {
            this.Invoke("ValidateContactByPackageId", new object[] {
                        packageId,
                        domain});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ValidateDomainPurchase", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode) {
            this.Invoke("ValidateDomainPurchase", new object[] {
                        packageId,
                        domain,
                        forTranfer,
                        authCode});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateOrUpdateShopper", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateOrUpdateShopper(int packageId, string password) {
            this.Invoke("CreateOrUpdateShopper", new object[] {
                        packageId,
                        password});
        }

        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRegistredDomain", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain GetRegistredDomain(int packageId, int id) {
            object[] results = this.Invoke("GetRegistredDomain", new object[] {
                        packageId,
                        id});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRegistredDomainByName", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name) {
            object[] results = this.Invoke("GetRegistredDomainByName", new object[] {
                        packageId,
                        name});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRegistredDomainIdByCynedexDomainId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> GetRegistredDomainIdByCynedexDomainId(int id) {
            object[] results = this.Invoke("GetRegistredDomainIdByCynedexDomainId", new object[] {
                        id});
            return ((System.Nullable<int>)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateShopperInfo", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateShopperInfo(int packageId) {
            this.Invoke("UpdateShopperInfo", new object[] {
                        packageId});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ShopperExists", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ShopperExists(int packageId) {
            object[] results = this.Invoke("ShopperExists", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/ServiceExists", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ServiceExists(int packageId) {
            object[] results = this.Invoke("ServiceExists", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRegistredDomains", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain[] GetRegistredDomains(int packageId) {
            object[] results = this.Invoke("GetRegistredDomains", new object[] {
                        packageId});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RegisterDomain", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId) {
            this.Invoke("RegisterDomain", new object[] {
                        packageId,
                        domain,
                        autoRenew,
                        periodYears,
                        privacy,
                        contact,
                        enableLocalDns,
                        subscriptionId});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/OrderPrivacy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void OrderPrivacy(int packageId, int domainid) {
            this.Invoke("OrderPrivacy", new object[] {
                        packageId,
                        domainid});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeletePrivacy", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeletePrivacy(int packageId, int domainid) {
            this.Invoke("DeletePrivacy", new object[] {
                        packageId,
                        domainid});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/OrderRenewal", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void OrderRenewal(int packageId, int domainid, int period) {
            this.Invoke("OrderRenewal", new object[] {
                        packageId,
                        domainid,
                        period});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAvailablePeriods", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int[] GetAvailablePeriods(int packageId) {
            object[] results = this.Invoke("GetAvailablePeriods", new object[] {
                        packageId});
            return ((int[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/OrderDomainTransfer", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId) {
            this.Invoke("OrderDomainTransfer", new object[] {
                        packageId,
                        domain,
                        period,
                        renewAuto,
                        privacy,
                        authInfo,
                        subscriptionId});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAvailableTopLevelDomains", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.DomainRegistrar.TopLevelDomain[] GetAvailableTopLevelDomains(int packageId) {
            object[] results = this.Invoke("GetAvailableTopLevelDomains", new object[] {
                        packageId});
            return ((TalleRex.Providers.DomainRegistrar.TopLevelDomain[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAgreements", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.DomainRegistrar.DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer) {
            object[] results = this.Invoke("GetAgreements", new object[] {
                        packageId,
                        domain,
                        privacy,
                        forTransfer});
            return ((TalleRex.Providers.DomainRegistrar.DomainAgreement[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDomainLocked", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateDomainLocked(int packageId, int domainid, bool locked) {
            this.Invoke("UpdateDomainLocked", new object[] {
                        packageId,
                        domainid,
                        locked});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDomainRenewAuto", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto) {
            this.Invoke("UpdateDomainRenewAuto", new object[] {
                        packageId,
                        domainid,
                        renewAuto});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDnsRecords", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.DNS.DnsRecord[] GetDnsRecords(int packageId, int domainId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] DnsRecordType? type, string name, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> offset, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> limit) {
            object[] results = this.Invoke("GetDnsRecords", new object[] {
                        packageId,
                        domainId,
                        type,
                        name,
                        offset,
                        limit});
            return ((TalleRex.Providers.DNS.DnsRecord[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/CreateRegistrarDnsRecord", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateRegistrarDnsRecord(int packageId, int domainId, DnsRecord record) {
            this.Invoke("CreateRegistrarDnsRecord", new object[] {
                        packageId,
                        domainId,
                        record});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateRegistrarDnsRecord", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateRegistrarDnsRecord(int packageId, int domainId, string id, DnsRecord record) {
            this.Invoke("UpdateRegistrarDnsRecord", new object[] {
                        packageId,
                        domainId,
                        id,
                        record});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateNameServers", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateNameServers(int cynedexDomainId, string[] nameServers) {
            this.Invoke("UpdateNameServers", new object[] {
                        cynedexDomainId,
                        nameServers});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteRegistrarDnsRecord", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteRegistrarDnsRecord(int packageId, int domainId, string id) {
            this.Invoke("DeleteRegistrarDnsRecord", new object[] {
                        packageId,
                        domainId,
                        id});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/RefreshDomainDnsRecords", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void RefreshDomainDnsRecords(int packageId, int domainId) {
            this.Invoke("RefreshDomainDnsRecords", new object[] {
                        packageId,
                        domainId});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DeleteDomainByName", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteDomainByName(int packageId, string name) {
            this.Invoke("DeleteDomainByName", new object[] {
                        packageId,
                        name});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/UpdateDomainContacts", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling) {
            this.Invoke("UpdateDomainContacts", new object[] {
                        cynedexDomainId,
                        contactRegistrant,
                        contactAdmin,
                        contactTech,
                        contactBilling});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetRegistredDomainDirectly", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.DomainRegistrar.RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId) {
            object[] results = this.Invoke("GetRegistredDomainDirectly", new object[] {
                        cynedexDomainId});
            return ((TalleRex.Providers.DomainRegistrar.RegistredDomain)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/DomainExists", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DomainExists(string domain) {
            object[] results = this.Invoke("DomainExists", new object[] {
                        domain});
            return ((bool)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetPolicyTopLevelDomains", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains) {
            this.Invoke("SetPolicyTopLevelDomains", new object[] {
                        domains});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetPolicyTopLevelDomains", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[] GetPolicyTopLevelDomains() {
            object[] results = this.Invoke("GetPolicyTopLevelDomains", new object[0]);
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[])(results[0]));
        }

        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/AnyEcProduct", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AnyEcProduct(int packageId) {
            object[] results = this.Invoke("AnyEcProduct", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcProductTopLevelDomains", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[] GetEcProductTopLevelDomains(int packageId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> planId) {
            object[] results = this.Invoke("GetEcProductTopLevelDomains", new object[] {
                        packageId,
                        planId});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetEcProductId", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetEcProductId(int packageId, long topLevelDomainFlag) {
            object[] results = this.Invoke("GetEcProductId", new object[] {
                        packageId,
                        topLevelDomainFlag});
            return ((int)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetAllEcProducts", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.TopLevelDomainProductInfo[] GetAllEcProducts() {
            object[] results = this.Invoke("GetAllEcProducts", new object[0]);
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.TopLevelDomainProductInfo[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/Suggest", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice[] Suggest(int packageId, string query, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> count) {
            object[] results = this.Invoke("Suggest", new object[] {
                        packageId,
                        query,
                        count});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice[])(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetDomainPrice", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice GetDomainPrice(int packageId, string domain) {
            object[] results = this.Invoke("GetDomainPrice", new object[] {
                        packageId,
                        domain});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice)(results[0]));
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/SetLocalDns", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords) {
            this.Invoke("SetLocalDns", new object[] {
                        cynedexDomainId,
                        local,
                        copyNsRecords});
        }
        
        [SoapDocumentMethodAttribute("http://elvilio/TalleRex/enterpriseserver/GetQuotaIdByName", RequestNamespace="http://elvilio/TalleRex/enterpriseserver", ResponseNamespace="http://elvilio/TalleRex/enterpriseserver", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetQuotaIdByName(string quotaName) {
            object[] results = this.Invoke("GetQuotaIdByName", new object[] {
                        quotaName});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task TestSettingsAsync(int serviceId, TalleRex.Providers.DomainRegistrar.DomainRegistrarEnv env, TalleRex.Providers.DomainRegistrar.Godaddy.GodaddySettings settings) {
            await this.InvokeTaskAsync("TestSettings", new object[] {
                        serviceId,
                        env,
                        settings});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.DomainRegistrar.DomainAvailableResult> CheckDomainAsync(int packageId, string domain, bool forTransfer) {
            object[] results = await this.InvokeTaskAsync("CheckDomain", new object[] {
                        packageId,
                        domain,
                        forTransfer});
            return ((TalleRex.Providers.DomainRegistrar.DomainAvailableResult)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task ValidateContactByPackageIdAsync(int packageId, string domain) {
            await this.InvokeTaskAsync("ValidateContactByPackageId", new object[] {
                        packageId,
                        domain});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task ValidateDomainPurchaseAsync(int packageId, string domain, bool forTranfer, string authCode) {
            await this.InvokeTaskAsync("ValidateDomainPurchase", new object[] {
                        packageId,
                        domain,
                        forTranfer,
                        authCode});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateOrUpdateShopperAsync(int packageId, string password) {
            await this.InvokeTaskAsync("CreateOrUpdateShopper", new object[] {
                        packageId,
                        password});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain> GetRegistredDomainAsync(int packageId, int id) {
            object[] results = await this.InvokeTaskAsync("GetRegistredDomain", new object[] {
                        packageId,
                        id});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain> GetRegistredDomainByNameAsync(int packageId, string name) {
            object[] results = await this.InvokeTaskAsync("GetRegistredDomainByName", new object[] {
                        packageId,
                        name});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public async System.Threading.Tasks.Task<System.Nullable<int>> GetRegistredDomainIdByCynedexDomainIdAsync(int id) {
            object[] results = await this.InvokeTaskAsync("GetRegistredDomainIdByCynedexDomainId", new object[] {
                        id});
            return ((System.Nullable<int>)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateShopperInfoAsync(int packageId) {
            await this.InvokeTaskAsync("UpdateShopperInfo", new object[] {
                        packageId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> ShopperExistsAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("ShopperExists", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> ServiceExistsAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("ServiceExists", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain[]> GetRegistredDomainsAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetRegistredDomains", new object[] {
                        packageId});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainRegistrarDomain[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RegisterDomainAsync(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, TalleRex.Providers.DomainRegistrar.Contact contact, bool enableLocalDns, int subscriptionId) {
            await this.InvokeTaskAsync("RegisterDomain", new object[] {
                        packageId,
                        domain,
                        autoRenew,
                        periodYears,
                        privacy,
                        contact,
                        enableLocalDns,
                        subscriptionId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task OrderPrivacyAsync(int packageId, int domainid) {
            await this.InvokeTaskAsync("OrderPrivacy", new object[] {
                        packageId,
                        domainid});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeletePrivacyAsync(int packageId, int domainid) {
            await this.InvokeTaskAsync("DeletePrivacy", new object[] {
                        packageId,
                        domainid});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task OrderRenewalAsync(int packageId, int domainid, int period) {
            await this.InvokeTaskAsync("OrderRenewal", new object[] {
                        packageId,
                        domainid,
                        period});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int[]> GetAvailablePeriodsAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetAvailablePeriods", new object[] {
                        packageId});
            return ((int[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task OrderDomainTransferAsync(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId) {
            await this.InvokeTaskAsync("OrderDomainTransfer", new object[] {
                        packageId,
                        domain,
                        period,
                        renewAuto,
                        privacy,
                        authInfo,
                        subscriptionId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.DomainRegistrar.TopLevelDomain[]> GetAvailableTopLevelDomainsAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("GetAvailableTopLevelDomains", new object[] {
                        packageId});
            return ((TalleRex.Providers.DomainRegistrar.TopLevelDomain[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.DomainRegistrar.DomainAgreement[]> GetAgreementsAsync(int packageId, string domain, bool privacy, bool forTransfer) {
            object[] results = await this.InvokeTaskAsync("GetAgreements", new object[] {
                        packageId,
                        domain,
                        privacy,
                        forTransfer});
            return ((TalleRex.Providers.DomainRegistrar.DomainAgreement[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateDomainLockedAsync(int packageId, int domainid, bool locked) {
            await this.InvokeTaskAsync("UpdateDomainLocked", new object[] {
                        packageId,
                        domainid,
                        locked});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateDomainRenewAutoAsync(int packageId, int domainid, bool renewAuto) {
            await this.InvokeTaskAsync("UpdateDomainRenewAuto", new object[] {
                        packageId,
                        domainid,
                        renewAuto});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.DNS.DnsRecord[]> GetDnsRecordsAsync(int packageId, int domainId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] TalleRex.Providers.DNS.DnsRecordType? type, string name, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> offset, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> limit) {
            object[] results = await this.InvokeTaskAsync("GetDnsRecords", new object[] {
                        packageId,
                        domainId,
                        type,
                        name,
                        offset,
                        limit});
            return ((TalleRex.Providers.DNS.DnsRecord[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task CreateRegistrarDnsRecordAsync(int packageId, int domainId, TalleRex.Providers.DNS.DnsRecord record) {
            await this.InvokeTaskAsync("CreateRegistrarDnsRecord", new object[] {
                        packageId,
                        domainId,
                        record});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateRegistrarDnsRecordAsync(int packageId, int domainId, string id, TalleRex.Providers.DNS.DnsRecord record) {
            await this.InvokeTaskAsync("UpdateRegistrarDnsRecord", new object[] {
                        packageId,
                        domainId,
                        id,
                        record});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateNameServersAsync(int cynedexDomainId, string[] nameServers) {
            await this.InvokeTaskAsync("UpdateNameServers", new object[] {
                        cynedexDomainId,
                        nameServers});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteRegistrarDnsRecordAsync(int packageId, int domainId, string id) {
            await this.InvokeTaskAsync("DeleteRegistrarDnsRecord", new object[] {
                        packageId,
                        domainId,
                        id});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task RefreshDomainDnsRecordsAsync(int packageId, int domainId) {
            await this.InvokeTaskAsync("RefreshDomainDnsRecords", new object[] {
                        packageId,
                        domainId});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteDomainByNameAsync(int packageId, string name) {
            await this.InvokeTaskAsync("DeleteDomainByName", new object[] {
                        packageId,
                        name});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task UpdateDomainContactsAsync(int cynedexDomainId, TalleRex.Providers.DomainRegistrar.Contact contactRegistrant, TalleRex.Providers.DomainRegistrar.Contact contactAdmin, TalleRex.Providers.DomainRegistrar.Contact contactTech, TalleRex.Providers.DomainRegistrar.Contact contactBilling) {
            await this.InvokeTaskAsync("UpdateDomainContacts", new object[] {
                        cynedexDomainId,
                        contactRegistrant,
                        contactAdmin,
                        contactTech,
                        contactBilling});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.DomainRegistrar.RegistredDomain> GetRegistredDomainDirectlyAsync(int cynedexDomainId) {
            object[] results = await this.InvokeTaskAsync("GetRegistredDomainDirectly", new object[] {
                        cynedexDomainId});
            return ((TalleRex.Providers.DomainRegistrar.RegistredDomain)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> DomainExistsAsync(string domain) {
            object[] results = await this.InvokeTaskAsync("DomainExists", new object[] {
                        domain});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetPolicyTopLevelDomainsAsync(TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[] domains) {
            await this.InvokeTaskAsync("SetPolicyTopLevelDomains", new object[] {
                        domains});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[]> GetPolicyTopLevelDomainsAsync() {
            object[] results = await this.InvokeTaskAsync("GetPolicyTopLevelDomains", new object[0]);
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[])(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> AnyEcProductAsync(int packageId) {
            object[] results = await this.InvokeTaskAsync("AnyEcProduct", new object[] {
                        packageId});
            return ((bool)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[]> GetEcProductTopLevelDomainsAsync(int packageId, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> planId) {
            object[] results = await this.InvokeTaskAsync("GetEcProductTopLevelDomains", new object[] {
                        packageId,
                        planId});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.PolicyTopLevelDoman[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> GetEcProductIdAsync(int packageId, long topLevelDomainFlag) {
            object[] results = await this.InvokeTaskAsync("GetEcProductId", new object[] {
                        packageId,
                        topLevelDomainFlag});
            return ((int)(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.TopLevelDomainProductInfo[]> GetAllEcProductsAsync() {
            object[] results = await this.InvokeTaskAsync("GetAllEcProducts", new object[0]);
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.TopLevelDomainProductInfo[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice[]> SuggestAsync(int packageId, string query, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> count) {
            object[] results = await this.InvokeTaskAsync("Suggest", new object[] {
                        packageId,
                        query,
                        count});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice[])(results[0]));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice> GetDomainPriceAsync(int packageId, string domain) {
            object[] results = await this.InvokeTaskAsync("GetDomainPrice", new object[] {
                        packageId,
                        domain});
            return ((TalleRex.EnterpriseServer.Base.DomainRegistrar.DomainPrice)(results[0]));
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetLocalDnsAsync(int cynedexDomainId, bool local, bool copyNsRecords) {
            await this.InvokeTaskAsync("SetLocalDns", new object[] {
                        cynedexDomainId,
                        local,
                        copyNsRecords});
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> GetQuotaIdByNameAsync(string quotaName) {
            object[] results = await this.InvokeTaskAsync("GetQuotaIdByName", new object[] {
                        quotaName});
            return ((int)(results[0]));
        }
    }
}
