/*
 * Syncs Microsoft Defender and Windows Autopilot data for the Microsoft Online Services
 * controller. The first routine takes each unresolved recommendation of an organization's Defender
 * machines whose vulnerabilities are not yet linked. For each one it fetches that recommendation's
 * vulnerabilities remotely and saves them as a new recommendation snapshot, merging CVE rows that
 * already exist. The second routine decides, for one device, whether to enroll, refresh, or
 * unenroll it in Windows Autopilot, and returns a status message. Both log progress through the
 * task manager and catch exceptions instead of letting them escape.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Packages;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using Azure.AI.OpenAI;
using System.ClientModel;
using OpenAI.Chat;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
    {
        /// <summary>
        /// Handles recommendations one at a time, in order. A failure on one recommendation is
        /// logged and the loop moves to the next, except a throttling error, which ends the loop.
        /// Any other exception is logged by the outer catch, and the "end" line is always written.
        /// </summary>
        internal async Task SyncAzureDefenderRecommendationVulnerabilities(int orgItemId, AzureDefenderCatalog catalog, MicrosoftOnlineServicesProxy mos, OrganizationO365Settings o365settings)
        {
            try
            {
                _taskManager.Write($"[{orgItemId}] SyncAzureDefenderRecommendationVulnerabilities - start");

                # region Get org all azure defender recommendations

                string[] allRecommendationIds = null;

                using (var entityContext = _dbContextFactory.Create())
                {
                    // Takes distinct IDs because several machines can share one recommendation, so
                    // each recommendation is fetched and snapshotted only once per run. The read
                    // uses no tracking and its context is closed before any remote call.
                    allRecommendationIds = entityContext.AzureDefenderMachineRecommendation
                        .Where(x => x.ResolvedAt == null
                            && x.AzureDefenderMachine.OrgItemId == orgItemId
                            && x.IsVulnerabilitiesLinked == false)
                        .Select(x => x.RecommendationId)
                        .Distinct()
                        .AsNoTracking()
                        .ToArray();

                }
                _taskManager.Write($"[{orgItemId}] not linked recommendations: {allRecommendationIds.Length}");
                # endregion


                # region foreach org Defender Recommendation

                foreach (string recId in allRecommendationIds)
                {
                    try
                    {
                        # region Get Recommendation Vulnerabilities

                        _taskManager.Write($"[{orgItemId}] GetDefenderRecommendationVulnerabilities('{recId}') - executing.");

                        var sw = Stopwatch.StartNew();

                        // Calls are awaited one after another, so there is at most one remote
                        // request in flight for this organization.
                        ExternalLogResult<WindowsDefenderVulnerability[]> result = await mos.GetDefenderRecommendationVulnerabilitiesAsync(o365settings, recId);

                        sw.Stop();

                        _taskManager.Write($"[{orgItemId}] GetDefenderRecommendationVulnerabilities('{recId}') - completed in {sw.Elapsed}, records: {result?.Result?.Length}.");
                        _taskManager.Write(result.Log, null, prefix: $"[{orgItemId}] GetDefenderRecommendationVulnerabilities External Log: ");

                        // A null result array becomes empty, so a snapshot with no vulnerability
                        // links is still saved for the recommendation.
                        var finalResult = result.Result ?? [];

                        # endregion Get Recommendation Vulnerabilities

                        # region Merge Vulnerabilities in database

                        // The whole read, merge and save runs inside one delegate that opens its
                        // own context. If the wrapper calls the delegate again, each attempt
                        // starts from a fresh context instead of entities left tracked by a failed
                        // save.
                        SaveDefenderWithDeadlockRetry(() =>
                        {
                            using var ctx = _dbContextFactory.Create();

                            // Takes the newest snapshot by ExecutedAt for this recommendation and
                            // organization. Its ActionsAndPrograms and ChangedAt are copied into
                            // the new snapshot; both stay null when no earlier snapshot exists.
                            var latestSnapshot = ctx.AzureDefenderMachineRecommendationSnapshot
                                .Where(x => x.RecommendationId == recId && x.AzureDefenderMachine.OrgItemId == orgItemId)
                                .OrderByDescending(x => x.ExecutedAt)
                                .FirstOrDefault();

                            // One timestamp is used so that UpdatedAt and ExecutedAt of the new
                            // snapshot are equal.
                            var sharedTime = DateTime.UtcNow;

                            var snapshot = new AzureDefenderMachineRecommendationSnapshotEntity
                            {
                                ActionsAndPrograms = latestSnapshot?.ActionsAndPrograms,
                                ChangedAt = latestSnapshot?.ChangedAt,
                                RecommendationId = recId,
                                UpdatedAt = sharedTime,
                                ExecutedAt = sharedTime
                            };

                            // Loads every stored vulnerability for the recommendation once, so the
                            // matching below happens in memory rather than as one query per CVE.
                            var existingVulns = ctx.AzureDefenderVulnerabilities.Where(x => x.RecommendationId == recId).ToList();

                            foreach (var vuln in finalResult)
                            {
                                // Matches on CVE ID ignoring case, so "CVE-2021-1234" matches a
                                // stored "cve-2021-1234". When nothing matches, a new entity is
                                // built with the ID and recommendation taken from the remote
                                // record.
                                var entity = existingVulns.FirstOrDefault(x => x.CveId?.ToLower() == vuln.Id?.ToLower()) ?? new AzureDefenderVulnerabilityEntity()
                                {
                                    CveId = vuln.Id,
                                    RecommendationId = vuln.RecommendationId
                                };

                                // Parses with the invariant culture, so "7.5" becomes 7.5 whatever
                                // the server locale. A null or unparseable value gives a score of
                                // 0.
                                entity.CvssScore = double.TryParse(vuln.CvssV3, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out var cvssScore) ? cvssScore : 0;
                                // Both dates are stored in UTC; a missing PublishedOn stays null.
                                entity.LastModifiedOn = vuln.LastModifiedOn.ToUniversalTime();
                                entity.PublishedOn = vuln.PublishedOn?.ToUniversalTime();
                                entity.Severity = vuln.Severity;
                                entity.UpdatedAt = DateTime.UtcNow;

                                // Each vulnerability gets its own link row on the snapshot,
                                // whether its entity is new or existing.
                                snapshot.AzureDefenderMachineRecommendationVulnerabilities.Add(new AzureDefenderMachineRecommendationVulnerabilityEntity
                                {
                                    AzureDefenderVulnerability = entity,
                                    CreatedAt = DateTime.UtcNow,
                                });
                            }

                            // Adding the snapshot also adds its link rows and any new
                            // vulnerability entities they point to. Existing vulnerabilities are
                            // already tracked, so their changed fields are updated by the same
                            // SaveChanges call.
                            ctx.AzureDefenderMachineRecommendationSnapshot.Add(snapshot);
                            ctx.SaveChanges();
                        });

                        _taskManager.Write($"[{orgItemId}] SyncAzureDefenderRecommendationVulnerabilities - saved recommendation '{recId}'");

                        # endregion


                    }
                    catch (Exception ex)
                    {
                        // Throttling is detected by searching the full exception text, inner
                        // exceptions included. The loop then stops, leaving the remaining
                        // recommendations unsaved so that a later run picks them up.
                        if (ex.ToString().Contains("TooManyRequests"))
                        {
                            _taskManager.WriteWarning($"[{orgItemId}] TooManyRequests, please restart sync later.");
                            break;
                        }
                        else
                        {
                            _taskManager.WriteError(ex, $"[{orgItemId}] Error synchronizing violations on recommendation {recId} of org {orgItemId}");
                        }
                    }
                }

                # endregion foreach org Defender Recommendation
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"[{orgItemId}] SyncAzureDefenderRecommendationVulnerabilities ");
            }
            finally
            {
                _taskManager.Write($"[{orgItemId}] SyncAzureDefenderRecommendationVulnerabilities - end");
            }
        }
        /// <summary>
        /// Returns an empty string when the device, its info JSON, the parsed agent info, its
        /// DeviceInfo row or its hardware hash is missing. Otherwise it returns a reason or an
        /// Autopilot state. Exceptions are logged and turned into a "Failed to sync" message rather
        /// than thrown.
        /// </summary>
        private async Task<string> SyncDeviceWindowsAutopilot(Guid deviceGuid, int? orgItemId = null)
        {
            // The task is started before any lookup and disposed in the finally block on every
            // exit path, including the early returns.
            var task = _taskManager.StartTask(MicrosoftOnlineServices, "SYNC_DEVICE_WINDOWS_AUTOPILOT", deviceGuid);

            try
            {
                var device = _windowsAgentController.Value.GetDevice(deviceGuid, true, orgItemId);

                if (device == null || string.IsNullOrEmpty(device.Info))
                {
                    return string.Empty;
                }

                var agentInfo = JsonConvert.DeserializeObject<AgentInfo>(device.Info);

                await using var entityContext = _dbContextFactory.Create();

                string message = string.Empty;

                // DeviceInfo is looked up by the device's numeric ID, which is its key.
                DeviceInfoEntity deviceInfoEntity = await entityContext.DeviceInfo.FindAsync(device.ID);

                if (agentInfo != null && deviceInfoEntity != null)
                {
                    if (!string.IsNullOrEmpty(agentInfo.SystemInfo.System.HardwareHash))
                    {
                        // Unsupported operating systems are rejected before settings are read or
                        // any remote call is made.
                        if (!IsOperatingSystemSupported(agentInfo.SystemInfo.OS.Caption))
                        {
                            message = $"Device with ID {device.ID} OS is not supported for Windows Autopilot.";
                        }
                        else
                        {
                            var winAgentSettings = _windowsAgentController.Value.GetWinAgentSettingsByDeviceGuid(device.Guid, false);

                            // Enrollment needs the EnrollMicrosoftAutopilot setting to be exactly
                            // true. Missing settings, false or a null value all give the "not
                            // enabled" message.
                            if (winAgentSettings == null || winAgentSettings[WinAgentSettingsKey.EnrollMicrosoftAutopilot].BoolValue != true)
                            {
                                message = $"Device with ID {device.ID} is not enabled for Windows Autopilot.";
                            }
                            else
                            {
                                // The online service and its settings are resolved for the
                                // device's organization item.
                                var service = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var settings, device.ItemID);

                                // Migration mode takes priority over enrollment. The device is
                                // unenrolled only if it has an Autopilot ID, but "Unenrolled" is
                                // returned either way.
                                if (IsOrgMigrationModeEnabled(device.ItemID))
                                {
                                    // Unenroll device from Windows Autopilot
                                    if (deviceInfoEntity.WindowsAutopilotId != null)
                                    {
                                        await UnenrollDeviceFromWindowsAutopilot(device.ID, deviceInfoEntity.AzureAdId, settings, service, entityContext);
                                    }
                                    message = "Unenrolled";
                                }
                                else
                                {
                                    // A device with both a stored Autopilot ID and a stored state
                                    // is only checked or refreshed. A device missing either value
                                    // goes to a fresh enrollment.
                                    if (deviceInfoEntity.WindowsAutopilotId != null && !string.IsNullOrEmpty(deviceInfoEntity.WindowsAutopilotState))
                                    {
                                        // Skip update if device is already enrolled
                                        if (deviceInfoEntity.WindowsAutopilotState.Equals("Enrolled", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            message = "Enrolled";
                                        }
                                        else
                                        {
                                            var autopilotDevice = await service.GetAutopilotImportedDeviceAsync(settings, deviceInfoEntity.WindowsAutopilotId.Value.ToString());

                                            // The stored ID no longer exists remotely, so the
                                            // device is enrolled again from its BIOS serial number
                                            // and hardware hash.
                                            if (autopilotDevice == null)
                                            {
                                                message = await EnrollDeviceInWindowsAutopilot(agentInfo.SystemInfo.Bios.SerialNumber, agentInfo.SystemInfo.System.HardwareHash, device.ID, settings, service, entityContext);
                                            }
                                            else
                                            {
                                                // The remote import status is mapped to a state
                                                // string, saved locally together with the remote ID,
                                                // and returned.
                                                var state = GetDeviceImportStatus(autopilotDevice.DeviceImportStatus);

                                                await UpdateDevice(device.ID, autopilotDevice.Id, state, entityContext);

                                                message = state;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        message = await EnrollDeviceInWindowsAutopilot(agentInfo.SystemInfo.Bios.SerialNumber, agentInfo.SystemInfo.System.HardwareHash, device.ID, settings, service, entityContext);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        message = string.Empty;
                    }
                }

                // The message is still empty here when the agent info or the DeviceInfo row was
                // missing.
                return message;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return $"Failed to sync device with Windows Autopilot: {ex.Message}";
            }
            finally
            {
                task?.Dispose();
            }
        }
    }
}
