/*
 * Holds a set of restore settings and turns them into JSON or readable text. Every setting is a
 * nullable property that the constructor fills and that a DataMember attribute maps to a camelCase
 * JSON name; properties left null are dropped from the JSON. Equals and GetHashCode read the same
 * nineteen properties, so two instances that compare equal also hash alike and can serve as keys
 * in hash-based collections. ToString lists every property for display, ToJson hands the object to
 * Newtonsoft.Json, and Validate reports no errors.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// With DataContract on the class, Newtonsoft.Json serializes only members marked DataMember
    /// and writes them under their Name values, so the JSON keys are the camelCase names below.
    /// EmitDefaultValue = false skips a property whose value equals its type's default, which is
    /// null for every property here, so false is still written. For example, new
    /// RESTRestoreToDifferentLocation(changedItems: false) serializes to an object holding only
    /// "changedItems": false. The nested enum numbers its members from 1, and StringEnumConverter
    /// writes them as their EnumMember text.
    /// </summary>
    [DataContract]
    public class RESTRestoreToDifferentLocation :  IEquatable<RESTRestoreToDifferentLocation>, IValidatableObject
    {
        /// <summary>
        /// Defines OfficeRegion
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum OfficeRegionEnum
        {
            /// <summary>
            /// Enum Worldwide for value: Worldwide
            /// </summary>
            [EnumMember(Value = "Worldwide")]
            Worldwide = 1,

            /// <summary>
            /// Enum Germany for value: Germany
            /// </summary>
            [EnumMember(Value = "Germany")]
            Germany = 2,

            /// <summary>
            /// Enum China for value: China
            /// </summary>
            [EnumMember(Value = "China")]
            China = 3,

            /// <summary>
            /// Enum USDefence for value: USDefence
            /// </summary>
            [EnumMember(Value = "USDefence")]
            USDefence = 4,

            /// <summary>
            /// Enum USGovernment for value: USGovernment
            /// </summary>
            [EnumMember(Value = "USGovernment")]
            USGovernment = 5
        }

        /// <summary>
        /// Gets or Sets OfficeRegion
        /// </summary>
        [DataMember(Name = "officeRegion", EmitDefaultValue = false)]
        public OfficeRegionEnum? OfficeRegion { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTRestoreToDifferentLocation" /> class.
        /// </summary>
        /// <param name="changedItems">changedItems.</param>
        /// <param name="deletedItems">deletedItems.</param>
        /// <param name="markRestoredAsUnread">markRestoredAsUnread.</param>
        /// <param name="excludeDrafts">excludeDrafts.</param>
        /// <param name="excludeDeletedItems">excludeDeletedItems.</param>
        /// <param name="excludeInPlaceHoldItems">excludeInPlaceHoldItems.</param>
        /// <param name="excludeLitigationHoldItems">excludeLitigationHoldItems.</param>
        /// <param name="mailbox">mailbox.</param>
        /// <param name="casServer">casServer.</param>
        /// <param name="folder">folder.</param>
        /// <param name="officeRegion">officeRegion.</param>
        /// <param name="officeOrganizationName">officeOrganizationName.</param>
        /// <param name="userName">userName.</param>
        /// <param name="userPassword">userPassword.</param>
        /// <param name="userCode">userCode.</param>
        /// <param name="applicationId">applicationId.</param>
        /// <param name="applicationCertificatePassword">applicationCertificatePassword.</param>
        /// <param name="applicationCertificate">applicationCertificate.</param>
        /// <param name="impersonationAccountName">impersonationAccountName.</param>
        public RESTRestoreToDifferentLocation(bool? changedItems = default(bool?), bool? deletedItems = default(bool?), bool? markRestoredAsUnread = default(bool?), bool? excludeDrafts = default(bool?), bool? excludeDeletedItems = default(bool?), bool? excludeInPlaceHoldItems = default(bool?), bool? excludeLitigationHoldItems = default(bool?), string mailbox = default(string), string casServer = default(string), string folder = default(string), OfficeRegionEnum? officeRegion = default(OfficeRegionEnum?), string officeOrganizationName = default(string), string userName = default(string), string userPassword = default(string), string userCode = default(string), Guid? applicationId = default(Guid?), string applicationCertificatePassword = default(string), string applicationCertificate = default(string), string impersonationAccountName = default(string))
        {
            // Each constructor argument defaults to null and is copied to its property unchanged,
            // with no checks, so every setting is optional. An instance built with no arguments
            // serializes to an empty JSON object.
            this.ChangedItems = changedItems;
            this.DeletedItems = deletedItems;
            this.MarkRestoredAsUnread = markRestoredAsUnread;
            this.ExcludeDrafts = excludeDrafts;
            this.ExcludeDeletedItems = excludeDeletedItems;
            this.ExcludeInPlaceHoldItems = excludeInPlaceHoldItems;
            this.ExcludeLitigationHoldItems = excludeLitigationHoldItems;
            // Strings are kept exactly as passed, without trimming or case changes, so Equals and
            // the hash later see the same text the caller gave.
            this.Mailbox = mailbox;
            this.CasServer = casServer;
            this.Folder = folder;
            // The property stays null unless a region is passed. When it is set,
            // StringEnumConverter writes it as the EnumMember text, so Germany becomes
            // "officeRegion": "Germany" rather than the number 2.
            this.OfficeRegion = officeRegion;
            this.OfficeOrganizationName = officeOrganizationName;
            this.UserName = userName;
            this.UserPassword = userPassword;
            this.UserCode = userCode;
            this.ApplicationId = applicationId;
            this.ApplicationCertificatePassword = applicationCertificatePassword;
            this.ApplicationCertificate = applicationCertificate;
            this.ImpersonationAccountName = impersonationAccountName;
        }

        /// <summary>
        /// Gets or Sets ChangedItems
        /// </summary>
        [DataMember(Name = "changedItems", EmitDefaultValue = false)]
        public bool? ChangedItems { get; set; }

        /// <summary>
        /// Gets or Sets DeletedItems
        /// </summary>
        [DataMember(Name = "deletedItems", EmitDefaultValue = false)]
        public bool? DeletedItems { get; set; }

        /// <summary>
        /// Gets or Sets MarkRestoredAsUnread
        /// </summary>
        [DataMember(Name = "markRestoredAsUnread", EmitDefaultValue = false)]
        public bool? MarkRestoredAsUnread { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeDrafts
        /// </summary>
        [DataMember(Name = "excludeDrafts", EmitDefaultValue = false)]
        public bool? ExcludeDrafts { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeDeletedItems
        /// </summary>
        [DataMember(Name = "excludeDeletedItems", EmitDefaultValue = false)]
        public bool? ExcludeDeletedItems { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeInPlaceHoldItems
        /// </summary>
        [DataMember(Name = "excludeInPlaceHoldItems", EmitDefaultValue = false)]
        public bool? ExcludeInPlaceHoldItems { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeLitigationHoldItems
        /// </summary>
        [DataMember(Name = "excludeLitigationHoldItems", EmitDefaultValue = false)]
        public bool? ExcludeLitigationHoldItems { get; set; }

        /// <summary>
        /// Gets or Sets Mailbox
        /// </summary>
        [DataMember(Name = "mailbox", EmitDefaultValue = false)]
        public string Mailbox { get; set; }

        /// <summary>
        /// Gets or Sets CasServer
        /// </summary>
        [DataMember(Name = "casServer", EmitDefaultValue = false)]
        public string CasServer { get; set; }

        /// <summary>
        /// Gets or Sets Folder
        /// </summary>
        [DataMember(Name = "folder", EmitDefaultValue = false)]
        public string Folder { get; set; }

        /// <summary>
        /// Gets or Sets OfficeOrganizationName
        /// </summary>
        [DataMember(Name = "officeOrganizationName", EmitDefaultValue = false)]
        public string OfficeOrganizationName { get; set; }

        /// <summary>
        /// Gets or Sets UserName
        /// </summary>
        [DataMember(Name = "userName", EmitDefaultValue = false)]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or Sets UserPassword
        /// </summary>
        [DataMember(Name = "userPassword", EmitDefaultValue = false)]
        public string UserPassword { get; set; }

        /// <summary>
        /// Gets or Sets UserCode
        /// </summary>
        [DataMember(Name = "userCode", EmitDefaultValue = false)]
        public string UserCode { get; set; }

        /// <summary>
        /// Gets or Sets ApplicationId
        /// </summary>
        [DataMember(Name = "applicationId", EmitDefaultValue = false)]
        public Guid? ApplicationId { get; set; }

        /// <summary>
        /// Gets or Sets ApplicationCertificatePassword
        /// </summary>
        [DataMember(Name = "applicationCertificatePassword", EmitDefaultValue = false)]
        public string ApplicationCertificatePassword { get; set; }

        /// <summary>
        /// Gets or Sets ApplicationCertificate
        /// </summary>
        [DataMember(Name = "applicationCertificate", EmitDefaultValue = false)]
        public string ApplicationCertificate { get; set; }

        /// <summary>
        /// Gets or Sets ImpersonationAccountName
        /// </summary>
        [DataMember(Name = "impersonationAccountName", EmitDefaultValue = false)]
        public string ImpersonationAccountName { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // One line is built per property, in the same order as the constructor parameters, so
            // OfficeRegion follows Folder here. StringBuilder.Append of a null value adds nothing,
            // so an unset property prints as its label with nothing after it, such as "  Mailbox:
            // ". A set nullable bool prints as True or False.
            var sb = new StringBuilder();
            sb.Append("class RESTRestoreToDifferentLocation {\n");
            sb.Append("  ChangedItems: ").Append(ChangedItems).Append("\n");
            sb.Append("  DeletedItems: ").Append(DeletedItems).Append("\n");
            sb.Append("  MarkRestoredAsUnread: ").Append(MarkRestoredAsUnread).Append("\n");
            sb.Append("  ExcludeDrafts: ").Append(ExcludeDrafts).Append("\n");
            sb.Append("  ExcludeDeletedItems: ").Append(ExcludeDeletedItems).Append("\n");
            sb.Append("  ExcludeInPlaceHoldItems: ").Append(ExcludeInPlaceHoldItems).Append("\n");
            sb.Append("  ExcludeLitigationHoldItems: ").Append(ExcludeLitigationHoldItems).Append("\n");
            sb.Append("  Mailbox: ").Append(Mailbox).Append("\n");
            sb.Append("  CasServer: ").Append(CasServer).Append("\n");
            sb.Append("  Folder: ").Append(Folder).Append("\n");
            // The enum prints through its ToString, which gives the member name such as USDefence;
            // for this enum those names match the EnumMember texts used in JSON.
            sb.Append("  OfficeRegion: ").Append(OfficeRegion).Append("\n");
            sb.Append("  OfficeOrganizationName: ").Append(OfficeOrganizationName).Append("\n");
            sb.Append("  UserName: ").Append(UserName).Append("\n");
            sb.Append("  UserPassword: ").Append(UserPassword).Append("\n");
            sb.Append("  UserCode: ").Append(UserCode).Append("\n");
            // A set ApplicationId prints in the default Guid format of 32 hex digits grouped by
            // hyphens.
            sb.Append("  ApplicationId: ").Append(ApplicationId).Append("\n");
            sb.Append("  ApplicationCertificatePassword: ").Append(ApplicationCertificatePassword).Append("\n");
            sb.Append("  ApplicationCertificate: ").Append(ApplicationCertificate).Append("\n");
            sb.Append("  ImpersonationAccountName: ").Append(ImpersonationAccountName).Append("\n");
            // The closing brace and newline end the text, so the result always ends with "}\n".
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Serializes with indentation using Newtonsoft.Json's default settings plus the
            // attributes on this class. The output keys are therefore the DataMember names, null
            // properties are left out, and OfficeRegion is written as text. Because the method is
            // virtual, a derived type can replace the format.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast yields null for a null argument or for any object that is not of this
            // type or a subclass of it, and the typed overload then returns false.
            return this.Equals(input as RESTRestoreToDifferentLocation);
        }

        /// <summary>
        /// Returns true if RESTRestoreToDifferentLocation instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTRestoreToDifferentLocation to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTRestoreToDifferentLocation input)
        {
            // A null argument is never equal, and returning here keeps the member reads below from
            // touching a null input.
            if (input == null)
                return false;

            // Each property is compared in turn, and the && chain stops at the first mismatch.
            // Within a pair, == settles the cases where both sides are null or hold equal values.
            // The right-hand Equals call runs only when this side is non-null, so a null here
            // against a value there fails the pair. For example, Mailbox "a" against null gives
            // "a" == null as false and then "a".Equals(null) as false, so the objects differ.
            // String comparison is ordinal and case-sensitive, so "Inbox" and "inbox" count as
            // different.
            return
                (
                    this.ChangedItems == input.ChangedItems ||
                    (this.ChangedItems != null &&
                    this.ChangedItems.Equals(input.ChangedItems))
                ) && 
                (
                    this.DeletedItems == input.DeletedItems ||
                    (this.DeletedItems != null &&
                    this.DeletedItems.Equals(input.DeletedItems))
                ) && 
                (
                    this.MarkRestoredAsUnread == input.MarkRestoredAsUnread ||
                    (this.MarkRestoredAsUnread != null &&
                    this.MarkRestoredAsUnread.Equals(input.MarkRestoredAsUnread))
                ) && 
                (
                    this.ExcludeDrafts == input.ExcludeDrafts ||
                    (this.ExcludeDrafts != null &&
                    this.ExcludeDrafts.Equals(input.ExcludeDrafts))
                ) && 
                (
                    this.ExcludeDeletedItems == input.ExcludeDeletedItems ||
                    (this.ExcludeDeletedItems != null &&
                    this.ExcludeDeletedItems.Equals(input.ExcludeDeletedItems))
                ) && 
                (
                    this.ExcludeInPlaceHoldItems == input.ExcludeInPlaceHoldItems ||
                    (this.ExcludeInPlaceHoldItems != null &&
                    this.ExcludeInPlaceHoldItems.Equals(input.ExcludeInPlaceHoldItems))
                ) && 
                (
                    this.ExcludeLitigationHoldItems == input.ExcludeLitigationHoldItems ||
                    (this.ExcludeLitigationHoldItems != null &&
                    this.ExcludeLitigationHoldItems.Equals(input.ExcludeLitigationHoldItems))
                ) && 
                (
                    this.Mailbox == input.Mailbox ||
                    (this.Mailbox != null &&
                    this.Mailbox.Equals(input.Mailbox))
                ) && 
                (
                    this.CasServer == input.CasServer ||
                    (this.CasServer != null &&
                    this.CasServer.Equals(input.CasServer))
                ) && 
                (
                    this.Folder == input.Folder ||
                    (this.Folder != null &&
                    this.Folder.Equals(input.Folder))
                ) && 
                (
                    this.OfficeRegion == input.OfficeRegion ||
                    (this.OfficeRegion != null &&
                    this.OfficeRegion.Equals(input.OfficeRegion))
                ) && 
                (
                    this.OfficeOrganizationName == input.OfficeOrganizationName ||
                    (this.OfficeOrganizationName != null &&
                    this.OfficeOrganizationName.Equals(input.OfficeOrganizationName))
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
                    this.ImpersonationAccountName == input.ImpersonationAccountName ||
                    (this.ImpersonationAccountName != null &&
                    this.ImpersonationAccountName.Equals(input.ImpersonationAccountName))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap past int.MaxValue instead of throwing
            // OverflowException when the build enables checked arithmetic. Wrapped values are
            // still valid hash codes.
            unchecked // Overflow is fine, just wrap
            {
                // The hash starts at 41. For each non-null property, in a fixed order, it becomes
                // hashCode * 59 plus that property's hash. For example, with only ChangedItems set
                // to true, whose hash is 1, the result is 41 * 59 + 1 = 2420. With only
                // ChangedItems set to false it is 41 * 59 + 0 = 2419, and with nothing set it
                // stays 41.
                int hashCode = 41;
                // A null property is skipped rather than counted, so a value's position in the
                // sequence depends on which earlier properties are set. With only DeletedItems set
                // to true, the result is also 2420, the same as with only ChangedItems set to
                // true. Such collisions are allowed, because equal objects still always produce
                // equal hashes.
                if (this.ChangedItems != null)
                    hashCode = hashCode * 59 + this.ChangedItems.GetHashCode();
                if (this.DeletedItems != null)
                    hashCode = hashCode * 59 + this.DeletedItems.GetHashCode();
                if (this.MarkRestoredAsUnread != null)
                    hashCode = hashCode * 59 + this.MarkRestoredAsUnread.GetHashCode();
                if (this.ExcludeDrafts != null)
                    hashCode = hashCode * 59 + this.ExcludeDrafts.GetHashCode();
                if (this.ExcludeDeletedItems != null)
                    hashCode = hashCode * 59 + this.ExcludeDeletedItems.GetHashCode();
                if (this.ExcludeInPlaceHoldItems != null)
                    hashCode = hashCode * 59 + this.ExcludeInPlaceHoldItems.GetHashCode();
                if (this.ExcludeLitigationHoldItems != null)
                    hashCode = hashCode * 59 + this.ExcludeLitigationHoldItems.GetHashCode();
                // String hashes come from string.GetHashCode, which depends on the exact
                // characters, matching the case-sensitive comparison in Equals.
                if (this.Mailbox != null)
                    hashCode = hashCode * 59 + this.Mailbox.GetHashCode();
                if (this.CasServer != null)
                    hashCode = hashCode * 59 + this.CasServer.GetHashCode();
                if (this.Folder != null)
                    hashCode = hashCode * 59 + this.Folder.GetHashCode();
                // A set region hashes through its underlying enum value, so two instances with the
                // same region contribute the same amount at this step.
                if (this.OfficeRegion != null)
                    hashCode = hashCode * 59 + this.OfficeRegion.GetHashCode();
                if (this.OfficeOrganizationName != null)
                    hashCode = hashCode * 59 + this.OfficeOrganizationName.GetHashCode();
                if (this.UserName != null)
                    hashCode = hashCode * 59 + this.UserName.GetHashCode();
                if (this.UserPassword != null)
                    hashCode = hashCode * 59 + this.UserPassword.GetHashCode();
                if (this.UserCode != null)
                    hashCode = hashCode * 59 + this.UserCode.GetHashCode();
                if (this.ApplicationId != null)
                    hashCode = hashCode * 59 + this.ApplicationId.GetHashCode();
                if (this.ApplicationCertificatePassword != null)
                    hashCode = hashCode * 59 + this.ApplicationCertificatePassword.GetHashCode();
                if (this.ApplicationCertificate != null)
                    hashCode = hashCode * 59 + this.ApplicationCertificate.GetHashCode();
                // ImpersonationAccountName is the last property mixed in. A property added to the
                // class must be added both here and in Equals, or equal objects could end up with
                // different hashes.
                if (this.ImpersonationAccountName != null)
                    hashCode = hashCode * 59 + this.ImpersonationAccountName.GetHashCode();
                // Because every property has a public setter, the returned value changes whenever
                // a property changes. An instance changed while stored in a hash-based collection
                // would no longer be found under its old hash.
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
            // Returns an empty sequence, so validation through IValidatableObject reports no
            // errors for any combination of values, including all-null. As an explicit interface
            // implementation, it is reached only through the interface, for example by the
            // data-annotations Validator, and not as a public method of the class.
            yield break;
        }
    }

}
