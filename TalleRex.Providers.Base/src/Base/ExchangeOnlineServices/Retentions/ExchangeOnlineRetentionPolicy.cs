/*
 * Retention policy with an Id, a Name and its list of tags.
 */
using TalleRex.Providers.Base.Common.Attributes;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Retentions
{
    public class ExchangeOnlineRetentionPolicy
    {
        [PsObjectProperty(null)]
        public string Id { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }

        /// <summary>
        /// Tags is read under the name RetentionPolicyTagLinks through PsObjectPropertyName, so the
        /// C# name differs from the source name.
        /// </summary>
        [PsObjectPropertyName("RetentionPolicyTagLinks")]
        public List<ExchangeOnlineRetentionPolicyTag> Tags { get; set; }
    }
}
