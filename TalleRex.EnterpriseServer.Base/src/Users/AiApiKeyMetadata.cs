/*
 * Metadata for an AI API key: a prefix, plus nullable created, valid-to and last-used timestamps.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class AiApiKeyMetadata
    {
        public string Prefix { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? ValidTo { get; set; }
        public DateTime? LastUsedAt { get; set; }
    }
}
