/*
 * Adds general distribution group settings on top of the inherited DisplayName. Most fields are
 * tagged PsObjectProperty; ManagedBy and Members carry no attribute.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Attributes;
using TalleRex.Core.Common.Runspace.Getters;

namespace TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups
{
    [AutoDataContract]
    public class ExchangeOnlineDistributionGroupGeneralSettings : ExchangeOnlineDistributionGroupSettings
    {
        /// <summary>
        /// Tagged with Id, not Name.
        /// </summary>
        [PsObjectProperty("Id")]
        public string Name { get; set; }

        [PsObjectProperty("HiddenFromAddressListsEnabled")]
        public bool HiddenFromAddressBook { get; set; }

        [PsObjectProperty]
        public string Notes { get; set; }

        /// <summary>
        /// Holds the ManagedBy values as strings through an explicit multi-valued getter. The
        /// untagged ManagedBy list below holds accounts, and this class does not keep the two lists
        /// in step.
        /// </summary>
        [PsObjectProperty( Name = "ManagedBy",GetterType =typeof(PsObjectMultiValuedPropertyToStringGetter))]
        public List<string> ManagedByIdentity { get; set; }

        public List<ExchangeOnlineAccount> ManagedBy { get; set; }

        public List<ExchangeOnlineAccount> Members { get; set; }

        [PsObjectProperty("PrimarySMTPAddress")]
        public string EmailAddress { get; set; }
    }
}
