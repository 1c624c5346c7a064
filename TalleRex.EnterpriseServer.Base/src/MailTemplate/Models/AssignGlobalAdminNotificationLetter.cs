/*
 * Mail template model for a global admin assignment that turns a start time and an optional end
 * time into display strings. A missing end means the assignment is permanent.
 */
using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class AssignGlobalAdminNotificationLetter : StatementModel
    {
        public string AssignedByUserDisplayName { get; set; }

        public string UserDisplayName { get; set; }

        public DateTimeOffset StartDateTime { get; set; }

        public DateTimeOffset? EndDateTime { get; set; }

        public bool Permanently => !EndDateTime.HasValue;

        /// <summary>
        /// Converted to local time and formatted with the current culture's general short pattern.
        /// ToDateStr gives null when there is no end.
        /// </summary>
        public string FromDateStr => StartDateTime.LocalDateTime.ToString("g", CultureInfo.CurrentCulture);

        public string ToDateStr => EndDateTime?.LocalDateTime.ToString("g", CultureInfo.CurrentCulture);

        public string DaysOrHours
        {
            get
            {
                if (EndDateTime == null)
                {
                    return string.Empty;
                }

                var duration = (EndDateTime - StartDateTime).Value;
                // Whole days are truncated, so anything under one day shows hours: 90 minutes
                // gives "1.5 hours" and 36 hours gives "1.5 days". The totals are doubles, so
                // fractions appear.
                return (int)duration.TotalDays <= 0 ? $"{duration.TotalHours} hours" : $"{duration.TotalDays} days";
            }
        }
    }
}
