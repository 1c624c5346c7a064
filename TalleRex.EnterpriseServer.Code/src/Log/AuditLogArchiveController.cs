/*
 * Serves the archived audit log by forwarding each public call to the injected data provider, with
 * a little shaping of the input on the way. Date filters are normalised before both the paged
 * query and the delete: the start loses its seconds and the end moves to 23:59:59 of its day. The
 * free-text sort key is mapped through a fixed table to a column expression before it reaches the
 * provider. The security context supplies the current user for the paged query and decides the
 * user filter for the item list. The delete instead takes its acting user id as an argument.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Code.Data;

namespace TalleRex.EnterpriseServer.Code.Log
{
    public class AuditLogArchiveController : IAuditLogArchiveController
    {
        /// <summary>
        /// User is read from this context on each call rather than copied in the constructor.
        /// </summary>
        private readonly Common.SecurityContext _securityContext;
        private readonly TalleRex.EnterpriseServer.Code.Data.IDataProvider _dataProvider;

        public AuditLogArchiveController(Common.SecurityContext securityContext, IDataProvider dataProvider)
        {
            _securityContext = securityContext;
            _dataProvider = dataProvider;
        }

        /// <summary>
        /// The current user's id goes ahead of the userId filter; both reach the provider
        /// unchanged, as do the paging values startRow and maximumRows.
        /// </summary>
        public DataSet GetAuditLogRecordsPaged(
            int userId, int packageId, int itemId, string itemName,
            DateTime startDate, DateTime endDate, string sourceName, string taskName,
            int customerId, int customerOrganizationId, string sortColumn,
            int startRow, int maximumRows,
            bool isInformation, bool isWarning, bool isError, bool withExecutionLog)
        {
            // Built first, so a blank or unknown sort key has already become "L.StartDate DESC"
            // before the query runs.
            var orderBy = BuildSafeOrderBy(sortColumn);

            return _dataProvider.GetAuditLogArchiveRecordsPaged(
                _securityContext.User.UserId, userId, packageId, itemId, itemName,
                 GetStartDate(startDate), GetEndDate(endDate),
                 sourceName, taskName, customerId, customerOrganizationId,
                orderBy, startRow, maximumRows,
                isInformation, isWarning, isError, withExecutionLog);
        }

        public DataSet GetAuditLogSources()
        {
            return _dataProvider.GetAuditLogArchiveSources();
        }

        public DataSet GetAuditLogTasksWithSource(string sourceName)
        {
            return _dataProvider.GetAuditLogArchiveTasksWithSource(sourceName);
        }

        public DataSet GetAuditLogItems(string sourceName, string taskName)
        {
            // Administrators get 0. For anyone else, an EffectiveUserId of 0 is sent as -1 and any
            // other value is sent as itself, so 57 stays 57.
            var apiEffectiveUserId = _securityContext.User.IsInRole("Administrator") ?
                0 : _securityContext.User.EffectiveUserId == 0 ? -1 : _securityContext.User.EffectiveUserId;
            return _dataProvider.GetAuditLogArchiveItems(sourceName, taskName, apiEffectiveUserId);
        }

        public DataSet GetAuditLogCustomers(int userId)
        {
            return _dataProvider.GetAuditLogCustomers(userId);
        }
        public DataSet GetAuditLogCustomerOrganizations(int userId)
        {
            return _dataProvider.GetAuditLogCustomerOrganizations(userId);
        }
        
        public LogRecordArchive GetAuditLogRecord(string recordId)
        {
            // The provider returns a data reader, and ObjectUtils maps it onto a new
            // LogRecordArchive.
            return TalleRex.EnterpriseServer.Code.Common.ObjectUtils.FillObjectFromDataReader<LogRecordArchive>(_dataProvider.GetAuditLogArchiveRecord(recordId));
        }
        
        /// <summary>
        /// Unlike the paged query, the acting user id comes from the caller. The timeout defaults
        /// to 0 and is passed through untouched.
        /// </summary>
        public int DeleteAuditLogRecords(
            int securityContextUserId, int userId, int itemId, string itemName,
            DateTime startDate, DateTime endDate, int severityId,
            string sourceName, string taskName, int timeout = 0)
        {
            return _dataProvider.DeleteAuditLogArchiveRecords(
                securityContextUserId, userId, itemId, itemName,
                 GetStartDate(startDate), GetEndDate(endDate),
                 severityId, sourceName, taskName, timeout);
        }

        private static DateTime GetStartDate(DateTime d)
        {
            // Keeps the minute but drops seconds and fractions, so 10:42:37.5 becomes 10:42:00.
            // The result's Kind is Unspecified because no kind is passed.
            return new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, 0);
        }

        private static DateTime GetEndDate(DateTime d)
        {
            // Ignores the time of d and keeps only its day, so 08:15 becomes 23:59:59 of the same
            // day.
            return new DateTime(d.Year, d.Month, d.Day, 23, 59, 59);
        }

        /// <summary>
        /// The lookup is case-insensitive. Severity and SeverityID both give L.SeverityId, while
        /// UsernameCustomerOrganization comes out without the L. prefix.
        /// </summary>
        private static string BuildSafeOrderBy(string sortColumn)
        {
            // whitelist of allowed columns
            var allowed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "UsernameCustomerOrganization", "UsernameCustomerOrganization" },
                { "Severity", "L.SeverityId" },
                { "SeverityID", "L.SeverityId" },
                { "StartDate", "L.StartDate" },
                { "FinishDate", "L.FinishDate" },
                { "SourceName", "L.SourceName" },
                { "TaskName", "L.TaskName" },
                { "ItemName", "L.ItemName" },
                { "UserName", "L.UserName" }
            };

            if (string.IsNullOrWhiteSpace(sortColumn))
                return "L.StartDate DESC"; // default

            // Only a trailing " DESC" counts. "TaskName ASC" and "TaskName DESC " (with a trailing
            // space) both fail the lookup below and fall back to the default.
            var isDesc = sortColumn.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase);
            // [..^5] strips the five characters " DESC", so "itemname desc" becomes "itemname",
            // maps to L.ItemName and is returned as "L.ItemName DESC".
            var column = isDesc ? sortColumn[..^5].Trim() : sortColumn.Trim();

            // The returned string is therefore always a table value, optionally followed by "
            // DESC", or else the default.
            if (!allowed.TryGetValue(column, out var mapped))
                return "L.StartDate DESC";

            return isDesc ? $"{mapped} DESC" : mapped;
        }
    }
}
