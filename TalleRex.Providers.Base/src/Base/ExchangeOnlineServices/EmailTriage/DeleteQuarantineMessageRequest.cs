/*
 * Serializable request that names a quarantined message by identity, together with an array of
 * recipient addresses.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class DeleteQuarantineMessageRequest
    {
        public string Identity { get; set; }

        public string[] RecipientAddresses { get; set; }
    }
}
