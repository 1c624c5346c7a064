/*
 * Chooses the PST file that mailbox archiving writes to, inside the organization's archiving
 * folder. An unfinished archive is resumed when a ".process" marker file is found. New archives
 * are recorded in the database, and old files are deleted when archiving restarts from scratch.
 * The same class also lists GDAP delegated admin relationships, filtered by name prefix, policy
 * compliance and status. For those lists it builds a map from upper-cased "D"-format tenant GUIDs
 * to organization item ids, which is used to show organization names instead of customer names.
 * GetFilesPathForArchiving drives CreateStoreFile, and GetDelegatedAdminRelationships drives
 * GetTenantsWithAdminRelationships and GetOrgByTenantId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using TalleRex.EnterpriseServer.Base.Azure.AzureSecurity;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.Exceptions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using TalleRex.Templates;
using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Returns a callback that, given a total item count, sets the task progress maximum to it
        /// and resets the current value to zero. Any exception from the task manager is swallowed,
        /// so progress reporting cannot break the caller.
        /// </summary>
        private Action<int> TotalItemNumber() => l =>
        {
            try
            {
                _taskManager.IndicatorMaximum = l;
                _taskManager.IndicatorCurrent = 0;
            }
            catch
            {
                // ignored
            }


        };
        /// <summary>
        /// The store path comes back through the ref parameter and the marker path as the return
        /// value. When the caller passes a non-empty storeFilePath, CreateStoreFile is skipped,
        /// newArchive stays true, and a new archive row is always added.
        /// </summary>
        private string GetFilesPathForArchiving(string mailboxSmtpAddress,ref string storeFilePath, Organization org,
            MicrosoftOnlineServicesProxy mos, WellKnownFolderName wellKnownFolderName, bool archivingFromScratch)
        {
            var newArchive = true;
            // Archiving the archive mailbox root adds ".arc" to the file name and uses its own
            // marker pattern, so the primary and archive mailboxes keep separate files.
            var isArchivingArchiveMailbox = wellKnownFolderName == WellKnownFolderName.ArchiveMsgFolderRoot;
            if (storeFilePath.IsNullOrEmpty())
                storeFilePath = CreateStoreFile(mailboxSmtpAddress, org, mos, archivingFromScratch, isArchivingArchiveMailbox, out newArchive);

            // The marker is the store path plus ".process", for example "...-<stamp>.pst" becomes
            // "...-<stamp>.pst.process"; CreateStoreFile searches for this marker on the next run.
            var processFilePath = storeFilePath + ".process";
            _taskManager.Write("processFilePath '" + processFilePath + "'");
            // Picks the account for this address that is not of type OtherMailbox; its id and UPN
            // key the archive row.
            var account =
                _exchangeServerController.Value.GetAccountsByAccountName(mailboxSmtpAddress)
                    .Find(a => a.AccountType != ExchangeAccountType.OtherMailbox);
            // The row is named "msol-" plus the UPN, stamped with local time, typed as a mailbox
            // archive, and starts with size 0.
            if (newArchive)
                _dataProvider.AddExchangeAccountArchive(account.AccountId, "msol-" + account.UserPrincipalName, storeFilePath,
                        _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime, ExchangeAccountArchiveTypes.Mailbox, 0L);

            return processFilePath;
        }

        /// <summary>
        /// Resolves the organization's archiving folder, throwing BasePanelException if it cannot
        /// be obtained. An existing marker means the matching PST can be resumed. If that PST is
        /// missing, or archivingFromScratch is set, old files are removed and a fresh timestamped
        /// name is used, with newArchive set to true.
        /// </summary>
        private string CreateStoreFile(string mailboxSmtpAddress, Organization org, MicrosoftOnlineServicesProxy mos, bool archivingFromScratch, bool isArchivingArchiveMailbox, out bool newArchive)
        {
            var archiveMask = isArchivingArchiveMailbox ? ".arc" : "";
            var folder = _organizationController.Value.GetOrCreateSpaceFolder(org, null, FolderType.Archiving, null);

            if (folder == null)
                throw new BasePanelException("Can't get Archiving folder for " + org.OrganizationId + ". Make sure quota enabled and Hosted Organization service exist.");

            // Each "?" matches one character, so these patterns match the yyyyMMdd-HHmmss stamp
            // that GetNewStoreFileName produces.
            var primaryProcessFilePattern = "msol-" + mailboxSmtpAddress + "-????????-??????.arc.pst.process";
            var secondaryProcessFilePattern = "msol-" + mailboxSmtpAddress + "-????????-??????.pst.process";
            var processFilePattern = isArchivingArchiveMailbox ? primaryProcessFilePattern : secondaryProcessFilePattern;

            // Generated up front but only used when no marker file is found.
            var storeFileName = GetNewStoreFileName(mailboxSmtpAddress, archiveMask);

            _taskManager.Write("folder.Name '" + folder.Name + "'");
            _taskManager.Write("folder.UncPath '" + folder.UncPath + "'");
            _taskManager.Write("processFilePattern '" + processFilePattern + "'");


            // newArchive is false exactly when at least one marker exists; processFiles[0] is only
            // read in that case.
            newArchive = !mos.FilesExists(folder.UncPath, processFilePattern);
            var processFiles = mos.GetFiles(folder.UncPath, processFilePattern);
            // Resuming strips ".process" case-insensitively from the first marker to get its PST
            // path.
            var storeFilePath = !newArchive
                ? processFiles[0].Replace(".process", "", StringComparison.InvariantCultureIgnoreCase)
                : global::System.IO.Path.Combine(folder.UncPath, storeFileName);

            // The non-short-circuit "|" still runs the FileExists call when archivingFromScratch
            // is true. The branch runs when a marker exists but its PST is gone, or when a restart
            // is requested.
            if (!newArchive && (!mos.FileExists(new FileNameContainer(storeFilePath)) | archivingFromScratch))
            {
                // The new name is taken from the clock again after deletion.
                RemoveOldStoreFile(mos, archivingFromScratch, storeFilePath, processFiles);
                newArchive = true;
                storeFileName = GetNewStoreFileName(mailboxSmtpAddress, archiveMask);
                storeFilePath = global::System.IO.Path.Combine(folder.UncPath, storeFileName);
            }

            _taskManager.Write("storeFilePath '" + storeFilePath + "'");
            return storeFilePath;
        }

        /// <summary>
        /// Builds "msol-{address}-yyyyMMdd-HHmmss{suffix}.pst" from local time, where the suffix is
        /// ".arc" or empty. Two calls within the same second give the same name.
        /// </summary>
        private string GetNewStoreFileName(string mailboxSmtpAddress, string archiveSuffix)
        {
            var now = _clock.GetCurrentInstant().ToDateTimeOffset().LocalDateTime;
            return $"msol-{mailboxSmtpAddress}-{now:yyyyMMdd-HHmmss}{archiveSuffix}.pst";
        }

        /// <summary>
        /// The store file and its database row are deleted only when the file exists and
        /// archivingFromScratch is true. Every marker file passed in is deleted in all cases.
        /// </summary>
        private void RemoveOldStoreFile(MicrosoftOnlineServicesProxy mos, bool archivingFromScratch,
            string storeFilePath, string[] processFiles)
        {
            if (mos.FileExists(new FileNameContainer(storeFilePath)) && archivingFromScratch)
            {
                mos.FileDelete(new FileNameContainer(storeFilePath));
                RemoveArchiveFromDb(storeFilePath);
                _taskManager.Write("Old storeFile '" + storeFilePath + "' deleted. Archiving from scratch.");
            }
            foreach (var file in processFiles)
            {
                mos.FileDelete(new FileNameContainer(file));
            }
        }
        /// <summary>
        /// Finds the archive row whose decrypted ArchivePath equals the given path. The decrypt
        /// function runs inside the query, which is why the query executes inside OpenCryptoKey.
        /// Only the first match is removed; with no match nothing is saved.
        /// </summary>
        private void RemoveArchiveFromDb(string storeFilePath)
        {
            IQueryable<Data.Entity.Entities.ExchangeAccountsArchivesEntity> archives;
            using (var db = _dbContextFactory.Create())
            {
                archives =
                    db.ExchangeAccountsArchives.Where(a => EnterpriseServerContext.CYNEDEXDecryptString(a.ArchivePath) == storeFilePath);
                var entity = db.OpenCryptoKey(() => archives.FirstOrDefault());
                if (entity != null)
                {
                    db.ExchangeAccountsArchives.Remove(entity);
                    db.SaveChanges();
                }
            }


        }


        #region GDAP

        /// <summary>
        /// Uses the default Microsoft Online service and the administrator's GDAP policy setting.
        /// Relationships without a Customer are always dropped. Each true flag adds one filter:
        /// names starting with "{PartnerName}-", relationships failing the policy check, or live
        /// relationships only.
        /// </summary>
        public DelegatedAdminRelationship[] GetDelegatedAdminRelationships(bool onlyCreatedInControlPanel,
            bool onlyPolicyNonCompliant, bool onlyActive)
        {
            var defaultMsolServiceId = _microsoftOnlineServiceUtils.Value.GetDefaultMsolServiceId();
            var mos = GetMicrosoftOnlineServices(defaultMsolServiceId);
            UserSettings allGdapPolicySettings = _userController.Value.GetUserSettings(SecurityContext.AdminId, SecurityContext.AdminId, UserSettings.AZURE_GDAP_POLICY);
            var gdapPolicy = new GdapPolicy(allGdapPolicySettings);
            var adminRelationships = mos.GetDelegatedAdminRelationships().Where(r => r.Customer != null)
                .Where(r => !onlyCreatedInControlPanel || r.DisplayName.StartsWith(
                    $"{gdapPolicy.PartnerName}-", StringComparison.InvariantCultureIgnoreCase))
                .Where(r => !onlyPolicyNonCompliant || !CheckPolicyMatchForAdminRelationship(r, gdapPolicy))
                .Where(r => !onlyActive || IsLiveAdminRelationship(r)).ToList();

            // A null result and package 0 make the helper only build the tenant map, with no
            // warnings, for the first package of user 1.
            var orgItemIdsDictionary = GetTenantsWithAdminRelationships(adminRelationships, null, 0);
            foreach (var gdapCustomer in adminRelationships.Select(r => r.Customer))
            {
                // Customer display names are replaced by the matching organization's name, and
                // left unchanged when the tenant has no organization.
                var org = GetOrgByTenantId(gdapCustomer.TenantId, orgItemIdsDictionary);
                gdapCustomer.DisplayName = org?.Name ?? gdapCustomer.DisplayName;
            }
            // The non-compliant list is returned as is; otherwise every returned relationship gets
            // ComplianceStatus set to false.
            if (onlyPolicyNonCompliant)
                return adminRelationships.ToArray();
            foreach (var adminRelationship in adminRelationships)
            {
                adminRelationship.ComplianceStatus = false;
            }
            return adminRelationships.ToArray();
        }

        /// <summary>
        /// Any status other than these four counts as live, including statuses not listed here.
        /// </summary>
        private static bool IsLiveAdminRelationship(DelegatedAdminRelationship relationship)
        {
            return relationship.StatusType != DelegatedAdminRelationshipStatus.Terminationrequested &&
                   relationship.StatusType != DelegatedAdminRelationshipStatus.Expired &&
                   relationship.StatusType != DelegatedAdminRelationshipStatus.Terminated &&
                   relationship.StatusType != DelegatedAdminRelationshipStatus.Rejected;
        }

        /// <summary>
        /// Keys are upper-cased, so the lookup upper-cases tenantId too. Null arguments throw
        /// ArgumentNullException, and an unknown tenant returns null.
        /// </summary>
        public Organization GetOrgByTenantId(string tenantId, IDictionary<string, int> orgItemIdsDictionary)
        {
            ArgumentNullException.ThrowIfNull(tenantId);
            ArgumentNullException.ThrowIfNull(orgItemIdsDictionary);
            if (orgItemIdsDictionary.TryGetValue(tenantId.ToUpperInvariant(), out var orgItemId))
            {
                return _organizationController.Value.GetOrganization(orgItemId);
            }
            return null;
        }

        /// <summary>
        /// A packageId of 0 is replaced, while acting on behalf of user 1, by the first package
        /// GetMyPackages(1) returns. Passing a result object also reports organizations that have
        /// no current relationship.
        /// </summary>
        public Dictionary<string, int> GetTenantsWithAdminRelationships(List<DelegatedAdminRelationship> adminRelationships, ResultObject result, int packageId)
        {
            _securityContext.ExecuteBehalf(1, () =>
            {
                if (packageId != 0)
                    return;

                var actorPackages = _packageController.Value.GetMyPackages(1);
                var firstPackage = actorPackages[0];
                packageId = firstPackage.PackageId;
            });
            var orgItemIdsDictionary = new Dictionary<string, int>();

            _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(
                packageId,  (organization, _, o365Settings ,_) =>
                {
                    // External tenants are not put in the map. TryAdd keeps the first organization
                    // seen for a tenant, so a duplicate tenant is ignored.
                    if (o365Settings.IsExternalTenantBool)
                        return;
                    // "D" gives the hyphenated 36-character GUID form, which is then upper-cased
                    // to make the key.
                    var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
                    orgItemIdsDictionary.TryAdd(tenantId.ToUpperInvariant(), organization.Id);

                    if (result == null)
                        return;
                    // Here only Expired and Terminationrequested relationships are ignored, so
                    // Terminated or Rejected ones still count as present, unlike in
                    // IsLiveAdminRelationship. Tenant ids are compared case-insensitively.
                    if (adminRelationships.Where(r =>
                               r.StatusType != DelegatedAdminRelationshipStatus.Expired &&
                               r.StatusType != DelegatedAdminRelationshipStatus.Terminationrequested)
                            .All(r => !r.Customer.TenantId.EqualsCI(tenantId)))
                    {
                        var warning =
                            "Customer |" + organization.Name + "|| Has not GDAP Admin relationships";
                        if (o365Settings.CustomerDeniesGdap)
                            warning += ". Customer denies GDAP";
                        _taskManager.WriteWarning(warning);
                        result.InfoMessages.Add(warning);
                    }
                   
                });

            return orgItemIdsDictionary;
        }

        /// <summary>
        /// Builds the same upper-cased tenant-to-item map for the top task's package, without
        /// reporting warnings.
        /// </summary>
        public Dictionary<string, int> GetTenantIdsWithOrgItemIds()
        {
            var orgItemIdsDictionary = new Dictionary<string, int>();
            _microsoftOnlineServiceUtils.Value.ProcessActionForAllO365Organizations(
                _taskManager.TopTask.PackageId,
                (organization, _, o365Settings ,_) =>
                {
                    if (o365Settings.IsExternalTenantBool)
                        return;
                    var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture).ToUpperInvariant();
                    orgItemIdsDictionary.TryAdd(tenantId.ToUpperInvariant(), organization.Id);
                });

            return orgItemIdsDictionary;
        }

        /// <summary>
        /// Returns an empty array when the organization has no Office 365 settings or no tenant id.
        /// </summary>
        public DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrg(int itemId, bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings ,itemId);
            if (o365Settings is not { TenantId: not null })
                return [];
            var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);

            return GetDelegatedAdminRelationshipsForOrg(tenantId, onlyCreatedInControlPanel, onlyPolicyNonCompliant,
                onlyActive, mos);
        }

        /// <summary>
        /// Applies the same three flag filters and the same ComplianceStatus rule as the full
        /// listing. Unlike that listing, it neither drops relationships with no Customer nor
        /// renames customers.
        /// </summary>
        private DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrg(string tenantId, bool onlyCreatedInControlPanel,
            bool onlyPolicyNonCompliant, bool onlyActive, MicrosoftOnlineServicesProxy mos)
        {
            UserSettings gdapPolicySettings = _userController.Value.GetUserSettings(SecurityContext.AdminId, UserSettings.AZURE_GDAP_POLICY);
            var gdapPolicy = new GdapPolicy(gdapPolicySettings);
            var adminRelationships = mos.GetDelegatedAdminRelationships(tenantId)
                .AsEnumerable()
                .Where(r => !onlyCreatedInControlPanel || r.DisplayName.StartsWith(
                    $"{gdapPolicy.PartnerName}-", StringComparison.InvariantCultureIgnoreCase))
                .Where(r => !onlyPolicyNonCompliant || !CheckPolicyMatchForAdminRelationship(r, gdapPolicy))
                .Where(r => !onlyActive || IsLiveAdminRelationship(r)).ToArray();

            if (onlyPolicyNonCompliant)
                return adminRelationships;
            foreach (var adminRelationship in adminRelationships)
            {
                adminRelationship.ComplianceStatus = false;
            }
            return adminRelationships;
        }

        /// <summary>
        /// Returns every relationship for the tenant, unfiltered, with ComplianceStatus left as
        /// received.
        /// </summary>
        public DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrg(int itemId)
        {
            var mos = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var o365Settings, itemId);
            if (o365Settings is not { TenantId: not null })
                return [];
            var tenantId = o365Settings.TenantId.Value.ToString("D", CultureInfo.InvariantCulture);
            return mos.GetDelegatedAdminRelationships(tenantId).ToArray();
        }

        /// <summary>
        /// Passes 5 and EntraAccessGroupAddDelayMs to Utils.RepeatingRunAttempts. Each attempt
        /// re-reads the whole unfiltered list and succeeds once a relationship for this tenant has
        /// the requested status. The result stays null if no attempt finds one.
        /// </summary>
        public DelegatedAdminRelationship GetFirstDelegatedAdminRelationship(string tenantId,
            DelegatedAdminRelationshipStatus delegatedAdminRelationshipStatus)
        {
            DelegatedAdminRelationship relationship = null;
            Utils.RepeatingRunAttempts(5, EntraAccessGroupAddDelayMs, () =>
            {
                relationship = GetDelegatedAdminRelationships(false, false, false)
                    .Where(r => r.Customer.TenantId.EqualsCI(tenantId))
                    .FirstOrDefault(r => r.StatusType == delegatedAdminRelationshipStatus);
                return relationship != null;
            });

            return relationship;
        }

        #endregion
    }
}
