using System;
using Newtonsoft.Json;

namespace TalleRex.CoreEnterpriseServer.Code.UltiPro.Models
{
    /// <summary>
    /// Unlike EmployeeContact, the id keys end in "ID", and Json.NET falls back to a
    /// case-insensitive match for names it cannot match exactly.
    /// </summary>
    public class EmploymentDetails
    {
        [JsonProperty("employeeID")]
        public string EmployeeId { get; set; }

        [JsonProperty("companyID")]
        public string CompanyId { get; set; }

        [JsonProperty("companyName")]
        public string CompanyName { get; set; }

        /// <summary>
        /// A missing hire date deserializes to DateTime.MinValue rather than null.
        /// </summary>
        [JsonProperty("lastHireDate")]
        public DateTime LastHireDate { get; set; }

        [JsonProperty("workPhoneNumber")]
        public string WorkPhoneNumber { get; set; }

        /// <summary>
        /// The key matches the JSON name exactly, or through the case-insensitive fallback.
        /// </summary>
        [JsonProperty("supervisorID")]
        public string SupervisorId { get; set; }

        [JsonProperty("supervisorFirstName")]
        public string SupervisorFirstName { get; set; }

        /// <summary>
        /// Matched like supervisorID; a missing key leaves the name null instead of failing.
        /// </summary>
        [JsonProperty("supervisorLastName")]
        public string SupervisorLastName { get; set; }

        /// <summary>
        /// The current page number starting at 1. Submit this value within the range (as indicated in per_Page) for
        /// subsequent calls. If exceeded, an HTTP Status Code of 400 Bad Request is returned.
        /// </summary>
        [JsonProperty("page")]
        public int Page { get; set; }

        /// <summary>
        /// Number of records on each page. Its maximum value is 180. Resend the same value for subsequent calls
        /// to this API. If exceeded, an HTTP Status Code of 400 Bad Request is returned.
        /// </summary>
        [JsonProperty("per_Page")]
        public int PerPage { get; set; }

        /// <summary>
        /// The total count of pages. As the system identifies that the total records exceed the count specified in
        /// per_Page parameter, the web service will create multiple pages that you can access by creating
        /// requests to the page number available. The maximum value here is 1,000. If exceeded, an HTTP Status
        /// Code of 400 Bad Request is returned.
        /// </summary>
        [JsonProperty("pagesCount")]
        public int PagesCount { get; set; }
    }
}
