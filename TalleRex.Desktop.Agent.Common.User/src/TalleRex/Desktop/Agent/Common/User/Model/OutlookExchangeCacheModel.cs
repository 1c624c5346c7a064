/*
 * Records a mailbox store's current offline-cache settings and works out target settings for a
 * requested MapiExchangeCache mode, so both can be compared and logged. The constructor reads
 * IsCached, DaysToKeepOffline and MonthsToKeepOffline from the store once, and later changes to
 * the store do not show here. HasChanges reports whether any target value differs from its
 * original, and the two string methods format each side in the same layout.
 */
using Redemption;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.Desktop.Agent.Common.User.Model
{
    public class OutlookExchangeCacheModel
    {
        public OutlookExchangeCacheModel(
            RDOExchangeMailboxStore mailboxStore,
            MapiExchangeCache newCache)
        {
            OriginalIsCached = mailboxStore.IsCached;
            OriginalDaysToKeepOffline = mailboxStore.DaysToKeepOffline;
            OriginalMonthsToKeepOffline = mailboxStore.MonthsToKeepOffline;

            // These defaults serve the cached modes: caching on with both windows at zero, so each
            // Cached case sets only the window it names and the other stays zero.
            NewIsCached = true;
            NewMonthsToKeepOffline = 0;
            NewDaysToKeepOffline = 0;

            switch (newCache)
            {
                // Copies every original value, so HasChanges returns false for this mode.
                case MapiExchangeCache.KeepFullMail:
                    NewIsCached = OriginalIsCached;
                    NewDaysToKeepOffline = OriginalDaysToKeepOffline;
                    NewMonthsToKeepOffline = OriginalMonthsToKeepOffline;
                    break;
                // Turns caching off but keeps the original day and month windows.
                case MapiExchangeCache.All:
                    NewIsCached = false;
                    NewDaysToKeepOffline = OriginalDaysToKeepOffline;
                    NewMonthsToKeepOffline = OriginalMonthsToKeepOffline;
                    break;
                case MapiExchangeCache.Cached3Days:
                    NewDaysToKeepOffline = 3;
                    break;
                case MapiExchangeCache.Cached7Days:
                    NewDaysToKeepOffline = 7;
                    break;
                case MapiExchangeCache.Cached14Days:
                    NewDaysToKeepOffline = 14;
                    break;
                case MapiExchangeCache.Cached1Month:
                    NewMonthsToKeepOffline = 1;
                    break;
                case MapiExchangeCache.Cached3Months:
                    NewMonthsToKeepOffline = 3;
                    break;
                case MapiExchangeCache.Cached6Months:
                    NewMonthsToKeepOffline = 6;
                    break;
                case MapiExchangeCache.Cached12Months:
                    NewMonthsToKeepOffline = 12;
                    break;
                case MapiExchangeCache.Cached24Months:
                    NewMonthsToKeepOffline = 24;
                    break;
                // Leaves the defaults in place: cached, with both windows zero.
                case MapiExchangeCache.AllNotCached:
                    break;
                // Any value not listed, including an undefined cast integer, throws
                // NotImplementedException carrying the value's text.
                default:
                    throw new System.NotImplementedException(newCache.ToString());
            }
        }

        public bool OriginalIsCached { get; set; }
        public int OriginalDaysToKeepOffline { get; set; }
        public int OriginalMonthsToKeepOffline { get; set; }
        public bool NewIsCached { get; set; }
        public int NewDaysToKeepOffline { get; set; }
        public int NewMonthsToKeepOffline { get; set; }

        /// <summary>
        /// Example: original cached with 0 days and 12 months, mode Cached3Days gives 3 days and 0
        /// months, so two fields differ and this returns true.
        /// </summary>
        public bool HasChanges()
        {
            return OriginalIsCached != NewIsCached ||
                   OriginalDaysToKeepOffline != NewDaysToKeepOffline ||
                   OriginalMonthsToKeepOffline != NewMonthsToKeepOffline;
        }

        public string ToOriginalString()
        {
            return $"IsCached {OriginalIsCached}, " +
                   $"DaysToKeepOffline {OriginalDaysToKeepOffline}, " +
                   $"MonthsToKeepOffline {OriginalMonthsToKeepOffline}";
        }

        public string ToNewString()
        {
            return $"IsCached {NewIsCached}, " +
                   $"DaysToKeepOffline {NewDaysToKeepOffline}, " +
                   $"MonthsToKeepOffline {NewMonthsToKeepOffline}";
        }
    }
}
