/*
 * Builds the mail model for a devices status report by turning the filtered device groups into one
 * text block, one line per group. A single flag chooses HTML or plain-text line breaks for both
 * the extra text and the device lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.MailTemplate
{
    public class DevicesReportLetterExtension
    {
        public static DevicesReportLetter GetModel(
            List<DevicesReportParametersTask> includes,
            DevicesStatusFiltered filterDevices,
            string periodTitle, string additionalText, bool isHtml)
        {
            var br = isHtml ? "<br>" : "\n";

            // Extra text gets a break before and after it, so it stands on its own line; null or
            // empty text adds nothing.
            var additionalTextFinal = !string.IsNullOrEmpty(additionalText) ? $"{br}{additionalText}{br}" : string.Empty;

            var defices = filterDevices.GetDevicesWithIncludedStatuses(includes);
            // Each group prints as its key, a colon and the number of devices, so a group holding
            // 3 devices gives "<key>: 3".
            var devicesInfo = string.Join($"{br}", defices.Select(x => x.Key + ": " + x.Value.Count).ToArray());

            return new DevicesReportLetter()
            {
                Period = periodTitle,
                AdditionalText = additionalTextFinal,
                DevicesInfo = devicesInfo,
            };
        }
    }
}
