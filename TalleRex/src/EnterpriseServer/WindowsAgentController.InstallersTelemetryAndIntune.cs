/*
 * Handles several Windows agent jobs: it builds installer entries for the TSPrint and TSScan
 * clients from a device's settings, emails an uploaded log file to a user through a mail template,
 * removes a device from an IoT hub, reads device telemetry and pads long gaps with zero-usage
 * points, refreshes Intune compliance statuses for every organization item, and queues an AIP
 * reset command. Most methods pass straight through to the WindowsAgentDataProvider singleton.
 * Telemetry and hub removal first look up the device's stored connection string and use it to pick
 * the AzureIoTHub instance. Telemetry and AIP reset log failures through the task manager and
 * rethrow, while the Intune sweep logs each item's failure and moves on.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Providers.Base.WinAgent;
using TalleRex.Core.Common.Providers.Base.WinAgent.Commands;
using TalleRex.Core.Common.Providers.Base.WinAgent.Infos;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Common.MailTemplate;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer
{
	public partial class WindowsAgentController : IWindowsAgentController
    {
        /// <summary>
        /// Always returns exactly two entries, print first and scan second. Each entry takes its
        /// Name and StringValue from a URL setting, and its PName, PChecker and PEnabled from the
        /// matching enabled setting. The four setting keys are read by indexer, so they must be
        /// present in the settings for this device.
        /// </summary>
        public List<AppEntity> GetInstallersByDeviceGuid(Guid deviceGuid)
        {
            var result = new List<AppEntity>();
            var settings = GetWinAgentSettingsByDeviceGuid(deviceGuid);

            // PChecker becomes false when the enabled setting has no BoolValue. PEnabled mirrors
            // whether the user may change that setting.
            result.Add(new AppEntity
            {
                Name = settings[WinAgentSettingsKey.TsPrinterUrl].Key,
                Value = null,
                Enabled = null,
                IntValue = null,
                StringValue = settings[WinAgentSettingsKey.TsPrinterUrl].Value,
                BoolValue = null,
                Installer = "{0}",
                ParentChecker = 0,
                Parameters = "/VERYSILENT",
                ProgramName = "TSPrint Client",
                PName = settings[WinAgentSettingsKey.TsPrintEnabled].Key,
                PChecker = settings[WinAgentSettingsKey.TsPrintEnabled].BoolValue ?? false,
                PEnabled = settings[WinAgentSettingsKey.TsPrintEnabled].AllowUserControl
            });

            // Same literal Installer, ParentChecker and Parameters values as the print entry; only
            // the settings keys and ProgramName differ.
            result.Add(new AppEntity
            {
                Name = settings[WinAgentSettingsKey.TsScanUrl].Key,
                Value = null,
                Enabled = null,
                IntValue = null,
                StringValue = settings[WinAgentSettingsKey.TsScanUrl].Value,
                BoolValue = null,
                Installer = "{0}",
                ParentChecker = 0,
                Parameters = "/VERYSILENT",
                ProgramName = "TSScan Client",
                PName = settings[WinAgentSettingsKey.TsScanEnabled].Key,
                PChecker = settings[WinAgentSettingsKey.TsScanEnabled].BoolValue ?? false,
                PEnabled = settings[WinAgentSettingsKey.TsScanEnabled].AllowUserControl
            });

            return result;
        }

        /// <summary>
        /// Stores the flag through the data provider with no checks here.
        /// </summary>
        public void SetUpdateInProcess(Guid guid, bool value)
        {
            Singleton<WindowsAgentDataProvider>.Inst.SetUpdateInProcess(guid, value);
        }

        /// <summary>
        /// Loads the device and user, fills the "WinAgentLogs" template for that user, and sends
        /// the file as a single attachment.
        /// </summary>
        public void SendLogsEmail(Guid guid, int userId, string fileName, byte[] file)
        {
            var device = GetDevice(guid, withIp: false);
            var user = _userController.Value.GetUser(userId);

            var bodyIsHtml = user.HtmlMail;
            var template = _userController.Value.GetMailTemplate(user.UserId, "WinAgentLogs");
            var subject = template.Subject;
            // The user's HtmlMail flag picks the template variant here and is also passed to
            // SendMessage as bodyIsHtml, so the body format and the send flag always agree.
            var body = user.HtmlMail ? template.HtmlBody : template.TextBody;
            var priority = template.Priority;
            var from = template.From;
            var to = user.Email;
            // Combines the template CC and the user's secondary email. Nulls are dropped,
            // semicolons become commas, ends are trimmed, empty entries are dropped, and the rest
            // are joined with commas. Example: CC "a@x;b@x " and secondary null give "a@x,b@x".
            // When both are null or empty, cc is "".
            var cc = string.Join(",",
                new[] {template.CC, user.SecondaryEmail}
                    .Where(o => o != null)
                    .Select(o => o.Replace(";", ",").Trim())
                    .Where(o => o != ""));

            // Only the UserName (the user's first name) and DeviceName placeholders are supplied;
            // the same table fills both the subject and the body.
            var templateParams = new TemplateHashtable(_userController.Value, _organizationController.Value)
            {
                {"UserName", user.FirstName},
                {"DeviceName", device.Name}
            };
            subject = _packageController.Value.EvaluateTemplate(subject, templateParams);
            body = _packageController.Value.EvaluateTemplate(body, templateParams);

            // The byte array is wrapped in a MemoryStream and named with the caller's fileName.
            var attachments = new[]
            {
                new Attachment(new System.IO.MemoryStream(file), fileName),
            };
            var result = _mailHelper.Value.SendMessage(
                from,
                to,
                cc,
                subject,
                body,
                _userController.Value.GetUserGlobalMailCSSSettings(userId),
                priority,
                bodyIsHtml,
                attachments,
                template.AipLabelId);

            // A negative SendMessage result is turned into a business error exception; zero or
            // above is treated as sent.
            if (result < 0) throw BusinessErrorCodes.Throw(result);
        }

        /// <summary>
        /// The hub instance is chosen by the connection string stored for this device's ID, so a
        /// device is removed from the hub it was registered under.
        /// </summary>
        public void RemoveDeviceFromAzureIoTHub(Guid deviceGuid)
        {
            var device = GetDevice(deviceGuid, withIp: false);
            var connString = Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionString(device.ID);
            Singleton<AzureIoTHub>.Inst[connString]
                .RemoveDevice(device, _taskManager);
        }

        /// <summary>
        /// Fetches samples for the range from the device's hub, sorts them by date, and inserts two
        /// synthetic samples into every gap of 15 minutes or more. The synthetic samples show zero
        /// usage across the gap instead of leaving only two distant readings.
        /// </summary>
        public TelemetryInfo[] GetTelemetry(int deviceId, DateTime dateStart, DateTime dateEnd)
        {
            try
            {
                var device = GetDevice(deviceId, withIp: false);
                var connString = Singleton<WindowsAgentDataProvider>.Inst.GetAzureIotConnectionString(device.ID);

                // RunSync blocks the calling thread until the hub query finishes. Sorting here is
                // required because the gap scan below compares neighbours.
                var resultTmp = AsyncHelpers.RunSync(() => Singleton<AzureIoTHub>.Inst[connString].GetTelemetry(device.IoTName, dateStart, dateEnd))
                    .OrderBy(o => o.Date)
                    .ToArray();

                var interpolationData = new List<TelemetryInfo>();
                // With two or fewer samples, nothing is padded, even if the two samples are hours
                // apart.
                if (resultTmp.Length > 2)
                {
                    var minDistance = TimeSpan.FromMinutes(15);
                    var halfMinDistance = TimeSpan.FromMinutes(5);
                    for (int i = 0; i < resultTmp.Length - 1; i++)
                    {
                        var item1 = resultTmp[i];
                        var item2 = resultTmp[i + 1];
                        // Example: samples at 10:00 and 10:30 differ by 30 minutes, so synthetic
                        // points are added at 10:05 and 10:25. Samples at 10:00 and 10:14 get
                        // none.
                        if (item2.Date - item1.Date >= minDistance)
                        {
                            // The first synthetic point sits 5 minutes after the earlier sample.
                            // CPU, memory, network and paging usage are zero, totals and bandwidth
                            // are kept, and drive usage is carried over unchanged.
                            interpolationData.Add(new TelemetryInfo
                            {
                                Date = item1.Date + halfMinDistance,
                                Cpu = item1.Cpu.Select(o => new TelemetryInfo.CpuInfo
                                {
                                    Name = o.Name,
                                    PercentUssage = 0M,
                                }).ToArray(),
                                Drive = item1.Drive.Select(o => new TelemetryInfo.DriveInfo
                                {
                                    Name = o.Name,
                                    InUseMb = o.InUseMb,
                                    TotalMb = o.TotalMb,
                                }).ToArray(),
                                Memory = new TelemetryInfo.MemoryInfo
                                {
                                    InUseMb = 0,
                                    TotalMb = item1.Memory.TotalMb,
                                },
                                Network = item1.Network.Select(o => new TelemetryInfo.NetworkInfo
                                {
                                    Name = o.Name,
                                    PercentUssage = 0M,
                                    Bandwidth = o.Bandwidth,
                                    ReceivedBytesPerSec = 0,
                                    SentBytesPerSec = 0,
                                }).ToArray(),
                                PagingFile = new TelemetryInfo.MemoryInfo
                                {
                                    InUseMb = 0,
                                    TotalMb = item1.PagingFile?.TotalMb ?? item1.Memory.TotalMb,
                                },
                                Location = item1.Location
                            });
                            // The second point sits 5 minutes before the later sample, but every
                            // name, total and the location still come from the earlier sample
                            // (item1).
                            interpolationData.Add(new TelemetryInfo
                            {
                                Date = item2.Date - halfMinDistance,
                                Cpu = item1.Cpu.Select(o => new TelemetryInfo.CpuInfo
                                {
                                    Name = o.Name,
                                    PercentUssage = 0M,
                                }).ToArray(),
                                Drive = item1.Drive.Select(o => new TelemetryInfo.DriveInfo
                                {
                                    Name = o.Name,
                                    InUseMb = o.InUseMb,
                                    TotalMb = o.TotalMb,
                                }).ToArray(),
                                Memory = new TelemetryInfo.MemoryInfo
                                {
                                    InUseMb = 0,
                                    TotalMb = item1.Memory.TotalMb,
                                },
                                Network = item1.Network.Select(o => new TelemetryInfo.NetworkInfo
                                {
                                    Name = o.Name,
                                    PercentUssage = 0M,
                                    Bandwidth = o.Bandwidth,
                                    ReceivedBytesPerSec = 0,
                                    SentBytesPerSec = 0,
                                }).ToArray(),
                                PagingFile = new TelemetryInfo.MemoryInfo
                                {
                                    InUseMb = 0,
                                    TotalMb = item1.PagingFile?.TotalMb ?? item1.Memory.TotalMb,
                                },
                                Location = item1.Location
                            });
                        }
                    }
                }

                // Union removes duplicates by the TelemetryInfo equality rules, and the combined
                // series is then sorted by date.
                return resultTmp.Union(interpolationData).OrderBy(o => o.Date).ToArray();
            }
            catch (Exception ex)
            {
                // The failing call opens a WINDOWS_AGENT/GetTelemetry task only to record the
                // error, completes it, then rethrows the original exception with its stack.
                _taskManager.Value.StartTask("WINDOWS_AGENT", "GetTelemetry");
                _taskManager.Value.WriteError(ex);
                _taskManager.Value.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Walks every device item ID and matches the organization's devices to directory devices
        /// by name. For each device, the status is stored only when it differs from the current
        /// one.
        /// </summary>
        public void UpdateIntuneCompliantStatuses()
        {
            _taskManager.Value.Write("UpdateIntuneCompliantStatuses - started...");

            var itemIds = Singleton<WindowsAgentDataProvider>.Inst.GetDeviceItemIds();
            foreach (var itemId in itemIds)
            {
                try
                {
                    //https://docs.microsoft.com/ru-ru/azure/active-directory/devices/manage-device-identities#view-devices-using-the-azure-ad-graph-api
                    _taskManager.Value.Write($"Starting UpdateIntuneCompliantStatuses for ItemId={itemId}");
                    OrganizationO365Settings setting;
                    MicrosoftOnlineServices mos;
                    try
                    {
                        // Failures while building the online service are caught here on purpose.
                        // The item then falls into the Unknown branch below instead of reaching
                        // the outer warning handler.
                        setting = _azureSubscriptionsController.Value.CreateMicrosoftOnlineService(itemId, out mos);
                    }
                    catch (Exception ex)
                    {
                        setting = null;
                        mos = null;
                        _taskManager.Value.Write(ex.Message);
                    }

                    // A missing service or missing settings marks every device of the item Unknown
                    // in one call.
                    if (setting == null || mos == null)
                    {
                        _taskManager.Value.Write($"MOS is not configured for itemId={itemId}");
                        Singleton<WindowsAgentDataProvider>.Inst.SetIntuneCompliantStatusByItemId(itemId, IntuneCompliantStatus.Unknown);
                    }
                    else if (String.IsNullOrEmpty(setting.Username))
                    {
                        _taskManager.Value.Write($"Username is not set in MOS settings for itemId={itemId}");
                        Singleton<WindowsAgentDataProvider>.Inst.SetIntuneCompliantStatusByItemId(itemId, IntuneCompliantStatus.Unknown);
                    }
                    else
                    {
                        var aadDevices = mos.GetAllDevices(setting);
                        _taskManager.Value.Write($"AAD Devices count: {aadDevices?.Length}");
                        // Requests the first page with page size Int32.MaxValue, which in effect
                        // loads all devices of the item in a single page.
                        var orgDevices = GetDevicesPaged(itemId, null, null, null, 0, Int32.MaxValue);
                        _taskManager.Value.Write($"Org Devices count: {orgDevices?.Items?.Length}");
                        foreach (var device in orgDevices.Items)
                        {
                            // Matching uses ordinal, case-sensitive name equality. When several
                            // directory devices share a name, the first one wins.
                            var aadDevice = aadDevices.FirstOrDefault(o => o.DisplayName == device.Name);
                            // No match or a null IsCompliant gives Unknown; true gives Compliant;
                            // false gives Noncompliant.
                            var compliant = aadDevice?.IsCompliant == null
                                ? IntuneCompliantStatus.Unknown
                                : (aadDevice.IsCompliant.Value
                                    ? IntuneCompliantStatus.Compliant
                                    : IntuneCompliantStatus.Noncompliant);
                            if (compliant != device.IntuneCompliantStatus)
                            {
                                _taskManager.Value.Write($"DeviceId= {device.ID}, IntuneCompliantStatus = {compliant}");
                                Singleton<WindowsAgentDataProvider>.Inst.SetIntuneCompliantStatus(device.ID, compliant);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure for this item is logged as a warning and the loop moves on
                    // to the next item, so one organization cannot stop the sweep.
                    _taskManager.Value.WriteWarning(ex.ToString());
                }

                _taskManager.Value.Write($"End UpdateIntuneCompliantStatuses for ItemId={itemId}");
            }

            _taskManager.Value.Write("UpdateIntuneCompliantStatuses - finished...");
        }

        public bool IsRemoteAdUser(int accountId)
        {
            return Singleton<WindowsAgentDataProvider>.Inst.IsRemoteAdUser(accountId);
        }

        /// <summary>
        /// Materializes the provider's device info for the account into an array.
        /// </summary>
        public DeviceInfo[] GetDevicesByAccountId(int accountId)
        {
            return Singleton<WindowsAgentDataProvider>
                .Inst.GetDevicesInfoByAccountId(accountId)
                .ToArray();
        }
        
        /// <summary>
        /// Queues a ResetAipSettingsCommand for the device inside a RESET_AIP task tied to deviceId
        /// and returns AddDeviceCommand's result.
        /// </summary>
        public int ResetAipSettings(int deviceId)
        {
            _taskManager.Value.StartTask("WINDOWS_AGENT", "RESET_AIP", deviceId);
            try
            {
                return AddDeviceCommand(deviceId, new ResetAipSettingsCommand());
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
                throw;
            }
            finally
            {
                // The task is completed on both paths: after success, and after the error is
                // logged and rethrown.
                _taskManager.Value.CompleteTask();
            }
        }
    }
}
