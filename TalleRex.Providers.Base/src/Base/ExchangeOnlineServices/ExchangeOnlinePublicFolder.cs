using TalleRex.Providers.Base.Common.Runspace.Getters;
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Getters;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents a Microsoft Exchange public folder.
    /// </summary>
    public class ExchangeOnlinePublicFolder
    {
        /// <summary>
        /// Gets or sets the name of the public folder.
        /// </summary>
        [PsObjectProperty()]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identity of the public folder.
        /// </summary>
        [PsObjectProperty()]
        public string Identity { get; set; }

        /// <summary>
        /// Gets or sets the mail enabled.
        /// </summary>
        [PsObjectProperty()]
        public bool MailEnabled { get; set; }

        /// <summary>
        /// Gets or sets the name Mail recipient guid.
        /// </summary>
        [PsObjectProperty( GetterType = typeof( PsObjectToStringPropertyGetter ), Name = "MailRecipientGuid" )]
        public string MailRecipientGuid { get; set; }
    }
}
