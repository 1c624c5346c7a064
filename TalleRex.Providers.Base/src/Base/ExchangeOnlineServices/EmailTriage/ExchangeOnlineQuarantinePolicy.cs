/*
 * Serializable quarantine policy summary with identity, name, policy type and two settings.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class ExchangeOnlineQuarantinePolicy
    {
        public string Identity { get; set; }

        public string Name { get; set; }

        public string PolicyType { get; set; }

        /// <summary>
        /// Nullable, so an absent value is null and stays distinct from 0.
        /// </summary>
        public int? EndUserQuarantinePermissionsValue { get; set; }

        public bool EsnEnabled { get; set; }
    }
}
