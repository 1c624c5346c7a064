/*
 * Exposes the esDomainRegistrar operations as HTTP endpoints under the esDomainRegistrar route
 * prefix. Each action takes its inputs from the route path, from a single request body value, or
 * from one of the nested argument classes. It passes them unchanged to the matching method on the
 * service instance held in a field. Results from the service go back as the response body, and
 * void actions return no content. The controller adds no checks or state of its own, so
 * validation, call order and failure handling are left to the service.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.ComponentModel;
using System.Xml.Serialization;
using TalleRex.Providers.Virtualization;

using TalleRex.EnterpriseServer.Base.DomainRegistrar;

using TalleRex.Providers.DomainRegistrar;
using TalleRex.Providers.DomainRegistrar.Godaddy;
using TalleRex.Providers.DNS;

namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Summary description for esDomainRegistrarController
	/// </summary>
	[TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
	[System.ComponentModel.ToolboxItem(false)]
	[RoutePrefix("esDomainRegistrar")]
	public class esDomainRegistrarController : ApiController
	{
		/// <summary>
		/// The field initializer runs once per controller instance, and ASP.NET Web API creates a
		/// new controller for each request by default, so this field holds nothing from one request
		/// to the next.
		/// </summary>
		private esDomainRegistrar _service = new esDomainRegistrar();

        /// <summary>
        /// Tests domain registrar settings
        /// </summary>
        [HttpPost, Route("TestSettings/{serviceId}/{env}")]
        public void TestSettings(int serviceId, DomainRegistrarEnv env, [FromBody]GodaddySettings settings)
        {
            // The settings object is read from the body, while serviceId and env come from the
            // path; env binds from either the enum member name or its numeric value.
            _service.TestSettings(serviceId, env, settings);
        }

        /// <summary>
        /// Web API lets only one parameter read the body, so domain comes from the body and
        /// forTransfer from the path; with the JSON formatter the body must be a quoted string such
        /// as "example.com", not bare text.
        /// </summary>
        [HttpPost, Route("CheckDomain/{packageId}/{forTransfer}")]
        public DomainAvailableResult CheckDomain(int packageId, [FromBody]string domain, bool forTransfer)
	    {
            return _service.CheckDomain(packageId, domain, forTransfer);
	    }

        [HttpPost, Route("ValidateContactByPackageId/{packageId}")]
        public void ValidateContactByPackageId(int packageId, [FromBody]string domain)
        {
            _service.ValidateContactByPackageId(packageId, domain);
	    }

        /// <summary>
        /// The four values travel together in ValidateDomainPurchaseArgs because only one parameter
        /// can bind from the body; a request with no body leaves body null, and reading its members
        /// then throws before the service is called.
        /// </summary>
        [HttpPost, Route("ValidateDomainPurchase")]
        public void ValidateDomainPurchase([FromBody]ValidateDomainPurchaseArgs body)
	    {
            _service.ValidateDomainPurchase(body.packageId, body.domain, body.forTranfer, body.authCode);
	    }

        /// <summary>
        /// The password is sent as the raw body string rather than as a path segment, so it does
        /// not appear in the URL.
        /// </summary>
        [HttpPost, Route("CreateOrUpdateShopper/{packageId}")]
        public void CreateOrUpdateShopper(int packageId, [FromBody]string password)
	    {
            _service.CreateOrUpdateShopper(packageId, password);
	    }

        /// <summary>
        /// This action and the next return the same result type; this one looks up by numeric id
        /// and the next by domain name from the path.
        /// </summary>
        [HttpGet, Route("GetRegistredDomain/{packageId}/{id}")]
        public DomainRegistrarDomain GetRegistredDomain(int packageId, int id)
        {
            return _service.GetRegistredDomain(packageId, id);
        }

        [HttpGet, Route("GetRegistredDomainByName/{packageId}/{name}")]
        public DomainRegistrarDomain GetRegistredDomainByName(int packageId, string name)
        {
            return _service.GetRegistredDomainByName(packageId, name);
        }

        /// <summary>
        /// The nullable result is passed through as is, so a null from the service reaches the
        /// client as a null value.
        /// </summary>
        [HttpGet, Route("GetRegistredDomainIdByCynedexDomainId/{id}")]
        public int? GetRegistredDomainIdByCynedexDomainId(int id)
        {
            return _service.GetRegistredDomainIdByCynedexDomainId(id);
        }

        /// <summary>
        /// No body is read; the package id in the path is the only input.
        /// </summary>
        [HttpPatch, Route("UpdateShopperInfo/{packageId}")]
        public void UpdateShopperInfo(int packageId)
        {
            _service.UpdateShopperInfo(packageId);
        }

        [HttpGet, Route("ShopperExists/{packageId}")]
        public bool ShopperExists(int packageId)
        {
            return _service.ShopperExists(packageId);
	    }

        /// <summary>
        /// Has the same shape as ShopperExists but calls a different service method; both return
        /// the service's boolean unchanged.
        /// </summary>
        [HttpGet, Route("ServiceExists/{packageId}")]
        public bool ServiceExists(int packageId)
	    {
            return _service.ServiceExists(packageId);
	    }

        [HttpGet, Route("GetRegistredDomains/{packageId}")]
        public DomainRegistrarDomain[] GetRegistredDomains(int packageId)
	    {
            return _service.GetRegistredDomains(packageId);
	    }

        [HttpPost, Route("RegisterDomain")]
        public void RegisterDomain([FromBody]RegisterDomainArgs body)
        {
            // The values are passed by position, so their order must match the service method's
            // parameters; autoRenew, privacy and enableLocalDns are all bool, so swapping two of
            // them would still compile.
            _service.RegisterDomain(body.packageId, body.domain, body.autoRenew, body.periodYears, body.privacy,
                body.contact, body.enableLocalDns, body.subscriptionId);
        }

        /// <summary>
        /// Bound to GET with both ids in the path and no body.
        /// </summary>
        [HttpGet, Route("OrderPrivacy/{packageId}/{domainid}")]
        public void OrderPrivacy(int packageId, int domainid)
        {
            _service.OrderPrivacy(packageId, domainid);
        }

        [HttpDelete, Route("DeletePrivacy/{packageId}/{domainid}")]
        public void DeletePrivacy(int packageId, int domainid)
        {
            _service.DeletePrivacy(packageId, domainid);
        }

        [HttpGet, Route("OrderRenewal/{packageId}/{domainid}/{period}")]
        public void OrderRenewal(int packageId, int domainid, int period)
        {
            // period is an int from the path and is forwarded without any range check here.
            _service.OrderRenewal(packageId, domainid, period);
        }

        [HttpGet, Route("GetAvailablePeriods/{packageId}")]
        public int[] GetAvailablePeriods(int packageId)
        {
            return _service.GetAvailablePeriods(packageId);
        }

        [HttpPost, Route("OrderDomainTransfer")]
        public void OrderDomainTransfer([FromBody]OrderDomainTransferArgs body)
        {
            // The JSON names differ from RegisterDomainArgs: clients must send period rather than
            // periodYears and renewAuto rather than autoRenew.
            _service.OrderDomainTransfer(body.packageId, body.domain, body.period, body.renewAuto, body.privacy, body.authInfo, body.subscriptionId);
        }

        [HttpGet, Route("GetAvailableTopLevelDomains/{packageId}")]
        public TopLevelDomain[] GetAvailableTopLevelDomains(int packageId)
        {
            return _service.GetAvailableTopLevelDomains(packageId);
	    }

        /// <summary>
        /// This is a lookup, but it uses POST so that its four inputs can travel in one body
        /// object.
        /// </summary>
        [HttpPost, Route("GetAgreements")]
        public DomainAgreement[] GetAgreements([FromBody]GetAgreementsArgs body)
        {
            return _service.GetAgreements(body.packageId, body.domain, body.privacy, body.forTransfer);
        }

        /// <summary>
        /// Updates domain registrar domain lock status
        /// </summary>
        /// <param name="packageId">paceakge id</param>
        /// <param name="domainid">cynedex domain id</param>
        /// <param name="locked">true to lock and false to unlock</param>
        [HttpPatch, Route("UpdateDomainLocked/{packageId}/{domainid}/{locked}")]
        public void UpdateDomainLocked(int packageId, int domainid, bool locked)
        {
            _service.UpdateDomainLocked(packageId, domainid, locked);
	    }

        /// <summary>
        /// Updates domain registrar domain renew auto status
        /// </summary>
        /// <param name="packageId">package id</param>
        /// <param name="domainid">cynedex domain id</param>
        /// <param name="renewAuto">true to enable renew auto and false to disable</param>
        [HttpPatch, Route("UpdateDomainRenewAuto/{packageId}/{domainid}/{renewAuto}")]
        public void UpdateDomainRenewAuto(int packageId, int domainid, bool renewAuto)
	    {
            _service.UpdateDomainRenewAuto(packageId, domainid, renewAuto);
        }

        [HttpPost, Route("GetDnsRecords")]
        public DnsRecord[] GetDnsRecords([FromBody]GetDnsRecordsArgs body)
        {
            // type, offset and limit are nullable, so omitted values reach the service as null
            // rather than zero; for example, the body {"packageId":1,"domainId":2} forwards type,
            // name, offset and limit all as null.
            return _service.GetDnsRecords(body.packageId, body.domainId, body.type, body.name, body.offset, body.limit);
	    }

        [HttpPost, Route("CreateRegistrarDnsRecord/{packageId}/{domainId}")]
        public void CreateRegistrarDnsRecord(int packageId, int domainId, [FromBody]DnsRecord record)
	    {
            // The record comes from the body and both ids from the path; the action is void, so
            // nothing about the created record is returned.
            _service.CreateRegistrarDnsRecord(packageId, domainId, record);
	    }

        [HttpPost, Route("UpdateRegistrarDnsRecord")]
        public void UpdateRegistrarDnsRecord([FromBody]UpdateRegistrarDnsRecordArgs body)
	    {
            // The record id is a string, as in DeleteRegistrarDnsRecord, while the package and
            // domain ids are ints.
            _service.UpdateRegistrarDnsRecord(body.packageId, body.domainId, body.id, body.record);
        }

        /// <summary>
        /// Updates name servers for registrar domain
        /// </summary>
        /// <param name="cynedexDomainId">cynedex domain id</param>
        /// <param name="nameServers">Name servers</param>
        [HttpPatch, Route("UpdateNameServers/{cynedexDomainId}")]
        public void UpdateNameServers(int cynedexDomainId, [FromBody]string[] nameServers)
	    {
            // Identified by cynedex domain id alone with no packageId, unlike most domain routes
            // here.
            _service.UpdateNameServers(cynedexDomainId, nameServers);
        }

        /// <summary>
        /// Deletes registrar dns record
        /// </summary>
        /// <param name="packageId">package id</param>
        /// <param name="domainId">domain id</param>
        /// <param name="id">record id to delete</param>
        [HttpDelete, Route("DeleteRegistrarDnsRecord/{packageId}/{domainId}/{id}")]
        public void DeleteRegistrarDnsRecord(int packageId, int domainId, string id)
	    {
            _service.DeleteRegistrarDnsRecord(packageId, domainId, id);
	    }

        [HttpGet, Route("RefreshDomainDnsRecords/{packageId}/{domainId}")]
        public void RefreshDomainDnsRecords(int packageId, int domainId)
        {
            // Bound to GET and returns nothing.
            _service.RefreshDomainDnsRecords(packageId, domainId);
	    }

        [HttpDelete, Route("DeleteDomainByName/{packageId}/{name}")]
        public void DeleteDomainByName(int packageId, string name)
        {
            // Deletes by the domain name from the path rather than by a numeric id.
            _service.DeleteDomainByName(packageId, name);
        }

        [HttpPost, Route("UpdateDomainContacts")]
        public void UpdateDomainContacts([FromBody]UpdateDomainContactsArgs body)
        {
            // Each of the four contact roles is sent separately, and any role left out of the body
            // is passed to the service as null.
            _service.UpdateDomainContacts(body.cynedexDomainId, body.contactRegistrant, body.contactAdmin, body.contactTech, body.contactBilling);
        }

        [HttpGet, Route("GetRegistredDomainDirectly/{cynedexDomainId}")]
        public RegistredDomain GetRegistredDomainDirectly(int cynedexDomainId)
        {
            // Takes only the cynedex domain id, like UpdateNameServers and SetLocalDns, and
            // returns RegistredDomain rather than DomainRegistrarDomain.
            return _service.GetRegistredDomainDirectly(cynedexDomainId);
        }

        [HttpPost, Route("DomainExists")]
        public bool DomainExists([FromBody]string domain)
        {
            // Not scoped to a package; the domain string from the body is the only input.
            return _service.DomainExists(domain);
        }

        [HttpPatch, Route("SetPolicyTopLevelDomains")]
        public void SetPolicyTopLevelDomains([FromBody]PolicyTopLevelDoman[] domains)
        {
            // The body is a JSON array of PolicyTopLevelDoman; the companion getter below takes no
            // arguments.
            _service.SetPolicyTopLevelDomains(domains);
        }

        [HttpGet, Route("GetPolicyTopLevelDomains")]
        public List<PolicyTopLevelDoman> GetPolicyTopLevelDomains()
        {
            return _service.GetPolicyTopLevelDomains();
        }

        [HttpGet, Route("AnyEcProduct/{packageId}")]
        public bool AnyEcProduct(int packageId)
        {
            return _service.AnyEcProduct(packageId);
        }

        [HttpGet, Route("GetEcProductTopLevelDomains/{packageId}/{planId}")]
        public List<PolicyTopLevelDoman> GetEcProductTopLevelDomains(int packageId, int? planId)
        {
            return _service.GetEcProductTopLevelDomains(packageId, planId);
        }

        [HttpGet, Route("GetEcProductId/{packageId}/{topLevelDomainFlag}")]
        public int GetEcProductId(int packageId, long topLevelDomainFlag)
        {
            // topLevelDomainFlag binds as a long, so path values beyond the int range still bind.
            return _service.GetEcProductId(packageId, topLevelDomainFlag);
        }

        [HttpGet, Route("GetAllEcProducts")]
        public List<TopLevelDomainProductInfo> GetAllEcProducts()
        {
            return _service.GetAllEcProducts();
        }

        [HttpPost, Route("Suggest/{packageId}/{count}")]
        public DomainPrice[] Suggest(int packageId, [FromBody]string query, int? count)
        {
            // count is nullable and forwarded as is; query is the body string and, like the domain
            // in CheckDomain, must be quoted in JSON.
            return _service.Suggest(packageId, query, count);
        }

        [HttpPost, Route("GetDomainPrice/{packageId}")]
        public DomainPrice GetDomainPrice(int packageId, [FromBody]string domain)
        {
            return _service.GetDomainPrice(packageId, domain);
        }

        [HttpPatch, Route("SetLocalDns/{cynedexDomainId}/{local}/{copyNsRecords}")]
        public void SetLocalDns(int cynedexDomainId, bool local, bool copyNsRecords)
        {
            // Both flags come from the path as true or false; copyNsRecords is forwarded even when
            // local is false, and its effect is left to the service.
            _service.SetLocalDns(cynedexDomainId, local, copyNsRecords);
	    }

        [HttpGet, Route("GetQuotaIdByName/{quotaName}")]
        public int GetQuotaIdByName(string quotaName)
        {
            // Maps a quota name from the path to its id, with no package or domain involved.
            return _service.GetQuotaIdByName(quotaName);
	    }

        #region arg classes

        /// <summary>
        /// These classes mix public fields and properties; Web API's default JSON formatter binds
        /// both, and any member missing from the body keeps its default of false, 0 or null.
        /// </summary>
        [FromBody]
        public class ValidateDomainPurchaseArgs
        {
            public string domain { get; set; }
            public int packageId;
            /// <summary>
            /// The body must use the exact name forTranfer for this value to bind.
            /// </summary>
            public bool forTranfer;
            public string authCode { get; set; }
        }

        [FromBody]
        public class RegisterDomainArgs
        {
            public string domain { get; set; }
            public int packageId;
            public bool autoRenew;
            public int periodYears;
            public bool privacy;
            /// <summary>
            /// Contact is a nested object in the body; if it is absent, null is passed to the
            /// service.
            /// </summary>
            public Contact contact;
            public bool enableLocalDns;
            /// <summary>
            /// subscriptionId is a plain int, so an omitted value arrives as 0, not null.
            /// </summary>
            public int subscriptionId;
        }

        [FromBody]
        public class OrderDomainTransferArgs
        {
            public string domain { get; set; }
            public int packageId;
            public int period;
            public bool renewAuto;
            public bool privacy;
            /// <summary>
            /// Named authInfo here, whereas ValidateDomainPurchaseArgs names its value authCode;
            /// clients must use the name of the class they target.
            /// </summary>
            public string authInfo { get; set; }
            public int subscriptionId;
        }

        [FromBody]
        public class GetAgreementsArgs
        {
            public string domain { get; set; }
            public int packageId;
            public bool privacy;
            public bool forTransfer;
        }

        [FromBody]
        public class GetDnsRecordsArgs
        {
            public int packageId;
            public int domainId;
            /// <summary>
            /// A nullable enum, so a body without a type passes null rather than the enum's first
            /// member.
            /// </summary>
            public DnsRecordType? type;
            public string name { get; set; }
            public int? offset;
            public int? limit;
        }

        [FromBody]
        public class UpdateRegistrarDnsRecordArgs
        {
            public int packageId;
            public int domainId;
            public string id { get; set; }
            /// <summary>
            /// Passed as one nested object; the action forwards it alongside the string id.
            /// </summary>
            public DnsRecord record;
        }

        [FromBody]
        public class UpdateDomainContactsArgs
        {
            /// <summary>
            /// The cynedex domain id alone identifies the domain; this body has no packageId.
            /// </summary>
            public int cynedexDomainId;
            public Contact contactRegistrant;
            public Contact contactAdmin;
            public Contact contactTech;
            public Contact contactBilling;
        }

        #endregion
    }
}
