/*
 * Client-side wrappers that ask a remote bot service for organization DNS record sets, domain
 * e-mail security findings, lookalike-domain checks, SOC ticket hand-off and ticket device
 * diagnostics. Each operation comes as a pair. The synchronous method blocks on
 * AsyncHelpers.RunSync, and the Async method awaits the same SendPostRequestAsync call on the same
 * "esBotService/..." route with the same body. Every call passes true as the third argument. Any
 * response whose IsSuccess is false is turned into the exception from res.GetException, so callers
 * get either res.Data or a throw.
 */
using System;
using TalleRex.EnterpriseServer.Base;
using TalleRex.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using System.Net.Http;
using System.Net.Mime;
using TalleRex.Base.BaseProxy.Helpers;
using System.IO.Compression;
using TalleRex.Providers.Base.DNS;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esBotService : ServiceProxy
    {
        /// <summary>
        /// Blocks the calling thread until the POST finishes. Its route and body must stay
        /// identical to GetOrganizationDnsRecordSetAsync, because the pair is meant to be
        /// interchangeable.
        /// </summary>
        public ExternalDnsLookupResult GetOrganizationDnsRecordSet(int itemId, string recordName, DnsRecordType recordType)
        {
            // The anonymous object spells out each field name, such as itemId = itemId. Renaming a
            // parameter leaves the request unchanged, but renaming the left-hand name changes what
            // the service receives.
            ApiResponse<ExternalDnsLookupResult> res = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExternalDnsLookupResult, object>(this.EnviromentHelper.GetUri("esBotService/GetOrganizationDnsRecordSet"),
				new {itemId = itemId, recordName = recordName, recordType = recordType },
                true));

            // On failure the method throws before reading res.Data, so an unsuccessful response
            // never reaches the caller as a return value.
            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
        }
		/// <summary>
		/// Awaitable twin of GetOrganizationDnsRecordSet. Any change to the route or the
		/// recordType/recordName fields has to be made in both methods.
		/// </summary>
		public async Task<ExternalDnsLookupResult> GetOrganizationDnsRecordSetAsync(int itemId, string recordName, DnsRecordType recordType)
		{
            ApiResponse<ExternalDnsLookupResult> res = await SendPostRequestAsync<ExternalDnsLookupResult, object>(this.EnviromentHelper.GetUri("esBotService/GetOrganizationDnsRecordSet"),
				new {itemId = itemId, recordName = recordName, recordType = recordType },
                true);

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
		}
        /// <summary>
        /// Sends only itemId and domain. The sync and async versions share the route string
        /// literal, so a route change must be made in both places.
        /// </summary>
        public DomainEmailSecurityFindings GetDomainEmailSecurityFindings(int itemId, string domain)
        {
            ApiResponse<DomainEmailSecurityFindings> res = AsyncHelpers.RunSync(() => SendPostRequestAsync<DomainEmailSecurityFindings, object>(this.EnviromentHelper.GetUri("esBotService/GetDomainEmailSecurityFindings"),
				new {itemId = itemId, domain = domain },
                true));

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
        }
		public async Task<DomainEmailSecurityFindings> GetDomainEmailSecurityFindingsAsync(int itemId, string domain)
		{
            ApiResponse<DomainEmailSecurityFindings> res = await SendPostRequestAsync<DomainEmailSecurityFindings, object>(this.EnviromentHelper.GetUri("esBotService/GetDomainEmailSecurityFindings"),
				new {itemId = itemId, domain = domain },
                true);

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
		}
        /// <summary>
        /// Lookalike check for one domain, tied to itemId. It follows the same blocking,
        /// throw-on-failure path as the other synchronous wrappers.
        /// </summary>
        public LookalikeDomainResult CheckLookalikeDomain(int itemId, string domain)
        {
            ApiResponse<LookalikeDomainResult> res = AsyncHelpers.RunSync(() => SendPostRequestAsync<LookalikeDomainResult, object>(this.EnviromentHelper.GetUri("esBotService/CheckLookalikeDomain"),
				new {itemId = itemId, domain = domain },
                true));

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
        }
		public async Task<LookalikeDomainResult> CheckLookalikeDomainAsync(int itemId, string domain)
		{
            ApiResponse<LookalikeDomainResult> res = await SendPostRequestAsync<LookalikeDomainResult, object>(this.EnviromentHelper.GetUri("esBotService/CheckLookalikeDomain"),
				new {itemId = itemId, domain = domain },
                true);

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
		}
        /// <summary>
        /// Unlike the other operations, the body here is the bare ticketId value rather than an
        /// object with named fields. The service receives the number itself.
        /// </summary>
        public string SendTicketToSocProcessor(int ticketId)
        {
            ApiResponse<string> res = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esBotService/SendTicketToSocProcessor"),
				ticketId,
                true));

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
        }
		/// <summary>
		/// Must keep posting the bare int, just like SendTicketToSocProcessor. Wrapping it in an
		/// object here alone would make the two methods send different bodies.
		/// </summary>
		public async Task<string> SendTicketToSocProcessorAsync(int ticketId)
		{
            ApiResponse<string> res = await SendPostRequestAsync<string, object>(this.EnviromentHelper.GetUri("esBotService/SendTicketToSocProcessor"),
				ticketId,
                true);

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
		}
        /// <summary>
        /// requestedBy defaults to null, but it is still a property of the anonymous body. A call
        /// that omits it still sends a requestedBy field, with a null value.
        /// </summary>
        public TicketDeviceDiagnosticsResult RequestTicketDeviceDiagnostics(int ticketId, TicketDiagnosticsLevel level, string requestedBy = null)
        {
            ApiResponse<TicketDeviceDiagnosticsResult> res = AsyncHelpers.RunSync(() => SendPostRequestAsync<TicketDeviceDiagnosticsResult, object>(this.EnviromentHelper.GetUri("esBotService/RequestTicketDeviceDiagnostics"),
				new {ticketId = ticketId, level = level, requestedBy = requestedBy },
                true));

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
        }
		/// <summary>
		/// Async counterpart with the same default for requestedBy, so both versions build the same
		/// three-field body.
		/// </summary>
		public async Task<TicketDeviceDiagnosticsResult> RequestTicketDeviceDiagnosticsAsync(int ticketId, TicketDiagnosticsLevel level, string requestedBy = null)
		{
            ApiResponse<TicketDeviceDiagnosticsResult> res = await SendPostRequestAsync<TicketDeviceDiagnosticsResult, object>(this.EnviromentHelper.GetUri("esBotService/RequestTicketDeviceDiagnostics"),
				new {ticketId = ticketId, level = level, requestedBy = requestedBy },
                true);

            if (!res.IsSuccess)
                throw res.GetException();

            return res.Data;
		}
    }
}
