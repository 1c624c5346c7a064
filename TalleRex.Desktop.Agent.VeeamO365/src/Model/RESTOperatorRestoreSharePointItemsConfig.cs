using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using OpenAPIDateConverter = TalleRex.Desktop.Agent.VeeamO365.Client.OpenAPIDateConverter;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// Represents operator config for SharePoint items restore.
    /// </summary>
    [DataContract]
    public class RESTOperatorRestoreSharePointItemsConfig : IEquatable<RESTOperatorRestoreSharePointItemsConfig>, IValidatableObject
    {
        /// <summary>
        /// Available values: Last, All
        /// </summary>
        /// <value>Available values: Last, All</value>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public enum DocumentVersionEnum
        {
            /// <summary>
            /// Enum All for value: All
            /// </summary>
            [EnumMember(Value = "All")]
            All = 1,

            /// <summary>
            /// Enum Last for value: Last
            /// </summary>
            [EnumMember(Value = "Last")]
            Last = 2
        }

        /// <summary>
        /// Available values: Last, All
        /// </summary>
        /// <value>Available values: Last, All</value>
        [DataMember(Name = "documentVersion", EmitDefaultValue = false)]
        public DocumentVersionEnum? DocumentVersion { get; set; }
        /// <summary>
        /// Available values: Overwrite, Merge
        /// </summary>
        /// <value>Available values: Overwrite, Merge</value>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public enum DocumentLastVersionActionEnum
        {
            /// <summary>
            /// Enum Overwrite for value: Overwrite
            /// </summary>
            [EnumMember(Value = "Overwrite")]
            Overwrite = 1,

            /// <summary>
            /// Enum Merge for value: Merge
            /// </summary>
            [EnumMember(Value = "Merge")]
            Merge = 2
        }

        /// <summary>
        /// Available values: Overwrite, Merge
        /// </summary>
        /// <value>Available values: Overwrite, Merge</value>
        [DataMember(Name = "documentLastVersionAction", EmitDefaultValue = false)]
        public DocumentLastVersionActionEnum? DocumentLastVersionAction { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTOperatorRestoreSharePointItemsConfig" /> class.
        /// </summary>
        /// <param name="itemsRestoreConfigs">Array of SharePoint item restore options. (required).</param>
        /// <param name="_list">Name of a target restore location. Accepted values: Original, OriginalSite, NewSite, or a custom name.</param>
        /// <param name="restorePermissions">Defines whether permissions must be restored from a backup.</param>
        /// <param name="sendSharedLinksNotification">Defines whether the notification emails about shared links must be sent to users or not.</param>
        /// <param name="documentVersion">Available values: Last, All.</param>
        /// <param name="documentLastVersionAction">Available values: Overwrite, Merge.</param>
        /// <param name="restoreChangedItems">Defines whether changed/corrupted items must be restored or not.</param>
        /// <param name="restoreDeletedItems">Defines whether deleted items must be restored or not.</param>
        /// <param name="reason">A text message that defines the reason for restore.</param>
        public RESTOperatorRestoreSharePointItemsConfig(List<RESTRestoreSharePointItemConfig> itemsRestoreConfigs = default(List<RESTRestoreSharePointItemConfig>), string _list = default(string), bool? restorePermissions = default(bool?), bool? sendSharedLinksNotification = default(bool?), DocumentVersionEnum? documentVersion = default(DocumentVersionEnum?), DocumentLastVersionActionEnum? documentLastVersionAction = default(DocumentLastVersionActionEnum?), bool? restoreChangedItems = default(bool?), bool? restoreDeletedItems = default(bool?), string reason = default(string))
        {
            // to ensure "itemsRestoreConfigs" is required (not null)
            if (itemsRestoreConfigs == null)
            {
                // The list of item configs is required; null is refused here but an empty list
                // passes.
                throw new InvalidDataException("itemsRestoreConfigs is a required property for RESTOperatorRestoreSharePointItemsConfig and cannot be null");
            }
            else
            {
                // The list is stored by reference, not copied.
                this.ItemsRestoreConfigs = itemsRestoreConfigs;
            }
            // The optional values are stored unchecked; nulls are dropped from serialized output.
            this._List = _list;
            this.RestorePermissions = restorePermissions;
            this.SendSharedLinksNotification = sendSharedLinksNotification;
            this.DocumentVersion = documentVersion;
            this.DocumentLastVersionAction = documentLastVersionAction;
            this.RestoreChangedItems = restoreChangedItems;
            this.RestoreDeletedItems = restoreDeletedItems;
            this.Reason = reason;
        }
        
        /// <summary>
        /// Array of SharePoint item restore options.
        /// </summary>
        /// <value>Array of SharePoint item restore options.</value>
        [DataMember(Name = "itemsRestoreConfigs", EmitDefaultValue = false)]
        public List<RESTRestoreSharePointItemConfig> ItemsRestoreConfigs { get; set; }

        /// <summary>
        /// Name of a target restore location. Accepted values: Original, OriginalSite, NewSite, or a custom name.
        /// </summary>
        /// <value>Name of a target restore location. Accepted values: Original, OriginalSite, NewSite, or a custom name.</value>
        [DataMember(Name = "list", EmitDefaultValue = false)]
        public string _List { get; set; }

        /// <summary>
        /// Defines whether permissions must be restored from a backup
        /// </summary>
        /// <value>Defines whether permissions must be restored from a backup</value>
        [DataMember(Name = "restorePermissions", EmitDefaultValue = false)]
        public bool? RestorePermissions { get; set; }

        /// <summary>
        /// Defines whether the notification emails about shared links must be sent to users or not
        /// </summary>
        /// <value>Defines whether the notification emails about shared links must be sent to users or not</value>
        [DataMember(Name = "sendSharedLinksNotification", EmitDefaultValue = false)]
        public bool? SendSharedLinksNotification { get; set; }

        /// <summary>
        /// Defines whether changed/corrupted items must be restored or not
        /// </summary>
        /// <value>Defines whether changed/corrupted items must be restored or not</value>
        [DataMember(Name = "restoreChangedItems", EmitDefaultValue = false)]
        public bool? RestoreChangedItems { get; set; }

        /// <summary>
        /// Defines whether deleted items must be restored or not
        /// </summary>
        /// <value>Defines whether deleted items must be restored or not</value>
        [DataMember(Name = "restoreDeletedItems", EmitDefaultValue = false)]
        public bool? RestoreDeletedItems { get; set; }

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
            sb.Append("class RESTOperatorRestoreSharePointItemsConfig {\n");
            // Prints the list's type name, not its elements.
            sb.Append("  ItemsRestoreConfigs: ").Append(ItemsRestoreConfigs).Append("\n");
            sb.Append("  _List: ").Append(_List).Append("\n");
            sb.Append("  RestorePermissions: ").Append(RestorePermissions).Append("\n");
            sb.Append("  SendSharedLinksNotification: ").Append(SendSharedLinksNotification).Append("\n");
            sb.Append("  DocumentVersion: ").Append(DocumentVersion).Append("\n");
            sb.Append("  DocumentLastVersionAction: ").Append(DocumentLastVersionAction).Append("\n");
            sb.Append("  RestoreChangedItems: ").Append(RestoreChangedItems).Append("\n");
            sb.Append("  RestoreDeletedItems: ").Append(RestoreDeletedItems).Append("\n");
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
            // Enum values are serialized as their names through the StringEnumConverter on each
            // enum type.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A cast to the wrong type gives null, and null compares unequal.
            return this.Equals(input as RESTOperatorRestoreSharePointItemsConfig);
        }

        /// <summary>
        /// Returns true if RESTOperatorRestoreSharePointItemsConfig instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTOperatorRestoreSharePointItemsConfig to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTOperatorRestoreSharePointItemsConfig input)
        {
            if (input == null)
                return false;

            // Lists compare item by item in order; same reference or both null also counts as
            // equal.
            return
                (
                    this.ItemsRestoreConfigs == input.ItemsRestoreConfigs ||
                    this.ItemsRestoreConfigs != null &&
                    input.ItemsRestoreConfigs != null &&
                    this.ItemsRestoreConfigs.SequenceEqual(input.ItemsRestoreConfigs)
                ) &&
                (
                    this._List == input._List ||
                    (this._List != null &&
                    this._List.Equals(input._List))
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
                    this.RestoreChangedItems == input.RestoreChangedItems ||
                    (this.RestoreChangedItems != null &&
                    this.RestoreChangedItems.Equals(input.RestoreChangedItems))
                ) &&
                (
                    this.RestoreDeletedItems == input.RestoreDeletedItems ||
                    (this.RestoreDeletedItems != null &&
                    this.RestoreDeletedItems.Equals(input.RestoreDeletedItems))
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
                // Each non-null field adds as hash * 59 + field hash, starting from 41 and
                // following the order below.
                int hashCode = 41;
                if (this.ItemsRestoreConfigs != null)
                    hashCode = (hashCode * 59) + this.ItemsRestoreConfigs.GetHashCode();
                if (this._List != null)
                    hashCode = (hashCode * 59) + this._List.GetHashCode();
                if (this.RestorePermissions != null)
                    hashCode = (hashCode * 59) + this.RestorePermissions.GetHashCode();
                if (this.SendSharedLinksNotification != null)
                    hashCode = (hashCode * 59) + this.SendSharedLinksNotification.GetHashCode();
                if (this.DocumentVersion != null)
                    hashCode = (hashCode * 59) + this.DocumentVersion.GetHashCode();
                if (this.DocumentLastVersionAction != null)
                    hashCode = (hashCode * 59) + this.DocumentLastVersionAction.GetHashCode();
                if (this.RestoreChangedItems != null)
                    hashCode = (hashCode * 59) + this.RestoreChangedItems.GetHashCode();
                if (this.RestoreDeletedItems != null)
                    hashCode = (hashCode * 59) + this.RestoreDeletedItems.GetHashCode();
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
            // Always returns no validation errors.
            yield break;
        }
    }
}
