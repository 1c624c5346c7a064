/*
 * Serializable retention tag with id, name, type, age limit, retention action and enabled flag.
 */
using System;
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Getters;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.Retentions
{
    [Serializable]
    public class ExchangeOnlineRetentionPolicyTag
    {
        [PsObjectProperty(null)]
        public string Id { get; set; }

        [PsObjectProperty(null)]
        public string Name { get; set; }

        [PsObjectProperty(null)]
        public ExchangeRetentionPolicyTagType Type { get; set; }

        /// <summary>
        /// AgeLimitForRetention names a custom getter type and is held as a whole-number int. The
        /// other properties here give no getter type.
        /// </summary>
        [PsObjectProperty(null, GetterType = typeof(PsObjectTimspanDaysToIntPropertyGetter))]
        public int AgeLimitForRetention { get; set; }

        [PsObjectProperty(null)]
        public ExchangeRetentionPolicyTagAction RetentionAction { get; set; }

        [PsObjectProperty(null)]
        public bool RetentionEnabled { get; set; }
    }
}
