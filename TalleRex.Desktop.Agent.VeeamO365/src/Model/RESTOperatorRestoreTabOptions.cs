using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using OpenAPIDateConverter = TalleRex.Desktop.Agent.VeeamO365.Client.OpenAPIDateConverter;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// Represents restore options for MS Teams chats tabs.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreTabOptions : IEquatable<RESTOperatorRestoreTabOptions>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTOperatorRestoreTabOptions" /> class.
        /// </summary>
        /// <param name="restoreChangedTabs">Defines whether changed/corrupted tabs folders must be restored or not. (required).</param>
        /// <param name="restoreMissingTabs">Defines whether deleted tabs folders must be restored or not. (required).</param>
        /// <param name="reason">A text message that defines the reason for restore.</param>
        public RESTOperatorRestoreTabOptions(bool? restoreChangedTabs = default(bool?), bool? restoreMissingTabs = default(bool?), string reason = default(string))
        {
            // to ensure "restoreChangedTabs" is required (not null)
            if (restoreChangedTabs == null)
            {
                // Both flags are required, and restoreChangedTabs is checked first, so when both
                // are null the message names restoreChangedTabs.
                throw new InvalidDataException("restoreChangedTabs is a required property for RESTOperatorRestoreTabOptions and cannot be null");
            }
            else
            {
                // False is a valid value here; only null is rejected.
                this.RestoreChangedTabs = restoreChangedTabs;
            }
            // to ensure "restoreMissingTabs" is required (not null)
            if (restoreMissingTabs == null)
            {
                // Reached only after restoreChangedTabs has been accepted.
                throw new InvalidDataException("restoreMissingTabs is a required property for RESTOperatorRestoreTabOptions and cannot be null");
            }
            else
            {
                this.RestoreMissingTabs = restoreMissingTabs;
            }
            // The reason is optional; when null it is left out of the JSON.
            this.Reason = reason;
        }
        
        /// <summary>
        /// Defines whether changed/corrupted tabs folders must be restored or not.
        /// </summary>
        /// <value>Defines whether changed/corrupted tabs folders must be restored or not.</value>
        [DataMember(Name = "restoreChangedTabs", EmitDefaultValue = false)]
        public bool? RestoreChangedTabs { get; set; }

        /// <summary>
        /// Defines whether deleted tabs folders must be restored or not.
        /// </summary>
        /// <value>Defines whether deleted tabs folders must be restored or not.</value>
        [DataMember(Name = "restoreMissingTabs", EmitDefaultValue = false)]
        public bool? RestoreMissingTabs { get; set; }

        /// <summary>
        /// A text message that defines the reason for restore
        /// </summary>
        /// <value>A text message that defines the reason for restore</value>
        [DataMember(Name = "reason", EmitDefaultValue = false)]
        public string Reason { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTOperatorRestoreTabOptions {\n");
            // A bool? prints as True or False, or nothing when null.
            sb.Append("  RestoreChangedTabs: ").Append(RestoreChangedTabs).Append("\n");
            sb.Append("  RestoreMissingTabs: ").Append(RestoreMissingTabs).Append("\n");
            sb.Append("  Reason: ").Append(Reason).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Properties with null values are left out of the output.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as RESTOperatorRestoreTabOptions);
        }

        /// <summary>
        /// Returns true if RESTOperatorRestoreTabOptions instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTOperatorRestoreTabOptions to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTOperatorRestoreTabOptions input)
        {
            if (input == null)
                return false;

            // All three fields must match; two nulls count as equal through ==.
            return
                (
                    this.RestoreChangedTabs == input.RestoreChangedTabs ||
                    (this.RestoreChangedTabs != null &&
                    this.RestoreChangedTabs.Equals(input.RestoreChangedTabs))
                ) &&
                (
                    this.RestoreMissingTabs == input.RestoreMissingTabs ||
                    (this.RestoreMissingTabs != null &&
                    this.RestoreMissingTabs.Equals(input.RestoreMissingTabs))
                ) &&
                (
                    this.Reason == input.Reason ||
                    (this.Reason != null &&
                    this.Reason.Equals(input.Reason))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                // With both flags set and no reason the hash is (41 * 59 + changed hash) * 59 +
                // missing hash, wrapping on overflow.
                int hashCode = 41;
                if (this.RestoreChangedTabs != null)
                    hashCode = (hashCode * 59) + this.RestoreChangedTabs.GetHashCode();
                if (this.RestoreMissingTabs != null)
                    hashCode = (hashCode * 59) + this.RestoreMissingTabs.GetHashCode();
                if (this.Reason != null)
                    hashCode = (hashCode * 59) + this.Reason.GetHashCode();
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
            // No further checks run, so validation always succeeds.
            yield break;
        }
    }
}
