using System;
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Code.UltiPro.Models
{
    /// <summary>
    /// Each record also carries paging fields; Page, PerPage and PagesCount are repeated on every
    /// item instead of being sent once for the list.
    /// </summary>
    public class EmployeeContact
    {
        ///<summary>
        ///Identifier that an employer uses to track employee at the company level.
        ///</summary>
        [JsonProperty("employeeId")]
        public string EmployeeId { get; set; }

        ///<summary>
        ///Identifier for a contact. Can be treated as the employee.
        ///</summary>
        [JsonProperty("contactId")]
        public string ContactId { get; set; }

        ///<summary>
        ///Identifier that a person has. Can span across multiple companies.
        ///</summary>
        [JsonProperty("personID")]
        public string PersonId { get; set; }

        ///<summary>
        ///Date the person was born
        ///</summary>
        [JsonProperty("dateOfBirth")]
        public DateTime DateOfBirth { get; set; }

        ///<summary>
        ///Email address for the employee. Maximum of 150 characters. Can also be the alternative, personal email
        ///address.
        ///</summary>
        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }

        ///<summary>
        ///Work/Primary phone number for the employee formatted as XXXXXXXXXX (10 digit format) .
        ///</summary>
        [JsonProperty("workPhoneNumber")]
        public string WorkPhoneNumber { get; set; }
        
        ///<summary>
        ///Additional number for this employee.
        ///</summary>
        [JsonProperty("otherPhoneNumber")]
        public string OtherPhoneNumber { get; set; }

        ///<summary>
        ///Type of the additional number provided by the employer, returns a text value, such as Personal or
        ///Emergency, etc.
        ///</summary>
        [JsonProperty("otherPhoneType")]
        public string OtherPhoneType { get; set; }

        ///<summary>
        ///The  current  page  number  starting  at  one (1)  . Submit  page number  value  within  the  range  here  for
        ///subsequent calls. If exceeded, an HTTP Status Code of 400 Bad Request is returned.
        ///</summary>
        [JsonProperty("page")]
        public int Page { get; set; }
        ///<summary>
        ///Number of records on each page. Its maximum value is 180 . Resend the same value for subsequent calls
        ///to this API. If exceeded, an HTTP Status Code of 400 Bad Request is returned.
        ///</summary>
        [JsonProperty("per_Page")]
        public int PerPage { get; set; }
        ///<summary>
        ///The total count of pages. As the system identifies that the total records exceed the count specified in
        ///per_Page parameter, the web service will create multiple pages that you can access by creating
        ///requests to the page number available. The maximum value here is 1,000. If exceeded, an HTTP
        ///Status Code of 400 Bad Request is returned.
        ///</summary>
        [JsonProperty("pagesCount")]
        public int PagesCount { get; set; }
    }
}
