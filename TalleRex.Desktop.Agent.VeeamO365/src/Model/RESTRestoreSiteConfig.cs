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
    /// RESTRestoreSiteConfig
    /// </summary>
    [DataContract]
    public class RESTRestoreSiteConfig : IEquatable<RESTRestoreSiteConfig>, IValidatableObject
    {
        /// <summary>
        /// Gets or Sets DocumentVersion
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum DocumentVersionEnum
        {
            /// <summary>
            /// Enum All for All
            /// </summary>
            [EnumMember(Value = "All")]
            All = 1,

            /// <summary>
            /// Enum Last for Last
            /// </summary>
            [EnumMember(Value = "Last")]
            Last = 2
        }

        /// <summary>
        /// Gets or Sets DocumentVersion
        /// </summary>
        [DataMember(Name = "documentVersion", EmitDefaultValue = false)]
        public DocumentVersionEnum? DocumentVersion { get; set; }
        /// <summary>
        /// Gets or Sets DocumentLastVersionAction
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum DocumentLastVersionActionEnum
        {
            /// <summary>
            /// Enum Overwrite for Overwrite
            /// </summary>
            [EnumMember(Value = "Overwrite")]
            Overwrite = 1,

            /// <summary>
            /// Enum Merge for Merge
            /// </summary>
            [EnumMember(Value = "Merge")]
            Merge = 2
        }

        /// <summary>
        /// Gets or Sets DocumentLastVersionAction
        /// </summary>
        [DataMember(Name = "documentLastVersionAction", EmitDefaultValue = false)]
        public DocumentLastVersionActionEnum? DocumentLastVersionAction { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTRestoreSiteConfig" /> class.
        /// </summary>
        /// <param name="impersonationAccountName">Impersonation account name.</param>
        /// <param name="alias">Alias.</param>
        /// <param name="restoreListViews">&#x60;true&#x60; if list views should be restored.</param>
        /// <param name="changedItems">&#x60;true&#x60; if only changed SharePoint items should be restored.</param>
        /// <param name="deletedItems">&#x60;true&#x60; if only deleted SharePoint items should be restored.</param>
        /// <param name="restoreSubsites">&#x60;true&#x60; if subsites should be restored.</param>
        /// <param name="restoreMasterPages">&#x60;true&#x60; if master pages should be restored.</param>
        /// <param name="restorePermissions">&#x60;true&#x60; if permissions should be restored.</param>
        /// <param name="sendSharedLinksNotification">&#x60;true&#x60; if sharing notification barrier should be disabled.</param>
        /// <param name="documentVersion">&#x60;All&#x60; if all document versions should be restored, &#x60;Last&#x60; if only the two last versions should be restored..</param>
        /// <param name="documentLastVersionAction">&#x60;Overwrite&#x60;  if the last restored version should overwrite the newest version on SharePoint and the successive restored versions will be appended to it, &#x60;Merge&#x60; to skip the version of the last restored document if it has different version number to the newest version on SharePoint..</param>
        /// <param name="userCode">User code received during the REST API authentication.</param>
        /// <param name="applicationId">Azure AD application ID.</param>
        /// <param name="applicationCertificatePassword">Password to unlock the exported application certificate private key.</param>
        /// <param name="applicationCertificate">Application certificate. Contains Base64-configurated CER file. To learn more about .cer see [exchange-partner-app-authenticate-certificate-based.md](https://github.com/office-partners/spo-office365/blob/master/exchange-partner-app-authenticate-certificate-based.md#step-3-add-respective-certificate-to-the-app).</param>
        /// <param name="userName">Service account username.</param>
        /// <param name="userPassword">Service account password.</param>
        public RESTRestoreSiteConfig(string impersonationAccountName = default(string), string alias = default(string), bool? restoreListViews = default(bool?), bool? changedItems = default(bool?), bool? deletedItems = default(bool?), bool? restoreSubsites = default(bool?), bool? restoreMasterPages = default(bool?), bool? restorePermissions = default(bool?), bool? sendSharedLinksNotification = default(bool?), DocumentVersionEnum? documentVersion = default(DocumentVersionEnum?), DocumentLastVersionActionEnum? documentLastVersionAction = default(DocumentLastVersionActionEnum?), string userCode = default(string), Guid? applicationId = default(Guid?), string applicationCertificatePassword = default(string), string applicationCertificate = default(string), string userName = default(string), string userPassword = default(string))
        {
            // Every argument is stored as given, with no checks or defaults, so any left out stays
            // null and is omitted from serialized output because every member has EmitDefaultValue
            // set to false.
            this.ImpersonationAccountName = impersonationAccountName;
            this.Alias = alias;
            this.RestoreListViews = restoreListViews;
            this.ChangedItems = changedItems;
            this.DeletedItems = deletedItems;
            this.RestoreSubsites = restoreSubsites;
            this.RestoreMasterPages = restoreMasterPages;
            this.RestorePermissions = restorePermissions;
            this.SendSharedLinksNotification = sendSharedLinksNotification;
            // DocumentVersion and DocumentLastVersionAction are nullable enums whose members start
            // at 1, so zero is not a named value; null means the field is simply not sent.
            this.DocumentVersion = documentVersion;
            this.DocumentLastVersionAction = documentLastVersionAction;
            this.UserCode = userCode;
            // ApplicationId is a nullable Guid, so "not supplied" (null) stays distinct from
            // Guid.Empty, which would still be serialized.
            this.ApplicationId = applicationId;
            this.ApplicationCertificatePassword = applicationCertificatePassword;
            this.ApplicationCertificate = applicationCertificate;
            this.UserName = userName;
            this.UserPassword = userPassword;
        }

        /// <summary>
        /// Impersonation account name
        /// </summary>
        /// <value>Impersonation account name</value>
        [DataMember(Name = "impersonationAccountName", EmitDefaultValue = false)]
        public string ImpersonationAccountName { get; set; }

        /// <summary>
        /// Alias
        /// </summary>
        /// <value>Alias</value>
        [DataMember(Name = "alias", EmitDefaultValue = false)]
        public string Alias { get; set; }

        /// <summary>
        /// &#x60;true&#x60; if list views should be restored
        /// </summary>
        /// <value>&#x60;true&#x60; if list views should be restored</value>
        [DataMember(Name = "restoreListViews", EmitDefaultValue = false)]
        public bool? RestoreListViews { get; set; }

        /// <summary>
        /// &#x60;true&#x60; if only changed SharePoint items should be restored
        /// </summary>
        /// <value>&#x60;true&#x60; if only changed SharePoint items should be restored</value>
        [DataMember(Name = "changedItems", EmitDefaultValue = false)]
        public bool? ChangedItems { get; set; }

        /// <summary>
        /// &#x60;true&#x60; if only deleted SharePoint items should be restored
        /// </summary>
        /// <value>&#x60;true&#x60; if only deleted SharePoint items should be restored</value>
        [DataMember(Name = "deletedItems", EmitDefaultValue = false)]
        public bool? DeletedItems { get; set; }

        /// <summary>
        /// &#x60;true&#x60; if subsites should be restored
        /// </summary>
        /// <value>&#x60;true&#x60; if subsites should be restored</value>
        [DataMember(Name = "restoreSubsites", EmitDefaultValue = false)]
        public bool? RestoreSubsites { get; set; }

        /// <summary>
        /// &#x60;true&#x60; if master pages should be restored
        /// </summary>
        /// <value>&#x60;true&#x60; if master pages should be restored</value>
        [DataMember(Name = "restoreMasterPages", EmitDefaultValue = false)]
        public bool? RestoreMasterPages { get; set; }

        /// <summary>
        /// &#x60;true&#x60; if permissions should be restored
        /// </summary>
        /// <value>&#x60;true&#x60; if permissions should be restored</value>
        [DataMember(Name = "restorePermissions", EmitDefaultValue = false)]
        public bool? RestorePermissions { get; set; }

        /// <summary>
        /// &#x60;true&#x60; if sharing notification barrier should be disabled
        /// </summary>
        /// <value>&#x60;true&#x60; if sharing notification barrier should be disabled</value>
        [DataMember(Name = "sendSharedLinksNotification", EmitDefaultValue = false)]
        public bool? SendSharedLinksNotification { get; set; }

        /// <summary>
        /// User code received during the REST API authentication
        /// </summary>
        /// <value>User code received during the REST API authentication</value>
        [DataMember(Name = "userCode", EmitDefaultValue = false)]
        public string UserCode { get; set; }

        /// <summary>
        /// Azure AD application ID
        /// </summary>
        /// <value>Azure AD application ID</value>
        [DataMember(Name = "applicationId", EmitDefaultValue = false)]
        public Guid? ApplicationId { get; set; }

        /// <summary>
        /// Password to unlock the exported application certificate private key
        /// </summary>
        /// <value>Password to unlock the exported application certificate private key</value>
        [DataMember(Name = "applicationCertificatePassword", EmitDefaultValue = false)]
        public string ApplicationCertificatePassword { get; set; }

        /// <summary>
        /// Application certificate. Contains Base64-configurated CER file. To learn more about .cer see [exchange-partner-app-authenticate-certificate-based.md](https://github.com/office-partners/spo-office365/blob/master/exchange-partner-app-authenticate-certificate-based.md#step-3-add-respective-certificate-to-the-app)
        /// </summary>
        /// <value>Application certificate. Contains Base64-configurated CER file. To learn more about .cer see [exchange-partner-app-authenticate-certificate-based.md](https://github.com/office-partners/spo-office365/blob/master/exchange-partner-app-authenticate-certificate-based.md#step-3-add-respective-certificate-to-the-app)</value>
        [DataMember(Name = "applicationCertificate", EmitDefaultValue = false)]
        public string ApplicationCertificate { get; set; }

        /// <summary>
        /// Service account username
        /// </summary>
        /// <value>Service account username</value>
        [DataMember(Name = "userName", EmitDefaultValue = false)]
        public string UserName { get; set; }

        /// <summary>
        /// Service account password
        /// </summary>
        /// <value>Service account password</value>
        [DataMember(Name = "userPassword", EmitDefaultValue = false)]
        public string UserPassword { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // A null property appends nothing, so its line ends right after the colon; a nullable
            // bool prints as True or False and a Guid in its default hyphenated form.
            var sb = new StringBuilder();
            sb.Append("class RESTRestoreSiteConfig {\n");
            sb.Append("  ImpersonationAccountName: ").Append(ImpersonationAccountName).Append("\n");
            sb.Append("  Alias: ").Append(Alias).Append("\n");
            sb.Append("  RestoreListViews: ").Append(RestoreListViews).Append("\n");
            sb.Append("  ChangedItems: ").Append(ChangedItems).Append("\n");
            sb.Append("  DeletedItems: ").Append(DeletedItems).Append("\n");
            sb.Append("  RestoreSubsites: ").Append(RestoreSubsites).Append("\n");
            sb.Append("  RestoreMasterPages: ").Append(RestoreMasterPages).Append("\n");
            sb.Append("  RestorePermissions: ").Append(RestorePermissions).Append("\n");
            sb.Append("  SendSharedLinksNotification: ").Append(SendSharedLinksNotification).Append("\n");
            // The enums print by member name (All, Last, Overwrite, Merge); these match the
            // EnumMember values used in JSON.
            sb.Append("  DocumentVersion: ").Append(DocumentVersion).Append("\n");
            sb.Append("  DocumentLastVersionAction: ").Append(DocumentLastVersionAction).Append("\n");
            sb.Append("  UserCode: ").Append(UserCode).Append("\n");
            sb.Append("  ApplicationId: ").Append(ApplicationId).Append("\n");
            sb.Append("  ApplicationCertificatePassword: ").Append(ApplicationCertificatePassword).Append("\n");
            sb.Append("  ApplicationCertificate: ").Append(ApplicationCertificate).Append("\n");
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
            // Newtonsoft.Json honours the DataContract and DataMember attributes, so the JSON uses
            // the camelCase member names, leaves out null members, and writes the enums as strings
            // through StringEnumConverter.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null argument or an object of another type turns into null through the as cast and
            // so compares unequal.
            return this.Equals(input as RESTRestoreSiteConfig);
        }

        /// <summary>
        /// Returns true if RESTRestoreSiteConfig instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTRestoreSiteConfig to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTRestoreSiteConfig input)
        {
            // Null is never equal to an instance, which keeps Equals consistent with
            // Equals(object).
            if (input == null)
                return false;

            // Each property counts as equal when both sides are null or both hold the same value;
            // strings compare ordinally and case-sensitively, so "Alias" and "alias" differ.
            return
                (
                    this.ImpersonationAccountName == input.ImpersonationAccountName ||
                    (this.ImpersonationAccountName != null &&
                    this.ImpersonationAccountName.Equals(input.ImpersonationAccountName))
                ) &&
                (
                    this.Alias == input.Alias ||
                    (this.Alias != null &&
                    this.Alias.Equals(input.Alias))
                ) &&
                (
                    this.RestoreListViews == input.RestoreListViews ||
                    (this.RestoreListViews != null &&
                    this.RestoreListViews.Equals(input.RestoreListViews))
                ) &&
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
                    this.RestoreSubsites == input.RestoreSubsites ||
                    (this.RestoreSubsites != null &&
                    this.RestoreSubsites.Equals(input.RestoreSubsites))
                ) &&
                (
                    this.RestoreMasterPages == input.RestoreMasterPages ||
                    (this.RestoreMasterPages != null &&
                    this.RestoreMasterPages.Equals(input.RestoreMasterPages))
                ) &&
                (
                    this.RestorePermissions == input.RestorePermissions ||
                    (this.RestorePermissions != null &&
                    this.RestorePermissions.Equals(input.RestorePermissions))
                ) &&
                (
                    this.SendSharedLinksNotification == input.SendSharedLinksNotification ||
                    (this.SendSharedLinksNotification != null &&
                    this.SendSharedLinksNotification.Equals(input.SendSharedLinksNotification))
                ) &&
                (
                    this.DocumentVersion == input.DocumentVersion ||
                    (this.DocumentVersion != null &&
                    this.DocumentVersion.Equals(input.DocumentVersion))
                ) &&
                (
                    this.DocumentLastVersionAction == input.DocumentLastVersionAction ||
                    (this.DocumentLastVersionAction != null &&
                    this.DocumentLastVersionAction.Equals(input.DocumentLastVersionAction))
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
            // Multiplying by 59 across seventeen properties goes past int range, so the arithmetic
            // must stay unchecked to wrap silently instead of throwing.
            unchecked // Overflow is fine, just wrap
            {
                // Starts at 41 and, for each non-null property in declaration order, multiplies by
                // 59 and adds that property's hash. With only RestoreListViews set to true the
                // result is 41 * 59 + 1 = 2420, because true hashes to 1.
                int hashCode = 41;
                // Null properties add nothing, so an instance with every property null hashes to
                // 41; changing the order of these steps changes every hash value.
                if (this.ImpersonationAccountName != null)
                    hashCode = (hashCode * 59) + this.ImpersonationAccountName.GetHashCode();
                if (this.Alias != null)
                    hashCode = (hashCode * 59) + this.Alias.GetHashCode();
                if (this.RestoreListViews != null)
                    hashCode = (hashCode * 59) + this.RestoreListViews.GetHashCode();
                if (this.ChangedItems != null)
                    hashCode = (hashCode * 59) + this.ChangedItems.GetHashCode();
                if (this.DeletedItems != null)
                    hashCode = (hashCode * 59) + this.DeletedItems.GetHashCode();
                if (this.RestoreSubsites != null)
                    hashCode = (hashCode * 59) + this.RestoreSubsites.GetHashCode();
                if (this.RestoreMasterPages != null)
                    hashCode = (hashCode * 59) + this.RestoreMasterPages.GetHashCode();
                if (this.RestorePermissions != null)
                    hashCode = (hashCode * 59) + this.RestorePermissions.GetHashCode();
                if (this.SendSharedLinksNotification != null)
                    hashCode = (hashCode * 59) + this.SendSharedLinksNotification.GetHashCode();
                if (this.DocumentVersion != null)
                    hashCode = (hashCode * 59) + this.DocumentVersion.GetHashCode();
                if (this.DocumentLastVersionAction != null)
                    hashCode = (hashCode * 59) + this.DocumentLastVersionAction.GetHashCode();
                if (this.UserCode != null)
                    hashCode = (hashCode * 59) + this.UserCode.GetHashCode();
                if (this.ApplicationId != null)
                    hashCode = (hashCode * 59) + this.ApplicationId.GetHashCode();
                if (this.ApplicationCertificatePassword != null)
                    hashCode = (hashCode * 59) + this.ApplicationCertificatePassword.GetHashCode();
                if (this.ApplicationCertificate != null)
                    hashCode = (hashCode * 59) + this.ApplicationCertificate.GetHashCode();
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
            // Yields no results, so validating this model through DataAnnotations always succeeds,
            // whatever the property values.
            yield break;
        }
    }
}
