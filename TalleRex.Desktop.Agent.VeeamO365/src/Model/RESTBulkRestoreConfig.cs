/*
 * Holds the settings of one bulk restore request as a data-contract object: a document action, a
 * skip flag, a list of RESTOneDrive entries and eight credential and application strings or ids.
 * Newtonsoft.Json writes it with the camel-case names in the DataMember attributes and leaves out
 * any property that is null. The constructor only copies its optional arguments into public
 * properties, which stay settable afterward, and nothing is checked or derived. ToString and
 * ToJson give two text views of the current values. Equals and GetHashCode both go through all
 * eleven properties in the same order.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{ 
    /// <summary>
    /// Every serialized property is nullable, so "not set" is always null and not a value of the
    /// type. With EmitDefaultValue=false that null key is dropped from the JSON. A false flag or a
    /// Guid of all zeros is still written, because the default of a nullable type is null.
    /// </summary>
    [DataContract]
    public class RESTBulkRestoreConfig :  IEquatable<RESTBulkRestoreConfig>, IValidatableObject
    {
        /// <summary>
        /// Defines DocumentAction
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum DocumentActionEnum
        {
            /// <summary>
            /// Enum Overwrite for value: Overwrite
            /// </summary>
            [EnumMember(Value = "Overwrite")]
            Overwrite = 1,
            
            /// <summary>
            /// Enum Keep for value: Keep
            /// </summary>
            [EnumMember(Value = "Keep")]
            Keep = 2,
        }

                /// <summary>
        /// Gets or Sets DocumentAction
        /// </summary>
        [DataMember(Name="documentAction", EmitDefaultValue=false)]
        public DocumentActionEnum? DocumentAction { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTBulkRestoreConfig" /> class.
        /// </summary>
        /// <param name="documentAction">documentAction.</param>
        /// <param name="skipUnresolved">skipUnresolved.</param>
        /// <param name="oneDrives">oneDrives.</param>
        /// <param name="officeUsername">officeUsername.</param>
        /// <param name="userCode">userCode.</param>
        /// <param name="applicationId">applicationId.</param>
        /// <param name="applicationCertificatePassword">applicationCertificatePassword.</param>
        /// <param name="applicationCertificate">applicationCertificate.</param>
        /// <param name="officeUserpassword">officeUserpassword.</param>
        /// <param name="onpremisesUsername">onpremisesUsername.</param>
        /// <param name="onpremisesUserpassword">onpremisesUserpassword.</param>
        public RESTBulkRestoreConfig(DocumentActionEnum? documentAction = default(DocumentActionEnum?), bool? skipUnresolved = default(bool?), List<RESTOneDrive> oneDrives = default(List<RESTOneDrive>), string officeUsername = default(string), string userCode = default(string), Guid? applicationId = default(Guid?), string applicationCertificatePassword = default(string), string applicationCertificate = default(string), string officeUserpassword = default(string), string onpremisesUsername = default(string), string onpremisesUserpassword = default(string))
        {
            // All parameters are optional and default to null, so new RESTBulkRestoreConfig()
            // yields an object whose JSON is an empty "{}". Each argument is stored unchanged,
            // with no trimming, range check or null replacement.
            this.DocumentAction = documentAction;
            this.SkipUnresolved = skipUnresolved;
            // The caller's list reference is kept, not copied. Adding to or removing from that
            // list later changes this object's OneDrives, its JSON and its equality result.
            this.OneDrives = oneDrives;
            this.OfficeUsername = officeUsername;
            this.UserCode = userCode;
            this.ApplicationId = applicationId;
            this.ApplicationCertificatePassword = applicationCertificatePassword;
            this.ApplicationCertificate = applicationCertificate;
            this.OfficeUserpassword = officeUserpassword;
            this.OnpremisesUsername = onpremisesUsername;
            this.OnpremisesUserpassword = onpremisesUserpassword;
        }
        
        /// <summary>
        /// Gets or Sets SkipUnresolved
        /// </summary>
        [DataMember(Name="skipUnresolved", EmitDefaultValue=false)]
        public bool? SkipUnresolved { get; set; }

        /// <summary>
        /// Gets or Sets OneDrives
        /// </summary>
        [DataMember(Name="oneDrives", EmitDefaultValue=false)]
        public List<RESTOneDrive> OneDrives { get; set; }

        /// <summary>
        /// Gets or Sets OfficeUsername
        /// </summary>
        [DataMember(Name="officeUsername", EmitDefaultValue=false)]
        public string OfficeUsername { get; set; }

        /// <summary>
        /// Gets or Sets UserCode
        /// </summary>
        [DataMember(Name="userCode", EmitDefaultValue=false)]
        public string UserCode { get; set; }

        /// <summary>
        /// Gets or Sets ApplicationId
        /// </summary>
        [DataMember(Name="applicationId", EmitDefaultValue=false)]
        public Guid? ApplicationId { get; set; }

        /// <summary>
        /// Gets or Sets ApplicationCertificatePassword
        /// </summary>
        [DataMember(Name="applicationCertificatePassword", EmitDefaultValue=false)]
        public string ApplicationCertificatePassword { get; set; }

        /// <summary>
        /// Gets or Sets ApplicationCertificate
        /// </summary>
        [DataMember(Name="applicationCertificate", EmitDefaultValue=false)]
        public string ApplicationCertificate { get; set; }

        /// <summary>
        /// Gets or Sets OfficeUserpassword
        /// </summary>
        [DataMember(Name="officeUserpassword", EmitDefaultValue=false)]
        public string OfficeUserpassword { get; set; }

        /// <summary>
        /// Gets or Sets OnpremisesUsername
        /// </summary>
        [DataMember(Name="onpremisesUsername", EmitDefaultValue=false)]
        public string OnpremisesUsername { get; set; }

        /// <summary>
        /// Gets or Sets OnpremisesUserpassword
        /// </summary>
        [DataMember(Name="onpremisesUserpassword", EmitDefaultValue=false)]
        public string OnpremisesUserpassword { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Builds one "Name: value" line per property inside a "class RESTBulkRestoreConfig {
            // ... }" wrapper. A null property appends nothing, so it shows as a label with an
            // empty value.
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTBulkRestoreConfig {\n");
            // An enum value prints by its member name, for example "Overwrite", not by its number
            // 1.
            sb.Append("  DocumentAction: ").Append(DocumentAction).Append("\n");
            sb.Append("  SkipUnresolved: ").Append(SkipUnresolved).Append("\n");
            // List<T> does not override ToString, so this line shows the list's type name and none
            // of its RESTOneDrive elements.
            sb.Append("  OneDrives: ").Append(OneDrives).Append("\n");
            sb.Append("  OfficeUsername: ").Append(OfficeUsername).Append("\n");
            sb.Append("  UserCode: ").Append(UserCode).Append("\n");
            sb.Append("  ApplicationId: ").Append(ApplicationId).Append("\n");
            sb.Append("  ApplicationCertificatePassword: ").Append(ApplicationCertificatePassword).Append("\n");
            sb.Append("  ApplicationCertificate: ").Append(ApplicationCertificate).Append("\n");
            sb.Append("  OfficeUserpassword: ").Append(OfficeUserpassword).Append("\n");
            sb.Append("  OnpremisesUsername: ").Append(OnpremisesUsername).Append("\n");
            sb.Append("  OnpremisesUserpassword: ").Append(OnpremisesUserpassword).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Because the class carries [DataContract], Json.NET writes only the [DataMember]
            // properties, using their Name values. DocumentAction is written as the EnumMember
            // string, such as "Keep", through the StringEnumConverter on the enum.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The "as" cast turns null or an object of any other type into null, which the typed
            // overload rejects at once.
            return this.Equals(input as RESTBulkRestoreConfig);
        }

        /// <summary>
        /// Returns true if RESTBulkRestoreConfig instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTBulkRestoreConfig to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTBulkRestoreConfig input)
        {
            if (input == null)
                return false;

            // Each property matches if == holds, meaning both null or equal values, or else if
            // this side is non-null and Equals the other. The && chain stops at the first property
            // that differs. For OneDrives, two null lists match, but null and an empty list do
            // not. Two non-null lists must have the same count and equal elements in the same
            // order, so [a, b] and [b, a] differ.
            return 
                (
                    this.DocumentAction == input.DocumentAction ||
                    (this.DocumentAction != null &&
                    this.DocumentAction.Equals(input.DocumentAction))
                ) && 
                (
                    this.SkipUnresolved == input.SkipUnresolved ||
                    (this.SkipUnresolved != null &&
                    this.SkipUnresolved.Equals(input.SkipUnresolved))
                ) && 
                (
                    this.OneDrives == input.OneDrives ||
                    this.OneDrives != null &&
                    input.OneDrives != null &&
                    this.OneDrives.SequenceEqual(input.OneDrives)
                ) && 
                (
                    this.OfficeUsername == input.OfficeUsername ||
                    (this.OfficeUsername != null &&
                    this.OfficeUsername.Equals(input.OfficeUsername))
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
                    this.ApplicationCertificatePassword == input.ApplicationCertificatePassword ||
                    (this.ApplicationCertificatePassword != null &&
                    this.ApplicationCertificatePassword.Equals(input.ApplicationCertificatePassword))
                ) && 
                (
                    this.ApplicationCertificate == input.ApplicationCertificate ||
                    (this.ApplicationCertificate != null &&
                    this.ApplicationCertificate.Equals(input.ApplicationCertificate))
                ) && 
                (
                    this.OfficeUserpassword == input.OfficeUserpassword ||
                    (this.OfficeUserpassword != null &&
                    this.OfficeUserpassword.Equals(input.OfficeUserpassword))
                ) && 
                (
                    this.OnpremisesUsername == input.OnpremisesUsername ||
                    (this.OnpremisesUsername != null &&
                    this.OnpremisesUsername.Equals(input.OnpremisesUsername))
                ) && 
                (
                    this.OnpremisesUserpassword == input.OnpremisesUserpassword ||
                    (this.OnpremisesUserpassword != null &&
                    this.OnpremisesUserpassword.Equals(input.OnpremisesUserpassword))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The multiply-and-add steps can pass int.MaxValue, and unchecked lets them wrap
            // around instead of throwing OverflowException in a checked build.
            unchecked // Overflow is fine, just wrap
            {
                // The hash starts at 41, and each non-null property folds in as hash * 59 + its
                // own hash. A null property leaves the hash unchanged, so an all-null object
                // hashes to 41. With only DocumentAction = Keep, the enum hashes to its value 2
                // and the result is 41 * 59 + 2 = 2421.
                int hashCode = 41;
                if (this.DocumentAction != null)
                    hashCode = hashCode * 59 + this.DocumentAction.GetHashCode();
                if (this.SkipUnresolved != null)
                    hashCode = hashCode * 59 + this.SkipUnresolved.GetHashCode();
                // The list adds its own object hash, not a combination of its elements. The hash
                // therefore depends on which list instance is held, not on its contents.
                if (this.OneDrives != null)
                    hashCode = hashCode * 59 + this.OneDrives.GetHashCode();
                if (this.OfficeUsername != null)
                    hashCode = hashCode * 59 + this.OfficeUsername.GetHashCode();
                if (this.UserCode != null)
                    hashCode = hashCode * 59 + this.UserCode.GetHashCode();
                if (this.ApplicationId != null)
                    hashCode = hashCode * 59 + this.ApplicationId.GetHashCode();
                if (this.ApplicationCertificatePassword != null)
                    hashCode = hashCode * 59 + this.ApplicationCertificatePassword.GetHashCode();
                if (this.ApplicationCertificate != null)
                    hashCode = hashCode * 59 + this.ApplicationCertificate.GetHashCode();
                if (this.OfficeUserpassword != null)
                    hashCode = hashCode * 59 + this.OfficeUserpassword.GetHashCode();
                if (this.OnpremisesUsername != null)
                    hashCode = hashCode * 59 + this.OnpremisesUsername.GetHashCode();
                if (this.OnpremisesUserpassword != null)
                    hashCode = hashCode * 59 + this.OnpremisesUserpassword.GetHashCode();
                // Because null properties are skipped rather than hashed as a fixed value, objects
                // that differ only in which property holds a given value can still hash alike.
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
            // The validator gets an empty sequence. No property, including the credential fields,
            // is ever reported as missing or out of range.
            yield break;
        }
    }

}
