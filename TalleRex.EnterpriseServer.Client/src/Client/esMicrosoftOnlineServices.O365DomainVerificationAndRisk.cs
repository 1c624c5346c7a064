/*
 * Client-side proxy calls that forward Office 365 domain, DNS, verification, eDiscovery and risk
 * queries to the enterprise server by HTTP POST. Each operation comes as a pair of methods. The
 * async method builds a request body from its arguments and posts it to a relative endpoint
 * resolved through EnviromentHelper.GetUri. It throws the response's exception when IsSuccess is
 * false and otherwise returns Data. The synchronous twin runs the async method on the thread pool
 * and blocks until it finishes. The methods shown keep no state of their own, so they can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Synchronous wrapper: Task.Run moves the async call onto a thread pool thread, so
        /// blocking here does not wait on the caller's synchronization context.
        /// GetAwaiter().GetResult() rethrows the original exception rather than wrapping it in an
        /// AggregateException. The same pattern repeats for every synchronous method below.
        /// </summary>
        public IList<O365DomainDependencyInfo> GetO365DomainDependencies(int itemId, int domainId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.GetO365DomainDependenciesAsync(itemId, domainId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<IList<O365DomainDependencyInfo>> GetO365DomainDependenciesAsync(int itemId, int domainId)
        {
            // The anonymous object takes its property names from the parameters, so renaming
            // itemId or domainId also renames the properties posted to the endpoint.
            var response = await this.SendPostRequestAsync<
                IList<O365DomainDependencyInfo>,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365DomainDependencies"), new
                {
                    itemId,
                    domainId
                }, true);
            // Failures reach the caller only as the exception built by the response, never as a
            // default Data value, so the return path runs only on success.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Fetches the DNS record set for the domain given by the item id and domain id pair; the
        /// array comes back exactly as the server sends it.
        /// </summary>
        public DnsRecord[] GetO365DomainDnsRecords(int itemId, int domainId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.GetO365DomainDnsRecordsAsync(itemId, domainId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<DnsRecord[]> GetO365DomainDnsRecordsAsync(int itemId, int domainId)
        {
            var response = await this.SendPostRequestAsync<
                DnsRecord[],
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365DomainDnsRecords"), new
                {
                    itemId,
                    domainId
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Returns the DNS details the server gives for verifying this domain; VerifyO365Domain and
        /// AutoVerifyO365Domain below take the same id pair.
        /// </summary>
        public O365DomainVerificationDns GetO365DomainVerificationDns(int itemId, int domainId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.GetO365DomainVerificationDnsAsync(itemId, domainId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<O365DomainVerificationDns> GetO365DomainVerificationDnsAsync(int itemId, int domainId)
        {
            var response = await this.SendPostRequestAsync<
                O365DomainVerificationDns,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetO365DomainVerificationDns"), new
                {
                    itemId,
                    domainId
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Asks the server to verify the domain and returns its ResultObject. A server-side refusal
        /// can arrive inside that object, while a transport or request failure is thrown instead.
        /// </summary>
        public ResultObject VerifyO365Domain(int itemId, int domainId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.VerifyO365DomainAsync(itemId, domainId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<ResultObject> VerifyO365DomainAsync(int itemId, int domainId)
        {
            var response = await this.SendPostRequestAsync<
                ResultObject,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/VerifyO365Domain"), new
                {
                    itemId,
                    domainId
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Removes the domain on the server side; GetO365DomainDependencies above takes the same id
        /// pair and returns what depends on a domain.
        /// </summary>
        public ResultObject RemoveO365Domain(int itemId, int domainId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.RemoveO365DomainAsync(itemId, domainId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<ResultObject> RemoveO365DomainAsync(int itemId, int domainId)
        {
            var response = await this.SendPostRequestAsync<
                ResultObject,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/RemoveO365Domain"), new
                {
                    itemId,
                    domainId
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        public ResultObject SyncOrgDomainsWithO365Domains(int itemId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.SyncOrgDomainsWithO365DomainsAsync(itemId));
            return task.GetAwaiter().GetResult();
        }
        /// <summary>
        /// Only one value is needed here, so itemId is posted as a bare int rather than wrapped in
        /// an object. The endpoint must therefore read a plain value body, unlike the two-argument
        /// calls.
        /// </summary>
        public async System.Threading.Tasks.Task<ResultObject> SyncOrgDomainsWithO365DomainsAsync(int itemId)
        {
            var response = await this.SendPostRequestAsync<
                ResultObject,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/SyncOrgDomainsWithO365Domains"), itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// The result is an int, not a bool; the meaning of each value is decided by the server and
        /// passed through unchanged.
        /// </summary>
        public int IsO365Domain(int itemId, int domainId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.IsO365DomainAsync(itemId, domainId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<int> IsO365DomainAsync(int itemId, int domainId)
        {
            var response = await this.SendPostRequestAsync<
                int,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsO365Domain"), new
                {
                    itemId,
                    domainId
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Keyed by a user principal name string instead of a domain id, so the server decides
        /// which domain the account belongs to.
        /// </summary>
        public bool IsAccountUseO365Domain(int itemId, string userPrincipalName)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.IsAccountUseO365DomainAsync(itemId, userPrincipalName));
            return task.GetAwaiter().GetResult();
        }
        /// <summary>
        /// userPrincipalName is posted as given, with no trimming or validation on this side.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsAccountUseO365DomainAsync(int itemId, string userPrincipalName)
        {
            var response = await this.SendPostRequestAsync<
                bool,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsAccountUseO365Domain"), new
                {
                    itemId,
                    userPrincipalName
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        public ResultObject AutoVerifyO365Domain(int itemId, int domainId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.AutoVerifyO365DomainAsync(itemId, domainId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<ResultObject> AutoVerifyO365DomainAsync(int itemId, int domainId)
        {
            var response = await this.SendPostRequestAsync<
                ResultObject,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/AutoVerifyO365Domain"), new
                {
                    itemId,
                    domainId
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Unlike the other domain calls, this one takes a domain name and a record type, not an
        /// item id, so it does not depend on an existing item record.
        /// </summary>
        public DnsRecord GetOffice365DomainDnsRecord(string domain, DnsRecordType dnsRecordType)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.GetOffice365DomainDnsRecordAsync(domain, dnsRecordType));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<DnsRecord> GetOffice365DomainDnsRecordAsync(string domain, DnsRecordType dnsRecordType)
        {
            var response = await this.SendPostRequestAsync<
                DnsRecord,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetOffice365DomainDnsRecord"), new
                {
                    domain,
                    dnsRecordType
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Checks a single account, posted as a bare int like the other one-argument calls in this
        /// class.
        /// </summary>
        public bool IsEDiscoverySearchInProgress(int accountId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.IsEDiscoverySearchInProgressAsync(accountId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<bool> IsEDiscoverySearchInProgressAsync(int accountId)
        {
            var response = await this.SendPostRequestAsync<
                bool,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/IsEDiscoverySearchInProgress"), accountId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Starts a search and returns the int the server sends back. The call returns once the
        /// request is answered, not when the search itself completes.
        /// </summary>
        public int StartEDiscoverySearch(int packageId, int itemId, int accountId, int[] archiveIds, PstSearchFilters filters, string sendReportTo, int createdBy)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.StartEDiscoverySearchAsync(packageId, itemId, accountId, archiveIds, filters, sendReportTo, createdBy));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<int> StartEDiscoverySearchAsync(int packageId, int itemId, int accountId, int[] archiveIds, PstSearchFilters filters, string sendReportTo, int createdBy)
        {
            // All seven arguments go into one body object. archiveIds and filters travel as nested
            // values and are not checked for null or emptiness before sending.
            var response = await this.SendPostRequestAsync<
                int,
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/StartEDiscoverySearch"), new
                {
                    packageId,
                    itemId,
                    accountId,
                    archiveIds,
                    filters,
                    sendReportTo,
                    createdBy
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Lists the risky users for the item; itemId is posted as a bare value.
        /// </summary>
        public RiskyUserModel[] GetRiskyUsers(int itemId)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.GetRiskyUsersAsync(itemId));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<RiskyUserModel[]> GetRiskyUsersAsync(int itemId)
        {
            var response = await this.SendPostRequestAsync<
                RiskyUserModel[],
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRiskyUsers"), itemId, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// A null startWithinLastXDays is kept as a null property in the body object; how a missing
        /// time window is treated is left to the server.
        /// </summary>
        public RiskDetection[] GetRiskDetections(int itemId, int? startWithinLastXDays)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.GetRiskDetectionsAsync(itemId, startWithinLastXDays));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<RiskDetection[]> GetRiskDetectionsAsync(int itemId, int? startWithinLastXDays)
        {
            var response = await this.SendPostRequestAsync<
                RiskDetection[],
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRiskDetections"), new
                {
                    itemId,
                    startWithinLastXDays
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
        /// <summary>
        /// Extends GetRiskDetections with a riskStates array. The array is sent as given, so an
        /// empty array and a null array reach the server as different values.
        /// </summary>
        public RiskySignIn[] GetRiskySignIns(int itemId, int? startWithinLastXDays, RiskySignInRiskState[] riskStates)
        {
            var task = System.Threading.Tasks.Task.Run(() => this.GetRiskySignInsAsync(itemId, startWithinLastXDays, riskStates));
            return task.GetAwaiter().GetResult();
        }
        public async System.Threading.Tasks.Task<RiskySignIn[]> GetRiskySignInsAsync(int itemId, int? startWithinLastXDays, RiskySignInRiskState[] riskStates)
        {
            // The body carries three properties, itemId, startWithinLastXDays and riskStates,
            // named after the parameters. Renaming any parameter therefore changes the request the
            // endpoint receives.
            var response = await this.SendPostRequestAsync<
                RiskySignIn[],
                object>(
                base.EnviromentHelper.GetUri("esMicrosoftOnlineServices/GetRiskySignIns"), new
                {
                    itemId,
                    startWithinLastXDays,
                    riskStates
                }, true);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // Returns the deserialized array as received; this layer does not filter or sort it.
            return response.Data;
        }
    }
}
