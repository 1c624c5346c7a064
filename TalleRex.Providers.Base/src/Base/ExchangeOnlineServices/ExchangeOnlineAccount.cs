/*
 * Base shape for an Exchange Online recipient. Mailboxes, distribution groups and dynamic group
 * recipients derive from it, and most of its properties carry an attribute naming a source
 * property.
 */
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineAccount
    {
        [PsObjectProperty("Id")]
        public string Id { get; set; }

        [PsObjectProperty(null)]
        public string DisplayName { get; set; }

        /// <summary>
        /// The C# name differs from the attribute string "PrimarySmtpAddress", so renaming one does
        /// not rename the other; it is the only virtual member here.
        /// </summary>
        [PsObjectProperty("PrimarySmtpAddress")]
        public virtual string PrimaryEmailAddress { get; set; }

        [PsObjectProperty("WindowsEmailAddress")]
        public string WindowsEmailAddress { get; set; }

        [PsObjectProperty("RecipientType")]
        public ExchangeOnlineRecipientType Type { get; set; }

        [PsObjectProperty("RecipientTypeDetails")]
        public ExchangeOnlineRecipientTypeDetails TypeDetails { get; set; }

        /// <summary>
        /// Uses PsObjectPropertyName, a separate attribute type from the PsObjectProperty on its
        /// siblings.
        /// </summary>
        [PsObjectPropertyName("EmailAddresses")]
        public List<ExchangeOnlineEmailAddress> EmailAddresses { get; set; }

        [PsObjectProperty(null)]
        public string Alias { get; set; }

        /// <summary>
        /// This property and SelectorGroupType carry no attribute, unlike the rest of the class.
        /// </summary>
        public string PublicFolderPermission { get; set; }

        public ExchangeOnlineAccountSelectorGroupType? SelectorGroupType { get; set; }

    }
}
