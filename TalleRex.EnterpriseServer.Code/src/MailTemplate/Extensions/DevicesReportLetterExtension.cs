/*
 * Builds the devices report letter from a filtered device set. It holds per-status counts for the
 * statuses asked for and a count of distinct devices by cloud update readiness. Each list is
 * joined into one string using an HTML or plain-text line break chosen by isHtml, and the optional
 * extra text is framed by that same break.
 */
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class DevicesReportLetterExtension
    {
        public static DevicesReportLetter GetModel(List<DevicesReportParametersTask> includes, DevicesStatusFiltered filterDevices, string periodTitle, string additionalText, bool isHtml)
        {
            string reportLineBreak = isHtml ? "<br>" : "\n";

            // Non-empty text gets a break before and after it, so "Note" becomes "<br>Note<br>" in
            // HTML. Null or empty text yields an empty string.
            string additionalText2 = !string.IsNullOrEmpty(additionalText) ? reportLineBreak + additionalText + reportLineBreak : string.Empty;

            var stats = filterDevices.GetDevicesWithIncludedStatuses(includes);

            // One line per included status, as "Status: N", where N is the size of that status's
            // device list.
            string devicesInfo = string.Join(reportLineBreak, stats.Select(x => x.Key.ToString() + ": " + x.Value.Count).ToArray());

            string autopatchInfo = string.Join(reportLineBreak, GetAutopatchReadinessCounts(filterDevices).Select(x => x.Key + ": " + x.Value));

            return new DevicesReportLetter
            {
                Period = periodTitle,
                AdditionalText = additionalText2,
                DevicesInfo = devicesInfo,
                AutopatchInfo = autopatchInfo
            };
        }

        private static Dictionary<string, int> GetAutopatchReadinessCounts(DevicesStatusFiltered filterDevices)
        {
            // A device listed under several statuses is counted once, because devices are grouped
            // by ID and only the first is kept. The survivors are then grouped by readiness label
            // and ordered by label.
            return filterDevices.Devices.Values
                .SelectMany(x => x)
                .GroupBy(x => x.ID)
                .Select(x => x.First())
                .GroupBy(x => GetAutopatchReadinessLabel(x))
                .OrderBy(x => x.Key)
                .ToDictionary(x => x.Key, x => x.Count());
        }

        private static string GetAutopatchReadinessLabel(DeviceInfo device)
        {
            switch (device.CloudUpdateReadiness)
            {
                case CloudUpdateReadiness.NotEvaluated:
                    return "Not Evaluated";
                case CloudUpdateReadiness.ReadyForWufbAndAutopatch:
                    return "Ready for WUfB and Autopatch";
                case CloudUpdateReadiness.ReadyForWufb:
                    return "Ready for WUfB";
                // Any readiness value other than the three above is reported as Not Ready.
                default:
                    return "Not Ready";
            }
        }
    }
}
