using System.Collections.Generic;
using TalleRex.Providers.Base.Common.Attributes;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Represents the set of flags that were set on a mailbox.
    /// </summary>
    [AutoDataContract]
    public class ExchangeOnlineMailoboxFeatures
    {
        /// <summary>
        /// Properties without an attribute carry no explicit PowerShell property name.
        /// </summary>
        public bool ActiveSyncEnabled { get; set; }
        /// <summary>
        /// Lists such as this one are left null until they are assigned.
        /// </summary>
        public List<string> AddressBookPolices { get; set; }
        public bool ArchiveEnabled { get; set; }
        public string CurrentAddressBookPolicy { get; set; }
        public string CurrentRetentionPolicy { get; set; }
        public string CurrentRoleAssignmentPolicy { get; set; }
        public string CurrentUmMailboxPolicy { get; set; }
        public bool ImapEnabled { get; set; }
        public bool LitigationHold { get; set; }
        public bool LitigationHoldAvailable { get; set; }
        public bool MapiEnabled { get; set; }
        public bool OwaEnabled { get; set; }
        public bool OWAforDevicesEnabled { get; set; }
        public string PhoneNumber { get; set; }
        public bool PopEnabled { get; set; }
        public List<string> RetentionPolicies { get; set; }
        public List<string> RoleAssignmentPolicies { get; set; }
        public string SipResourceIdentifier { get; set; }
        public bool UmEnabled { get; set; }
        public List<ExchangeOnlineUmMailboxPolicy> UmMailboxPolicies { get; set; }
        public bool ForwardingEnabled { get; set; }

        /// <summary>
        /// The PowerShell property is named ForwardingAddress, so the explicit name maps it onto
        /// ForwardingTo.
        /// </summary>
        [PsObjectProperty("ForwardingAddress")]
        public ExchangeOnlineAccount ForwardingTo { get; set; }

        [PsObjectProperty("DeliverToMailboxAndForward")]
        public bool DeliverToMailboxAndForward { get; set; }

        /// <summary>
        /// HideFromAdressBook keeps its own spelling and takes its value from the
        /// HiddenFromAddressListsEnabled property, so renaming it does not change the mapping.
        /// </summary>
        [PsObjectProperty("HiddenFromAddressListsEnabled")]
        public bool HideFromAdressBook { get; set; }
        // The retention policy before the caller's change (ExchangeOnlineController seeds it from CurrentRetentionPolicy
        // and compares the two when saving).
        public string PrevRetentionPolicy { get; set; }
    }
}
