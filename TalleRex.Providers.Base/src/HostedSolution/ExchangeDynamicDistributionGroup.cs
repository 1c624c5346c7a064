/*
 * Holds a dynamic distribution group's identity, addresses, owner, address-list visibility and
 * recipient filter values as a serializable data contract, with each stored property marked as a
 * data member. GetManagedByAccountNameOnly only reads ManagedBy and returns its final path
 * segment; it changes no state. The filter properties are plain strings, and nothing here checks
 * or combines them.
 */
using TalleRex.Providers.Common.Attributes;
using TalleRex.Providers.ResultObjects;
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// Dynamic distribution group settings, including recipient filter conditions.
    /// </summary>
    [Serializable]
    [DataContract]
    [AutoDataContract]
    public class ExchangeDynamicDistributionGroup
    {
        /// <summary>
        /// An instance that never sets Id keeps Guid.Empty.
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
        /// The Conditional properties below are the filter values for the group's recipients.
        /// </summary>
        [DataMember]
        public string IncludedRecipients { get; set; }

        [DataMember]
        public string ManagedBy { get; set; }

        /// <summary>
        /// An unset flag keeps the bool default, false.
        /// </summary>
        [DataMember]
        public bool HiddenFromAddressListsEnabled { get; set; }

        [DataMember]
        public string ConditionalStateOrProvince { get; set; }

        [DataMember]
        public string ConditionalCompany { get; set; }

        [DataMember]
        public string ConditionalDepartment { get; set; }

        /// <summary>
        /// The fifteen custom attribute conditions are independent string slots, numbered 1 to 15,
        /// with no array or index behind them.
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

        /// <summary>
        /// Returns the text after the last slash of ManagedBy, or null when it is blank or has no
        /// slash.
        /// </summary>
        public string GetManagedByAccountNameOnly()
        {
            // A whitespace-only value such as "   " is treated like null, and the check runs first
            // so that LastIndexOf is never called on null.
            if (string.IsNullOrWhiteSpace(ManagedBy))
            {
                return null;
            }

            // The last slash is taken rather than the first, so "a/b/c" yields "c" and not "b/c".
            int slashIndex = ManagedBy.LastIndexOf('/');
            // A value with no slash, such as "jdoe", returns null rather than the value itself.
            if (slashIndex < 0)
            {
                return null;
            }

            // For example "contoso.com/Users/jdoe" yields "jdoe"; a trailing slash yields an empty
            // string.
            return ManagedBy.Substring(slashIndex + 1);
        }
    }
}
