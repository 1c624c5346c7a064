/*
 * Microsoft Graph user as read from JSON, with identity, name, address, job and phone fields.
 */
using System;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api.Entities.GraphRestApi
{
    public class GraphUser
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("accountEnabled")]
        public bool AccountEnabled { get; set; }

        [JsonProperty("userPrincipalName")]
        public string UserPrincipalName { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("givenName")]
        public string GivenName { get; set; }

        [JsonProperty("surname")]
        public string Surname { get; set; }

        [JsonProperty("streetAddress")]
        public string StreetAddress { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("jobTitle")]
        public string JobTitle { get; set; }

        [JsonProperty("department")]
        public string Department { get; set; }

        [JsonProperty("officeLocation")]
        public string OfficeLocation { get; set; }

        /// <summary>
        /// businessPhones is a JSON array, so it maps to string[], and a missing array leaves the
        /// property null.
        /// </summary>
        [JsonProperty("businessPhones")]
        public string[] BusinessPhones { get; set; }

        [JsonProperty("faxNumber")]
        public string FaxNumber { get; set; }

        [JsonProperty("mobilePhone")]
        public string MobilePhone { get; set; }

        [JsonProperty("@removed")]
        public Removed Removed { get; set; }
        
        /// <summary>
        /// The nullable types let a missing or JSON null birthday or hireDate deserialize as null
        /// without error.
        /// </summary>
        [JsonProperty("birthday")]
        public DateTime? BirthDate { get; set; }


        [JsonProperty("hireDate")]
        public DateTime? HireDate { get; set; }
    }

    public class Removed
    {
        [JsonProperty("reason")]
        public string Reason { get; set; }
    }
}
