/*
 * Client calls for server-side DNS records and domains, each sending one argument by POST to an
 * "esServers/..." path resolved through EnviromentHelper.GetUri. Every method follows the same
 * path: build the request, get back a response wrapper, throw the exception from GetException when
 * IsSuccess is false, and otherwise return Data untouched. Methods mostly come in pairs, a
 * blocking one that runs the request through AsyncHelpers.RunSync and an Async one that awaits it,
 * both using the same path string. No state is kept between calls here, so methods can be called
 * in any order, and whatever Data holds, null included, reaches the caller unchecked.
 */
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.DomainLookup;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.Base.BaseProxy.Helpers;
using System;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using System.Data;
using System.Text.Json;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esServers : ServiceProxy
    {
        /// <summary>
        /// Awaits the POST and unwraps it; a failed response raises its exception inside the
        /// returned Task, so the caller sees it when awaiting rather than when calling.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> GetRawDnsRecordsByPackageAsync(int packageId) {
            // The request type argument is object, which lets a bare int id, a record, or an
            // anonymous object all go through the same SendPostRequestAsync call; here the package
            // id is sent alone.
            var response = await SendPostRequestAsync<DataSet,object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByPackage"), packageId);
            // IsSuccess is the only check made; Data is not read at all on failure, so a failed
            // call never returns a partial or default DataSet.
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            // A successful response hands back the DataSet as the server produced it, with no copy
            // or shape check on the client side.
            return response.Data;
        }

        /// <summary>
        /// Blocking form of GetRawDnsRecordsByGroupAsync; both must keep the same path string, or
        /// the two forms would reach different endpoints.
        /// </summary>
        public DataSet GetRawDnsRecordsByGroup(int groupId) {
            // RunSync takes a delegate that starts the request and returns its result directly, so
            // the caller's thread waits for the whole POST before the IsSuccess check runs.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet,object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByGroup"), groupId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same endpoint and payload as GetRawDnsRecordsByGroup; only the way the caller waits
        /// differs, and the failure exception surfaces when the task is awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<DataSet> GetRawDnsRecordsByGroupAsync(int groupId) {
            var response = await SendPostRequestAsync<DataSet,object>(EnviromentHelper.GetUri("esServers/GetRawDnsRecordsByGroup"), groupId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Returns typed GlobalDnsRecord objects for a service id, whereas the raw methods above
        /// return an untyped DataSet.
        /// </summary>
        public GlobalDnsRecord[] GetDnsRecordsByService(int serviceId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByService"), serviceId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async twin of GetDnsRecordsByService, sharing its path.
        /// </summary>
        public async System.Threading.Tasks.Task<GlobalDnsRecord[]> GetDnsRecordsByServiceAsync(int serviceId) {
            var response = await SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByService"), serviceId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same pattern keyed by server id; an id the server does not know is not caught here, so
        /// the outcome depends on what the response reports.
        /// </summary>
        public GlobalDnsRecord[] GetDnsRecordsByServer(int serverId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByServer"), serverId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<GlobalDnsRecord[]> GetDnsRecordsByServerAsync(int serverId) {
            var response = await SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByServer"), serverId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Typed counterpart of GetRawDnsRecordsByPackageAsync: same package id, different path and
        /// result type.
        /// </summary>
        public GlobalDnsRecord[] GetDnsRecordsByPackage(int packageId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByPackage"), packageId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<GlobalDnsRecord[]> GetDnsRecordsByPackageAsync(int packageId) {
            var response = await SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByPackage"), packageId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Typed counterpart of GetRawDnsRecordsByGroup, posting the group id to its own path.
        /// </summary>
        public GlobalDnsRecord[] GetDnsRecordsByGroup(int groupId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByGroup"), groupId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<GlobalDnsRecord[]> GetDnsRecordsByGroupAsync(int groupId) {
            var response = await SendPostRequestAsync<GlobalDnsRecord[],object>(EnviromentHelper.GetUri("esServers/GetDnsRecordsByGroup"), groupId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Fetches one GlobalDnsRecord by id; a successful response with an empty body returns
        /// whatever Data holds without checking it for null.
        /// </summary>
        public GlobalDnsRecord GetDnsRecord(int recordId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<GlobalDnsRecord,object>(EnviromentHelper.GetUri("esServers/GetDnsRecord"), recordId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<GlobalDnsRecord> GetDnsRecordAsync(int recordId) {
            var response = await SendPostRequestAsync<GlobalDnsRecord,object>(EnviromentHelper.GetUri("esServers/GetDnsRecord"), recordId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the whole record object as the request body and returns the integer the server
        /// puts in Data, with no check of its value here.
        /// </summary>
        public int AddDnsRecord(GlobalDnsRecord record) {
            // The record is passed as object, so the whole GlobalDnsRecord goes as the payload; no
            // field is checked or filled in on the client before sending.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esServers/AddDnsRecord"), record) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of AddDnsRecord; a failed add raises the response's exception when the task
        /// is awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<int> AddDnsRecordAsync(GlobalDnsRecord record) {
            var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esServers/AddDnsRecord"), record);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same shape as AddDnsRecord but posts to the update path; the int result is returned as
        /// is.
        /// </summary>
        public int UpdateDnsRecord(GlobalDnsRecord record) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esServers/UpdateDnsRecord"), record) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<int> UpdateDnsRecordAsync(GlobalDnsRecord record) {
            var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esServers/UpdateDnsRecord"), record);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Deletion is sent as a POST carrying only the record id, like every other call in this
        /// class.
        /// </summary>
        public int DeleteDnsRecord(int recordId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esServers/DeleteDnsRecord"), recordId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of DeleteDnsRecord with the same path and id payload.
        /// </summary>
        public async System.Threading.Tasks.Task<int> DeleteDnsRecordAsync(int recordId) {
            var response = await SendPostRequestAsync<int,object>(EnviromentHelper.GetUri("esServers/DeleteDnsRecord"), recordId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// The full type name fixes which DnsRecord is meant, whatever the other using directives
        /// bring into scope.
        /// </summary>
        public TalleRex.Providers.Base.DNS.DnsRecord GetDomainDnsRecord(int domainId, string recordName, DnsRecordType recordType) {
            // The three arguments are bundled into one anonymous object, for example domainId 7,
            // recordName "www" and recordType; the @ prefix is only C# verbatim identifier syntax,
            // so the property names match the parameter names exactly.
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.Providers.Base.DNS.DnsRecord,object>(EnviromentHelper.GetUri("esServers/GetDomainDnsRecord"), new { @domainId = domainId, @recordName = recordName, @recordType = recordType }) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async twin of GetDomainDnsRecord, building the same anonymous payload.
        /// </summary>
        public async System.Threading.Tasks.Task<TalleRex.Providers.Base.DNS.DnsRecord> GetDomainDnsRecordAsync(int domainId, string recordName, DnsRecordType recordType) {
            var response = await SendPostRequestAsync<TalleRex.Providers.Base.DNS.DnsRecord,object>(EnviromentHelper.GetUri("esServers/GetDomainDnsRecord"), new { @domainId = domainId, @recordName = recordName, @recordType = recordType });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Sends the same three-field payload as GetDomainDnsRecord but to a different path, and
        /// expects an ExternalDnsLookupResult instead of a single DnsRecord.
        /// </summary>
        public ExternalDnsLookupResult GetDomainDnsRecordSet(int domainId, string recordName, DnsRecordType recordType) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExternalDnsLookupResult,object>(EnviromentHelper.GetUri("esServers/GetDomainDnsRecordSet"), new { @domainId = domainId, @recordName = recordName, @recordType = recordType }) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of GetDomainDnsRecordSet; the payload property names must stay identical to
        /// the blocking form's.
        /// </summary>
        public async System.Threading.Tasks.Task<ExternalDnsLookupResult> GetDomainDnsRecordSetAsync(int domainId, string recordName, DnsRecordType recordType) {
            var response = await SendPostRequestAsync<ExternalDnsLookupResult,object>(EnviromentHelper.GetUri("esServers/GetDomainDnsRecordSet"), new { @domainId = domainId, @recordName = recordName, @recordType = recordType });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts a domain id and returns DnsRecordInfo items, a different element type from the
        /// GlobalDnsRecord lookups above.
        /// </summary>
        public DnsRecordInfo[] GetDomainDnsRecords(int domainId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DnsRecordInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomainDnsRecords"), domainId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<DnsRecordInfo[]> GetDomainDnsRecordsAsync(int domainId) {
            var response = await SendPostRequestAsync<DnsRecordInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomainDnsRecords"), domainId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Takes a package id and returns DomainInfo items; GetMyDomains has the same signature,
        /// and only the path tells the two apart.
        /// </summary>
        public DomainInfo[] GetDomains(int packageId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomains"), packageId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<DomainInfo[]> GetDomainsAsync(int packageId) {
            var response = await SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomains"), packageId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts a domain id to the GetDomainPointers path and returns DomainInfo items in the
        /// order they arrive.
        /// </summary>
        public DomainInfo[] GetDomainPointers(int domainId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomainPointers"), domainId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<DomainInfo[]> GetDomainPointersAsync(int domainId) {
            var response = await SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomainPointers"), domainId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same argument and result types as GetDomainPointers; only the endpoint path differs, so
        /// swapping the two calls would compile without error.
        /// </summary>
        public DomainInfo[] GetDomainsByDomainId(int domainId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomainsByDomainId"), domainId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        public async System.Threading.Tasks.Task<DomainInfo[]> GetDomainsByDomainIdAsync(int domainId) {
            var response = await SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetDomainsByDomainId"), domainId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Package-id lookup posted to GetMyDomains; the client adds no filter of its own, so any
        /// difference from GetDomains comes from the endpoint.
        /// </summary>
        public DomainInfo[] GetMyDomains(int packageId) {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetMyDomains"), packageId) );
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Async form of GetMyDomains; a failed response raises its exception when the returned
        /// task is awaited.
        /// </summary>
        public async System.Threading.Tasks.Task<DomainInfo[]> GetMyDomainsAsync(int packageId) {
            var response = await SendPostRequestAsync<DomainInfo[],object>(EnviromentHelper.GetUri("esServers/GetMyDomains"), packageId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
            return response.Data;
        }
    }
}
