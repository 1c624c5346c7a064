using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using FileParameter = TalleRex.Desktop.Agent.VeeamO365.Client.FileParameter;
using OpenAPIDateConverter = TalleRex.Desktop.Agent.VeeamO365.Client.OpenAPIDateConverter;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// Organization-related licensing information
    /// </summary>
    [DataContract]
    public class RESTOrganizationLicensingInformation :  IEquatable<RESTOrganizationLicensingInformation>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTOrganizationLicensingInformation" /> class.
        /// </summary>
        /// <param name="licensedUsers">licensedUsers.</param>
        /// <param name="newUsers">newUsers.</param>
        public RESTOrganizationLicensingInformation(int? licensedUsers = default(int?), int? newUsers = default(int?))
        {
            // Both counts are optional. A null count is omitted from the JSON, and for these
            // members null is not the same as zero.
            this.LicensedUsers = licensedUsers;
            this.NewUsers = newUsers;
        }
        
        /// <summary>
        /// Gets or Sets LicensedUsers
        /// </summary>
        [DataMember(Name="licensedUsers", EmitDefaultValue=false)]
        public int? LicensedUsers { get; set; }

        /// <summary>
        /// Gets or Sets NewUsers
        /// </summary>
        [DataMember(Name="newUsers", EmitDefaultValue=false)]
        public int? NewUsers { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // A null count prints as an empty value after its label.
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTOrganizationLicensingInformation {\n");
            sb.Append("  LicensedUsers: ").Append(LicensedUsers).Append("\n");
            sb.Append("  NewUsers: ").Append(NewUsers).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Indented JSON. If both counts are null, the result is "{}".
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null argument or an object of another type gives false.
            return this.Equals(input as RESTOrganizationLicensingInformation);
        }

        /// <summary>
        /// Returns true if RESTOrganizationLicensingInformation instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTOrganizationLicensingInformation to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTOrganizationLicensingInformation input)
        {
            // A null argument is never equal. Two instances with both counts null are equal.
            if (input == null)
                return false;

            return 
                (
                    this.LicensedUsers == input.LicensedUsers ||
                    (this.LicensedUsers != null &&
                    this.LicensedUsers.Equals(input.LicensedUsers))
                ) && 
                (
                    this.NewUsers == input.NewUsers ||
                    (this.NewUsers != null &&
                    this.NewUsers.Equals(input.NewUsers))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // With LicensedUsers = 3 and NewUsers = 2, the hash is (41 * 59 + 3) * 59 + 2 = 2422 *
            // 59 + 2 = 142900, because an int's hash is its own value.
            unchecked // Overflow is fine, just wrap
            {
                int hashCode = 41;
                // Null counts are skipped, so {3, null} and {null, 3} both hash to 2422. Equals
                // still tells them apart.
                if (this.LicensedUsers != null)
                    hashCode = hashCode * 59 + this.LicensedUsers.GetHashCode();
                if (this.NewUsers != null)
                    hashCode = hashCode * 59 + this.NewUsers.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No rules are checked, so validation always succeeds, even for negative counts.
            yield break;
        }
    }

}
