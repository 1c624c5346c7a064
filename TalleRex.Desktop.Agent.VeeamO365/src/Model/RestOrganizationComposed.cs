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
    /// Organization data
    /// </summary>
    [DataContract]
    public class RestOrganizationComposed :  IEquatable<RestOrganizationComposed>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RestOrganizationComposed" /> class.
        /// </summary>
        /// <param name="isTeamsOnline">isTeamsOnline.</param>
        /// <param name="isTeamsChatsOnline">isTeamsChatsOnline.</param>
        /// <param name="configureApplication">configureApplication.</param>
        /// <param name="userCode">userCode.</param>
        /// <param name="newApplicationName">newApplicationName.</param>
        /// <param name="exchangeOnlineSettings">exchangeOnlineSettings.</param>
        /// <param name="sharePointOnlineSettings">sharePointOnlineSettings.</param>
        /// <param name="isExchangeOnline">isExchangeOnline.</param>
        /// <param name="isSharePointOnline">isSharePointOnline.</param>
        /// <param name="type">type.</param>
        /// <param name="region">region.</param>
        /// <param name="name">name.</param>
        /// <param name="officeName">officeName.</param>
        /// <param name="description">description.</param>
        /// <param name="isBackedup">isBackedup.</param>
        /// <param name="firstBackuptime">firstBackuptime.</param>
        /// <param name="lastBackuptime">lastBackuptime.</param>
        /// <param name="isSharepoint">isSharepoint.</param>
        /// <param name="sharepointSettings">sharepointSettings.</param>
        /// <param name="isExchange">isExchange.</param>
        /// <param name="exchangeSettings">exchangeSettings.</param>
        public RestOrganizationComposed(bool? isTeamsOnline = default(bool?), bool? isTeamsChatsOnline = default(bool?), bool? configureApplication = default(bool?), string userCode = default(string), string newApplicationName = default(string), RESTOffice365ConnectionSettings exchangeOnlineSettings = default(RESTOffice365ConnectionSettings), RESTOffice365ConnectionSettings sharePointOnlineSettings = default(RESTOffice365ConnectionSettings), bool? isExchangeOnline = default(bool?), bool? isSharePointOnline = default(bool?), RestOrganizationType type = default(RestOrganizationType), RestOrganizationRegion region = default(RestOrganizationRegion), string name = default(string), string officeName = default(string), string description = default(string), bool? isBackedup = default(bool?), DateTime? firstBackuptime = default(DateTime?), DateTime? lastBackuptime = default(DateTime?), bool? isSharepoint = default(bool?), RESTSharepointSettings sharepointSettings = default(RESTSharepointSettings), bool? isExchange = default(bool?), RESTExchangeSettings exchangeSettings = default(RESTExchangeSettings))
        {
            // The constructor never sets Id, Links or Actions. Their setters are private, so they
            // are filled only when a service response is deserialized, and they stay null on
            // instances built in code.
            this.IsTeamsOnline = isTeamsOnline;
            this.IsTeamsChatsOnline = isTeamsChatsOnline;
            this.ConfigureApplication = configureApplication;
            this.UserCode = userCode;
            this.NewApplicationName = newApplicationName;
            this.ExchangeOnlineSettings = exchangeOnlineSettings;
            this.SharePointOnlineSettings = sharePointOnlineSettings;
            this.IsExchangeOnline = isExchangeOnline;
            this.IsSharePointOnline = isSharePointOnline;
            // Type and Region are non-nullable enums. When left out they keep the enum's zero
            // value, and because of EmitDefaultValue=false that zero value is left out of the
            // JSON.
            this.Type = type;
            this.Region = region;
            this.Name = name;
            this.OfficeName = officeName;
            this.Description = description;
            this.IsBackedup = isBackedup;
            // Both backup times are nullable. Null means the service sent no value, and a null
            // time is never written back out.
            this.FirstBackuptime = firstBackuptime;
            this.LastBackuptime = lastBackuptime;
            this.IsSharepoint = isSharepoint;
            this.SharepointSettings = sharepointSettings;
            this.IsExchange = isExchange;
            this.ExchangeSettings = exchangeSettings;
        }
        
        /// <summary>
        /// Gets or Sets IsTeamsOnline
        /// </summary>
        [DataMember(Name="isTeamsOnline", EmitDefaultValue=false)]
        public bool? IsTeamsOnline { get; set; }

        /// <summary>
        /// Gets or Sets IsTeamsChatsOnline
        /// </summary>
        [DataMember(Name="isTeamsChatsOnline", EmitDefaultValue=false)]
        public bool? IsTeamsChatsOnline { get; set; }

        /// <summary>
        /// Gets or Sets ConfigureApplication
        /// </summary>
        [DataMember(Name="configureApplication", EmitDefaultValue=false)]
        public bool? ConfigureApplication { get; set; }

        /// <summary>
        /// Gets or Sets UserCode
        /// </summary>
        [DataMember(Name="userCode", EmitDefaultValue=false)]
        public string UserCode { get; set; }

        /// <summary>
        /// Gets or Sets NewApplicationName
        /// </summary>
        [DataMember(Name="newApplicationName", EmitDefaultValue=false)]
        public string NewApplicationName { get; set; }

        /// <summary>
        /// Gets or Sets ExchangeOnlineSettings
        /// </summary>
        [DataMember(Name="exchangeOnlineSettings", EmitDefaultValue=false)]
        public RESTOffice365ConnectionSettings ExchangeOnlineSettings { get; set; }

        /// <summary>
        /// Gets or Sets SharePointOnlineSettings
        /// </summary>
        [DataMember(Name="sharePointOnlineSettings", EmitDefaultValue=false)]
        public RESTOffice365ConnectionSettings SharePointOnlineSettings { get; set; }

        /// <summary>
        /// Gets or Sets IsExchangeOnline
        /// </summary>
        [DataMember(Name="isExchangeOnline", EmitDefaultValue=false)]
        public bool? IsExchangeOnline { get; set; }

        /// <summary>
        /// Gets or Sets IsSharePointOnline
        /// </summary>
        [DataMember(Name="isSharePointOnline", EmitDefaultValue=false)]
        public bool? IsSharePointOnline { get; set; }

        /// <summary>
        /// Gets or Sets Type
        /// </summary>
        [DataMember(Name="type", EmitDefaultValue=false)]
        public RestOrganizationType Type { get; set; }

        /// <summary>
        /// Gets or Sets Region
        /// </summary>
        [DataMember(Name="region", EmitDefaultValue=false)]
        public RestOrganizationRegion Region { get; set; }

        /// <summary>
        /// Organization ID
        /// </summary>
        /// <value>Organization ID</value>
        [DataMember(Name="id", EmitDefaultValue=false)]
        public Guid? Id { get; private set; }

        /// <summary>
        /// Organization name in the Microsoft Azure AD Domain Services domain
        /// </summary>
        /// <value>Organization name in the Microsoft Azure AD Domain Services domain</value>
        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }

        /// <summary>
        /// Organization name on Microsoft Office 365
        /// </summary>
        /// <value>Organization name on Microsoft Office 365</value>
        [DataMember(Name="officeName", EmitDefaultValue=false)]
        public string OfficeName { get; set; }

        /// <summary>
        /// Organization description
        /// </summary>
        /// <value>Organization description</value>
        [DataMember(Name="description", EmitDefaultValue=false)]
        public string Description { get; set; }

        /// <summary>
        /// Shows whether at least one backup job is configured for the Microsoft Office 365 organization
        /// </summary>
        /// <value>Shows whether at least one backup job is configured for the Microsoft Office 365 organization</value>
        [DataMember(Name="isBackedup", EmitDefaultValue=false)]
        public bool? IsBackedup { get; set; }

        /// <summary>
        /// Time when the first backup job was performed for the Microsoft Office 365 organization
        /// </summary>
        /// <value>Time when the first backup job was performed for the Microsoft Office 365 organization</value>
        [DataMember(Name="firstBackuptime", EmitDefaultValue=false)]
        public DateTime? FirstBackuptime { get; set; }

        /// <summary>
        /// Time when the last backup job was performed for the Microsoft Office 365 organization
        /// </summary>
        /// <value>Time when the last backup job was performed for the Microsoft Office 365 organization</value>
        [DataMember(Name="lastBackuptime", EmitDefaultValue=false)]
        public DateTime? LastBackuptime { get; set; }

        /// <summary>
        /// Gets or Sets Links
        /// </summary>
        [DataMember(Name="_links", EmitDefaultValue=false)]
        public Dictionary<string, RESTLinkHAL> Links { get; private set; }

        /// <summary>
        /// Gets or Sets Actions
        /// </summary>
        [DataMember(Name="_actions", EmitDefaultValue=false)]
        public Dictionary<string, RESTAction> Actions { get; private set; }


        /// <summary>
        /// Shows whether a license is assigned to the organization through the sharing mechanism: Microsoft SharePoint Online (set to &#x60;true&#x60; ), non-paid Microsoft SharePoint Online (set to &#x60;false&#x60; )
        /// </summary>
        /// <value>Shows whether a license is assigned to the organization through the sharing mechanism: Microsoft SharePoint Online (set to &#x60;true&#x60; ), non-paid Microsoft SharePoint Online (set to &#x60;false&#x60; )</value>
        [DataMember(Name="isSharepoint", EmitDefaultValue=false)]
        public bool? IsSharepoint { get; set; }

        /// <summary>
        /// Gets or Sets SharepointSettings
        /// </summary>
        [DataMember(Name="sharepointSettings", EmitDefaultValue=false)]
        public RESTSharepointSettings SharepointSettings { get; set; }

        /// <summary>
        /// Shows whether a license is assigned to the organization through the sharing mechanism: Microsoft Exchange Online (set to &#x60;true&#x60; ), non-paid Microsoft Exchange Online (set to &#x60;false&#x60; )
        /// </summary>
        /// <value>Shows whether a license is assigned to the organization through the sharing mechanism: Microsoft Exchange Online (set to &#x60;true&#x60; ), non-paid Microsoft Exchange Online (set to &#x60;false&#x60; )</value>
        [DataMember(Name="isExchange", EmitDefaultValue=false)]
        public bool? IsExchange { get; set; }

        /// <summary>
        /// Gets or Sets ExchangeSettings
        /// </summary>
        [DataMember(Name="exchangeSettings", EmitDefaultValue=false)]
        public RESTExchangeSettings ExchangeSettings { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Null members append nothing after their label, so a missing value prints as "Name: "
            // with nothing after it. Dictionaries print their type name, not their entries. This
            // text is meant for logs, not for parsing; use ToJson for a faithful form.
            StringBuilder sb = new StringBuilder();
            sb.Append("class RestOrganizationComposed {\n");
            sb.Append("  IsTeamsOnline: ").Append(IsTeamsOnline).Append("\n");
            sb.Append("  IsTeamsChatsOnline: ").Append(IsTeamsChatsOnline).Append("\n");
            sb.Append("  ConfigureApplication: ").Append(ConfigureApplication).Append("\n");
            sb.Append("  UserCode: ").Append(UserCode).Append("\n");
            sb.Append("  NewApplicationName: ").Append(NewApplicationName).Append("\n");
            sb.Append("  ExchangeOnlineSettings: ").Append(ExchangeOnlineSettings).Append("\n");
            sb.Append("  SharePointOnlineSettings: ").Append(SharePointOnlineSettings).Append("\n");
            sb.Append("  IsExchangeOnline: ").Append(IsExchangeOnline).Append("\n");
            sb.Append("  IsSharePointOnline: ").Append(IsSharePointOnline).Append("\n");
            sb.Append("  Type: ").Append(Type).Append("\n");
            sb.Append("  Region: ").Append(Region).Append("\n");
            // Id appears here even though callers cannot set it. Only a deserialized instance
            // prints a value for it.
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  OfficeName: ").Append(OfficeName).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  IsBackedup: ").Append(IsBackedup).Append("\n");
            sb.Append("  FirstBackuptime: ").Append(FirstBackuptime).Append("\n");
            sb.Append("  LastBackuptime: ").Append(LastBackuptime).Append("\n");
            // Links and Actions print as the dictionary type name, so two instances with different
            // links look the same in this output.
            sb.Append("  Links: ").Append(Links).Append("\n");
            sb.Append("  Actions: ").Append(Actions).Append("\n");
            sb.Append("  IsSharepoint: ").Append(IsSharepoint).Append("\n");
            sb.Append("  SharepointSettings: ").Append(SharepointSettings).Append("\n");
            sb.Append("  IsExchange: ").Append(IsExchange).Append("\n");
            sb.Append("  ExchangeSettings: ").Append(ExchangeSettings).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Indented JSON through Newtonsoft. Members marked EmitDefaultValue=false are omitted
            // when null, so a fresh instance with no values set serializes to little more than
            // "{}".
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null argument or an object of another type ends up in the typed overload as null,
            // and the result is false.
            return this.Equals(input as RestOrganizationComposed);
        }

        /// <summary>
        /// Returns true if RestOrganizationComposed instances are equal
        /// </summary>
        /// <param name="input">Instance of RestOrganizationComposed to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RestOrganizationComposed input)
        {
            // The instance is never equal to null. Two instances that are both empty are equal to
            // each other.
            if (input == null)
                return false;

            // Each member counts as equal when both sides are null or both hold equal values.
            // Strings are compared ordinally and case-sensitively, and the nested settings objects
            // use their own Equals. Every member, including the read-only Id, must match.
            return 
                (
                    this.IsTeamsOnline == input.IsTeamsOnline ||
                    (this.IsTeamsOnline != null &&
                    this.IsTeamsOnline.Equals(input.IsTeamsOnline))
                ) && 
                (
                    this.IsTeamsChatsOnline == input.IsTeamsChatsOnline ||
                    (this.IsTeamsChatsOnline != null &&
                    this.IsTeamsChatsOnline.Equals(input.IsTeamsChatsOnline))
                ) && 
                (
                    this.ConfigureApplication == input.ConfigureApplication ||
                    (this.ConfigureApplication != null &&
                    this.ConfigureApplication.Equals(input.ConfigureApplication))
                ) && 
                (
                    this.UserCode == input.UserCode ||
                    (this.UserCode != null &&
                    this.UserCode.Equals(input.UserCode))
                ) && 
                (
                    this.NewApplicationName == input.NewApplicationName ||
                    (this.NewApplicationName != null &&
                    this.NewApplicationName.Equals(input.NewApplicationName))
                ) && 
                (
                    this.ExchangeOnlineSettings == input.ExchangeOnlineSettings ||
                    (this.ExchangeOnlineSettings != null &&
                    this.ExchangeOnlineSettings.Equals(input.ExchangeOnlineSettings))
                ) && 
                (
                    this.SharePointOnlineSettings == input.SharePointOnlineSettings ||
                    (this.SharePointOnlineSettings != null &&
                    this.SharePointOnlineSettings.Equals(input.SharePointOnlineSettings))
                ) && 
                (
                    this.IsExchangeOnline == input.IsExchangeOnline ||
                    (this.IsExchangeOnline != null &&
                    this.IsExchangeOnline.Equals(input.IsExchangeOnline))
                ) && 
                (
                    this.IsSharePointOnline == input.IsSharePointOnline ||
                    (this.IsSharePointOnline != null &&
                    this.IsSharePointOnline.Equals(input.IsSharePointOnline))
                ) && 
                (
                    this.Type == input.Type ||
                    (this.Type != null &&
                    this.Type.Equals(input.Type))
                ) && 
                (
                    this.Region == input.Region ||
                    (this.Region != null &&
                    this.Region.Equals(input.Region))
                ) && 
                (
                    this.Id == input.Id ||
                    (this.Id != null &&
                    this.Id.Equals(input.Id))
                ) && 
                (
                    this.Name == input.Name ||
                    (this.Name != null &&
                    this.Name.Equals(input.Name))
                ) && 
                (
                    this.OfficeName == input.OfficeName ||
                    (this.OfficeName != null &&
                    this.OfficeName.Equals(input.OfficeName))
                ) && 
                (
                    this.Description == input.Description ||
                    (this.Description != null &&
                    this.Description.Equals(input.Description))
                ) && 
                (
                    this.IsBackedup == input.IsBackedup ||
                    (this.IsBackedup != null &&
                    this.IsBackedup.Equals(input.IsBackedup))
                ) && 
                (
                    this.FirstBackuptime == input.FirstBackuptime ||
                    (this.FirstBackuptime != null &&
                    this.FirstBackuptime.Equals(input.FirstBackuptime))
                ) && 
                (
                    this.LastBackuptime == input.LastBackuptime ||
                    (this.LastBackuptime != null &&
                    this.LastBackuptime.Equals(input.LastBackuptime))
                ) && 
                (
                    this.Links == input.Links ||
                    this.Links != null &&
                    input.Links != null &&
                    this.Links.SequenceEqual(input.Links)
                ) && 
                (
                    this.Actions == input.Actions ||
                    this.Actions != null &&
                    input.Actions != null &&
                    this.Actions.SequenceEqual(input.Actions)
                ) && 
                (
                    this.IsSharepoint == input.IsSharepoint ||
                    (this.IsSharepoint != null &&
                    this.IsSharepoint.Equals(input.IsSharepoint))
                ) && 
                (
                    this.SharepointSettings == input.SharepointSettings ||
                    (this.SharepointSettings != null &&
                    this.SharepointSettings.Equals(input.SharepointSettings))
                ) && 
                (
                    this.IsExchange == input.IsExchange ||
                    (this.IsExchange != null &&
                    this.IsExchange.Equals(input.IsExchange))
                ) && 
                (
                    this.ExchangeSettings == input.ExchangeSettings ||
                    (this.ExchangeSettings != null &&
                    this.ExchangeSettings.Equals(input.ExchangeSettings))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The hash is built from every non-null member in declaration order, starting at 41
            // and multiplying by 59 at each step. The multiplication is allowed to wrap around
            // past the int range.
            unchecked // Overflow is fine, just wrap
            {
                int hashCode = 41;
                // A null member adds nothing and does not multiply. So a null value and a skipped
                // value give the same hash, which is allowed because Equals still tells the two
                // apart.
                if (this.IsTeamsOnline != null)
                    hashCode = hashCode * 59 + this.IsTeamsOnline.GetHashCode();
                if (this.IsTeamsChatsOnline != null)
                    hashCode = hashCode * 59 + this.IsTeamsChatsOnline.GetHashCode();
                if (this.ConfigureApplication != null)
                    hashCode = hashCode * 59 + this.ConfigureApplication.GetHashCode();
                if (this.UserCode != null)
                    hashCode = hashCode * 59 + this.UserCode.GetHashCode();
                if (this.NewApplicationName != null)
                    hashCode = hashCode * 59 + this.NewApplicationName.GetHashCode();
                if (this.ExchangeOnlineSettings != null)
                    hashCode = hashCode * 59 + this.ExchangeOnlineSettings.GetHashCode();
                if (this.SharePointOnlineSettings != null)
                    hashCode = hashCode * 59 + this.SharePointOnlineSettings.GetHashCode();
                if (this.IsExchangeOnline != null)
                    hashCode = hashCode * 59 + this.IsExchangeOnline.GetHashCode();
                if (this.IsSharePointOnline != null)
                    hashCode = hashCode * 59 + this.IsSharePointOnline.GetHashCode();
                if (this.Type != null)
                    hashCode = hashCode * 59 + this.Type.GetHashCode();
                if (this.Region != null)
                    hashCode = hashCode * 59 + this.Region.GetHashCode();
                if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                if (this.OfficeName != null)
                    hashCode = hashCode * 59 + this.OfficeName.GetHashCode();
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.IsBackedup != null)
                    hashCode = hashCode * 59 + this.IsBackedup.GetHashCode();
                if (this.FirstBackuptime != null)
                    hashCode = hashCode * 59 + this.FirstBackuptime.GetHashCode();
                if (this.LastBackuptime != null)
                    hashCode = hashCode * 59 + this.LastBackuptime.GetHashCode();
                // For dictionaries, this uses the reference-based hash of the dictionary object,
                // not a hash of its entries.
                if (this.Links != null)
                    hashCode = hashCode * 59 + this.Links.GetHashCode();
                if (this.Actions != null)
                    hashCode = hashCode * 59 + this.Actions.GetHashCode();
                if (this.IsSharepoint != null)
                    hashCode = hashCode * 59 + this.IsSharepoint.GetHashCode();
                if (this.SharepointSettings != null)
                    hashCode = hashCode * 59 + this.SharepointSettings.GetHashCode();
                if (this.IsExchange != null)
                    hashCode = hashCode * 59 + this.IsExchange.GetHashCode();
                if (this.ExchangeSettings != null)
                    hashCode = hashCode * 59 + this.ExchangeSettings.GetHashCode();
                // If a member changes while the object is a key in a hash-based collection, the
                // object can no longer be found there.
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
            // No rules are checked, so validation always succeeds for any combination of values,
            // including all null.
            yield break;
        }
    }

}
