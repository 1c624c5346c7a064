using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents a Microsoft Exchange RMS Template object.
    /// </summary>
    public class ExchangeOnlineRMSTemplate
    {
        /// <summary>
        /// Gets or sets the Identity of the RMSTemplate.
        /// </summary>
        [PsObjectProperty()]
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the Name of the RMSTemplate.
        /// </summary>
        [PsObjectProperty()]
        public string Name { get; set; }
    }
}
