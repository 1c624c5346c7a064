/*
 * Serializable entry of the tenant allow or block list. It holds the entry's value, action, list
 * type and subtype, expiry and usage dates, removal setting and notes.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class ExchangeOnlineTenantAllowBlockListItem
    {
        public string Identity { get; set; }

        public string Value { get; set; }

        public string Action { get; set; }

        public string ListType { get; set; }

        public string ListSubType { get; set; }

        /// <summary>
        /// ExpirationDate, LastUsedDate, RemoveAfter and LastModifiedDateTime are nullable, so null
        /// marks a missing value. NoExpiration is a separate flag kept beside ExpirationDate.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        public bool NoExpiration { get; set; }

        public DateTime? LastUsedDate { get; set; }

        public int? RemoveAfter { get; set; }

        public string Notes { get; set; }

        public DateTime? LastModifiedDateTime { get; set; }
    }
}
