/*
 * Serializable request that names one list type and the ids of the entries to remove.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class RemoveTenantAllowBlockListItemRequest
    {
        public string ListType { get; set; }

        public string[] Ids { get; set; }
    }
}
