/*
 * Holds the settings of one dynamic distribution group as a flat, serializable record: identifiers
 * and names, the primary address, notes, owner, an address-list visibility flag, and a set of
 * conditional filter values. Every property is a plain auto-property marked as a data member. The
 * type has no behavior and no validation, so whatever fills it is responsible for the values, and
 * consumers read them back unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeOnlineDynamicDistributionGroup
    {
        /// <summary>
        /// Guid.Empty until assigned; nothing here derives it from Identity or the other name
        /// fields.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Identity { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string Alias { get; set; }
        [DataMember]
        public string PrimaryEmailAddress { get; set; }
        [DataMember]
        public string Notes { get; set; }
        /// <summary>
        /// The recipient filter and the owner are single strings rather than lists, so any multiple
        /// values stay in whatever text form the producer used.
        /// </summary>
        [DataMember]
        public string IncludedRecipients { get; set; }
        [DataMember]
        public string ManagedBy { get; set; }
        [DataMember]
        public bool HiddenFromAddressListsEnabled { get; set; }
        [DataMember]
        public string ConditionalStateOrProvince { get; set; }
        [DataMember]
        public string ConditionalCompany { get; set; }
        [DataMember]
        public string ConditionalDepartment { get; set; }
        /// <summary>
        /// The fifteen numbered custom-attribute filters are independent slots; no code here
        /// indexes, combines or checks them, and an unset slot is simply null.
        /// </summary>
        [DataMember]
        public string ConditionalCustomAttribute1 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute2 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute3 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute4 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute5 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute6 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute7 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute8 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute9 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute10 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute11 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute12 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute13 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute14 { get; set; }
        [DataMember]
        public string ConditionalCustomAttribute15 { get; set; }
    }
}
