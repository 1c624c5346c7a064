/*
 * A serializable retention policy tag: id, name, tag type, retention action, enabled flag and an
 * age limit.
 */
using System;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.Core.Common.Runspace.Getters;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Retentions
{
    [Serializable]
    [AutoDataContract]
    public class ExchangeOnlineRetentionPolicyTag
    {
        [PsObjectProperty]
        public string Id { get; set; }

        [PsObjectProperty]
        public string Name { get; set; }

        [PsObjectProperty]
        public ExchangeRetentionPolicyTagType Type { get; set; }

        /// <summary>
        /// Stored as an int count of days; this is the only field in the class with an explicit
        /// getter type.
        /// </summary>
        [PsObjectProperty(GetterType=typeof(PsObjectTimspanDaysToIntPropertyGetter))]
        public int AgeLimitForRetention { get; set; }

        [PsObjectProperty]
        public ExchangeRetentionPolicyTagAction RetentionAction { get; set; }

        [PsObjectProperty]
        public bool RetentionEnabled { get; set; }
    }
}
