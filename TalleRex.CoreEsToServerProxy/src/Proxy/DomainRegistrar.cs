/*
 * Implements IDomainRegistrar as a thin remote client in which every method packs its arguments,
 * sends them to an endpoint taken from EnviromentHelper, waits on the asynchronous request through
 * AsyncHelpers.RunSync, then returns the response data or throws. Lookups with few or no arguments
 * use GET, where the endpoint is either a fixed EnviromentHelper member or built by an
 * EnviromentHelper method from the arguments. All other calls use POST with an anonymous object as
 * the body. The class keeps no fields of its own, so its methods depend on no shared state or call
 * order.
 */
using TalleRex.Providers.Base.DomainRegistrar;
using TalleRex.Providers.Base.DomainRegistrar.Godaddy;
using System;
using DNS = TalleRex.Providers.Base.DNS;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The request helpers called below are used through the Base.ServiceProxy base, so changes to
    /// how requests are sent or responses are wrapped belong there rather than in each method.
    /// </summary>
    public class DomainRegistrar : Base.ServiceProxy, IDomainRegistrar
    {
        public void TestSettings(GodaddySettings stgs)
        {
            // The settings object itself is the POST body, and the response is checked only for
            // success, so nothing from it reaches the caller.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<GodaddySettings>(EnviromentHelper.TestSettingsDomainRegistrar, stgs));
            // Every method in this class handles failure the same way: it throws a plain
            // System.Exception carrying resp.Error, with no retry and no typed error, so callers
            // can only tell failures apart by message text.
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public DomainAvailableResult CheckDomain(string domain, bool forTransfer)
        {
            // No body is sent here. CheckDomain is an EnviromentHelper method that puts domain and
            // forTransfer into the request address, so changing the parameters means changing that
            // builder too.
            var resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<DomainAvailableResult>(EnviromentHelper.CheckDomain(domain, forTransfer)));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public void ValidateContact(Contact contact, string domain)
        {
            // An anonymous type takes its property names from the variables, so renaming contact
            // or domain here also renames the properties in the body.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ValidateContact, new { contact, domain }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public void ValidatePurchase(string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            // The body has the same fields as RegisterDomain except shopperId, so the two payloads
            // must be kept in step when either changes.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ValidatePurchase, new { domain, registrant, autoRenew, periodYears, privacy }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public void UpdateAllContacts(string shopperId, string domain, Contact registrant)
        {
            // Only the registrant is sent here. UpdateContacts is the call that carries separate
            // registrant, admin, tech and billing contacts.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateAllContacts, new { shopperId, domain, registrant }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public void DeleteDomain(string shopperId, string domain)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteDomainRegistrar, new { shopperId, domain }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public void UpdateDomain(string shopperId, string domain, bool? locked, string[] nameServers, bool? renewAuto, string subaccountId)
        {
            // locked and renewAuto are nullable and go into the body as they are, null included;
            // nameServers and subaccountId are passed along unchanged too.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateDomainRegistrar, new { shopperId, domain, locked, nameServers, renewAuto, subaccountId }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public RegistredDomain GetRegistredDomain(string shopperId, string domain) 
        {
            // This overload takes two type arguments, the expected response type and object for
            // the anonymous body, and resp.Data is returned unchanged.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<RegistredDomain, object>(EnviromentHelper.GetRegistredDomain, new { shopperId, domain }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public string OrderDomainRenewal(string user, string domain, int period)
        {
            // The body field is named user here, not shopperId as in the sibling methods, because
            // it takes its name from this method's parameter.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.OrderDomainRenewal, new { user, domain, period }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public string OrderDomainTransfer(string shopperId, string domain, int period, bool renewAuto, bool privacy, string authInfo, string registratorName)
        {
            // All seven arguments, including authInfo and registratorName, go into one POST body,
            // and the returned string is handed back untouched.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.OrderDomainTransfer, new { shopperId, domain, period, renewAuto, privacy, authInfo, registratorName }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public void DeleteDomainPrivacy(string shopperId, string domain)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteDomainPrivacy, new { shopperId, domain }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public string OrderDomainPrivacy(string shopperId, string domain, string registratorName)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.OrderDomainPrivacy, new { shopperId, domain, registratorName }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public DNS.DnsRecord[] GetDnsRecords(string shopperId, string domain, DNS.DnsRecordType? type, string name, int? offset, int? limit)
        {
            // This is a read, but it uses POST so that the nullable filter and paging values
            // (type, name, offset, limit) travel in the body, with nulls included as they are.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<DNS.DnsRecord[], object>(EnviromentHelper.GetDnsRecords, new { shopperId, domain, type, name, offset, limit }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public void UpdateDnsRecords(string shopperId, string domain, DNS.DnsRecordType type, string name, DNS.DnsRecord[] records)
        {
            // This is the narrowest of the three DNS updates: the body scopes the records by both
            // type and name.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateDnsRecords, new { shopperId, domain, type, name, records }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public void UpdateAllDnsRecords(string shopperId, string domain, DNS.DnsRecord[] records)
        {
            // This is the broadest DNS update: only shopperId, domain and the record array are
            // sent, with no type or name scope.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateAllDnsRecords, new { shopperId, domain, records }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public void UpdateDnsRecordsByType(string shopperId, string domain, DNS.DnsRecordType type, DNS.DnsRecord[] records)
        {
            // This sits between the other two DNS updates: records are scoped by type alone, with
            // no name.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateDnsRecordsByType, new { shopperId, domain, type, records }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public void UpdateContacts(string shopperId, string domain, Contact contactRegistrant, Contact contactAdmin, Contact contactTech, Contact contactBilling)
        {
            // All four contacts go into the body even if some are null. No check is made here for
            // which ones are present.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateContacts, new { shopperId, domain, contactRegistrant, contactAdmin, contactTech, contactBilling }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public RegistredDomain[] GetRegistredDomains(string shopperId)
        {
            // Like CheckDomain, this is a GET whose address is built by an EnviromentHelper
            // method, here from shopperId only.
            var resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<RegistredDomain[]>(EnviromentHelper.GetRegistredDomains(shopperId)));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public int[] GetAvailablePeriods()
        {
            // This call has no arguments, so the endpoint is a fixed EnviromentHelper member and
            // no address building is needed.
            var resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<int[]>(EnviromentHelper.GetAvailablePeriods));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public TopLevelDomain[] GetAvailableTopLevelDomains()
        {
            var resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<TopLevelDomain[]>(EnviromentHelper.GetAvailableTopLevelDomains));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public DomainAgreement[] GetAgreements(string domain, bool privacy, bool forTransfer)
        {
            // The three arguments are posted as one body, and the array of agreements is returned
            // as received.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainAgreement[], object>(EnviromentHelper.GetAgreements, new { domain, privacy, forTransfer }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public string CreateShopper(Shopper shopper, string password)
        {
            // The password travels in the same anonymous body as the shopper object, and the
            // string from the response is returned as it is.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateShopper, new { shopper, password }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public void UpdateShopper(string shopperId, Shopper shopper)
        {
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateShopper, new { shopperId, shopper }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
        }

        public string RegisterDomain(string shopperId, string domain, Contact registrant, bool autoRenew, int periodYears, bool privacy)
        {
            // shopperId is added to the same fields that ValidatePurchase posts, and the returned
            // string is passed to the caller unchanged.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.RegisterDomain, new { shopperId, domain, registrant, autoRenew, periodYears, privacy }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public string[] GetDefaultNameServers()
        {
            var resp = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetDefaultNameServers));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }

        public string[] Suggest(string shopperId, string query, string country, string city, string[] tlds, int? count)
        {
            // count and tlds may be null and are sent as they are, so any default is decided by
            // the receiving endpoint.
            var resp = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.Suggest, new { shopperId, query, country, city, tlds, count }));
            if (!resp.IsSuccess)
                throw new Exception(resp.Error);
            return resp.Data;
        }
    }
}
