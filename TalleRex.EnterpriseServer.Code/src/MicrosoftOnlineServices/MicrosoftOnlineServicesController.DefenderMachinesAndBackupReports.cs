/*
 * Writes one Defender device package into the database and exposes the backup report sync and
 * queries. SyncAzureDefenderMachine adds or replaces the machine row and returns the entity that
 * the vulnerability and recommendation sync methods then link their rows to. All three work on the
 * same EnterpriseServerContext and none of them calls SaveChanges, so they only stage changes for
 * the caller to save. The public backup methods pass their arguments on to _azureDataProvider, and
 * SyncBackups also drives the sync, notification and cleanup steps for every organization.
 */
using Microsoft.Azure.Devices;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using BackupReportType = TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups.AzureProtectedItemType;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        #region Private Methods
        private AzureDefenderMachineEntity SyncAzureDefenderMachine(int orgItemId, EnterpriseServerContext dbContext, List<(int, Guid?, string[])> devicesDic, DefenderDevicePackage item)
        {
            // The existing row is read with AsNoTracking, so the context holds no instance with
            // this key and Update(next) below can attach a new object with the same key without a
            // tracking conflict.
            AzureDefenderMachineEntity current = dbContext.AzureDefenderMachine.Include(static x => x.AzureDefenderMachineIp).Include(static x => x.AzureDefenderMachineTag).Where(x => x.OrgItemId == orgItemId && x.Id == item.Machine.Id).AsNoTracking().FirstOrDefault();
            AzureDefenderMachineEntity next = item.Machine.ToAzureDefenderMachineEntity();
            next.AzureDefenderMachineIp.AddRange(item.Machine.IpAddresses.ToArray(EsMapper.ToAzureDefenderMachineIpEntity));
            next.AzureDefenderMachineTag.AddRange(item.Machine.MachineTags.Select(x => new AzureDefenderMachineTagEntity { Tag = x }));
            // A DeviceId already stored wins, and GetDefenderMachineDeviceId is consulted only for
            // new machines or for rows whose DeviceId is null.
            next.DeviceId = current?.DeviceId ?? GetDefenderMachineDeviceId(devicesDic, item.Machine);
            next.OrgItemId = orgItemId;
            if (current != null)
            {
                // Clearing the back-reference lets RemoveRange attach only the child rows, not the
                // old machine instance, which would collide with next's key.
                current.AzureDefenderMachineIp.ForEach(x => x.AzureDefenderMachine = null);
                current.AzureDefenderMachineTag.ForEach(x => x.AzureDefenderMachine = null);
                // The old IP and tag rows are deleted and the ones built on next replace them, so
                // the child collections always mirror the latest package.
                dbContext.RemoveRange(current.AzureDefenderMachineIp);
                dbContext.RemoveRange(current.AzureDefenderMachineTag);
                dbContext.Update(next);
            }
            else
            {
                dbContext.Add(next);
            }

            return next;
        }

        /// <summary>
        /// An open vulnerability that the package no longer reports is closed by setting
        /// ResolvedAt, and a reported one with no open row is inserted. For example, open {A, B}
        /// and reported {b, C} resolve A, add C and leave B untouched, because ids compare
        /// case-insensitively.
        /// </summary>
        private void SyncAzyreDefenderVulnerabilities(EnterpriseServerContext dbContext,
            AzureDefenderMachineEntity machine,
            DefenderDevicePackage package)
        {

            // A null package list counts as empty, items with no Id are dropped, and duplicate ids
            // collapse to the first occurrence.
            var reportedVulnerabilities = (package.Vulnerabilities ?? [])
                .Where(x => !string.IsNullOrEmpty(x?.Id))
                .GroupBy(x => x.Id, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.First())
                .ToArray();
            HashSet<string> reportedIds = reportedVulnerabilities.Select(x => x.Id).ToHashSet(StringComparer.OrdinalIgnoreCase);

            // Only unresolved rows are loaded, so a vulnerability that was resolved and then
            // reported again gets a new row instead of being reopened.
            var existingVulnerabilities = dbContext.AzureDefenderMachineVulnerability
                .Where(x => x.OrgItemId == machine.OrgItemId
                         && x.MachineId == machine.Id
                         && x.ResolvedAt == null)
                .ToArray();
            foreach (var entity in existingVulnerabilities.Where(x => !reportedIds.Contains(x.VulnerabilityId)))
            {
                entity.ResolvedAt = DateTime.Now;
            }

            // Ids resolved just above are in this set too, but they are absent from the reported
            // list, so they cannot block an insert.
            var confirmedVulnerabilityIds = existingVulnerabilities
                .Select(x => x.VulnerabilityId)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            foreach (WindowsDefenderVulnerability item in reportedVulnerabilities.Where(x => !confirmedVulnerabilityIds.Contains(x.Id)))
            {

                var entity = item.ToAzureDefenderMachineVulnerabilityEntity();
                entity.AzureDefenderMachine = machine;
                entity.OrgItemId = machine.OrgItemId;
                // Resetting Id makes the context treat the mapped entity as new, whatever key the
                // mapper gave it.
                entity.Id = 0;
                dbContext.Add(entity);
            }

        }

        /// <summary>
        /// Unlike vulnerabilities, an open recommendation that is reported again is overwritten in
        /// place with the package values, not left unchanged.
        /// </summary>
        private void SyncAzureDefenderRecommendations(EnterpriseServerContext dbContext, AzureDefenderMachineEntity machine, DefenderDevicePackage package)
        {

            var reportedRecommendations = (package.Recommendations ?? [])
                .Where(x => !string.IsNullOrEmpty(x?.Id))
                .GroupBy(x => x.Id, StringComparer.OrdinalIgnoreCase)
                .Select(g => g.First())
                .ToArray();

            HashSet<string> reportedIds = reportedRecommendations
                .Select(x => x.Id)
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            var existingRecommendations = dbContext.AzureDefenderMachineRecommendation
                .Where(x => x.OrgItemId == machine.OrgItemId
                         && x.MachineId == machine.Id
                         && x.ResolvedAt == null)
                .ToArray();

            foreach (var entity in existingRecommendations.Where(x => !reportedIds.Contains(x.RecommendationId)))
            {
                entity.ResolvedAt = DateTime.Now;
            }

            // If several open rows share an id, only the first is kept and updated, and any others
            // stay as they are.
            var confirmedRecommendations = existingRecommendations
                .GroupBy(x => x.RecommendationId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

            foreach (WindowsDefenderRecommendation item in reportedRecommendations)
            {
                var recommendation = item.ToAzureDefenderMachineRecommendationEntity();
                recommendation.OrgItemId = machine.OrgItemId;

                if (confirmedRecommendations.TryGetValue(item.Id, out var confirmed))
                {
                    // Key, owning machine, link flag and ResolvedAt are copied from the stored
                    // row, so SetValues keeps them while every other scalar takes the reported
                    // value.
                    recommendation.Id = confirmed.Id;
                    recommendation.MachineId = confirmed.MachineId;
                    recommendation.IsVulnerabilitiesLinked = confirmed.IsVulnerabilitiesLinked;
                    recommendation.ResolvedAt = confirmed.ResolvedAt;
                    // SetValues writes onto the tracked entity, so the change is saved as an
                    // update of the existing row.
                    dbContext.Entry(confirmed).CurrentValues.SetValues(recommendation);
                }
                else
                {
                    recommendation.AzureDefenderMachine = machine;
                    // New recommendations always start unlinked from vulnerabilities.
                    recommendation.IsVulnerabilitiesLinked = false;
                    recommendation.Id = 0;
                    dbContext.Add(recommendation);
                }
            }

        }

        #endregion


        #region Defender API
        /// <summary>
        /// A given orgId syncs only that organization. Without one, every organization is synced,
        /// then notification letters are sent and old reports are cleared.
        /// </summary>
        public async Task SyncBackups(int? orgId, string appSecret)
        {
            if (orgId.HasValue)
            {
                // The single-organization path sends no notifications and clears no reports.
                this.SyncBackupsInternal(orgId.Value, appSecret, DateTime.Now);
            }
            else
            {
                // One timestamp is shared by all organizations and the notification step, so they
                // agree on the same sync time.
                var now = DateTime.Now;
                var organizations = _organizationController.Value.GetAllOrganizations();
                foreach (var item in organizations)
                {
                    this.SyncBackupsInternal(item.Id, appSecret, now);
                }
                await this.SendAzureBackupNotificationLettersAsync(now);

                // A failed cleanup is logged as a warning and does not fail a sync that has
                // already run.
                try
                {
                    // The cutoff is read again here, so it is slightly later than now.
                    _azureDataProvider.ClearAzureBackupReports(DateTime.Now);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteWarning("ClearAzureBackupReports failed:" + ex.ToString());
                }
            }
        }

        public BackupReportEvent[] GetBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end, int? actorId = null)
        {
            // No item or report-type filter is applied, only the view, user, date range and actor.
            return _azureDataProvider.GetBackupReportEvents(viewType, userId, start, end, null, null, null, actorId);
        }

        public BackupReportEvent[] GetScopedBackupReportEvents(BackupReportViewType viewType, int? userId, DateTime start, DateTime end, int? excludeType, int? actorId = null)
        {
            // This is the same query as GetBackupReportEvents with an extra report type to
            // exclude.
            return _azureDataProvider.GetBackupReportEvents(viewType, userId, start, end, null, null, excludeType, actorId);
        }

        public BackupReportEvent[] GetM365BackupReportEvents(int itemId, DateTime start, DateTime end)
        {
            // This is the organization view limited to one item and to Microsoft 365 backups, with
            // no user, exclusion or actor filter.
            return _azureDataProvider.GetBackupReportEvents(BackupReportViewType.Organization, null, start, end, itemId, (int)BackupReportType.Microsoft365Backup, null, null);
        }

        public DataTable GetM365BackupReportObjectsByDate(int itemId, DateTime date, int? result)
        {
            // The result argument is passed through as given, with no metric selected, so rows are
            // limited to one item, one date and Microsoft 365 backups.
            return _azureDataProvider.GetBackupReportObjectsByDate(null, date, result, null, BackupReportMetric.None, itemId, (int)BackupReportType.Microsoft365Backup, null, null);
        }

        public DateTime? GetLatestAzureBackupReportDate(int? userId, int? actorId = null)
        {
            return _azureDataProvider.GetLatestAzureBackupReportDate(userId, actorId);
        }

        public List<UserInfo> GetAzureBackupUsers(int? actorId = null)
        {
            return _azureDataProvider.GetAzureBackupUsers(actorId);
        }

        public BackupReportNotificationSettings GetBackupNotificationSettings(int userId)
        {
            return _azureDataProvider.GetBackupNotificationSettings(userId);
        }

        public DataTable GetAzureBackupMetrics(int? userId)
        {
            return _azureDataProvider.GetAzureBackupMetrics(userId);
        }

        public void SetBackupNotificationSettings(int userId, BackupReportNotificationSettings settings)
        {
            _azureDataProvider.SetBackupNotificationSettings(userId, settings);
        }
        #endregion
    }
}
