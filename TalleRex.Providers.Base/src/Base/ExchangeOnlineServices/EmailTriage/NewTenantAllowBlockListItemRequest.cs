/*
 * Serializable request to add entries to a list of the given type. The single Allow flag covers
 * every entry in the array.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class NewTenantAllowBlockListItemRequest
    {
        public string ListType { get; set; }

        public bool Allow { get; set; }

        public string[] Entries { get; set; }

        /// <summary>
        /// Both expiry fields are nullable, so either can be left out.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        public int? RemoveAfterDays { get; set; }

        public string Notes { get; set; }
    }
}
