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
    /// Organization-related usage data
    /// </summary>
    [DataContract]
    public class RESTOrganizationLicenseUsage :  IEquatable<RESTOrganizationLicenseUsage>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTOrganizationLicenseUsage" /> class.
        /// </summary>
        /// <param name="organizationId">organizationId.</param>
        /// <param name="backedUpOrganizationId">backedUpOrganizationId.</param>
        /// <param name="organizationName">organizationName.</param>
        /// <param name="usedObjectsCount">usedObjectsCount.</param>
        /// <param name="usedPoints">usedPoints.</param>
        /// <param name="newObjectsCount">newObjectsCount.</param>
        /// <param name="newPoints">newPoints.</param>
        public RESTOrganizationLicenseUsage(Guid? organizationId = default(Guid?), string backedUpOrganizationId = default(string), string organizationName = default(string), int? usedObjectsCount = default(int?), double? usedPoints = default(double?), int? newObjectsCount = default(int?), double? newPoints = default(double?))
        {
            // Every member is optional. Leaving an argument out keeps it null, and a null member
            // is omitted from the JSON.
            this.OrganizationId = organizationId;
            this.BackedUpOrganizationId = backedUpOrganizationId;
            this.OrganizationName = organizationName;
            this.UsedObjectsCount = usedObjectsCount;
            // UsedPoints and NewPoints are doubles, while the object counts are ints.
            this.UsedPoints = usedPoints;
            this.NewObjectsCount = newObjectsCount;
            this.NewPoints = newPoints;
        }
        
        /// <summary>
        /// Gets or Sets OrganizationId
        /// </summary>
        [DataMember(Name="organizationId", EmitDefaultValue=false)]
        public Guid? OrganizationId { get; set; }

        /// <summary>
        /// Gets or Sets BackedUpOrganizationId
        /// </summary>
        [DataMember(Name="backedUpOrganizationId", EmitDefaultValue=false)]
        public string BackedUpOrganizationId { get; set; }

        /// <summary>
        /// Gets or Sets OrganizationName
        /// </summary>
        [DataMember(Name="organizationName", EmitDefaultValue=false)]
        public string OrganizationName { get; set; }

        /// <summary>
        /// Gets or Sets UsedObjectsCount
        /// </summary>
        [DataMember(Name="usedObjectsCount", EmitDefaultValue=false)]
        public int? UsedObjectsCount { get; set; }

        /// <summary>
        /// Gets or Sets UsedPoints
        /// </summary>
        [DataMember(Name="usedPoints", EmitDefaultValue=false)]
        public double? UsedPoints { get; set; }

        /// <summary>
        /// Gets or Sets NewObjectsCount
        /// </summary>
        [DataMember(Name="newObjectsCount", EmitDefaultValue=false)]
        public int? NewObjectsCount { get; set; }

        /// <summary>
        /// Gets or Sets NewPoints
        /// </summary>
        [DataMember(Name="newPoints", EmitDefaultValue=false)]
        public double? NewPoints { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTOrganizationLicenseUsage {\n");
            sb.Append("  OrganizationId: ").Append(OrganizationId).Append("\n");
            sb.Append("  BackedUpOrganizationId: ").Append(BackedUpOrganizationId).Append("\n");
            sb.Append("  OrganizationName: ").Append(OrganizationName).Append("\n");
            sb.Append("  UsedObjectsCount: ").Append(UsedObjectsCount).Append("\n");
            sb.Append("  UsedPoints: ").Append(UsedPoints).Append("\n");
            sb.Append("  NewObjectsCount: ").Append(NewObjectsCount).Append("\n");
            sb.Append("  NewPoints: ").Append(NewPoints).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Indented JSON. Null members are left out, so an instance with only OrganizationName
            // set serializes to just that one member.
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
            return this.Equals(input as RESTOrganizationLicenseUsage);
        }

        /// <summary>
        /// Returns true if RESTOrganizationLicenseUsage instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTOrganizationLicenseUsage to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTOrganizationLicenseUsage input)
        {
            // A null argument gives false. Two instances with every member null are equal.
            if (input == null)
                return false;

            // OrganizationId is a Guid and BackedUpOrganizationId is a string. They are compared
            // separately, and both must match.
            return 
                (
                    this.OrganizationId == input.OrganizationId ||
                    (this.OrganizationId != null &&
                    this.OrganizationId.Equals(input.OrganizationId))
                ) && 
                (
                    this.BackedUpOrganizationId == input.BackedUpOrganizationId ||
                    (this.BackedUpOrganizationId != null &&
                    this.BackedUpOrganizationId.Equals(input.BackedUpOrganizationId))
                ) && 
                (
                    this.OrganizationName == input.OrganizationName ||
                    (this.OrganizationName != null &&
                    this.OrganizationName.Equals(input.OrganizationName))
                ) && 
                (
                    this.UsedObjectsCount == input.UsedObjectsCount ||
                    (this.UsedObjectsCount != null &&
                    this.UsedObjectsCount.Equals(input.UsedObjectsCount))
                ) && 
                (
                    this.UsedPoints == input.UsedPoints ||
                    (this.UsedPoints != null &&
                    this.UsedPoints.Equals(input.UsedPoints))
                ) && 
                (
                    this.NewObjectsCount == input.NewObjectsCount ||
                    (this.NewObjectsCount != null &&
                    this.NewObjectsCount.Equals(input.NewObjectsCount))
                ) && 
                (
                    this.NewPoints == input.NewPoints ||
                    (this.NewPoints != null &&
                    this.NewPoints.Equals(input.NewPoints))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The hash starts at 41 and multiplies by 59 for each non-null member, wrapping on
            // overflow. For example, if only UsedObjectsCount = 5 is set, the hash is 41 * 59 + 5
            // = 2424.
            unchecked // Overflow is fine, just wrap
            {
                int hashCode = 41;
                // Null members are skipped. Because of that, instances that hold the same value in
                // different members can share a hash; Equals still separates them.
                if (this.OrganizationId != null)
                    hashCode = hashCode * 59 + this.OrganizationId.GetHashCode();
                if (this.BackedUpOrganizationId != null)
                    hashCode = hashCode * 59 + this.BackedUpOrganizationId.GetHashCode();
                if (this.OrganizationName != null)
                    hashCode = hashCode * 59 + this.OrganizationName.GetHashCode();
                if (this.UsedObjectsCount != null)
                    hashCode = hashCode * 59 + this.UsedObjectsCount.GetHashCode();
                if (this.UsedPoints != null)
                    hashCode = hashCode * 59 + this.UsedPoints.GetHashCode();
                if (this.NewObjectsCount != null)
                    hashCode = hashCode * 59 + this.NewObjectsCount.GetHashCode();
                if (this.NewPoints != null)
                    hashCode = hashCode * 59 + this.NewPoints.GetHashCode();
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
            // Nothing is checked, so negative counts or points pass validation.
            yield break;
        }
    }

}
