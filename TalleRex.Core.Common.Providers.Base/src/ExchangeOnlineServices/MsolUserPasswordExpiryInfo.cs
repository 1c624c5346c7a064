/*
 * Works out a user's local password expiry time from the last change and a validity period in
 * days. It then decides whether a notice is due by comparing the days left with NotificationDays.
 */
using System;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    [AutoDataContract]
    public class MsolUserPasswordExpiryInfo
    {
        public string UserPrincipalName { get; set; }
        public DateTime? LastPasswordChangeTimestamp { get; set; }
        public int? ValidityPeriod { get; set; }
        public int? NotificationDays { get; set; }
        public bool PasswordNeverExpires { get; set; }

        /// <summary>
        /// Recomputed on every read through GetPasswordExpiryLocalTime.
        /// </summary>
        public DateTime? PasswordExpiryLocalTime => GetPasswordExpiryLocalTime();

        public bool IsNeedNotification
        {
            get
            {
                var expiryLocalTime = PasswordExpiryLocalTime;
                // All three inputs and the computed expiry must be non-null; otherwise no notice
                // is due.
                if (LastPasswordChangeTimestamp != null && ValidityPeriod != null && NotificationDays != null &&
                    expiryLocalTime != null)
                {
                    // TimeSpan.Days truncates toward zero, so an expiry 3.9 days away gives 3, and
                    // with NotificationDays 7 the check 3 <= 7 is true; an expiry already past
                    // gives a negative count, which also passes.
                    var daysDifferense = expiryLocalTime.Value.Subtract(DateTime.Now).Days;
                    return daysDifferense <= NotificationDays;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns null unless both the last change and the validity period are set.
        /// </summary>
        private DateTime? GetPasswordExpiryLocalTime()
        {
            try
            {
                // Adds the validity days to the last change time, then converts to local time; for
                // example, last change plus 90 days.
                return (LastPasswordChangeTimestamp != null && ValidityPeriod != null)
                    ? LastPasswordChangeTimestamp.Value.AddDays(ValidityPeriod.Value).ToLocalTime()
                    : (DateTime?) null;
            }
            catch (Exception)
            {
                // AddDays throws ArgumentOutOfRangeException when the result leaves DateTime's
                // range, for example with a very large ValidityPeriod; MaxValue is returned
                // instead, so the expiry reads as far in the future.
                return DateTime.MaxValue;
            }
        }
    }
}
