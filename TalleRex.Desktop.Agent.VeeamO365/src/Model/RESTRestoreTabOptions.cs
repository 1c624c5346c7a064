using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// RESTRestoreTabOptions
    /// </summary>
    [DataContract]
    public class RESTRestoreTabOptions : IEquatable<RESTRestoreTabOptions>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTRestoreTabOptions" /> class.
        /// </summary>
        /// <param name="restoreChangedTabs">&#x60;true&#x60; - selects the tabs that you want to restore: existing Microsoft Teams tabs that were changed, &#x60;false&#x60; - do not restore Microsoft Teams tabs that were changed. (required).</param>
        /// <param name="restoreMissingTabs">&#x60;true&#x60; - if you want to restore Microsoft Teams tabs that were removed, &#x60;false&#x60; - do not restore Microsoft Teams tabs that were removed (required).</param>
        /// <param name="userCode">Authentication: User Code (required).</param>
        /// <param name="applicationId">Azure AD application ID.</param>
        /// <param name="applicationCertificate">Application certificate..</param>
        /// <param name="applicationCertificatePassword">Password to unlock the exported application certificate private key..</param>
        /// <param name="userName">Service account username..</param>
        /// <param name="userPassword">Service account password..</param>
        public RESTRestoreTabOptions(bool? restoreChangedTabs = default(bool?), bool? restoreMissingTabs = default(bool?), string userCode = default(string), Guid? applicationId = default(Guid?), string applicationCertificate = default(string), string applicationCertificatePassword = default(string), string userName = default(string), string userPassword = default(string))
        {
            // to ensure "restoreChangedTabs" is required (not null)
            this.RestoreChangedTabs = restoreChangedTabs ?? throw new InvalidDataException("restoreChangedTabs is a required property for RESTRestoreTabOptions and cannot be null");
            // to ensure "restoreMissingTabs" is required (not null)
            this.RestoreMissingTabs = restoreMissingTabs ?? throw new InvalidDataException("restoreMissingTabs is a required property for RESTRestoreTabOptions and cannot be null");
            // to ensure "userCode" is required (not null)
            this.UserCode = userCode ?? throw new InvalidDataException("userCode is a required property for RESTRestoreTabOptions and cannot be null");
            // The other authentication fields may stay null and are then omitted from serialized
            // output.
            this.ApplicationId = applicationId;
            this.ApplicationCertificate = applicationCertificate;
            this.ApplicationCertificatePassword = applicationCertificatePassword;
            this.UserName = userName;
            this.UserPassword = userPassword;
        }

        /// <summary>
        /// &#x60;true&#x60; - selects the tabs that you want to restore: existing Microsoft Teams tabs that were changed, &#x60;false&#x60; - do not restore Microsoft Teams tabs that were changed
        /// </summary>
        /// <value>&#x60;true&#x60; - selects the tabs that you want to restore: existing Microsoft Teams tabs that were changed, &#x60;false&#x60; - do not restore Microsoft Teams tabs that were changed</value>
        [DataMember(Name = "restoreChangedTabs", EmitDefaultValue = false)]
        public bool? RestoreChangedTabs { get; set; }

        /// <summary>
        /// &#x60;true&#x60; - if you want to restore Microsoft Teams tabs that were removed, &#x60;false&#x60; - do not restore Microsoft Teams tabs that were removed
        /// </summary>
        /// <value>&#x60;true&#x60; - if you want to restore Microsoft Teams tabs that were removed, &#x60;false&#x60; - do not restore Microsoft Teams tabs that were removed</value>
        [DataMember(Name = "restoreMissingTabs", EmitDefaultValue = false)]
        public bool? RestoreMissingTabs { get; set; }

        /// <summary>
        /// Authentication: User Code
        /// </summary>
        /// <value>Authentication: User Code</value>
        [DataMember(Name = "userCode", EmitDefaultValue = false)]
        public string UserCode { get; set; }

        /// <summary>
        /// Azure AD application ID
        /// </summary>
        /// <value>Azure AD application ID</value>
        [DataMember(Name = "applicationId", EmitDefaultValue = false)]
        public Guid? ApplicationId { get; set; }

        /// <summary>
        /// Application certificate.
        /// </summary>
        /// <value>Application certificate.</value>
        [DataMember(Name = "applicationCertificate", EmitDefaultValue = false)]
        public string ApplicationCertificate { get; set; }

        /// <summary>
        /// Password to unlock the exported application certificate private key.
        /// </summary>
        /// <value>Password to unlock the exported application certificate private key.</value>
        [DataMember(Name = "applicationCertificatePassword", EmitDefaultValue = false)]
        public string ApplicationCertificatePassword { get; set; }

        /// <summary>
        /// Service account username.
        /// </summary>
        /// <value>Service account username.</value>
        [DataMember(Name = "userName", EmitDefaultValue = false)]
        public string UserName { get; set; }

        /// <summary>
        /// Service account password.
        /// </summary>
        /// <value>Service account password.</value>
        [DataMember(Name = "userPassword", EmitDefaultValue = false)]
        public string UserPassword { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class RESTRestoreTabOptions {\n");
            // Both flags normally print True or False, because the constructor rejects nulls; they
            // can only be empty if set to null later through the public setters.
            sb.Append("  RestoreChangedTabs: ").Append(RestoreChangedTabs).Append("\n");
            sb.Append("  RestoreMissingTabs: ").Append(RestoreMissingTabs).Append("\n");
            sb.Append("  UserCode: ").Append(UserCode).Append("\n");
            sb.Append("  ApplicationId: ").Append(ApplicationId).Append("\n");
            sb.Append("  ApplicationCertificate: ").Append(ApplicationCertificate).Append("\n");
            sb.Append("  ApplicationCertificatePassword: ").Append(ApplicationCertificatePassword).Append("\n");
            sb.Append("  UserName: ").Append(UserName).Append("\n");
            sb.Append("  UserPassword: ").Append(UserPassword).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // The JSON uses the DataMember names. A false flag is still written, since only null
            // counts as the default for bool?.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null argument or an object of another type compares unequal.
            return this.Equals(input as RESTRestoreTabOptions);
        }

        /// <summary>
        /// Returns true if RESTRestoreTabOptions instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTRestoreTabOptions to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTRestoreTabOptions input)
        {
            if (input == null)
                return false;

            // Null matches only null, and strings compare ordinally and case-sensitively.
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
                    this.UserCode == input.UserCode ||
                    (this.UserCode != null &&
                    this.UserCode.Equals(input.UserCode))
                ) &&
                (
                    this.ApplicationId == input.ApplicationId ||
                    (this.ApplicationId != null &&
                    this.ApplicationId.Equals(input.ApplicationId))
                ) &&
                (
                    this.ApplicationCertificate == input.ApplicationCertificate ||
                    (this.ApplicationCertificate != null &&
                    this.ApplicationCertificate.Equals(input.ApplicationCertificate))
                ) &&
                (
                    this.ApplicationCertificatePassword == input.ApplicationCertificatePassword ||
                    (this.ApplicationCertificatePassword != null &&
                    this.ApplicationCertificatePassword.Equals(input.ApplicationCertificatePassword))
                ) &&
                (
                    this.UserName == input.UserName ||
                    (this.UserName != null &&
                    this.UserName.Equals(input.UserName))
                ) &&
                (
                    this.UserPassword == input.UserPassword ||
                    (this.UserPassword != null &&
                    this.UserPassword.Equals(input.UserPassword))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Unchecked so that overflow from the repeated multiplication wraps instead of
            // throwing.
            unchecked // Overflow is fine, just wrap
            {
                // Starts at 41, then times 59 plus each non-null property's hash, in declaration
                // order. With both flags true and nothing else set, the result is (41 * 59 + 1) *
                // 59 + 1 = 142781.
                int hashCode = 41;
                if (this.RestoreChangedTabs != null)
                    hashCode = (hashCode * 59) + this.RestoreChangedTabs.GetHashCode();
                if (this.RestoreMissingTabs != null)
                    hashCode = (hashCode * 59) + this.RestoreMissingTabs.GetHashCode();
                if (this.UserCode != null)
                    hashCode = (hashCode * 59) + this.UserCode.GetHashCode();
                if (this.ApplicationId != null)
                    hashCode = (hashCode * 59) + this.ApplicationId.GetHashCode();
                if (this.ApplicationCertificate != null)
                    hashCode = (hashCode * 59) + this.ApplicationCertificate.GetHashCode();
                if (this.ApplicationCertificatePassword != null)
                    hashCode = (hashCode * 59) + this.ApplicationCertificatePassword.GetHashCode();
                if (this.UserName != null)
                    hashCode = (hashCode * 59) + this.UserName.GetHashCode();
                if (this.UserPassword != null)
                    hashCode = (hashCode * 59) + this.UserPassword.GetHashCode();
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
            // Yields nothing, so DataAnnotations validation never reports a missing flag or user
            // code; only the constructor enforces the three required properties.
            yield break;
        }
    }
}
