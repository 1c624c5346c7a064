/*
 * Builds the devices report letter body. The filtered devices are grouped by the included
 * statuses, and each group becomes one "status: count" line. Lines are joined with <br> for HTML
 * mail or a newline for plain text.
 */
using System.Collections.Generic;
using System.Linq;

using TalleRex.CoreEnterpriseServer.Base.MailTemplate.Models;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Extensions
{
    public class DevicesReportLetterExtension
    {
        public static DevicesReportLetter GetModel(List<DevicesReportParametersTask> includes, DevicesStatusFiltered filterDevices, string periodTitle, string additionalText, bool isHtml)
        {
            string br = isHtml ? "<br>" : "\n";
            // Null or empty extra text gives an empty string; any other text gets a separator
            // before and after it.
            string messageEnd = !string.IsNullOrEmpty(additionalText) ? br + additionalText + br : string.Empty;

            var summaryBodyText = filterDevices.GetDevicesWithIncludedStatuses(includes);
            // Each group becomes "key: count", using the size of its value list.
            var summaryBody = string.Join(br, summaryBodyText.Select(x => x.Key + ": " + x.Value.Count).ToArray());

            return new DevicesReportLetter
            {
                Period = periodTitle,
                AdditionalText = messageEnd,
                DevicesInfo = summaryBody
            };
        }
    }
}
