using TalleRex.Core.Common.Attributes;
using System;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents a Microsoft Exchange Transport Sensitive Info Parameter object.
    /// </summary>
    [Serializable]
    [AutoDataContract]
    public class ExchangeOnlineTransportSensitiveInfoParameter
    {
        /// <summary>
        /// Gets or sets the Identity of the TransportSensitiveInfoParameter.
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the Name of the TransportSensitiveInfoParameter.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the MinimTumCount of the TransportSensitiveInfoParameter.
        /// </summary>
        public string MinCount { get; set; }

        /// <summary>
        /// Gets or sets the MaximumCount of the TransportSensitiveInfoParameter.
        /// </summary>
        public string MaxCount { get; set; }

        /// <summary>
        /// Gets or sets the MinimumConfidence of the TransportSensitiveInfoParameter.
        /// </summary>
        public string MinConfidence { get; set; }

        /// <summary>
        /// Gets or sets the MaximumConfidence of the TransportSensitiveInfoParameter.
        /// </summary>
        public string MaxConfidence { get; set; }
    }
}
