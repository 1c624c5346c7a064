/*
 * Data contract for one directory user: identity, account state, postal address, job, contact
 * fields, manager and dates. Every property is a DataMember, so all of them round-trip through
 * data-contract serialization. UsersResponse carries a list of these together with a delta link.
 */
using System;
using System.Runtime.Serialization;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    [DataContract]
    [AutoDataContract]
    public class User
    {
        [DataMember]
        public string Id { set; get; }

        [DataMember]
        public bool AccountEnabled { set; get; }

        [DataMember]
        public string UserPrincipalName { set; get; }

        [DataMember]
        public string DisplayName { set; get; }

        [DataMember]
        public string GivenName { set; get; }

        [DataMember]
        public string Surname { set; get; }

        [DataMember]
        public string StreetAddress { set; get; }

        [DataMember]
        public string City { set; get; }

        [DataMember]
        public string State { set; get; }

        [DataMember]
        public string PostalCode { set; get; }

        [DataMember]
        public string Country { set; get; }

        [DataMember]
        public string JobTitle { set; get; }

        [DataMember]
        public string Department { set; get; }

        [DataMember]
        public string OfficeLocation { set; get; }

        /// <summary>
        /// The array is not created here, so it stays null unless it is set or deserialized.
        /// </summary>
        [DataMember]
        public string[] BusinessPhones { set; get; }

        [DataMember]
        public string FaxNumber { get; set; }

        [DataMember]
        public string MobilePhone { get; set; }

        /// <summary>
        /// Defaults to false on construction, so a user counts as removed only when this is set
        /// explicitly.
        /// </summary>
        [DataMember]
        public bool Removed { get; set; }

        [DataMember]
        public string ManagerUpn { get; set; }

        /// <summary>
        /// Nullable, so an absent birth date stays null rather than becoming DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? BirthDate { get; set; }

        [DataMember]
        public DateTime? HireDate { get; set; }

        // Set when the delta read reports the user's manager removed (MicrosoftOnlineServicesController.UpdateAdUserAttributes clears it in AD).
        [DataMember]
        public bool ManagerRemoved { get; set; }
    }
}
