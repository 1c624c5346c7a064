/*
 * Holds the ConnectWise operations for imported spreadsheet reports, email security alerts, DKIM
 * signature records, ticket templates and organization locations. Spreadsheet rows arrive as lists
 * of strings: the first row is checked as a header, and each later row is mapped by fixed column
 * position into report items. The opportunities report is then pushed through the ConnectWise API
 * client. Alert, DKIM and location records go through EsMapper into entities and are stored with a
 * fresh database context per call. Most methods open a task-manager task, log their parameters,
 * and on failure log the exception and rethrow it.
 */
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ConnectWise.Db;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.CompanyTeamReport;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models.OpportunitiesReport;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;


namespace TalleRex.EnterpriseServer.Code.ConnectWise
{
    public partial class ConnectWiseController : IConnectWiseController
    {
        /// <summary>
        /// Builds a company-teams report from sheet rows by column position. It returns an empty
        /// report when only a header or nothing is present, and throws unless the header has
        /// exactly 13 cells.
        /// </summary>
        private CompanyTeamsReport GetReportFromRows(List<List<string>> rows)
        {
            _taskManager.Write($"Rows = {rows.Count}");

            var report = new CompanyTeamsReport();

            if (rows.Count <= 1)
            {
                _taskManager.WriteWarning("Report is empty (only header)");
                return report;
            }

            var headers = rows[0];

            _taskManager.Write($"Headers - {string.Join(", ", headers)}. Count = {headers.Count}");
            if (headers.Count != 13)
                throw new InvalidOperationException("headers.Count != 12");
            
            // The header text of columns 4 to 7 becomes the role names. The same text is reused
            // below as keys in each item's TeamMembers dictionary, so two identical role headers
            // would make the dictionary initializer throw.
            report.TeamRoles =
            [
                headers[4],
                headers[5],
                headers[6],
                headers[7],
            ];
            // 0: Identifier
            // 1: Name
            // 2: Status
            // 3: Last Invoice
            // 4-7: Team Roles
            // 8-9: Primary Contact Name, Primary Contact phone
            // 10-12: Primary Contact email, Customer Type, Market

            foreach (var row in rows)
            {
                // Only the header list instance itself is skipped, by reference. Every other row
                // is treated as data, even if its text matches the header.
                if (ReferenceEquals(row, headers))
                    continue;

                // Rows shorter than the header are dropped silently rather than padded. For
                // example, a 12-cell row never reaches the item mapping, so the indexes up to 12
                // below cannot go out of range. Column 3 (Last Invoice) is read past and not
                // stored.
                if (row.Count >= headers.Count)
                {
                    var teamMembers = new Dictionary<string, string>
                    {
                        { headers[4], row[4] },
                        { headers[5], row[5] },
                        { headers[6], row[6] },
                        { headers[7], row[7] }
                    };

                    var item = new CompanyTeamsItem
                    {
                        Identifier = row[0],
                        Name = row[1],
                        Status = row[2],
                        TeamMembers = teamMembers,
                        PrimaryName = row[8],
                        Phone = row[9],
                        Email = row[10],
                        CustomerType = row[11],
                        Market = row[12]
                    };

                    report.Items.Add(item);
                }
            }

            return report;
        }

        /// <summary>
        /// Parses the sheet rows into opportunity records and sends them through the API client,
        /// returning the client's boolean result. The task opened here stays open until the method
        /// returns, including across the await.
        /// </summary>
        public async Task<bool> SetOpportunitiesReport(List<List<string>> rows)
        {
            using var task = _taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.SET_OPPORTUNITIES_REPORT);

            try
            {
                // Parsing happens inside the try, so a header-count or date-format exception is
                // logged under this task before being rethrown.
                var report = GetReportOpportunitiesFromRows(rows);

                return await GetConnectWiseApiClient().SetOpportunities(report);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "SetOpportunitiesReport error");
                // The bare throw rethrows the original exception with its stack trace after
                // logging.
                throw;
            }
        }

        /// <summary>
        /// Maps opportunity rows by position and returns an empty list for a header-only sheet. The
        /// header must have exactly 10 cells.
        /// </summary>
        private List<OpportunitiesReport> GetReportOpportunitiesFromRows(List<List<string>> rows)
        {
            _taskManager.Write($"Rows = {rows.Count}");

            var report = new List<OpportunitiesReport>();

            if (rows.Count <= 1)
            {
                _taskManager.WriteWarning("Report is empty (only header)");
                return report;
            }

            var headers = rows[0];

            _taskManager.Write($"Headers - {string.Join(", ", headers)}. Count = {headers.Count}");
            if (headers.Count != 10)
                throw new InvalidOperationException("headers.Count != 7");
            
            foreach (var row in rows)
            {
                // Data rows are not length-checked. Cells 0 to 7 are indexed directly, so a row
                // with fewer than 8 cells throws ArgumentOutOfRangeException.
                if (ReferenceEquals(row, headers))
                    continue;

                    // Only the trailing Type (8) and Probability (9) cells are optional: they
                    // become null when the row stops early. A row ending after cell 8 keeps Type
                    // and gets a null Probability.
                    report.Add(new OpportunitiesReport()
                    {
                        Company = row[0],
                        Name = row[1],
                        Notes = row[2],
                        PrimarySalesRep = row[3],
                        Source = row[4],
                        Status = row[5],
                        Stage = row[6],
                        CloseDate = ParseExcelDate(row[7]),

                        Type = row.Count > 8 ? row[8] : null,
                        Probability = row.Count > 9 ? row[9] : null

                    });
            }

            return report;
        }

        // Helper method to parse Excel dates
        private DateTime ParseExcelDate(string cellValue)
        {
            // MinValue marks a missing close date instead of throwing, so empty cells do not stop
            // the whole import.
            if (string.IsNullOrWhiteSpace(cellValue))
                return DateTime.MinValue;

            // Check if it's an Excel serial number
            if (double.TryParse(cellValue, out var excelDate))
            {
                // FromOADate throws ArgumentException for serials outside the range it supports.
                // That exception is not turned into a FormatException.
                return DateTime.FromOADate(excelDate);
            }

            // Otherwise parse as date string
            if (DateTime.TryParse(cellValue, out var dateValue))
            {
                return dateValue;
            }

            throw new FormatException($"Invalid date value: {cellValue}");
        }

        // Email Security Alerts

        public int AddConnectWiseEmailSecurityAlert(ConnectWiseEmailSecurityAlert connectWiseEmailSecurityAlert)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.ADD_EMAIL_SECURITY_ALERT))
            {
                // The alert's ItemId is logged under the name OrgId, the same label the other
                // methods here use for the item id.
                _taskManager.WriteParameter("OrgId", connectWiseEmailSecurityAlert.ItemId);
                _taskManager.WriteParameter(nameof(connectWiseEmailSecurityAlert.EmailSecurityAlertId), connectWiseEmailSecurityAlert.EmailSecurityAlertId);

                try
                {
                    var connectWiseEmailSecurityAlertEntity = EsMapper.ToConnectWiseEmailSecurityAlertEntity(connectWiseEmailSecurityAlert);

                    using var db = _dbContextFactory.Create();
                    db.Add(connectWiseEmailSecurityAlertEntity);
                    db.SaveChanges();

                    return connectWiseEmailSecurityAlertEntity.Id;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Overwrites an existing alert row. Update attaches the mapped entity as modified, so
        /// every mapped column is written from the passed object, and its Id must match a stored
        /// row.
        /// </summary>
        public void UpdateConnectWiseEmailSecurityAlert(ConnectWiseEmailSecurityAlert connectWiseEmailSecurityAlert)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.UPDATE_EMAIL_SECURITY_ALERT))
            {
                _taskManager.WriteParameter("OrgId", connectWiseEmailSecurityAlert.ItemId);
                _taskManager.WriteParameter(nameof(connectWiseEmailSecurityAlert.Id), connectWiseEmailSecurityAlert.Id);

                try
                {
                    var connectWiseEmailSecurityAlertEntity = EsMapper.ToConnectWiseEmailSecurityAlertEntity(connectWiseEmailSecurityAlert);

                    using var db = _dbContextFactory.Create();
                    db.Update(connectWiseEmailSecurityAlertEntity);
                    db.SaveChanges();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns an organization's alerts. A null isTicketClosed means no filter on ticket state,
        /// while true or false selects only closed or only open tickets.
        /// </summary>
        public IEnumerable<ConnectWiseEmailSecurityAlert> GetConnectWiseEmailSecurityAlerts(int itemId, bool? isTicketClosed)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.GET_EMAIL_SECURITY_ALERTS))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                // A null flag is logged as an empty string. The invariant culture keeps the value
                // as True or False whatever the server locale.
                _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);

                try
                {
                    using var db = _dbContextFactory.Create();
                    // ToList runs the query before the using block ends. Returning the bare query
                    // would leave it bound to a context that is already disposed when the caller
                    // enumerates it.
                    return db.ConnectWiseEmailSecurityAlert
                        .Where(o => o.ItemId == itemId && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                        .Select(item => EsMapper.ToConnectWiseEmailSecurityAlert(item)).ToList();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks for an existing alert with the same external alert id within one organization, so
        /// a caller can skip duplicates. No task is opened here, but errors are still logged
        /// through the task manager.
        /// </summary>
        public bool ConnectWiseEmailSecurityAlertExists(int itemId, string? emailSecurityAlertId)
        {
            try
            {
                using var db = _dbContextFactory.Create();
                return db.ConnectWiseEmailSecurityAlert.Any(o => o.ItemId == itemId && o.EmailSecurityAlertId == emailSecurityAlertId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the ConnectWise policy settings on behalf of user id 1 and passes their company id
        /// setting, with the date range, to the API client. A missing key in the returned settings
        /// would make the indexer fail.
        /// </summary>
        public ConnectWiseCustomerSnapshotReportInfo GetCustomerSnapshotReportInfo(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            var userSettings = _userController.Value.GetUserSettingsBehalfOfUser(1, UserSettings.CONNECT_WISE_POLICY);
            return GetConnectWiseApiClient().GetCustomerSnapshotReportInfo(userSettings[UserSettings.CONNECT_WISE_POLICY_COMPANY_ID], startDate, endDate);
        }

        /// <summary>
        /// Returns null for a null or empty id without calling the API. An unknown company, or one
        /// with no name, gives an empty string.
        /// </summary>
        public string GetConnectWiseCompanyName(string companyId)
        {
            if (string.IsNullOrEmpty(companyId)) return null;
            return GetConnectWiseApiClient().GetCompany(companyId)?.Name ?? string.Empty;
        }

        // Get Templates
        public async Task<List<ConnectWiseApiTemplate>> GetTemplates(string boardName, string companyIdentifier)
        {
            using var task = _taskManager.StartTask(EsTaskType.CONNECT_WISE, "GET_TEMPLATES", $"Company: {companyIdentifier}");
            try
            {
                _taskManager.Write($"GetTemplates of Company - {companyIdentifier}, Board: {boardName}'");
                var templates = await GetConnectWiseApiClient().GetTemplates(boardName, companyIdentifier);
                _taskManager.Write($"Templates: {templates.Count}");
                // All template task rows are loaded once and matched in memory by TemplateId,
                // rather than queried once per template.
                var templatesTasks = _connectWiseDbConnector.Value.GetTemplateTask();
                _taskManager.Write($"TemplatesTasks: {templatesTasks.Count}");
                foreach (var template in templates)
                {
                    template.Tasks = templatesTasks.Where(t => t.TemplateId == template.Id).ToList();
                }
                // Templates without stored tasks are dropped here. Two fetched templates with
                // tasks stored for only one give a one-item result.
                var templatesWithTasks = templates.Where(t => t.Tasks.Any()).ToList();
                _taskManager.Write($"Templates with tasks: {templatesWithTasks.Count}");
                return templatesWithTasks;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "GetTemplates error");
                throw;
            }
        }

        /// <summary>
        /// Fetches every template from the API and attaches the stored tasks. Unlike GetTemplates,
        /// it keeps templates with no tasks.
        /// </summary>
        public async Task<List<ConnectWiseApiTemplate>> GetAllTemplates()
        {
            using var task = _taskManager.StartTask(EsTaskType.CONNECT_WISE, "GET_ALL_TEMPLATES");
            try
            {
                _taskManager.Write($"Getting all templates from all companies and boards");
                var templates = await GetConnectWiseApiClient().GetAllTemplates();
                // A failure while loading or attaching tasks is logged and swallowed, so the
                // templates are still returned. Any template not reached keeps the Tasks value the
                // API client set.
                try
                {
                    var templatesTasks = _connectWiseDbConnector.Value.GetTemplateTask();
                    _taskManager.Write($"TemplatesTasks: {templatesTasks.Count}");
                    foreach (var template in templates)
                    {
                        template.Tasks = templatesTasks.Where(t => t.TemplateId == template.Id).ToList();
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "GetAllTemplate Tasks error");
                }
                return templates;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "GetAllTemplates error");
                throw;
            }
        }
        // Domain DKIM Signatures
        public int AddConnectWiseDomainDkimSignature(ConnectWiseDomainDkimSignature connectWiseDomainDkimSignature)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.ADD_DOMAIN_DKIM_SIGNATURE))
            {
                _taskManager.WriteParameter("OrgId", connectWiseDomainDkimSignature.ItemId);
                _taskManager.WriteParameter(nameof(connectWiseDomainDkimSignature.DomainId), connectWiseDomainDkimSignature.DomainId);

                try
                {
                    var connectWiseDomainDkimSignatureEntity = EsMapper.ToConnectWiseDomainDkimSignatureEntity(connectWiseDomainDkimSignature);

                    using var db = _dbContextFactory.Create();
                    db.Add(connectWiseDomainDkimSignatureEntity);
                    db.SaveChanges();

                    return connectWiseDomainDkimSignatureEntity.Id;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Overwrites an existing DKIM signature row with all mapped fields from the passed object,
        /// matched by its Id.
        /// </summary>
        public void UpdateConnectWiseDomainDkimSignature(ConnectWiseDomainDkimSignature connectWiseDomainDkimSignature)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.UPDATE_DOMAIN_DKIM_SIGNATURE))
            {
                _taskManager.WriteParameter("OrgId", connectWiseDomainDkimSignature.ItemId);
                _taskManager.WriteParameter(nameof(connectWiseDomainDkimSignature.Id), connectWiseDomainDkimSignature.Id);
                try
                {
                    var connectWiseDomainDkimSignatureEntity = EsMapper.ToConnectWiseDomainDkimSignatureEntity(connectWiseDomainDkimSignature);

                    using var db = _dbContextFactory.Create();
                    db.Update(connectWiseDomainDkimSignatureEntity);
                    db.SaveChanges();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns an organization's DKIM signature records. A null domainIds applies no domain
        /// filter, while an empty sequence matches no rows. A null isTicketClosed skips the
        /// ticket-state filter.
        /// </summary>
        public IEnumerable<ConnectWiseDomainDkimSignature> GetConnectWiseDomainsDkimSignature(int itemId, IEnumerable<int> domainIds, bool? isTicketClosed)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.GET_DOMAINS_DKIM_SIGNATURE))
            {
                _taskManager.WriteParameter("OrgId", itemId);
                // The domain ids are joined with commas only for logging, and a null list is
                // logged as an empty string.
                _taskManager.WriteParameter("DomainIds", domainIds != null ? string.Join(",", domainIds.ToArray()) : string.Empty);
                _taskManager.WriteParameter("IsTicketClosed", isTicketClosed.HasValue ? isTicketClosed.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);

                try
                {
                    using var db = _dbContextFactory.Create();
                    // ToList runs the query while the context is still open. The
                    // domainIds.Contains call becomes a membership test in the database query.
                    return db.ConnectWiseDomainDkimSignature
                        .Where(o => o.ItemId == itemId && (domainIds == null || domainIds.Contains(o.DomainId)) && (isTicketClosed == null || o.IsTicketClosed == isTicketClosed))
                        .Select(item => EsMapper.ToConnectWiseDomainDkimSignature(item)).ToList();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads an organization's locations asynchronously and maps each entity to the model type
        /// once the query has finished.
        /// </summary>
        public async Task<IEnumerable<ConnectWiseOrganizationLocation>> GetConnectWiseOrganizationLocations(int itemId)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.GET_CONNECT_WISE_ORGANIZATION_LOCATIONS))
            {
                try
                {
                    // await using disposes the context asynchronously after the query and mapping
                    // are done.
                    await using var db = _dbContextFactory.Create();

                    var connectWiseOrganizationLocations = await db.ConnectWiseOrganizationLocation.Where(o => o.ItemId == itemId).ToListAsync();

                    return connectWiseOrganizationLocations.Select(EsMapper.ToConnectWiseOrganizationLocation).ToList();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Adds a location and returns the key the database generated, read from the entity after
        /// SaveChangesAsync completes.
        /// </summary>
        public async Task<int> AddConnectWiseOrganizationLocation(ConnectWiseOrganizationLocation connectWiseOrganizationLocation)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.ADD_CONNECT_WISE_ORGANIZATION_LOCATION))
            {
                try
                {
                    var connectWiseOrganizationLocationEntity = EsMapper.ToConnectWiseOrganizationLocationEntity(connectWiseOrganizationLocation);

                    await using var db = _dbContextFactory.Create();
                    await db.AddAsync(connectWiseOrganizationLocationEntity);
                    await db.SaveChangesAsync();

                    return connectWiseOrganizationLocationEntity.Id;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        public async Task UpdateConnectWiseOrganizationLocation(ConnectWiseOrganizationLocation connectWiseOrganizationLocation)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.UPDATE_CONNECT_WISE_ORGANIZATION_LOCATION))
            {
                try
                {
                    var connectWiseOrganizationLocationEntity = EsMapper.ToConnectWiseOrganizationLocationEntity(connectWiseOrganizationLocation);

                    await using var db = _dbContextFactory.Create();
                    // Update only marks the entity as modified in the change tracker, so it needs
                    // no async form. The write to the database happens in SaveChangesAsync.
                    db.Update(connectWiseOrganizationLocationEntity);
                    await db.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes one location, but only when that Id belongs to the given organization. A
        /// mismatched pair fails instead of removing another organization's row.
        /// </summary>
        public async Task RemoveConnectWiseOrganizationLocation(int itemId, int id)
        {
            using (_taskManager.StartTask(EsTaskType.CONNECT_WISE, EsTaskAction.REMOVE_CONNECT_WISE_ORGANIZATION_LOCATION))
            {
                try
                {
                    await using var db = _dbContextFactory.Create();
                    // The row is loaded by both Id and ItemId before it is deleted; if no row
                    // matches for that organization, SingleAsync throws.
                    var connectWiseOrganizationLocationEntity = await db.ConnectWiseOrganizationLocation.SingleAsync(o => o.Id == id && o.ItemId == itemId);
                    // Remove marks the loaded entity for deletion, and SaveChangesAsync then
                    // issues the delete.
                    db.ConnectWiseOrganizationLocation.Remove(connectWiseOrganizationLocationEntity);
                    await db.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }
    }
}
