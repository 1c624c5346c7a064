using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Code.UltiPro.Models
{
    /// <summary>
    /// Each key below is matched only as written or through
    /// Json.NET's case-insensitive fallback, and an unmatched key leaves the property null.
    /// </summary>
    public class PersonDetails
    {
        ///<summary>
        ///Employee Identifier that an employer uses to track employee at the company level.
        ///</summary>
        [JsonProperty("employeeId")]
        public string EmployeeId { get; set; }
        ///<summary>
        ///Company Identifier
        ///</summary>
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }
        ///<summary>
        ///Identifier for a person. 
        ///</summary>
        [JsonProperty("personId")]
        public string PersonId { get; set; }
        ///<summary>
        ///Email address for the employee. Maximum of 150 characters. 
        ///</summary>
        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }
        ///<summary>
        ///Additional Email address for the employee. Maximum of 150 characters. 
        ///</summary>
        [JsonProperty("emailAddressAlternate")]
        public string EmailAddressAlternate { get; set; }
        ///<summary>
        ///Date of birth of the employee. 
        ///</summary>
        [JsonProperty("dateOfBirth")]
        public string DateOfBirth { get; set; }        
    }
}
