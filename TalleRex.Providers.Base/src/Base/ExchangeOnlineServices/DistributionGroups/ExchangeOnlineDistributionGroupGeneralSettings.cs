/*
 * Extends the display-name settings of a distribution group with name, visibility, notes, owners,
 * members and primary address. Several C# names differ from the source names, which the attribute
 * arguments supply.
 */
using TalleRex.Providers.Base.Common.Attributes;
using TalleRex.Providers.Base.Common.Runspace.Getters;
using TalleRex.Providers.Base.ExchangeOnlineServices.Enums;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    public class ExchangeOnlineDistributionGroupGeneralSettings : ExchangeOnlineDistributionGroupSettings
    {
        /// <summary>
        /// Name is read from the source property Id, not from one called Name.
        /// </summary>
        [PsObjectProperty("Id")]
        public string Name { get; set; }

        [PsObjectProperty("HiddenFromAddressListsEnabled")]
        public bool HiddenFromAddressBook { get; set; }

        [PsObjectProperty(null)]
        public string Notes { get; set; }

        /// <summary>
        /// Owners arrive as identity strings through the named property ManagedBy, with a custom
        /// getter type. The two account lists below carry no attribute, so this mapping does not
        /// cover them.
        /// </summary>
        [PsObjectProperty(null, Name = "ManagedBy", GetterType = typeof(PsObjectMultiValuedPropertyToStringGetter))]
        public List<string> ManagedByIdentity { get; set; }

        public List<ExchangeOnlineAccount> ManagedBy { get; set; }

        public List<ExchangeOnlineAccount> Members { get; set; }

        [PsObjectProperty("PrimarySmtpAddress")]
        public string EmailAddress { get; set; }

    }
}
