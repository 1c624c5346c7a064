/*
 * A retention policy with an id, a name and its tag list. Tags uses PsObjectPropertyName with the
 * name RetentionPolicyTagLinks, unlike the plainly tagged Id and Name.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Retentions
{
    [AutoDataContract]
    public class ExchangeOnlineRetentionPolicy
    {
        [PsObjectProperty]
        public string Id { get; set; }

        [PsObjectProperty]
        public string Name { get; set; }
        [PsObjectPropertyName("RetentionPolicyTagLinks")]
        public List<ExchangeOnlineRetentionPolicyTag> Tags { get; set; }
    }
}
