/*
 * Serializable preview of a quarantined message: an identity plus a name-to-value map of string
 * properties.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage
{
    [Serializable]
    public class ExchangeOnlineQuarantineMessagePreview
    {
        public string Identity { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so a freshly built preview can take entries without a
        /// null check.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }
}
