/*
 * Holds the options of one Exchange mailbox bulk restore as a data-contract object with twenty-one
 * nullable properties. These are a CAS server string, a list of RESTExchangeMailbox entries, eight
 * yes/no switches, ten account, domain and certificate strings, an application Guid and an integer
 * restore period. Newtonsoft.Json writes it using the DataMember names and omits every property
 * that is null. The constructor just copies its optional arguments into public, settable
 * properties. ToString and ToJson render the current state, and Equals and GetHashCode compare and
 * hash all properties in declaration order. Validation adds no errors of its own.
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
    /// No property has a non-null default, and nothing in the class fills one in. Whatever the
    /// caller leaves unset is absent from the serialized form, not sent as false, zero or an empty
    /// string.
    /// </summary>
    [DataContract]
    public class RestBulkRestoreOptions :  IEquatable<RestBulkRestoreOptions>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RestBulkRestoreOptions" /> class.
        /// </summary>
        /// <param name="casServer">casServer.</param>
        /// <param name="mailboxes">mailboxes.</param>
        /// <param name="changedItems">changedItems.</param>
        /// <param name="deletedItems">deletedItems.</param>
        /// <param name="markRestoredAsUnread">markRestoredAsUnread.</param>
        /// <param name="skipUnresolved">skipUnresolved.</param>
        /// <param name="excludeDrafts">excludeDrafts.</param>
        /// <param name="excludeDeletedItems">excludeDeletedItems.</param>
        /// <param name="excludeInPlaceHoldItems">excludeInPlaceHoldItems.</param>
        /// <param name="excludeLitigationHoldItems">excludeLitigationHoldItems.</param>
        /// <param name="office365UserName">office365UserName.</param>
        /// <param name="userCode">userCode.</param>
        /// <param name="applicationId">applicationId.</param>
        /// <param name="applicationCertificatePassword">applicationCertificatePassword.</param>
        /// <param name="applicationCertificate">applicationCertificate.</param>
        /// <param name="impersonationAccountName">impersonationAccountName.</param>
        /// <param name="office365UserPassword">office365UserPassword.</param>
        /// <param name="domainName">domainName.</param>
        /// <param name="onPremisesUserName">onPremisesUserName.</param>
        /// <param name="onPremisesUserPassword">onPremisesUserPassword.</param>
        /// <param name="recentItemRestorePeriod">recentItemRestorePeriod.</param>
        public RestBulkRestoreOptions(string casServer = default(string), List<RESTExchangeMailbox> mailboxes = default(List<RESTExchangeMailbox>), bool? changedItems = default(bool?), bool? deletedItems = default(bool?), bool? markRestoredAsUnread = default(bool?), bool? skipUnresolved = default(bool?), bool? excludeDrafts = default(bool?), bool? excludeDeletedItems = default(bool?), bool? excludeInPlaceHoldItems = default(bool?), bool? excludeLitigationHoldItems = default(bool?), string office365UserName = default(string), string userCode = default(string), Guid? applicationId = default(Guid?), string applicationCertificatePassword = default(string), string applicationCertificate = default(string), string impersonationAccountName = default(string), string office365UserPassword = default(string), string domainName = default(string), string onPremisesUserName = default(string), string onPremisesUserPassword = default(string), int? recentItemRestorePeriod = default(int?))
        {
            // Every parameter is optional and defaults to null, so callers usually pass only the
            // options they need by name. Example: new RestBulkRestoreOptions(casServer: "x",
            // excludeDrafts: true) serializes to just the casServer and excludeDrafts keys.
            this.CasServer = casServer;
            // The list reference is kept as given, not copied. Changes the caller makes to that
            // list afterward show up in this object's JSON, ToString and Equals.
            this.Mailboxes = mailboxes;
            // Each of the eight switches has three states: null is left out of the JSON, while
            // false and true are both written. EmitDefaultValue=false compares with the nullable
            // default, null, and not with false.
            this.ChangedItems = changedItems;
            this.DeletedItems = deletedItems;
            this.MarkRestoredAsUnread = markRestoredAsUnread;
            this.SkipUnresolved = skipUnresolved;
            this.ExcludeDrafts = excludeDrafts;
            this.ExcludeDeletedItems = excludeDeletedItems;
            this.ExcludeInPlaceHoldItems = excludeInPlaceHoldItems;
            this.ExcludeLitigationHoldItems = excludeLitigationHoldItems;
            this.Office365UserName = office365UserName;
            this.UserCode = userCode;
            // A Guid? set to Guid.Empty is still written, because only null counts as the default
            // here.
            this.ApplicationId = applicationId;
            this.ApplicationCertificatePassword = applicationCertificatePassword;
            this.ApplicationCertificate = applicationCertificate;
            this.ImpersonationAccountName = impersonationAccountName;
            this.Office365UserPassword = office365UserPassword;
            this.DomainName = domainName;
            this.OnPremisesUserName = onPremisesUserName;
            this.OnPremisesUserPassword = onPremisesUserPassword;
            // The period is stored without any range check, and Validate adds none. Zero or a
            // negative number is kept and serialized as given, while null removes the key.
            this.RecentItemRestorePeriod = recentItemRestorePeriod;
        }
        
        /// <summary>
        /// Gets or Sets CasServer
        /// </summary>
        [DataMember(Name="casServer", EmitDefaultValue=false)]
        public string CasServer { get; set; }

        /// <summary>
        /// Gets or Sets Mailboxes
        /// </summary>
        [DataMember(Name="mailboxes", EmitDefaultValue=false)]
        public List<RESTExchangeMailbox> Mailboxes { get; set; }

        /// <summary>
        /// Gets or Sets ChangedItems
        /// </summary>
        [DataMember(Name="changedItems", EmitDefaultValue=false)]
        public bool? ChangedItems { get; set; }

        /// <summary>
        /// Gets or Sets DeletedItems
        /// </summary>
        [DataMember(Name="deletedItems", EmitDefaultValue=false)]
        public bool? DeletedItems { get; set; }

        /// <summary>
        /// Gets or Sets MarkRestoredAsUnread
        /// </summary>
        [DataMember(Name="markRestoredAsUnread", EmitDefaultValue=false)]
        public bool? MarkRestoredAsUnread { get; set; }

        /// <summary>
        /// Gets or Sets SkipUnresolved
        /// </summary>
        [DataMember(Name="skipUnresolved", EmitDefaultValue=false)]
        public bool? SkipUnresolved { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeDrafts
        /// </summary>
        [DataMember(Name="excludeDrafts", EmitDefaultValue=false)]
        public bool? ExcludeDrafts { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeDeletedItems
        /// </summary>
        [DataMember(Name="excludeDeletedItems", EmitDefaultValue=false)]
        public bool? ExcludeDeletedItems { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeInPlaceHoldItems
        /// </summary>
        [DataMember(Name="excludeInPlaceHoldItems", EmitDefaultValue=false)]
        public bool? ExcludeInPlaceHoldItems { get; set; }

        /// <summary>
        /// Gets or Sets ExcludeLitigationHoldItems
        /// </summary>
        [DataMember(Name="excludeLitigationHoldItems", EmitDefaultValue=false)]
        public bool? ExcludeLitigationHoldItems { get; set; }

        /// <summary>
        /// Gets or Sets Office365UserName
        /// </summary>
        [DataMember(Name="office365UserName", EmitDefaultValue=false)]
        public string Office365UserName { get; set; }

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
        /// Gets or Sets ImpersonationAccountName
        /// </summary>
        [DataMember(Name="impersonationAccountName", EmitDefaultValue=false)]
        public string ImpersonationAccountName { get; set; }

        /// <summary>
        /// Gets or Sets Office365UserPassword
        /// </summary>
        [DataMember(Name="office365UserPassword", EmitDefaultValue=false)]
        public string Office365UserPassword { get; set; }

        /// <summary>
        /// Gets or Sets DomainName
        /// </summary>
        [DataMember(Name="domainName", EmitDefaultValue=false)]
        public string DomainName { get; set; }

        /// <summary>
        /// Gets or Sets OnPremisesUserName
        /// </summary>
        [DataMember(Name="onPremisesUserName", EmitDefaultValue=false)]
        public string OnPremisesUserName { get; set; }

        /// <summary>
        /// Gets or Sets OnPremisesUserPassword
        /// </summary>
        [DataMember(Name="onPremisesUserPassword", EmitDefaultValue=false)]
        public string OnPremisesUserPassword { get; set; }

        /// <summary>
        /// Gets or Sets RecentItemRestorePeriod
        /// </summary>
        [DataMember(Name="recentItemRestorePeriod", EmitDefaultValue=false)]
        public int? RecentItemRestorePeriod { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Writes a "class RestBulkRestoreOptions { ... }" block with one "Name: value" line
            // for each of the twenty-one properties, in declaration order. Null values append
            // nothing and leave the label with an empty value.
            StringBuilder sb = new StringBuilder();
            sb.Append("class RestBulkRestoreOptions {\n");
            sb.Append("  CasServer: ").Append(CasServer).Append("\n");
            // List<T> keeps the default object ToString, so only the list's type name appears
            // here, never the individual mailbox entries.
            sb.Append("  Mailboxes: ").Append(Mailboxes).Append("\n");
            // A bool? prints as "True" or "False" through bool's ToString, and as empty text when
            // null.
            sb.Append("  ChangedItems: ").Append(ChangedItems).Append("\n");
            sb.Append("  DeletedItems: ").Append(DeletedItems).Append("\n");
            sb.Append("  MarkRestoredAsUnread: ").Append(MarkRestoredAsUnread).Append("\n");
            sb.Append("  SkipUnresolved: ").Append(SkipUnresolved).Append("\n");
            sb.Append("  ExcludeDrafts: ").Append(ExcludeDrafts).Append("\n");
            sb.Append("  ExcludeDeletedItems: ").Append(ExcludeDeletedItems).Append("\n");
            sb.Append("  ExcludeInPlaceHoldItems: ").Append(ExcludeInPlaceHoldItems).Append("\n");
            sb.Append("  ExcludeLitigationHoldItems: ").Append(ExcludeLitigationHoldItems).Append("\n");
            sb.Append("  Office365UserName: ").Append(Office365UserName).Append("\n");
            sb.Append("  UserCode: ").Append(UserCode).Append("\n");
            // A Guid prints in its default hyphenated 36-character form.
            sb.Append("  ApplicationId: ").Append(ApplicationId).Append("\n");
            sb.Append("  ApplicationCertificatePassword: ").Append(ApplicationCertificatePassword).Append("\n");
            sb.Append("  ApplicationCertificate: ").Append(ApplicationCertificate).Append("\n");
            sb.Append("  ImpersonationAccountName: ").Append(ImpersonationAccountName).Append("\n");
            sb.Append("  Office365UserPassword: ").Append(Office365UserPassword).Append("\n");
            sb.Append("  DomainName: ").Append(DomainName).Append("\n");
            sb.Append("  OnPremisesUserName: ").Append(OnPremisesUserName).Append("\n");
            sb.Append("  OnPremisesUserPassword: ").Append(OnPremisesUserPassword).Append("\n");
            // The integer prints in the current culture's number format, for example "30", and as
            // empty text when null.
            sb.Append("  RecentItemRestorePeriod: ").Append(RecentItemRestorePeriod).Append("\n");
            sb.Append("}\n");
            // The builder's text is returned as a new string on each call, so repeated calls
            // reflect any property changes made in between.
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // With [DataContract] on the class, Json.NET includes only members marked [DataMember]
            // and uses their Name values as keys, for example "excludeDrafts" and
            // "recentItemRestorePeriod". Null members are skipped. Formatting.Indented puts each
            // key on its own line. The method is virtual, so a derived type can substitute its own
            // output.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The "as" cast maps null and objects of other types to null, which the typed overload
            // answers with false.
            return this.Equals(input as RestBulkRestoreOptions);
        }

        /// <summary>
        /// Returns true if RestBulkRestoreOptions instances are equal
        /// </summary>
        /// <param name="input">Instance of RestBulkRestoreOptions to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RestBulkRestoreOptions input)
        {
            // A null argument is never equal, even when every property of this instance is null.
            if (input == null)
                return false;

            // For each property, == first covers both-null and equal-value cases, including lifted
            // comparison for bool?, int? and Guid?. Otherwise this side must be non-null and
            // Equals the other side. Evaluation stops at the first property that differs, working
            // in declaration order. Example: two objects with ExcludeDrafts null and false differ
            // here, because null is neither == false nor able to call Equals. Mailboxes match when
            // both are null or the same instance. Otherwise both must be non-null with the same
            // elements in the same order, so an empty list and null are not equal.
            return 
                (
                    this.CasServer == input.CasServer ||
                    (this.CasServer != null &&
                    this.CasServer.Equals(input.CasServer))
                ) && 
                (
                    this.Mailboxes == input.Mailboxes ||
                    this.Mailboxes != null &&
                    input.Mailboxes != null &&
                    this.Mailboxes.SequenceEqual(input.Mailboxes)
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
                    this.MarkRestoredAsUnread == input.MarkRestoredAsUnread ||
                    (this.MarkRestoredAsUnread != null &&
                    this.MarkRestoredAsUnread.Equals(input.MarkRestoredAsUnread))
                ) && 
                (
                    this.SkipUnresolved == input.SkipUnresolved ||
                    (this.SkipUnresolved != null &&
                    this.SkipUnresolved.Equals(input.SkipUnresolved))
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
                    this.Office365UserName == input.Office365UserName ||
                    (this.Office365UserName != null &&
                    this.Office365UserName.Equals(input.Office365UserName))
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
                ) && 
                (
                    this.Office365UserPassword == input.Office365UserPassword ||
                    (this.Office365UserPassword != null &&
                    this.Office365UserPassword.Equals(input.Office365UserPassword))
                ) && 
                (
                    this.DomainName == input.DomainName ||
                    (this.DomainName != null &&
                    this.DomainName.Equals(input.DomainName))
                ) && 
                (
                    this.OnPremisesUserName == input.OnPremisesUserName ||
                    (this.OnPremisesUserName != null &&
                    this.OnPremisesUserName.Equals(input.OnPremisesUserName))
                ) && 
                (
                    this.OnPremisesUserPassword == input.OnPremisesUserPassword ||
                    (this.OnPremisesUserPassword != null &&
                    this.OnPremisesUserPassword.Equals(input.OnPremisesUserPassword))
                ) && 
                (
                    this.RecentItemRestorePeriod == input.RecentItemRestorePeriod ||
                    (this.RecentItemRestorePeriod != null &&
                    this.RecentItemRestorePeriod.Equals(input.RecentItemRestorePeriod))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The repeated multiply-and-add can exceed the int range, and unchecked makes it wrap
            // silently instead of throwing in a checked build.
            unchecked // Overflow is fine, just wrap
            {
                // The seed 41 is multiplied by 59 each time a non-null property is folded in, and
                // that property's hash is added. An object with every property null hashes to
                // exactly 41.
                int hashCode = 41;
                if (this.CasServer != null)
                    hashCode = hashCode * 59 + this.CasServer.GetHashCode();
                // The list contributes its object-identity hash rather than anything derived from
                // its elements. Two separate lists with the same contents normally add different
                // amounts.
                if (this.Mailboxes != null)
                    hashCode = hashCode * 59 + this.Mailboxes.GetHashCode();
                // A bool hashes to 1 for true and 0 for false. With only ChangedItems = true set,
                // the result is 41 * 59 + 1 = 2420.
                if (this.ChangedItems != null)
                    hashCode = hashCode * 59 + this.ChangedItems.GetHashCode();
                if (this.DeletedItems != null)
                    hashCode = hashCode * 59 + this.DeletedItems.GetHashCode();
                if (this.MarkRestoredAsUnread != null)
                    hashCode = hashCode * 59 + this.MarkRestoredAsUnread.GetHashCode();
                // A false switch still takes part in the calculation: 41 * 59 + 0 gives 2419, not
                // 41. False and null therefore hash differently.
                if (this.SkipUnresolved != null)
                    hashCode = hashCode * 59 + this.SkipUnresolved.GetHashCode();
                if (this.ExcludeDrafts != null)
                    hashCode = hashCode * 59 + this.ExcludeDrafts.GetHashCode();
                if (this.ExcludeDeletedItems != null)
                    hashCode = hashCode * 59 + this.ExcludeDeletedItems.GetHashCode();
                if (this.ExcludeInPlaceHoldItems != null)
                    hashCode = hashCode * 59 + this.ExcludeInPlaceHoldItems.GetHashCode();
                if (this.ExcludeLitigationHoldItems != null)
                    hashCode = hashCode * 59 + this.ExcludeLitigationHoldItems.GetHashCode();
                if (this.Office365UserName != null)
                    hashCode = hashCode * 59 + this.Office365UserName.GetHashCode();
                if (this.UserCode != null)
                    hashCode = hashCode * 59 + this.UserCode.GetHashCode();
                if (this.ApplicationId != null)
                    hashCode = hashCode * 59 + this.ApplicationId.GetHashCode();
                if (this.ApplicationCertificatePassword != null)
                    hashCode = hashCode * 59 + this.ApplicationCertificatePassword.GetHashCode();
                if (this.ApplicationCertificate != null)
                    hashCode = hashCode * 59 + this.ApplicationCertificate.GetHashCode();
                if (this.ImpersonationAccountName != null)
                    hashCode = hashCode * 59 + this.ImpersonationAccountName.GetHashCode();
                if (this.Office365UserPassword != null)
                    hashCode = hashCode * 59 + this.Office365UserPassword.GetHashCode();
                if (this.DomainName != null)
                    hashCode = hashCode * 59 + this.DomainName.GetHashCode();
                if (this.OnPremisesUserName != null)
                    hashCode = hashCode * 59 + this.OnPremisesUserName.GetHashCode();
                if (this.OnPremisesUserPassword != null)
                    hashCode = hashCode * 59 + this.OnPremisesUserPassword.GetHashCode();
                // An int hashes to itself. With only RecentItemRestorePeriod = 7 set, the result
                // is 41 * 59 + 7 = 2426. Null properties are skipped, so the hash does not record
                // which property a value came from.
                if (this.RecentItemRestorePeriod != null)
                    hashCode = hashCode * 59 + this.RecentItemRestorePeriod.GetHashCode();
                // All twenty-one properties are folded in the same order that Equals checks them.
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
            // Returns an empty sequence, so IValidatableObject-based validation finds no errors
            // from this class. Ranges, required credentials and the mailbox list are left
            // unchecked here.
            yield break;
        }
    }

}
