/*
 * Exposes server-management operations as client calls: terminal sessions, processes, services,
 * event logs, journal email settings, IP address lookups and a DNS zone export. Each call posts to
 * one esServers endpoint through the SendPostRequestAsync it inherits from ServiceProxy, using a
 * URI that EnviromentHelper.GetUri builds from a fixed route name. The request body is either a
 * single int or an anonymous object made from the call's parameters. Most operations come as a
 * pair: the Async form awaits the request, and the blocking form runs the same request through
 * AsyncHelpers.RunSync. Both forms throw the exception from GetException when IsSuccess is false
 * and otherwise return Data. No state is kept between calls.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.EmailSecurity;
using System;

#nullable enable

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esServers : ServiceProxy
    {
        /// <summary>
        /// Posts the bare domainId as the body to the ExportDnsZoneRecord route and returns the
        /// array held in Data. A failed result surfaces as the exception from GetException, not as
        /// an empty or null array.
        /// </summary>
        public async System.Threading.Tasks.Task<ExportDnsRecord[]> ExportDnsZoneRecordAsync(int domainId)
        { var __result = await SendPostRequestAsync<ExportDnsRecord[], object>(EnviromentHelper.GetUri("esServers/ExportDnsZoneRecord"), domainId); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// Blocking form: RunSync waits on the same request the async twin sends, so the calling
        /// thread is held for the whole round trip. The lambda means the request is only created
        /// when RunSync invokes it.
        /// </summary>
        public TerminalSession[] GetTerminalServicesSessions(int serverId)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<TerminalSession[], object>(EnviromentHelper.GetUri("esServers/GetTerminalServicesSessions"), serverId)); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Calls with one argument send serverId itself as the body, not an object wrapping it, so
        /// the endpoint receives a bare integer.
        /// </summary>
        public async System.Threading.Tasks.Task<TerminalSession[]> GetTerminalServicesSessionsAsync(int serverId)
        { var __result = await SendPostRequestAsync<TerminalSession[], object>(EnviromentHelper.GetUri("esServers/GetTerminalServicesSessions"), serverId); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// The two parameters are packed into an anonymous object whose member names, serverId and
        /// sessionId, are taken from the parameter names. Renaming a parameter therefore changes
        /// what the endpoint receives. The int in Data is returned as is, with no meaning given to
        /// it here.
        /// </summary>
        public int CloseTerminalServicesSession(int serverId, int sessionId)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/CloseTerminalServicesSession"), new { serverId, sessionId })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Uses the same route and body as the blocking form, so a change to either form needs the
        /// same change in the other.
        /// </summary>
        public async System.Threading.Tasks.Task<int> CloseTerminalServicesSessionAsync(int serverId, int sessionId)
        { var __result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/CloseTerminalServicesSession"), new { serverId, sessionId }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// Returns the array Data holds on success. The client does no filtering or sorting of the
        /// processes.
        /// </summary>
        public SystemProcess[] GetSystemProcesses(int serverId)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemProcess[], object>(EnviromentHelper.GetUri("esServers/GetSystemProcesses"), serverId)); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Async counterpart of the process listing, with the same bare serverId body and the same
        /// route.
        /// </summary>
        public async System.Threading.Tasks.Task<SystemProcess[]> GetSystemProcessesAsync(int serverId)
        { var __result = await SendPostRequestAsync<SystemProcess[], object>(EnviromentHelper.GetUri("esServers/GetSystemProcesses"), serverId); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// Sends the members serverId and pid. The pid is passed through unchecked, so a zero or
        /// negative value reaches the endpoint as given.
        /// </summary>
        public int TerminateSystemProcess(int serverId, int pid)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/TerminateSystemProcess"), new { serverId, pid })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Same body shape as the blocking form. The awaited result is unwrapped the same way, so
        /// failures throw rather than return a value.
        /// </summary>
        public async System.Threading.Tasks.Task<int> TerminateSystemProcessAsync(int serverId, int pid)
        { var __result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/TerminateSystemProcess"), new { serverId, pid }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// Another list call with a bare serverId body, this time to the GetSystemServices route,
        /// returning the SystemService array from Data.
        /// </summary>
        public SystemService[] GetSystemServices(int serverId)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemService[], object>(EnviromentHelper.GetUri("esServers/GetSystemServices"), serverId)); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Async twin of the service listing. Nothing is cached, so each await makes a new request.
        /// </summary>
        public async System.Threading.Tasks.Task<SystemService[]> GetSystemServicesAsync(int serverId)
        { var __result = await SendPostRequestAsync<SystemService[], object>(EnviromentHelper.GetUri("esServers/GetSystemServices"), serverId); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// The body carries serverId, id and status. Status is the SystemServiceStatus enum value,
        /// and how it is encoded on the wire is left to SendPostRequestAsync.
        /// </summary>
        public int ChangeSystemServiceStatus(int serverId, string id, SystemServiceStatus status)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/ChangeSystemServiceStatus"), new { serverId, id, status })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Must send the same three members as the blocking form for the endpoint to see identical
        /// input.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ChangeSystemServiceStatusAsync(int serverId, string id, SystemServiceStatus status)
        { var __result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/ChangeSystemServiceStatus"), new { serverId, id, status }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// The client keeps no cache of these names, so each call makes a fresh request for the
        /// current list.
        /// </summary>
        public string[] GetLogNames(int serverId)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esServers/GetLogNames"), serverId)); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Async form of the log-name lookup, with the same bare serverId body.
        /// </summary>
        public async System.Threading.Tasks.Task<string[]> GetLogNamesAsync(int serverId)
        { var __result = await SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esServers/GetLogNames"), serverId); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// Unpaged read: the whole entry array for logName comes back in one reply. A null or empty
        /// logName is sent as given, with no check on the client.
        /// </summary>
        public SystemLogEntry[] GetLogEntries(int serverId, string logName)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemLogEntry[], object>(EnviromentHelper.GetUri("esServers/GetLogEntries"), new { serverId, logName })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Async twin of the unpaged read, sending the members serverId and logName.
        /// </summary>
        public async System.Threading.Tasks.Task<SystemLogEntry[]> GetLogEntriesAsync(int serverId, string logName)
        { var __result = await SendPostRequestAsync<SystemLogEntry[], object>(EnviromentHelper.GetUri("esServers/GetLogEntries"), new { serverId, logName }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// The paging values are forwarded untouched. For example, startRow 40 and maximumRows 20
        /// are sent as exactly those two numbers, and any range check is up to the endpoint.
        /// </summary>
        public SystemLogEntriesPaged GetLogEntriesPaged(int serverId, string logName, int startRow, int maximumRows)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemLogEntriesPaged, object>(EnviromentHelper.GetUri("esServers/GetLogEntriesPaged"), new { serverId, logName, startRow, maximumRows })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Same four members as the blocking paged read, awaited instead of run through RunSync.
        /// </summary>
        public async System.Threading.Tasks.Task<SystemLogEntriesPaged> GetLogEntriesPagedAsync(int serverId, string logName, int startRow, int maximumRows)
        { var __result = await SendPostRequestAsync<SystemLogEntriesPaged, object>(EnviromentHelper.GetUri("esServers/GetLogEntriesPaged"), new { serverId, logName, startRow, maximumRows }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// Adds entryType, filterColumn and filterValue to the paged read, so seven parameters
        /// become seven body members. It posts to its own GetLogEntriesPagedExt route, so it and
        /// the plain paged call cannot be swapped by changing arguments alone.
        /// </summary>
        public SystemLogEntriesPaged GetLogEntriesPagedExt(int serverId, string logName, SystemLogEntryType entryType, string filterColumn, string filterValue, int startRow, int maximumRows)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<SystemLogEntriesPaged, object>(EnviromentHelper.GetUri("esServers/GetLogEntriesPagedExt"), new { serverId, logName, entryType, filterColumn, filterValue, startRow, maximumRows })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Async twin of the filtered paged read. Filter strings are sent as given, including null.
        /// </summary>
        public async System.Threading.Tasks.Task<SystemLogEntriesPaged> GetLogEntriesPagedExtAsync(int serverId, string logName, SystemLogEntryType entryType, string filterColumn, string filterValue, int startRow, int maximumRows)
        { var __result = await SendPostRequestAsync<SystemLogEntriesPaged, object>(EnviromentHelper.GetUri("esServers/GetLogEntriesPagedExt"), new { serverId, logName, entryType, filterColumn, filterValue, startRow, maximumRows }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

        /// <summary>
        /// Sends serverId and logName to the ClearLog route and returns the int from Data. The
        /// client makes no confirmation step before the request is sent.
        /// </summary>
        public int ClearLog(int serverId, string logName)
        { var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/ClearLog"), new { serverId, logName })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
        /// <summary>
        /// Async form of the clear. It behaves like the blocking one apart from not holding the
        /// calling thread.
        /// </summary>
        public async System.Threading.Tasks.Task<int> ClearLogAsync(int serverId, string logName)
        { var __result = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esServers/ClearLog"), new { serverId, logName }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

		/// <summary>
		/// Keyed by packageId rather than serverId, sent as a bare integer. The bool comes straight
		/// from Data.
		/// </summary>
		public bool IsDailyJournalEmailsSettingsEnabled(int packageId)
		{ var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esServers/IsDailyJournalEmailsSettingsEnabled"), packageId)); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
		/// <summary>
		/// Async form of the enabled check, with the same bare packageId body.
		/// </summary>
		public async System.Threading.Tasks.Task<bool> IsDailyJournalEmailsSettingsEnabledAsync(int packageId)
		{ var __result = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esServers/IsDailyJournalEmailsSettingsEnabled"), packageId); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

		/// <summary>
		/// Returns the frequency enum decoded by SendPostRequestAsync. An unsuccessful result
		/// throws instead of giving a default enum value.
		/// </summary>
		public EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId)
		{ var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<EmailSecurityRecipientProtectionReportFrequencyEnum, object>(EnviromentHelper.GetUri("esServers/GetDailyJournalEmailsSettingsFrequency"), packageId)); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
		/// <summary>
		/// Async form of the frequency lookup, with the same route and packageId body.
		/// </summary>
		public async System.Threading.Tasks.Task<EmailSecurityRecipientProtectionReportFrequencyEnum> GetDailyJournalEmailsSettingsFrequencyAsync(int packageId)
		{ var __result = await SendPostRequestAsync<EmailSecurityRecipientProtectionReportFrequencyEnum, object>(EnviromentHelper.GetUri("esServers/GetDailyJournalEmailsSettingsFrequency"), packageId); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

		/// <summary>Gets paged list of package ip addresses including all levels of locations (packageId = reseller space)</summary>
		/// <param name="packageId">Package id</param>
		/// <param name="orgId">Org id</param>
		/// <param name="pool">IP address pool</param>
		/// <param name="filterColumn">Filter column.</param>
		/// <param name="filterValue">Filter value.</param>
		/// <param name="sortColumn">Sort column.</param>
		/// <param name="startRow">Start row index. First row has zero index</param>
		/// <param name="maximumRows">Maximum rows in resulting page</param>
		/// <param name="recursive">Include all children packages</param>
		/// <param name="locationId">Tenant Location</param>
		public PackageIPAddressesPaged GetAllLocationsIPAddresses(int packageId, int orgId, IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId, bool includeGeolocationData = false)
		{ var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageIPAddressesPaged, object>(EnviromentHelper.GetUri("esServers/GetAllLocationsIPAddresses"), new { packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive, locationId, includeGeolocationData })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

		/// <summary>Gets paged list of package ip addresses including all levels of locations (packageId = reseller space)</summary>
		/// <param name="packageId">Package id</param>
		/// <param name="orgId">Org id</param>
		/// <param name="pool">IP address pool</param>
		/// <param name="filterColumn">Filter column.</param>
		/// <param name="filterValue">Filter value.</param>
		/// <param name="sortColumn">Sort column.</param>
		/// <param name="startRow">Start row index. First row has zero index</param>
		/// <param name="maximumRows">Maximum rows in resulting page</param>
		/// <param name="recursive">Include all children packages</param>
		/// <param name="locationId">Tenant Location</param>
		public async System.Threading.Tasks.Task<PackageIPAddressesPaged> GetAllLocationsIPAddressesAsync(int packageId, int orgId, IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId, bool includeGeolocationData = false)
		{ var __result = await SendPostRequestAsync<PackageIPAddressesPaged, object>(EnviromentHelper.GetUri("esServers/GetAllLocationsIPAddresses"), new { packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive, locationId, includeGeolocationData }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

		/// <summary>Loads ip address by by external IP</summary>
		/// <param name="packageId">Package id</param>
		/// <param name="orgId">Org id</param>
		/// <param name="externalIP">External ip</param>
		public PackageIPAddress GetLocationIPAddressByExternalIP(int packageId, int orgId, string externalIP)
		{ var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageIPAddress, object>(EnviromentHelper.GetUri("esServers/GetLocationIPAddressByExternalIP"), new { packageId, orgId, externalIP })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

		/// <summary>Loads ip address by by external IP</summary>
		/// <param name="packageId">Package id</param>
		/// <param name="orgId">Org id</param>
		/// <param name="externalIP">External ip</param>
		public async System.Threading.Tasks.Task<PackageIPAddress> GetLocationIPAddressByExternalIPAsync(int packageId, int orgId, string externalIP)
		{ var __result = await SendPostRequestAsync<PackageIPAddress, object>(EnviromentHelper.GetUri("esServers/GetLocationIPAddressByExternalIP"), new { packageId, orgId, externalIP }); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }

		/// <summary>
		/// Takes the same ten leading parameters as GetAllLocationsIPAddresses but posts to a
		/// different route. It expects IPAddressesPaged instead of PackageIPAddressesPaged and
		/// sends no includeGeolocationData member. It is declared as a blocking call run through
		/// AsyncHelpers.RunSync, with the same throw-on-failure unwrapping.
		/// </summary>
		public IPAddressesPaged GetAllLocationsIPAddressesFormattedToGeneral(int packageId, int orgId, IPAddressPool pool, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId)
		{ var __result = AsyncHelpers.RunSync(() => SendPostRequestAsync<IPAddressesPaged, object>(EnviromentHelper.GetUri("esServers/GetAllLocationsIPAddressesFormattedToGeneral"), new { packageId, orgId, pool, filterColumn, filterValue, sortColumn, startRow, maximumRows, recursive, locationId })); if(!__result.IsSuccess) throw __result.GetException(); return __result.Data; }
   }
}
