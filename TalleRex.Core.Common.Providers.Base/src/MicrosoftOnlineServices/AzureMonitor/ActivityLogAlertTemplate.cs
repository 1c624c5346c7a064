/*
 * Describes an activity log alert condition as plain strings for category, level, status,
 * operation name and caller, tied to a shared AlertTemplate. Three getters turn the stored
 * category, level and status text into enum values when asked.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class ActivityLogAlertTemplate
    {
        public int Id { get; set; }
        public AlertTemplate AlertTemplate { get; set; }
        public string Category { get; set; }
        public string Level { get; set; }
        public string Status { get; set; }
        public string OperationName { get; set; }
        public string Caller { get; set; }

        /// <summary>
        /// Enum.Parse is case-sensitive and throws on null, empty or unmatched text, so this getter
        /// and the two below work only when the string holds an exact member name or a number.
        /// </summary>
        public AlertCategory GetAlertCategory()
        {
            return (AlertCategory)Enum.Parse(typeof(AlertCategory), Category);
        }

        public AlertEventLevel GetAlertEventLevel()
        {
            return (AlertEventLevel)Enum.Parse(typeof(AlertEventLevel), Level);
        }

        public AlertStatus GetAlertStatus()
        {
            return (AlertStatus)Enum.Parse(typeof(AlertStatus), Status);
        }
    }
}
