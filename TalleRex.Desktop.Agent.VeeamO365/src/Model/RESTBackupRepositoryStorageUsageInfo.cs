using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{ 
    /// <summary>
    /// Backup repository storage usage info.
    /// </summary>
    [DataContract]
    public class RESTBackupRepositoryStorageUsageInfo : IEquatable<RESTBackupRepositoryStorageUsageInfo>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTBackupRepositoryStorageUsageInfo" /> class.
        /// </summary>
        public RESTBackupRepositoryStorageUsageInfo()
        {
        }

        /// <summary>
        /// Backup repository name.
        /// </summary>
        /// <value>Backup repository name.</value>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; private set; }

        /// <summary>
        /// Backup repository ID.
        /// </summary>
        /// <value>Backup repository ID.</value>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; private set; }

        /// <summary>
        /// Used space of the backup repository in bytes.
        /// </summary>
        /// <value>Used space of the backup repository in bytes.</value>
        [DataMember(Name = "usedSpaceBytes", EmitDefaultValue = false)]
        public long? UsedSpaceBytes { get; private set; }

        /// <summary>
        /// Gets or Sets LocalCacheUsedSpaceBytes
        /// </summary>
        [DataMember(Name = "localCacheUsedSpaceBytes", EmitDefaultValue = false)]
        public long? LocalCacheUsedSpaceBytes { get; private set; }

        /// <summary>
        /// Gets or Sets ObjectStorageUsedSpaceBytes
        /// </summary>
        [DataMember(Name = "objectStorageUsedSpaceBytes", EmitDefaultValue = false)]
        public long? ObjectStorageUsedSpaceBytes { get; private set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null values append nothing, so a missing size prints as an empty value after its
            // label.
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTBackupRepositoryStorageUsageInfo {\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            // Sizes are printed as raw byte counts with no unit conversion.
            sb.Append("  UsedSpaceBytes: ").Append(UsedSpaceBytes).Append("\n");
            sb.Append("  LocalCacheUsedSpaceBytes: ").Append(LocalCacheUsedSpaceBytes).Append("\n");
            sb.Append("  ObjectStorageUsedSpaceBytes: ").Append(ObjectStorageUsedSpaceBytes).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Null members are omitted from this output. A size of 0 is still written, because the
            // default compared for long? is null.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // Any argument of another type, or null, compares unequal.
            return this.Equals(input as RESTBackupRepositoryStorageUsageInfo);
        }

        /// <summary>
        /// Returns true if RESTBackupRepositoryStorageUsageInfo instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTBackupRepositoryStorageUsageInfo to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTBackupRepositoryStorageUsageInfo input)
        {
            if (input == null)
                return false;

            // All five fields must match, with both-null counting as a match. Id is a string here,
            // unlike the Guid? Id of RESTBackupRepositoryFromClient, so it compares ordinally and
            // case-sensitively. Two GUID texts that differ only in letter case are therefore
            // unequal.
            return 
                (
                    this.Name == input.Name ||
                    (this.Name != null &&
                    this.Name.Equals(input.Name))
                ) && 
                (
                    this.Id == input.Id ||
                    (this.Id != null &&
                    this.Id.Equals(input.Id))
                ) && 
                (
                    this.UsedSpaceBytes == input.UsedSpaceBytes ||
                    (this.UsedSpaceBytes != null &&
                    this.UsedSpaceBytes.Equals(input.UsedSpaceBytes))
                ) && 
                (
                    this.LocalCacheUsedSpaceBytes == input.LocalCacheUsedSpaceBytes ||
                    (this.LocalCacheUsedSpaceBytes != null &&
                    this.LocalCacheUsedSpaceBytes.Equals(input.LocalCacheUsedSpaceBytes))
                ) && 
                (
                    this.ObjectStorageUsedSpaceBytes == input.ObjectStorageUsedSpaceBytes ||
                    (this.ObjectStorageUsedSpaceBytes != null &&
                    this.ObjectStorageUsedSpaceBytes.Equals(input.ObjectStorageUsedSpaceBytes))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked lets the running product wrap past the int range instead of throwing.
            unchecked // Overflow is fine, just wrap
            {
                // The hash uses the same scheme as the settings class: start at 41, then hashCode
                // * 59 + fieldHash for each non-null field. For example, with only UsedSpaceBytes
                // = 1024 set, the result is 41 * 59 + 1024L.GetHashCode() = 2419 + 1024 = 3443.
                int hashCode = 41;
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();
                if (this.UsedSpaceBytes != null)
                    hashCode = hashCode * 59 + this.UsedSpaceBytes.GetHashCode();
                if (this.LocalCacheUsedSpaceBytes != null)
                    hashCode = hashCode * 59 + this.LocalCacheUsedSpaceBytes.GetHashCode();
                if (this.ObjectStorageUsedSpaceBytes != null)
                    hashCode = hashCode * 59 + this.ObjectStorageUsedSpaceBytes.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Nothing is checked, so Validator never reports an error for this report. Its values
            // come only from the service, since every setter is private and the constructor sets
            // nothing.
            yield break;
        }
    }

}
