/*
 * Editable description of a dynamic distribution group: identity fields, notes, included
 * recipients, manager, address list visibility and a set of Conditional* filters. No property
 * carries an attribute, unlike the recipient type that shares the custom attribute names.
 */
namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    [Serializable]
    public class ExchangeOnlineDynamicDistributionGroup
    {
        /// <summary>
        /// Id is a Guid here, while ExchangeOnlineAccount uses a string Id, so converting between
        /// them needs parsing or formatting.
        /// </summary>
        public Guid Id { get; set; }

        public string Identity { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Alias { get; set; }

        public string PrimaryEmailAddress { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// IncludedRecipients and ManagedBy are single strings rather than lists.
        /// </summary>
        public string IncludedRecipients { get; set; }

        public string ManagedBy { get; set; }

        public bool HiddenFromAddressListsEnabled { get; set; }

        public string ConditionalStateOrProvince { get; set; }

        public string ConditionalCompany { get; set; }

        public string ConditionalDepartment { get; set; }

        /// <summary>
        /// The fifteen conditional custom attributes pair by number with CustomAttribute1 to
        /// CustomAttribute15 on the recipient type.
        /// </summary>
        public string ConditionalCustomAttribute1 { get; set; }

        public string ConditionalCustomAttribute2 { get; set; }

        public string ConditionalCustomAttribute3 { get; set; }

        public string ConditionalCustomAttribute4 { get; set; }

        public string ConditionalCustomAttribute5 { get; set; }

        public string ConditionalCustomAttribute6 { get; set; }

        public string ConditionalCustomAttribute7 { get; set; }

        public string ConditionalCustomAttribute8 { get; set; }

        public string ConditionalCustomAttribute9 { get; set; }

        public string ConditionalCustomAttribute10 { get; set; }

        public string ConditionalCustomAttribute11 { get; set; }

        public string ConditionalCustomAttribute12 { get; set; }

        public string ConditionalCustomAttribute13 { get; set; }

        public string ConditionalCustomAttribute14 { get; set; }

        public string ConditionalCustomAttribute15 { get; set; }
    }
}
