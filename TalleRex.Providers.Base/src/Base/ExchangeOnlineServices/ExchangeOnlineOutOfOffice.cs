using System;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents options and configurations for Out of the Office replies for Exchange Online.
    /// </summary>
    [AutoDataContract]
    [PsObject]
    public class ExchangeOnlineOutOfOffice
    {
        /// <summary>
        /// Gets or sets a value Indicating the state of the out of the office option.
        /// </summary>
        [PsObjectProperty()]
        public HostedSolution.ExchangeOOFState AutoReplyState { get; set; }

        /// <summary>
        /// Gets or sets the start time of the out of the office reply.
        /// </summary>
        [PsObjectProperty()]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time of the out of the office reply.
        /// </summary>
        [PsObjectProperty()]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets the external out of the office message.
        /// </summary>
        [PsObjectProperty()]
        public string ExternalMessage { get; set; }

        /// <summary>
        /// Gets or sets the internal out of the office message.
        /// </summary>
        [PsObjectProperty()]
        public string InternalMessage { get; set; }

        /// <summary>
        /// Gets a value Indicating if out of the office reply is enabled or disabel.
        /// </summary>
        public bool IsEnabled => AutoReplyState == HostedSolution.ExchangeOOFState.Scheduled;
    }
}
