/*
 * Serializable record of one unified audit log entry read through PsObjectProperty mappings. These
 * include the PowerShell fields PSComputerName, RunspaceId and PSShowComputerName. The audit
 * payload appears as AuditData, a string, and as AuditDataObject. AuditDataObject carries no
 * PsObjectProperty, so that mapping does not set it.
 */
using TalleRex.Providers.Base.Common.Attributes;
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineUnifiedAuditLog
    {
        [PsObjectProperty(null)]
        public string Identity { get; set; }

        [PsObjectProperty(null)]
        public string PSComputerName { get; set; }

        [PsObjectProperty(null)]
        public Guid RunspaceId { get; set; }

        [PsObjectProperty(null)]
        public bool PSShowComputerName { get; set; }

        [PsObjectProperty(null)]
        public string RecordType { get; set; }

        [PsObjectProperty(null)]
        public DateTime CreationDate { get; set; }

        [PsObjectProperty(null)]
        public string UserIds { get; set; }

        [PsObjectProperty(null)]
        public string Operations { get; set; }

        [PsObjectProperty(null)]
        public string AuditData { get; set; }

        /// <summary>
        /// ResultIndex and ResultCount are strings, not numbers, so callers must parse them before
        /// doing arithmetic.
        /// </summary>
        [PsObjectProperty(null)]
        public string ResultIndex { get; set; }

        [PsObjectProperty(null)]
        public string ResultCount { get; set; }

        [PsObjectProperty(null)]
        public bool IsValid { get; set; }

        [PsObjectProperty(null)]
        public string ObjectState { get; set; }

        public ExchangeOnlineUnifiedAuditLogAuditData AuditDataObject { get; set; }
    }

    /// <summary>
    /// Holds fields taken from audit data JSON. Newtonsoft.Json maps the key objectId onto Item, so
    /// the C# name and the JSON key differ.
    /// </summary>
    public class ExchangeOnlineUnifiedAuditLogAuditData
    {
        [JsonProperty("objectId")]
        public string Item { get; set; }
    }
}
