using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents a Microsoft Exchange OME Configuration object.
    /// </summary>
    public class ExchangeOnlineOMEConfiguration
    {
        /// <summary>
        /// Gets or sets the Identity of the OMEConfiguration.
        /// </summary>
        [PsObjectProperty()]
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the Name of the OMEConfiguration.
        /// </summary>
        [PsObjectProperty()]
        public string Name { get; set; }
    }
}
