/*
 * Exposes the domain registrar operations as one service that callers reach in three ways: as ASMX
 * SOAP web methods, as WCF operations, and over the WCF REST binding, where WebGet or WebInvoke
 * sets the HTTP verb for each method. The class holds no state and checks nothing itself. Every
 * method passes its arguments unchanged to the shared DomainRegistrarController instance got from
 * Singleton and returns its result, except GetEcProductId and GetAllEcProducts, which call
 * DomainRegistrarDataProvider directly. Nothing here catches exceptions, so any error raised below
 * leaves through whichever stack received the call.
 */
using TalleRex.EnterpriseServer.Base.AccessToken;
using TalleRex.EnterpriseServer.Base.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Common.Authorization;
using TalleRex.EnterpriseServer.Common.Constants;
using TalleRex.Providers.DNS;
using TalleRex.Providers.DomainRegistrar;
using TalleRex.Providers.DomainRegistrar.Godaddy;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web.Services;
using Microsoft.Web.Services3;

namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// The SOAP and WCF namespaces are the same string, so both contracts put their messages in one
    /// XML namespace, and clients built from either contract depend on it; change both together or
    /// neither. AspNetCompatibilityRequirements set to Required means the WCF host must run with
    /// ASP.NET compatibility enabled, or the service fails to open. PolicyAttribute applies the Web
    /// Services Enhancements policy named ServerPolicy.
    /// </summary>
    [WebService(Namespace = "http://services.example/TalleRex/enterpriseserver")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://services.example/TalleRex/enterpriseserver")]
	[PolicyAttribute("ServerPolicy")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class esDomainRegistrar : WebService, IDomainRegistrar
    {
        /// <summary>
        /// WebInvoke without a UriTemplate binds every parameter to the request body, so over REST
        /// the environment and the settings object are posted in the body, not the URL.
        /// </summary>
        [WebMethod, OperationContract(), WebInvoke(Method = "POST")]
        public void TestSettings(int serviceId, DomainRegistrarEnv env, GodaddySettings settings)
        {
            Singleton<DomainRegistrarController>.Inst.TestSettings(serviceId, env, settings);
        }

        /// <summary>
        /// On WebGet methods with no UriTemplate, each parameter is read from a query value of the
        /// same name. Renaming a parameter therefore changes the request that REST clients must
        /// send.
        /// </summary>
        [WebMethod, OperationContract(), WebGet]
        public DomainAvailableResult CheckDomain(int packageId, string domain, bool forTransfer)
        {
            return Singleton<DomainRegistrarController>.Inst.CheckDomain(packageId, domain, forTransfer);
        }

        [WebMethod, OperationContract(), WebGet]
        public void ValidateContactByPackageId(int packageId, string domain)
        {
            Singleton<DomainRegistrarController>.Inst.ValidateContactByPackageId(packageId, domain);
        }

        /// <summary>
        /// Over REST the query keys are taken from these parameter names as written, including
        /// forTranfer. Because the method is WebGet, authCode travels in the URL.
        /// </summary>
        [WebMethod, OperationContract(), WebGet]
        public void ValidateDomainPurchase(int packageId, string domain, bool forTranfer, string authCode)
        {
            Singleton<DomainRegistrarController>.Inst.ValidateDomainPurchase(packageId, domain, forTranfer, authCode);
        }

        /// <summary>
        /// The password goes in the POST body over REST, because this method is WebInvoke, not
        /// WebGet.
        /// </summary>
        [WebMethod, OperationContract(), WebInvoke(Method = "POST")]
        public void CreateOrUpdateShopper(int packageId, string password)
        {
            Singleton<DomainRegistrarController>.Inst.CreateOrUpdateShopper(packageId, password);
        }

        /// <summary>
        /// Looks up a domain by an integer id within a package. The two methods below do the same
        /// lookup by name, or map a Cynedex domain id to this kind of id.
        /// </summary>
        [WebMethod, OperationContract(), WebGet]
        public DomainRegistrarDomain GetRegistredDomain(int packageId, int id)
        {
            return Singleton<DomainRegistrarController>.Inst.GetRegistredDomain(packageId, id);
        }

        [WebMethod, OperationContract(), WebGet]
        public DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name)
        {
            return Singleton<DomainRegistrarController>.Inst.GetRegistredDomainByName(packageId, name);
        }

        [WebMethod, OperationContract(), WebGet]
        public int? GetRegistredDomainIdByCynedexDomainId(int id)
        {
            // A null result from the controller is handed back as null rather than turned into an
            // error here, so callers must test for it.
            return Singleton<DomainRegistrarController>.Inst.GetRegistredDomainIdByCynedexDomainId(id);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void UpdateShopperInfo(int packageId)
        {
            // Only the package id is sent, so the caller supplies none of the values the update
            // writes.
            Singleton<DomainRegistrarController>.Inst.UpdateShopperInfo(packageId);
        }

        [WebMethod, OperationContract(), WebGet]
        public bool ShopperExists(int packageId)
        {
            return Singleton<DomainRegistrarController>.Inst.ShopperExists(packageId);
        }

        [WebMethod, OperationContract(), WebGet]
        public bool ServiceExists(int packageId)
        {
            return Singleton<DomainRegistrarController>.Inst.ServiceExists(packageId);
        }

        [WebMethod, OperationContract(), WebGet]
        public DomainRegistrarDomain[] GetRegistredDomains(int packageId)
        {
            return Singleton<DomainRegistrarController>.Inst.GetRegistredDomains(packageId);
        }

        /// <summary>
        /// Places an order, and is bound to POST over the REST binding, with the contact in the
        /// body. OrderPrivacy, OrderRenewal, OrderDomainTransfer and RefreshDomainDnsRecords are
        /// declared WebGet, so over that binding a plain GET with their query values places the order.
        /// </summary>
        [WebMethod, OperationContract(), WebInvoke(Method = "POST")]
        public void RegisterDomain(int packageId, string domain, bool autoRenew, int periodYears, bool privacy, Contact contact, bool enableLocalDns, int subscriptionId)
        {
            Singleton<DomainRegistrarController>.Inst.RegisterDomain(packageId, domain, autoRenew, periodYears, privacy, contact, enableLocalDns, subscriptionId);
        }

        [WebMethod, OperationContract(), WebGet]
        public void OrderPrivacy(int packageId, int domainid)
        {
            Singleton<DomainRegistrarController>.Inst.OrderPrivacy(packageId, domainid);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "DELETE")]
        public void DeletePrivacy(int packageId, int domainid)
        {
            Singleton<DomainRegistrarController>.Inst.DeletePrivacy(packageId, domainid);
        }

        /// <summary>
        /// Nothing here checks period against the values that GetAvailablePeriods returns; any such
        /// check happens in the controller.
        /// </summary>
        [WebMethod, OperationContract(), WebGet]
        public void OrderRenewal(int packageId, int domainid, int period)
        {
            Singleton<DomainRegistrarController>.Inst.OrderRenewal(packageId, domainid, period);
        }

        [WebMethod, OperationContract(), WebGet]
        public int[] GetAvailablePeriods(int packageId)
        {
            return Singleton<DomainRegistrarController>.Inst.GetAvailablePeriods(packageId);
        }

        [WebMethod, OperationContract(), WebGet]
        public void OrderDomainTransfer(int packageId, string domain, int period, bool renewAuto, bool privacy, string authInfo, int subscriptionId)
        {
            // Because this method is WebGet, the transfer authInfo is sent in the query string,
            // just as authCode is on ValidateDomainPurchase.
            Singleton<DomainRegistrarController>.Inst.OrderDomainTransfer(packageId, domain, period, renewAuto, privacy, authInfo, subscriptionId);
        }

        [WebMethod, OperationContract(), WebGet]
        public TopLevelDomain[] GetAvailableTopLevelDomains(int packageId)
        {
            return Singleton<DomainRegistrarController>.Inst.GetAvailableTopLevelDomains(packageId);
        }

        [WebMethod, OperationContract(), WebGet]
        public DomainAgreement[] GetAgreements(int packageId, string domain, bool privacy, bool forTransfer)
        {
            return Singleton<DomainRegistrarController>.Inst.GetAgreements(packageId, domain, privacy, forTransfer);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void UpdateDomainLocked(int packageId, int domainid, bool locked)
        {
            Singleton<DomainRegistrarController>.Inst.UpdateDomainLocked(packageId, domainid, locked);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto)
        {
            Singleton<DomainRegistrarController>.Inst.UpdateDomainRenewAuto(packageId, domainid, renewAuto);
        }

        /// <summary>
        /// The type, offset and limit parameters are nullable, so a REST query may leave them out.
        /// They then arrive as null and are handed on as null, with no defaults filled in here.
        /// </summary>
        [WebMethod, OperationContract(), WebGet]
        public DnsRecord[] GetDnsRecords(int packageId, int domainId, DnsRecordType? type, string name, int? offset, int? limit)
        {
            return Singleton<DomainRegistrarController>.Inst.GetDnsRecords(packageId, domainId, type, name, offset, limit);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "POST")]
        public void CreateRegistrarDnsRecord(int packageId, int domainId, DnsRecord record)
        {
            Singleton<DomainRegistrarController>.Inst.CreateRegistrarDnsRecord(packageId, domainId, record);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void UpdateRegistrarDnsRecord(int packageId, int domainId, string id, DnsRecord record)
        {
            // The record id is a string, unlike the integer domain id. Over REST it travels in the
            // body together with the record, since this method is WebInvoke.
            Singleton<DomainRegistrarController>.Inst.UpdateRegistrarDnsRecord(packageId, domainId, id, record);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void UpdateNameServers(int cynedexDomainId, string[] nameServers)
        {
            // Keyed by the Cynedex domain id alone, with no package id, as are
            // UpdateDomainContacts, GetRegistredDomainDirectly and SetLocalDns. Nothing in this
            // class ties these calls to a package.
            Singleton<DomainRegistrarController>.Inst.UpdateNameServers(cynedexDomainId, nameServers);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "DELETE")]
        public void DeleteRegistrarDnsRecord(int packageId, int domainId, string id)
        {
            Singleton<DomainRegistrarController>.Inst.DeleteRegistrarDnsRecord(packageId, domainId, id);
        }

        [WebMethod, OperationContract(), WebGet]
        public void RefreshDomainDnsRecords(int packageId, int domainId)
        {
            Singleton<DomainRegistrarController>.Inst.RefreshDomainDnsRecords(packageId, domainId);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "DELETE")]
        public void DeleteDomainByName(int packageId, string name)
        {
            Singleton<DomainRegistrarController>.Inst.DeleteDomainByName(packageId, name);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void UpdateDomainContacts(int cynedexDomainId, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
        {
            // Each of the four contacts is forwarded as given, null included, so how a missing
            // contact is treated is left to the controller.
            Singleton<DomainRegistrarController>.Inst.UpdateDomainContacts(cynedexDomainId, contactRegistrant, contactAdmin, contactTech, contactBilling);
        }

        [WebMethod, OperationContract(), WebGet]
        public RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId)
        {
            return Singleton<DomainRegistrarController>.Inst.GetRegistredDomainDirectly(cynedexDomainId);
        }

        [WebMethod, OperationContract(), WebGet]
        public bool DomainExists(string domain)
        {
            // Takes only the domain name, with no package id, so nothing in this class limits the
            // lookup to any package.
            return Singleton<DomainRegistrarController>.Inst.DomainExists(domain);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void SetPolicyTopLevelDomains(PolicyTopLevelDoman[] domains)
        {
            // Takes no package id, and neither does GetPolicyTopLevelDomains below, which returns
            // a List of the same element type.
            Singleton<DomainRegistrarController>.Inst.SetPolicyTopLevelDomains(domains);
        }

        [WebMethod, OperationContract(), WebGet]
        public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
        {
            return Singleton<DomainRegistrarController>.Inst.GetPolicyTopLevelDomains();
        }

        [WebMethod, OperationContract(), WebGet]
        public bool AnyEcProduct(int packageId)
        {
            return Singleton<DomainRegistrarController>.Inst.AnyEcProduct(packageId);
        }

        [WebMethod, OperationContract(), WebGet]
        public List<PolicyTopLevelDoman> GetEcProductTopLevelDomains(int packageId, int? planId)
        {
            return Singleton<DomainRegistrarController>.Inst.GetEcProductTopLevelDomains(packageId, planId);
        }

        /// <summary>
        /// Goes to DomainRegistrarDataProvider rather than the controller, so whatever the
        /// controller does on the other paths is skipped for this call. The long flag is passed on
        /// as is.
        /// </summary>
        [WebMethod, OperationContract(), WebGet]
        public int GetEcProductId(int packageId, long topLevelDomainFlag)
        {
            return Singleton<DomainRegistrarDataProvider>.Inst.GetEcProductId(packageId, topLevelDomainFlag);
        }

        [WebMethod, OperationContract(), WebGet]
        public List<TopLevelDomainProductInfo> GetAllEcProducts()
        {
            // Also reads through the data provider and takes no package id, so this class does not
            // narrow the list to a package.
            return Singleton<DomainRegistrarDataProvider>.Inst.GetAllEcProducts();
        }

        [WebMethod, OperationContract(), WebGet]
        public DomainPrice[] Suggest(int packageId, string query, int? count)
        {
            // count is nullable, so a REST query may omit it; the null is forwarded, and no
            // default is supplied here.
            return Singleton<DomainRegistrarController>.Inst.Suggest(packageId, query, count);
        }

        [WebMethod, OperationContract(), WebGet]
        public DomainPrice GetDomainPrice(int packageId, string domain)
        {
            return Singleton<DomainRegistrarController>.Inst.GetDomainPrice(packageId, domain);
        }

        [WebMethod, OperationContract(), WebInvoke(Method = "PATCH")]
        public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords)
        {
            // Both flags arrive in one PATCH. copyNsRecords is forwarded even when local is false,
            // so what it does in that case is up to the controller.
            Singleton<DomainRegistrarController>.Inst.SetLocalDns(cynedexDomainId, local, copyNsRecords);
        }

        [WebMethod, OperationContract(), WebGet]
        public int GetQuotaIdByName(string quotaName)
        {
            // Returns a plain int keyed by quota name, so unlike
            // GetRegistredDomainIdByCynedexDomainId this method cannot signal a missing entry with
            // null.
            return Singleton<DomainRegistrarController>.Inst.GetQuotaIdByName(quotaName);
        }
    }
}
