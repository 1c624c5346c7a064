/*
 * Passes ConnectWise, SmileBack, schedule and customer-ticket requests to a remote service and
 * unwraps each reply. Every operation posts one body to a route built from the class name and a
 * method name, then returns the reply's Data, or throws the exception the reply supplies when
 * IsSuccess is false. Each operation has a blocking form that runs the request through
 * AsyncHelpers.RunSync and an awaitable form with the same route and body. The class keeps no
 * state of its own. Sending and decoding are done by the inherited SendPostRequestAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer;

using TalleRex.Base.BaseProxy.Base;
using CwScheduleEntry = TalleRex.EnterpriseServer.Base.ConnectWise.Api.CwScheduleEntry;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// Derives from ServiceProxy and uses only its SendPostRequestAsync. No fields or constructors
    /// are declared here, so an instance carries only what the base class sets up. Each
    /// blocking/awaitable pair builds its route from nameof of the blocking method, so both forms
    /// reach the same endpoint. Renaming the class or a method changes the path the server has to
    /// answer on.
    /// </summary>
    public class esConnectWise : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        // IsCwMember
        public bool IsCwMember(string email)
        {
            // The email string is posted as the whole body, not wrapped in an object, so there is
            // no member name for the receiver to match. RunSync hands back the finished result
            // rather than a Task, which is why its members are read directly on the next lines.
            // The call returns only after the request has completed.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(IsCwMember)}"),
                    email
                )
            );
            // A successful reply whose Data is false returns false rather than throwing. So false
            // means the server answered no, while a failed request surfaces only as the exception
            // from GetException.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// This is the awaitable form of IsCwMember. Its route uses nameof(IsCwMember), not this
        /// method's own name, so the path has no Async suffix and matches the blocking form's
        /// endpoint.
        /// </summary>
        public async Task<bool> IsCwMemberAsync(string email)
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(IsCwMember)}"),
                email
            );
            // The failure check comes before Data is read, so a failed reply never yields a
            // default false to the caller.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // IsConnectWiseIntegrationEnabled
        public bool IsConnectWiseIntegrationEnabled()
        {
            // No input is needed, so an empty anonymous object is posted. The request still
            // carries a body, but it has no members.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(IsConnectWiseIntegrationEnabled)}"),
                    new { }
                )
            );
            // A failed request is not turned into false here; it throws. A caller that wants to
            // treat a failure as "integration off" has to catch the exception itself.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Uses the same route as the blocking form: nameof(IsConnectWiseIntegrationEnabled), with
        /// no Async suffix.
        /// </summary>
        public async Task<bool> IsConnectWiseIntegrationEnabledAsync()
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(IsConnectWiseIntegrationEnabled)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetTicketsCount
        public IDictionary<ConnectWiseApiTicketScores, double> GetTicketsCount()
        {
            // The reply is read as a dictionary keyed by ConnectWiseApiTicketScores with double
            // values. Data is returned as received, so a score the server leaves out is simply an
            // absent key. Reading an absent key through the IDictionary indexer throws
            // KeyNotFoundException, so TryGetValue is the safer read for callers.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IDictionary<ConnectWiseApiTicketScores, double>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetTicketsCount)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            // No null check is made on Data. Whatever a successful reply carries, null included,
            // reaches the caller.
            return result.Data;
        }

        /// <summary>
        /// Same route and empty body as GetTicketsCount; only the waiting differs.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountAsync()
        {
            var result = await SendPostRequestAsync<IDictionary<ConnectWiseApiTicketScores, double>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetTicketsCount)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetTicketsCountByUserId
        public IDictionary<ConnectWiseApiTicketScores, double> GetTicketsCountByUserId(int userId)
        {
            // userId is posted as a bare integer body. For example, GetTicketsCountByUserId(42)
            // sends the value 42 alone, not an object with a userId member.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IDictionary<ConnectWiseApiTicketScores, double>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetTicketsCountByUserId)}"),
                    userId
                )
            );
            // The reply shape matches GetTicketsCount, so one caller-side routine can read both
            // the overall and the per-user dictionaries.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it also posts userId bare, so the two forms send identical bodies.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiTicketScores, double>> GetTicketsCountByUserIdAsync(int userId)
        {
            var result = await SendPostRequestAsync<IDictionary<ConnectWiseApiTicketScores, double>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetTicketsCountByUserId)}"),
                userId
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetTicketsCountByClients
        public IDictionary<string, int> GetTicketsCountByClients()
        {
            // Values come back as int counts keyed by string, unlike GetTicketsCount, whose values
            // are doubles. The keys are whatever strings the server returns; nothing here
            // normalizes them.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IDictionary<string, int>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetTicketsCountByClients)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Same empty body and route as the blocking form.
        /// </summary>
        public async Task<IDictionary<string, int>> GetTicketsCountByClientsAsync()
        {
            var result = await SendPostRequestAsync<IDictionary<string, int>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetTicketsCountByClients)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetResolvedTicketsWeekCount
        public IDictionary<DayOfWeek, int> GetResolvedTicketsWeekCount(int userId)
        {
            // Keys are System.DayOfWeek, so the dictionary can hold at most seven distinct
            // entries. A day with no entry is absent, not zero. userId again travels as the bare
            // body.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IDictionary<DayOfWeek, int>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetResolvedTicketsWeekCount)}"),
                    userId
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of the week count. It posts the same bare userId to the route named after
        /// GetResolvedTicketsWeekCount.
        /// </summary>
        public async Task<IDictionary<DayOfWeek, int>> GetResolvedTicketsWeekCountAsync(int userId)
        {
            var result = await SendPostRequestAsync<IDictionary<DayOfWeek, int>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetResolvedTicketsWeekCount)}"),
                userId
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetOpenTicketTypes
        public IEnumerable<ConnectWiseTicketType> GetOpenTicketTypes()
        {
            // No filter is sent; the empty object is the whole body. The sequence returned is the
            // deserialized Data as is.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<ConnectWiseTicketType>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetOpenTicketTypes)}"),
                    new { }
                )
            );
            // The check has to come before the return. Otherwise a failed reply would return its
            // Data instead of throwing.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Route and body match GetOpenTicketTypes exactly.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseTicketType>> GetOpenTicketTypesAsync()
        {
            var result = await SendPostRequestAsync<IEnumerable<ConnectWiseTicketType>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetOpenTicketTypes)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSlaTicketDetails
        public ConnectWiseApiTicketTinyPaged GetSlaTicketDetails(int page, int pageSize, string? owner, string type, IList<int>? ticketIds = null, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            // All seven arguments travel as members of one anonymous object named after the
            // parameters. For example, page 2, pageSize 25, owner null and type "x", with the
            // optional arguments omitted, gives members page=2, pageSize=25, owner=null, type="x",
            // ticketIds=null, dateFrom=null and dateTo=null. Renaming a parameter renames its
            // member in the body.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiTicketTinyPaged, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSlaTicketDetails)}"),
                    new { page, pageSize, owner, type, ticketIds, dateFrom, dateTo }
                )
            );
            // The paged result is returned whole. Totals and page contents are whatever the server
            // filled in.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// ticketIds, dateFrom and dateTo default to null. Those nulls stay as members of the body
        /// rather than being removed here, and how they are serialized is left to the base class.
        /// </summary>
        public async Task<ConnectWiseApiTicketTinyPaged> GetSlaTicketDetailsAsync(int page, int pageSize, string? owner, string type, IList<int>? ticketIds = null, DateTime? dateFrom = null, DateTime? dateTo = null)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiTicketTinyPaged, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSlaTicketDetails)}"),
                new { page, pageSize, owner, type, ticketIds, dateFrom, dateTo }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSlaValues
        public IDictionary<ConnectWiseApiSlaScores, string> GetSlaValues()
        {
            // SLA figures come back as strings keyed by ConnectWiseApiSlaScores. No parsing is
            // done here, so any number formatting in those strings is exactly what the server
            // produced.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IDictionary<ConnectWiseApiSlaScores, string>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSlaValues)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Same route and empty body as GetSlaValues.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesAsync()
        {
            var result = await SendPostRequestAsync<IDictionary<ConnectWiseApiSlaScores, string>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSlaValues)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetServiceWatchData
        public ServiceWatchData GetServiceWatchData(DateTime from, DateTime to, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            // C# binds default parameter values at the call site. So GetServiceWatchData(from, to)
            // sends followUpThreshold 3 and oldTicketAgeDays 14, and changing these defaults here
            // affects a caller only after that caller is recompiled.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ServiceWatchData, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchData)}"),
                    new { from, to, followUpThreshold, oldTicketAgeDays }
                )
            );
            // A failure to build the summary throws here. No partial ServiceWatchData is returned.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Defaults and body members match the blocking form, so both send the same four members
        /// under the same names.
        /// </summary>
        public async Task<ServiceWatchData> GetServiceWatchDataAsync(DateTime from, DateTime to, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            var result = await SendPostRequestAsync<ServiceWatchData, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchData)}"),
                new { from, to, followUpThreshold, oldTicketAgeDays }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetServiceWatchMissedDetails
        public ServiceWatchTicketPaged GetServiceWatchMissedDetails(DateTime from, DateTime to, int page, int pageSize, string? owner = null, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            // The three Service Watch detail calls share this parameter list, these defaults and
            // the ServiceWatchTicketPaged reply. Each also posts from, to, followUpThreshold and
            // oldTicketAgeDays like GetServiceWatchData, plus page, pageSize and owner. Keeping
            // the same values across the summary and detail calls is up to the caller.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ServiceWatchTicketPaged, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchMissedDetails)}"),
                    new { from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// owner defaults to null and is still posted as a member with a null value.
        /// </summary>
        public async Task<ServiceWatchTicketPaged> GetServiceWatchMissedDetailsAsync(DateTime from, DateTime to, int page, int pageSize, string? owner = null, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            var result = await SendPostRequestAsync<ServiceWatchTicketPaged, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchMissedDetails)}"),
                new { from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetServiceWatchFollowUpsDetails
        public ServiceWatchTicketPaged GetServiceWatchFollowUpsDetails(DateTime from, DateTime to, int page, int pageSize, string? owner = null, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            // Only the nameof segment separates this method from the missed and old-ticket detail
            // calls. When copying one of them to make another, change the nameof in both forms, or
            // the request goes to the wrong endpoint.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ServiceWatchTicketPaged, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchFollowUpsDetails)}"),
                    new { from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same seven members as the blocking form.
        /// </summary>
        public async Task<ServiceWatchTicketPaged> GetServiceWatchFollowUpsDetailsAsync(DateTime from, DateTime to, int page, int pageSize, string? owner = null, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            var result = await SendPostRequestAsync<ServiceWatchTicketPaged, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchFollowUpsDetails)}"),
                new { from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetServiceWatchOldTicketsDetails
        public ServiceWatchTicketPaged GetServiceWatchOldTicketsDetails(DateTime from, DateTime to, int page, int pageSize, string? owner = null, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            // oldTicketAgeDays is posted here as in the other detail calls. With the default, the
            // body carries 14 even when the caller passes nothing.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ServiceWatchTicketPaged, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchOldTicketsDetails)}"),
                    new { from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Route segment is GetServiceWatchOldTicketsDetails in both forms.
        /// </summary>
        public async Task<ServiceWatchTicketPaged> GetServiceWatchOldTicketsDetailsAsync(DateTime from, DateTime to, int page, int pageSize, string? owner = null, int followUpThreshold = 3, int oldTicketAgeDays = 14)
        {
            var result = await SendPostRequestAsync<ServiceWatchTicketPaged, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServiceWatchOldTicketsDetails)}"),
                new { from, to, page, pageSize, owner, followUpThreshold, oldTicketAgeDays }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSlaValuesByUserId
        public IDictionary<ConnectWiseApiSlaScores, string> GetSlaValuesByUserId(int userId)
        {
            // The reply shape matches GetSlaValues. Here the body is the bare userId instead of an
            // empty object.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IDictionary<ConnectWiseApiSlaScores, string>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSlaValuesByUserId)}"),
                    userId
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same bare userId.
        /// </summary>
        public async Task<IDictionary<ConnectWiseApiSlaScores, string>> GetSlaValuesByUserIdAsync(int userId)
        {
            var result = await SendPostRequestAsync<IDictionary<ConnectWiseApiSlaScores, string>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSlaValuesByUserId)}"),
                userId
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSystemMembersIncludedInEmployeeReport
        public IEnumerable<ConnectWiseSystemMember> GetSystemMembersIncludedInEmployeeReport()
        {
            // Takes no filter and posts an empty object. Which members are included is decided
            // entirely on the server.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<ConnectWiseSystemMember>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMembersIncludedInEmployeeReport)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Same route and empty body as the blocking form.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersIncludedInEmployeeReportAsync()
        {
            var result = await SendPostRequestAsync<IEnumerable<ConnectWiseSystemMember>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMembersIncludedInEmployeeReport)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSystemMemberByExchangeAccountId
        public ConnectWiseSystemMember GetSystemMemberByExchangeAccountId(int exchangeAccountId)
        {
            // exchangeAccountId is posted as a bare integer. A single ConnectWiseSystemMember
            // comes back.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseSystemMember, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMemberByExchangeAccountId)}"),
                    exchangeAccountId
                )
            );
            // Only IsSuccess is checked. A successful reply whose Data is null returns null rather
            // than throwing, so callers should check before dereferencing.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the bare exchangeAccountId.
        /// </summary>
        public async Task<ConnectWiseSystemMember> GetSystemMemberByExchangeAccountIdAsync(int exchangeAccountId)
        {
            var result = await SendPostRequestAsync<ConnectWiseSystemMember, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMemberByExchangeAccountId)}"),
                exchangeAccountId
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetMergedChildTicketsIds
        public IList<int> GetMergedChildTicketsIds(int ticketId)
        {
            // ticketId is the bare body. The reply is read as IList<int>, giving callers an
            // indexable list of ids.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IList<int>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetMergedChildTicketsIds)}"),
                    ticketId
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Same route as the blocking form.
        /// </summary>
        public async Task<IList<int>> GetMergedChildTicketsIdsAsync(int ticketId)
        {
            var result = await SendPostRequestAsync<IList<int>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetMergedChildTicketsIds)}"),
                ticketId
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSystemMembersWithTicketDetails
        public IEnumerable<ConnectWiseSystemMember> GetSystemMembersWithTicketDetails(DateTime? dateFrom, DateTime? dateTo, string? owner = null)
        {
            // dateFrom and dateTo are nullable but have no defaults, so callers must pass them,
            // possibly as null. Only owner is optional. The body has members dateFrom, dateTo and
            // owner.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<ConnectWiseSystemMember>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMembersWithTicketDetails)}"),
                    new { dateFrom, dateTo, owner }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; owner defaults to null here too.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseSystemMember>> GetSystemMembersWithTicketDetailsAsync(DateTime? dateFrom, DateTime? dateTo, string? owner = null)
        {
            var result = await SendPostRequestAsync<IEnumerable<ConnectWiseSystemMember>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMembersWithTicketDetails)}"),
                new { dateFrom, dateTo, owner }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSystemMembersWithCheckInDetails
        public IEnumerable<ConnectWiseSystemMemberWithCheckInDetails> GetSystemMembersWithCheckInDetails(DateTime? dateFrom, DateTime? dateTo)
        {
            // Posts only the two nullable dates. The reply type,
            // ConnectWiseSystemMemberWithCheckInDetails, differs from the plain member type used
            // by the neighbouring member queries.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<ConnectWiseSystemMemberWithCheckInDetails>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMembersWithCheckInDetails)}"),
                    new { dateFrom, dateTo }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same dateFrom and dateTo members.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseSystemMemberWithCheckInDetails>> GetSystemMembersWithCheckInDetailsAsync(DateTime? dateFrom, DateTime? dateTo)
        {
            var result = await SendPostRequestAsync<IEnumerable<ConnectWiseSystemMemberWithCheckInDetails>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSystemMembersWithCheckInDetails)}"),
                new { dateFrom, dateTo }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetAllSystemMembersLight
        public IEnumerable<ConnectWiseSystemMember> GetAllSystemMembersLight()
        {
            // Same reply type and empty body as GetSystemMembersIncludedInEmployeeReport. Only the
            // route segment tells the two calls apart.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<ConnectWiseSystemMember>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetAllSystemMembersLight)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetAllSystemMembersLight.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseSystemMember>> GetAllSystemMembersLightAsync()
        {
            var result = await SendPostRequestAsync<IEnumerable<ConnectWiseSystemMember>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetAllSystemMembersLight)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetBoardStatusesDetailed
        public ConnectWiseApiBoardStatus[] GetBoardStatusesDetailed(int boardId)
        {
            // boardId is posted bare. The reply is read as an array, ConnectWiseApiBoardStatus[],
            // rather than as an IEnumerable like the board list.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiBoardStatus[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetBoardStatusesDetailed)}"),
                    boardId
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same bare boardId.
        /// </summary>
        public async Task<ConnectWiseApiBoardStatus[]> GetBoardStatusesDetailedAsync(int boardId)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiBoardStatus[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetBoardStatusesDetailed)}"),
                boardId
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetServicePriorities
        public ConnectWiseApiServicePriority[] GetServicePriorities()
        {
            // No input; an empty object is posted, and the priorities come back as an array.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiServicePriority[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServicePriorities)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Same route and body as GetServicePriorities.
        /// </summary>
        public async Task<ConnectWiseApiServicePriority[]> GetServicePrioritiesAsync()
        {
            var result = await SendPostRequestAsync<ConnectWiseApiServicePriority[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetServicePriorities)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetBoards
        public IEnumerable<ConnectWiseBoard> GetBoards()
        {
            // Posts an empty object and returns the board sequence exactly as Data holds it.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<ConnectWiseBoard>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetBoards)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetBoards.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseBoard>> GetBoardsAsync()
        {
            var result = await SendPostRequestAsync<IEnumerable<ConnectWiseBoard>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetBoards)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCompanies
        public IEnumerable<ConnectWiseCompanyReference> GetCompanies()
        {
            // Posts an empty object. Company references come back as a sequence with no filtering
            // on this side.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<ConnectWiseCompanyReference>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCompanies)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetCompanies.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseCompanyReference>> GetCompaniesAsync()
        {
            var result = await SendPostRequestAsync<IEnumerable<ConnectWiseCompanyReference>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCompanies)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSmileBackData
        public ConnectWiseSmileBackData GetSmileBackData(DateTime startDate, DateTime endDate, string? company = null)
        {
            // startDate, endDate and the optional company become the body members. company
            // defaults to null, and that null is still sent.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseSmileBackData, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSmileBackData)}"),
                    new { startDate, endDate, company }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; its defaults are the same, so company is null when omitted.
        /// </summary>
        public async Task<ConnectWiseSmileBackData> GetSmileBackDataAsync(DateTime startDate, DateTime endDate, string? company = null)
        {
            var result = await SendPostRequestAsync<ConnectWiseSmileBackData, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSmileBackData)}"),
                new { startDate, endDate, company }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSmileBackDataByUserId
        public ConnectWiseSmileBackData GetSmileBackDataByUserId(int userId, DateTime startDate, DateTime endDate)
        {
            // userId is wrapped in the object here, alongside the dates, unlike the score lookups
            // that post it bare. The body has members userId, startDate and endDate.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseSmileBackData, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSmileBackDataByUserId)}"),
                    new { userId, startDate, endDate }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it sends the same three members.
        /// </summary>
        public async Task<ConnectWiseSmileBackData> GetSmileBackDataByUserIdAsync(int userId, DateTime startDate, DateTime endDate)
        {
            var result = await SendPostRequestAsync<ConnectWiseSmileBackData, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSmileBackDataByUserId)}"),
                new { userId, startDate, endDate }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // IsSmileBackIntegrationEnabled
        public bool IsSmileBackIntegrationEnabled()
        {
            // Boolean check with an empty body. As with the ConnectWise flag, a failed request
            // throws instead of returning false.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(IsSmileBackIntegrationEnabled)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Route uses nameof(IsSmileBackIntegrationEnabled), so there is no Async suffix.
        /// </summary>
        public async Task<bool> IsSmileBackIntegrationEnabledAsync()
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(IsSmileBackIntegrationEnabled)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // ExportSLADetailsToExcel
        public byte[] ExportSLADetailsToExcel(DateTime? dateFrom, DateTime? dateTo, string? owner, string type)
        {
            // The reply is read as a byte array and handed back unchanged. Nothing here writes a
            // file or looks inside the bytes. The filters mirror GetSlaTicketDetails, without
            // paging or ticketIds.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(ExportSLADetailsToExcel)}"),
                    new { dateFrom, dateTo, owner, type }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same dateFrom, dateTo, owner and type members.
        /// </summary>
        public async Task<byte[]> ExportSLADetailsToExcelAsync(DateTime? dateFrom, DateTime? dateTo, string? owner, string type)
        {
            var result = await SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(ExportSLADetailsToExcel)}"),
                new { dateFrom, dateTo, owner, type }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetOpportunitiesTemplate
        public byte[] GetOpportunitiesTemplate()
        {
            // No input is needed. The template comes back as raw bytes for the caller to save or
            // stream.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetOpportunitiesTemplate)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetOpportunitiesTemplate.
        /// </summary>
        public async Task<byte[]> GetOpportunitiesTemplateAsync()
        {
            var result = await SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetOpportunitiesTemplate)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // SetOpportunitiesExcelReport
        public bool SetOpportunitiesExcelReport(byte[] excelReport)
        {
            // The byte array is posted bare as the whole body. How the bytes are encoded for
            // transport is up to the base class's SendPostRequestAsync.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(SetOpportunitiesExcelReport)}"),
                    excelReport
                )
            );
            // A successful request can still carry false in Data, and that false is returned. Only
            // a failed request throws.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; the same byte array goes out as the bare body.
        /// </summary>
        public async Task<bool> SetOpportunitiesExcelReportAsync(byte[] excelReport)
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(SetOpportunitiesExcelReport)}"),
                excelReport
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetDailySchedulesAsync
        public IEnumerable<CwScheduleEntry> GetDailySchedulesAsync(string user, DateTime day)
        {
            // This is the blocking form: it runs through RunSync and returns the entries directly.
            // Its route is the literal name GetDailySchedulesAsync. CwScheduleEntry here is the
            // Api type named by the alias at the top of the file.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<CwScheduleEntry>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetDailySchedulesAsync)}"),
                    new { user, day }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// The awaitable form. It builds its route from nameof(GetDailySchedulesAsync), so both
        /// forms post user and day to the same path.
        /// </summary>
        public async Task<IEnumerable<CwScheduleEntry>> GetDailySchedulesAsyncAsync(string user, DateTime day)
        {
            var result = await SendPostRequestAsync<IEnumerable<CwScheduleEntry>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetDailySchedulesAsync)}"),
                new { user, day }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSchedules
        public IEnumerable<CwScheduleEntry> GetSchedules(string user, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            // Takes DateTimeOffset rather than DateTime, so each bound carries its own offset into
            // the body. The members are user, startDate and endDate.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<CwScheduleEntry>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSchedules)}"),
                    new { user, startDate, endDate }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same three DateTimeOffset-bearing members.
        /// </summary>
        public async Task<IEnumerable<CwScheduleEntry>> GetSchedulesAsync(string user, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var result = await SendPostRequestAsync<IEnumerable<CwScheduleEntry>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSchedules)}"),
                new { user, startDate, endDate }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetNextFreeSchedule
        public CwScheduleEntry GetNextFreeSchedule(string user)
        {
            // user is posted as a bare string, and a single CwScheduleEntry comes back. A null
            // Data on success is returned unchanged.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<CwScheduleEntry, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetNextFreeSchedule)}"),
                    user
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same bare user string.
        /// </summary>
        public async Task<CwScheduleEntry> GetNextFreeScheduleAsync(string user)
        {
            var result = await SendPostRequestAsync<CwScheduleEntry, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetNextFreeSchedule)}"),
                user
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetNextFreeScheduleIntervals
        public IEnumerable<CwScheduleEntry> GetNextFreeScheduleIntervals(string user)
        {
            // Same bare user body as GetNextFreeSchedule, but the reply is read as a sequence of
            // entries instead of one.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<IEnumerable<CwScheduleEntry>, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetNextFreeScheduleIntervals)}"),
                    user
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetNextFreeScheduleIntervals.
        /// </summary>
        public async Task<IEnumerable<CwScheduleEntry>> GetNextFreeScheduleIntervalsAsync(string user)
        {
            var result = await SendPostRequestAsync<IEnumerable<CwScheduleEntry>, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetNextFreeScheduleIntervals)}"),
                user
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // FilterNotAvailableMembers
        public MemberAvailabilityResult FilterNotAvailableMembers(IEnumerable<string> availableMemberIds, DateTime checkDateTime, bool checkCalendarConflicts = true)
        {
            // checkCalendarConflicts defaults to true, so FilterNotAvailableMembers(ids, t) posts
            // checkCalendarConflicts = true. availableMemberIds is placed in the body as the
            // caller's own IEnumerable object; no list is built from it here.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<MemberAvailabilityResult, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(FilterNotAvailableMembers)}"),
                    new { availableMemberIds, checkDateTime, checkCalendarConflicts }
                )
            );
            // The MemberAvailabilityResult is returned whole. A failed request throws rather than
            // returning an empty availability result.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; the same default of true applies.
        /// </summary>
        public async Task<MemberAvailabilityResult> FilterNotAvailableMembersAsync(IEnumerable<string> availableMemberIds, DateTime checkDateTime, bool checkCalendarConflicts = true)
        {
            var result = await SendPostRequestAsync<MemberAvailabilityResult, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(FilterNotAvailableMembers)}"),
                new { availableMemberIds, checkDateTime, checkCalendarConflicts }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSentimentWidgetData
        public SentimentWidgetData GetSentimentWidgetData(DateTime dateFrom, DateTime dateTo, string? company = null)
        {
            // dateFrom, dateTo and the optional company make up the body. When omitted, company is
            // sent as null.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<SentimentWidgetData, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSentimentWidgetData)}"),
                    new { dateFrom, dateTo, company }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same three members.
        /// </summary>
        public async Task<SentimentWidgetData> GetSentimentWidgetDataAsync(DateTime dateFrom, DateTime dateTo, string? company = null)
        {
            var result = await SendPostRequestAsync<SentimentWidgetData, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSentimentWidgetData)}"),
                new { dateFrom, dateTo, company }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetSentimentWidgetDataByUserId
        public SentimentWidgetData GetSentimentWidgetDataByUserId(int userId, DateTime dateFrom, DateTime dateTo)
        {
            // Per-user variant. userId is a member of the object, next to the two dates, not a
            // bare body.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<SentimentWidgetData, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSentimentWidgetDataByUserId)}"),
                    new { userId, dateFrom, dateTo }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetSentimentWidgetDataByUserId.
        /// </summary>
        public async Task<SentimentWidgetData> GetSentimentWidgetDataByUserIdAsync(int userId, DateTime dateFrom, DateTime dateTo)
        {
            var result = await SendPostRequestAsync<SentimentWidgetData, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetSentimentWidgetDataByUserId)}"),
                new { userId, dateFrom, dateTo }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // ExportNegativeSentimentTicketsToExcel
        public byte[] ExportNegativeSentimentTicketsToExcel(DateTime dateFrom, DateTime dateTo, string? company = null)
        {
            // Same filters as GetSentimentWidgetData, but the reply is raw bytes, returned exactly
            // as Data holds them.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<byte[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(ExportNegativeSentimentTicketsToExcel)}"),
                    new { dateFrom, dateTo, company }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same dateFrom, dateTo and company members.
        /// </summary>
        public async Task<byte[]> ExportNegativeSentimentTicketsToExcelAsync(DateTime dateFrom, DateTime dateTo, string? company = null)
        {
            var result = await SendPostRequestAsync<byte[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(ExportNegativeSentimentTicketsToExcel)}"),
                new { dateFrom, dateTo, company }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerCompanyForOrg
        public CustomerCwCompanyRef GetCustomerCompanyForOrg(int orgItemId)
        {
            // orgItemId is posted bare. The reply is a CustomerCwCompanyRef, and a null Data on
            // success is passed through.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<CustomerCwCompanyRef, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerCompanyForOrg)}"),
                    orgItemId
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same bare orgItemId.
        /// </summary>
        public async Task<CustomerCwCompanyRef> GetCustomerCompanyForOrgAsync(int orgItemId)
        {
            var result = await SendPostRequestAsync<CustomerCwCompanyRef, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerCompanyForOrg)}"),
                orgItemId
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // FindCustomerContactIdByEmails
        public int? FindCustomerContactIdByEmails(string companyIdentifier, string[] emails)
        {
            // companyIdentifier and the emails array are both members of the body. The reply type
            // is int?, so a successful call can return null.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int?, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(FindCustomerContactIdByEmails)}"),
                    new { companyIdentifier, emails }
                )
            );
            // Callers must tell a null id, which comes from a successful reply, apart from a
            // thrown exception, which means the request failed.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it returns the same nullable id.
        /// </summary>
        public async Task<int?> FindCustomerContactIdByEmailsAsync(string companyIdentifier, string[] emails)
        {
            var result = await SendPostRequestAsync<int?, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(FindCustomerContactIdByEmails)}"),
                new { companyIdentifier, emails }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerTickets
        public ConnectWiseApiTicket[] GetCustomerTickets(int companyId, int contactId)
        {
            // companyId and contactId are both members of the body. The tickets come back as an
            // array.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiTicket[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTickets)}"),
                    new { companyId, contactId }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetCustomerTickets.
        /// </summary>
        public async Task<ConnectWiseApiTicket[]> GetCustomerTicketsAsync(int companyId, int contactId)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiTicket[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTickets)}"),
                new { companyId, contactId }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerTicketsPaged
        public ConnectWiseApiTicketsPage GetCustomerTicketsPaged(int companyId, int contactId, string bucket, string? search, int page, int pageSize)
        {
            // The body carries bucket, search, page and pageSize alongside the two ids. search is
            // nullable and has no default, so it must still be passed, possibly as null.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiTicketsPage, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketsPaged)}"),
                    new { companyId, contactId, bucket, search, page, pageSize }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same six members.
        /// </summary>
        public async Task<ConnectWiseApiTicketsPage> GetCustomerTicketsPagedAsync(int companyId, int contactId, string bucket, string? search, int page, int pageSize)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiTicketsPage, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketsPaged)}"),
                new { companyId, contactId, bucket, search, page, pageSize }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerTicketsCount
        public int GetCustomerTicketsCount(int companyId, int contactId, string bucket, string? search)
        {
            // Takes the same filters as GetCustomerTicketsPaged minus page and pageSize. For
            // example, a count of 53 with pageSize 20 would need three pages, since 53 divided by
            // 20 rounded up is 3.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketsCount)}"),
                    new { companyId, contactId, bucket, search }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it returns the plain int count.
        /// </summary>
        public async Task<int> GetCustomerTicketsCountAsync(int companyId, int contactId, string bucket, string? search)
        {
            var result = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketsCount)}"),
                new { companyId, contactId, bucket, search }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerTicketTaxonomy
        public ConnectWiseApiCustomerTicketTaxonomy GetCustomerTicketTaxonomy()
        {
            // No input; an empty object is posted, and the taxonomy comes back as one object.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiCustomerTicketTaxonomy, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketTaxonomy)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetCustomerTicketTaxonomy.
        /// </summary>
        public async Task<ConnectWiseApiCustomerTicketTaxonomy> GetCustomerTicketTaxonomyAsync()
        {
            var result = await SendPostRequestAsync<ConnectWiseApiCustomerTicketTaxonomy, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketTaxonomy)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerUpcomingSchedules
        public ConnectWiseApiUpcomingSchedule[] GetCustomerUpcomingSchedules(int companyId, int contactId, int take)
        {
            // take is a member of the body with companyId and contactId. No bound is checked here,
            // so zero or negative values reach the server unchanged.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiUpcomingSchedule[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerUpcomingSchedules)}"),
                    new { companyId, contactId, take }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same three members.
        /// </summary>
        public async Task<ConnectWiseApiUpcomingSchedule[]> GetCustomerUpcomingSchedulesAsync(int companyId, int contactId, int take)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiUpcomingSchedule[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerUpcomingSchedules)}"),
                new { companyId, contactId, take }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerTicket
        public ConnectWiseApiCustomerTicket GetCustomerTicket(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            // Posts companyIdentifier and contactEmail alongside the numeric ids. This five-member
            // set recurs in the ticket actions below, so a change to it usually has to be made in
            // each of them.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiCustomerTicket, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicket)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// contactEmail is nullable and has no default; callers pass it explicitly, null included.
        /// </summary>
        public async Task<ConnectWiseApiCustomerTicket> GetCustomerTicketAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiCustomerTicket, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicket)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerTicketsMetadata
        public ConnectWiseApiCustomerTicketsMetadata GetCustomerTicketsMetadata()
        {
            // No input; an empty object is posted. The metadata comes back as a single object.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiCustomerTicketsMetadata, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketsMetadata)}"),
                    new { }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetCustomerTicketsMetadata.
        /// </summary>
        public async Task<ConnectWiseApiCustomerTicketsMetadata> GetCustomerTicketsMetadataAsync()
        {
            var result = await SendPostRequestAsync<ConnectWiseApiCustomerTicketsMetadata, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketsMetadata)}"),
                new { }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // CreateCustomerTicket
        public int CreateCustomerTicket(int companyId, int contactId, string companyIdentifier, string? contactEmail, string summary, string description, string? board, CustomerTicketPriority priority)
        {
            // The reply is read as an int. priority is a CustomerTicketPriority value placed in
            // the body as is. board is nullable but has no default, so callers must still pass it.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(CreateCustomerTicket)}"),
                    new { companyId, contactId, companyIdentifier, contactEmail, summary, description, board, priority }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; all eight members are posted under the same names as in the blocking
        /// form.
        /// </summary>
        public async Task<int> CreateCustomerTicketAsync(int companyId, int contactId, string companyIdentifier, string? contactEmail, string summary, string description, string? board, CustomerTicketPriority priority)
        {
            var result = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(CreateCustomerTicket)}"),
                new { companyId, contactId, companyIdentifier, contactEmail, summary, description, board, priority }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // AddCustomerDiscussionNote
        public bool AddCustomerDiscussionNote(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, string body)
        {
            // The note text is the body member named body, sent with the usual five identifying
            // members.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(AddCustomerDiscussionNote)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail, body }
                )
            );
            // A false Data from a successful request is returned as false. Only a failed request
            // throws.
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of AddCustomerDiscussionNote.
        /// </summary>
        public async Task<bool> AddCustomerDiscussionNoteAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, string body)
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(AddCustomerDiscussionNote)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail, body }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // CloseCustomerTicket
        public bool CloseCustomerTicket(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            // Sends only the five identifying members. The bool result is passed back as the
            // server set it.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(CloseCustomerTicket)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of CloseCustomerTicket.
        /// </summary>
        public async Task<bool> CloseCustomerTicketAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(CloseCustomerTicket)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // ClearCustomerSchedule
        public bool ClearCustomerSchedule(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            // Same five-member body as CloseCustomerTicket. Only the route segment differs, so
            // copying between them needs the nameof changed.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(ClearCustomerSchedule)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of ClearCustomerSchedule.
        /// </summary>
        public async Task<bool> ClearCustomerScheduleAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(ClearCustomerSchedule)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // EscalateCustomerTicket
        public bool EscalateCustomerTicket(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, string reason, string urgency)
        {
            // reason and urgency are both free strings added to the five identifying members. No
            // checks or mappings are applied here.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<bool, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(EscalateCustomerTicket)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail, reason, urgency }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it posts the same seven members.
        /// </summary>
        public async Task<bool> EscalateCustomerTicketAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, string reason, string urgency)
        {
            var result = await SendPostRequestAsync<bool, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(EscalateCustomerTicket)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail, reason, urgency }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // GetCustomerTicketDocuments
        public ConnectWiseApiDocumentInfo[] GetCustomerTicketDocuments(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            // Five identifying members in, and an array of document descriptions out.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiDocumentInfo[], object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketDocuments)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form of GetCustomerTicketDocuments.
        /// </summary>
        public async Task<ConnectWiseApiDocumentInfo[]> GetCustomerTicketDocumentsAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiDocumentInfo[], object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(GetCustomerTicketDocuments)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // UploadCustomerTicketAttachment
        public int UploadCustomerTicketAttachment(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, byte[] data, string fileName, string contentType)
        {
            // The file bytes travel in the same body as the ids, fileName and contentType. The
            // whole attachment is held in memory and sent in one request. The reply is an int.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<int, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(UploadCustomerTicketAttachment)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail, data, fileName, contentType }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it sends the same eight members.
        /// </summary>
        public async Task<int> UploadCustomerTicketAttachmentAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, byte[] data, string fileName, string contentType)
        {
            var result = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(UploadCustomerTicketAttachment)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail, data, fileName, contentType }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        // DownloadCustomerTicketAttachment
        public ConnectWiseApiDocumentDownload DownloadCustomerTicketAttachment(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, int docId)
        {
            // docId joins the five identifying members. The reply is one
            // ConnectWiseApiDocumentDownload object, not a stream.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<ConnectWiseApiDocumentDownload, object>(
                    EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(DownloadCustomerTicketAttachment)}"),
                    new { ticketId, companyId, contactId, companyIdentifier, contactEmail, docId }
                )
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }

        /// <summary>
        /// Awaitable form; it uses the same DownloadCustomerTicketAttachment route and body.
        /// </summary>
        public async Task<ConnectWiseApiDocumentDownload> DownloadCustomerTicketAttachmentAsync(int ticketId, int companyId, int contactId, string companyIdentifier, string? contactEmail, int docId)
        {
            var result = await SendPostRequestAsync<ConnectWiseApiDocumentDownload, object>(
                EnviromentHelper.GetUri($"{nameof(esConnectWise)}/{nameof(DownloadCustomerTicketAttachment)}"),
                new { ticketId, companyId, contactId, companyIdentifier, contactEmail, docId }
            );
            if (!result.IsSuccess)
                throw result.GetException();
            return result.Data;
        }
    }
}
