/*
 * Validates an offer's resource-group selection against the catalog and replaces its stored rows
 * in one transaction, and runs the Defender sync for every organization with at most five running
 * at once. Helpers normalize MAC addresses, build each organization's device list from decrypted
 * agent info, and match a Defender machine to a device by Azure AD id or MAC. A wrapper re-runs a
 * save whose failure mentions a deadlock.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Checks the offer, the catalog ids and the parent and sibling rules first, and only then
        /// diffs the stored rows against the requested set and writes the difference.
        /// </summary>
        public void SaveO365ResourceGroups(string offerId, List<O365ResourceGroup> resourceGroups)
        {
            // Any failure inside this task scope is recorded through WriteError and rethrown by
            // the catch below.
            using (_taskManager.StartTask(MicrosoftOnlineServices, "SAVE_O365OFFER_RESOURCE_GROUPS", offerId))
            {
                try
                {
                    ArgumentNullException.ThrowIfNull(offerId);
                    ArgumentNullException.ThrowIfNull(resourceGroups);

                    using var db = _dbContextFactory.Create();

                    // The offer check runs before the catalog is read, so a missing offer fails
                    // without loading any resource groups.
                    if (!db.O365Offers.Any(o => o.OfferId == offerId))
                    {
                        throw new ArgumentException($"Offer '{offerId}' does not exist.", nameof(offerId));
                    }

                    var all = db.O365ResourceGroups.AsNoTracking()
                        .ToDictionary(g => g.ID);
                    // Duplicate ids in the input collapse here, so [3, 3, 5] becomes [3, 5] for
                    // every check and write below.
                    var ids = resourceGroups.Select(g => g.Id).Distinct().ToList();

                    // Only allow ids that exist in the catalog.
                    var unknownIds = ids.Where(id => !all.ContainsKey(id)).ToList();
                    if (unknownIds.Count > 0)
                    {
                        throw new ArgumentException($"Unknown resource group id(s): {string.Join(", ", unknownIds)}.", nameof(resourceGroups));
                    }

                    // When a child dimension is set, its parent must be set too.
                    foreach (var id in ids)
                    {
                        // ParentId wins over DependOfId, so a group that has both is checked only
                        // against its ParentId. A group with ParentId 2 is rejected unless 2 is
                        // also selected.
                        var parentId = all[id].ParentId ?? all[id].DependOfId;
                        if (parentId.HasValue && !ids.Contains(parentId.Value))
                        {
                            throw new ArgumentException($"'{all[id].Name}' can only be set together with '{all[parentId.Value].Name}'.", nameof(resourceGroups));
                        }
                    }

                    // At most one of the nested children of a container can be set.
                    var cumulativeClash = ids
                        .Where(id => all[id].ParentId.HasValue)
                        .GroupBy(id => all[id].ParentId.Value)
                        .FirstOrDefault(g => g.Count() > 1);
                    // Only ParentId siblings are counted, not DependOfId. Selecting groups 4 and 6
                    // that both have ParentId 2 fails, naming both and the container 2.
                    if (cumulativeClash != null)
                    {
                        throw new ArgumentException($"Only one of {string.Join(", ", cumulativeClash.Select(id => all[id].Name))} can be set for '{all[cumulativeClash.Key].Name}'.", nameof(resourceGroups));
                    }

                    // These rows are read with tracking, so RemoveRange below can delete them.
                    var existing = db.O365OfferResourceGroups.Where(r => r.OfferId == offerId).ToList();

                    // The before and after id lists are written as task parameters, so the change
                    // is visible in the task log.
                    _taskManager.WriteParameter("Before", string.Join(", ", existing.Select(r => r.ResourceGroupId)));
                    _taskManager.WriteParameter("After", string.Join(", ", ids));

                    // Keep one existing row per group that is still selected, remove the rest.
                    var kept = existing
                        .GroupBy(r => r.ResourceGroupId)
                        .Where(g => ids.Contains(g.Key))
                        .Select(g => g.First())
                        .ToList();

                    // Use a single transaction so a save commits atomically.
                    using var transaction = db.Database.BeginTransaction();
                    // Duplicate stored rows of a still-selected group are removed too. With
                    // existing [3, 3, 9] and ids [3, 5], one row for 3 stays, the second 3 and the
                    // 9 are removed, and a row for 5 is added.
                    db.O365OfferResourceGroups.RemoveRange(existing.Except(kept));
                    db.O365OfferResourceGroups.AddRange(ids.Where(id => !kept.Any(r => r.ResourceGroupId == id))
                        .Select(id => new Data.Entity.Entities.O365OfferResourceGroupsEntity
                        {
                            OfferId = offerId,
                            ResourceGroupId = id
                        }));

                    db.SaveChanges();
                    // If SaveChanges throws, Commit is skipped and disposing the transaction rolls
                    // the changes back.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    throw _taskManager.WriteError(ex);
                }
            }
        }

        public OrganizationUser GetAccount(int itemId, int accountId)
        {
            return _organizationController.Value.GetUserGeneralSettings(itemId, accountId);
        }

        /// <summary>
        /// The catalog is loaded once in a short-lived context and the same instance is shared by
        /// every organization's task.
        /// </summary>
        public void SyncAzureDefender(bool syncMasterData, bool syncLinks)
        {
            AzureDefenderCatalog catalog;
            using (var db = _dbContextFactory.Create())
            {
                catalog = AzureDefenderCatalog.Load(db);
            }
            _taskManager.Write($"Defender catalog loaded: {catalog.VulnerabilityCount} vulnerabilities, {catalog.RecommendationCount} recommendations");

            var semaphore = new SemaphoreSlim(5, 5);
            var tasks = new List<Task>();
            foreach (var org in _organizationController.Value.GetAllOrganizations())
            {
                _taskManager.Write($"[{org.Id}] Waiting for semaphore");
                // Wait blocks the enumerating thread, so a sixth organization is not started until
                // one running task releases its slot.
                semaphore.Wait();
                _taskManager.Write($"[{org.Id}] semaphore has passed");
                tasks.Add(Task.Run(async () =>
                {
                    try
                    {
                        await SyncAzureDefenderInternal(org.Id, syncMasterData, catalog, syncLinks);
                    }
                    finally
                    {
                        _taskManager.Write($"[{org.Id}] release semaphore");
                        // Releasing in finally keeps a failed organization sync from holding a
                        // slot for the rest of the run.
                        semaphore.Release();
                    }
                }));
            }

            // This blocks until every organization finishes, and failures from the tasks come out
            // together in an AggregateException.
            Task.WaitAll([.. tasks]);
        }

        private static string NormalizeMac(string mac)
        {
            // " aa-bb-cc-dd-ee-ff" becomes "AABBCCDDEEFF", and null stays null.
            return mac?.Trim().Replace("-", "").ToUpper();
        }

        private int? GetDefenderMachineDeviceId(
            List<(int id, Guid? aadId, string[] macs)> devices,
            WindowsDefenderMachine machine)
        {
            int deviceId;
            // When the machine has an Azure AD id, only that id is matched, with no MAC fallback.
            // No match yields the default tuple, whose id is 0.
            if (machine.AadDeviceId != null)
            {
                deviceId = devices.Where(x => x.aadId == machine.AadDeviceId)
                    .FirstOrDefault().id;
            }
            else
            {
                // A device matches when any of its adapter MACs equals, ignoring case, the
                // normalized MAC of any of the machine's IP address entries.
                deviceId = devices.FirstOrDefault(x =>
                        x.macs?.Any(mac => machine.IpAddresses?.Any(c => NormalizeMac(c?.MacAddress)?.EqualsCI(mac) == true) == true) == true)
                    .id;
            }

            // An id of 0 means nothing matched, so it is returned as null.
            return deviceId != 0 ? deviceId : null;
        }

        private List<(int id, Guid? aadId, string[] macs)> GetDefenderDevicesDic(int orgItemId)
        {
            using (var db = _dbContextFactory.Create())
            {
                var entities = db.Device.AsNoTracking()
                    .Include(x =>x.DeviceInfo)
                    .Where(x => x.ItemID == orgItemId && !x.Deleted)
                    .ToArray();

                var dic = new List<(int id, Guid? aadId, string[] macs)>();
                // Deleted devices and devices without DeviceInfo are left out of the list, so they
                // can never be matched.
                foreach (var entity in entities.Where(x => x.DeviceInfo != null))
                {
                    // A null decryption result falls back to "{}", so deserialization still yields
                    // an object with no adapters.
                    var info = JsonConvert.DeserializeObject<AgentInfo>(_systemController.Value.DecryptBigData(entity.DeviceInfo!.Info) ?? "{}");
                    // A device without adapter data gets an empty array rather than null.
                    var macs = info?.SystemInfo?.Network?.Adapters
                            ?.Select(x => NormalizeMac(x.PhysicalAddress))
                            ?.Where(x => !string.IsNullOrEmpty(x))
                            ?.ToArray() ?? []; 

                    dic.Add(new(entity.ID, entity.DeviceInfo.AzureAdId, macs));
                }

                return dic;
            }
        }

        // Re-runs a save that failed with a deadlock, up to three attempts, waiting longer after each one.
        private void SaveDefenderWithDeadlockRetry(Action save)
        {
            var deadlockRetries = 3;
            // Attempts 1 and 2 retry only when the full exception text, including inner
            // exceptions, contains "deadlock". Any other error, or a deadlock on attempt 3,
            // propagates to the caller.
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    save();
                    return;
                }
                catch (Exception ex) when (attempt < deadlockRetries && ex.ToString().ContainsCI("deadlock"))
                {
                    _taskManager.WriteWarning($"Defender sync: deadlocked save, attempt {attempt} of {deadlockRetries}, retrying.");
                    // The wait grows linearly: one delay after attempt 1, then twice that after
                    // attempt 2.
                    Thread.Sleep(DefenderSaveRetryDelayMs * attempt);
                }
            }
        }
    }
}
