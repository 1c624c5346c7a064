/*
 * Synchronizes an organization's Windows Autopilot device states and Microsoft Defender machine
 * data into the local database. The Autopilot sync runs as a tracked background task: it fetches
 * the imported devices, matches each one to a stored, non-deleted device by Autopilot id, and
 * updates only devices whose stored state differs. The Defender sync first requires a Defender
 * resource group among the organization's O365 resource groups. It then gets a service proxy,
 * saves catalog entries and machines item by item, and can also sync recommendation and
 * vulnerability links. Both methods log progress and errors through the task manager and do not
 * rethrow to their caller.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;

public partial class MicrosoftOnlineServicesController : IMicrosoftOnlineServicesController
{
    private async Task SyncAutopilotDevicesInternalAsync(int orgItemId)
    {
        // The task may be null, so the finally block disposes it with a null check.
        RunningBackgroundTask? task = _taskManager.StartTask(MicrosoftOnlineServices, "SYNC_AUTOPILOT_DEVICES", orgItemId);
        try
        {
            var importedDevices = await GetAutopilotDevices(orgItemId);

            // A null or empty result skips all database work and only writes a log message.
            if (importedDevices != null && importedDevices.Any())
            {
                EnterpriseServerContext context = null;
                // Any error is held here so the context is disposed first, then rethrown with its
                // original stack trace for the outer catch to log.
                Exception? saveError = null;

                try
                {
                    context = _dbContextFactory.Create();
                    // The query is deferred and untracked, so each FirstOrDefault in the loop runs
                    // again against the database. It joins on Device.ID equal to DeviceInfo.Id and
                    // keeps only rows that have an Autopilot id.
                    var lib = context.Device.AsNoTracking().Where(d => d.ItemID == orgItemId && !d.Deleted)
                        .Join(context.DeviceInfo
                            .AsNoTracking()
                            .Where(di => di.WindowsAutopilotId != null),
                            d => d.ID, di => di.Id, (d, di) => new { Device = d, DeviceInfo = di });
                    foreach (var importedDevice in importedDevices)
                    {
                        // The match compares the string form of the stored Autopilot id with the
                        // imported device's Id.
                        var device = lib.FirstOrDefault(d => d.DeviceInfo.WindowsAutopilotId != null
                                                             && d.DeviceInfo.WindowsAutopilotId.Value.ToString()
                                                             == importedDevice.Id);
                        var autopilotStatus = GetDeviceImportStatus(importedDevice.DeviceImportStatus);
                        // Unmatched devices and devices with an empty stored state are skipped.
                        // For example, a stored state equal to the mapped status causes no update.
                        if (device != null && !string.IsNullOrEmpty(device.DeviceInfo.WindowsAutopilotState) &&
                            !device.DeviceInfo.WindowsAutopilotState.Equals(autopilotStatus))
                        {
                            await UpdateDevice(device.Device.ID, importedDevice.Id, autopilotStatus, context);
                        }
                    }

                    // The success message is reached only if no UpdateDevice call throws. The
                    // first failure skips the remaining devices.
                    _taskManager.Write("Autopilot devices synchronized successfully.");
                }
                catch (Exception ex)
                {
                    saveError = ex;
                }
                finally
                {
                    if (context != null)
                        await context.DisposeAsync();
                }

                if (saveError != null)
                {
                    ExceptionDispatchInfo.Capture(saveError).Throw();
                }
            }
            else
            {
                _taskManager.Write("No Autopilot devices found to synchronize.");
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            task?.Dispose();
        }
    }

    private async Task SyncAzureDefenderInternal(int orgItemId, bool syncMasterData = true, AzureDefenderCatalog catalog = null, bool syncLinks = true)
    {
        try
        {
            _taskManager.Write($"[{orgItemId}] SyncAzureDefenderInternal started");
            // This flag stays false, so the license check below always runs and
            // OrganizationAzureSettings must be non-null.
            bool needCheckResourceGroups = false;
            TalleRex.Providers.Base.MicrosoftOnlineServices.Office365.O365ResourceGroup[] resourceGroups = GetOrgUsersO365ResourceGroups(orgItemId);
            _taskManager.Write($"[{orgItemId}] O365ResourceGroups: " + string.Join(", ", resourceGroups?.Select(x => x.Name) ?? Array.Empty<string>()));
            // The organization counts as licensed only if at least one of its resource group names
            // is in DefenderResourceGroups.
            if (!needCheckResourceGroups && (resourceGroups == null || !resourceGroups.Any(x => DefenderResourceGroups.Contains(x.Name))))
            {
                _taskManager.Write($"[{orgItemId}] The organization does not have a license for Defender.");
                return;
            }

            var mosProxy = _microsoftOnlineServiceUtils.Value.GetMicrosoftOnlineService(out var organization, orgItemId);
            if (mosProxy != null && organization?.TenantId != null && (needCheckResourceGroups || organization?.OrganizationAzureSettings != null))
            {
                // The proxy timeout is raised to three hours before the Defender calls are made.
                mosProxy.Timeout = TimeSpan.FromHours(3);
                if (syncMasterData)
                {
                    // Existing Defender devices are loaded once and shared by every machine save
                    // below.
                    var defenderDevicesDic = GetDefenderDevicesDic(orgItemId);

                    _taskManager.Write($"[{orgItemId}] GetDefenderDevicePackages - executing.");
                    var sw = Stopwatch.StartNew();
                    var defenderDevicesMasterData = await mosProxy.GetDefenderDevicePackagesAsync(organization);
                    sw.Stop();
                    _taskManager.Write($"[{orgItemId}] GetDefenderDevicePackages - completed in {sw.Elapsed}, records: {defenderDevicesMasterData?.Items?.Count}.");
                    _taskManager.Write(defenderDevicesMasterData.Log, null, false, $"[{orgItemId}] GetDefenderDevicePackages External Log: ");

                    // Each item has its own try block, so a failed item is logged and the loop
                    // continues with the next one.
                    foreach (var item in defenderDevicesMasterData.Items)
                    {
                        try
                        {
                            // Catalog entries for the item are saved before its machine, using
                            // contexts created by the factory.
                            catalog.Save(_dbContextFactory.Create, item.Vulnerabilities, item.Recommendations);
                            SaveDefenderWithDeadlockRetry(() => SaveDefenderMachine(orgItemId, item, null, defenderDevicesDic, catalog));
                        }
                        catch (Exception ex)
                        {
                            _taskManager.WriteError(ex, $"[{orgItemId}] Failed to save defender machine {item.Machine?.Id}");
                        }
                    }
                    // The count includes items that failed to save.
                    _taskManager.Write($"[{orgItemId}] saved {defenderDevicesMasterData.Items?.Count ?? 0} defender machines");
                } //syncMasterData

                if (syncLinks)
                {
                    // The link sync runs whether or not master data was synced. When both run, it
                    // runs after the master data.
                    await SyncAzureDefenderRecommendationVulnerabilities(orgItemId, catalog, mosProxy, organization);
                }
            }
            else
            {
                _taskManager.Write($"[{orgItemId}] MOS is not configured for itemId={orgItemId}.");
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"[{orgItemId}]");
        }
        finally
        {
            // This line is written on every exit path, including the early return for an
            // unlicensed organization.
            _taskManager.Write($"[{orgItemId}] SyncAzureDefenderInternal finished");
        }
    }
}
