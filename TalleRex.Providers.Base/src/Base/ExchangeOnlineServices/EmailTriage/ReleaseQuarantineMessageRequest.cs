/*
 * Serializable request to release a quarantined message by identity. It carries a release-to-all
 * flag, a user list, and flags for false-positive reporting, allowing the sender and forcing.
 */
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class ReleaseQuarantineMessageRequest
    {
        public string Identity { get; set; }

        public bool ReleaseToAll { get; set; }

        /// <summary>
        /// Users is a separate list kept beside the ReleaseToAll flag.
        /// </summary>
        public string[] Users { get; set; }

        public bool ReportFalsePositive { get; set; }

        public bool AllowSender { get; set; }

        public bool Force { get; set; }
    }
}
