using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using FileParameter = TalleRex.Desktop.Agent.VeeamO365.Client.FileParameter;
using OpenAPIDateConverter = TalleRex.Desktop.Agent.VeeamO365.Client.OpenAPIDateConverter;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// RESTObjectStorageRepositoryComposed
    /// </summary>
    [DataContract]
    public class RESTObjectStorageRepositoryComposed : IEquatable<RESTObjectStorageRepositoryComposed>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTObjectStorageRepositoryComposed" /> class.
        /// </summary>
        /// <param name="amazonBucketS3Compatible">amazonBucketS3Compatible.</param>
        /// <param name="s3Folder">s3Folder.</param>
        /// <param name="id">Repository ID.</param>
        /// <param name="name">Repository name.</param>
        /// <param name="description">Repository description.</param>
        /// <param name="accountId">Account ID generated on the object storage side to access the object storage repository.</param>
        /// <param name="sizeLimitEnabled">True indicates that Veeam Backup &amp; Replication monitors the amount of space used by backup files in the object storage repository. If it detects that the size limit is almost reached, Veeam Backup &amp; Replication shows a warning in the Veeam UI. When the size limit is reached, Veeam Backup &amp; Replication attempts to free up space by deleting backup files that are out of retention and were not modified in the object storage repository for the retention period. If the size limit is reached and Veeam Backup &amp; Replication could not automatically free up enough space, you will not be able to run backups that use the object storage repository. To resume running backup jobs, you will need to increase the object storage size limit.  False object indicates that the Veeam Backup &amp; Replication does not monitor the space used in the object storage repository. If more space is needed, the backup repository will automatically detect more available space and use it.  In both cases, Veeam Backup &amp; Replication will show a warning once the available space falls below a certain threshold..</param>
        /// <param name="sizeLimitGB">Object storage size limit.</param>
        /// <param name="enableImmutability">True indicates that Veeam Backup &amp; Replication uses the immutability feature of the object storage for the duration of the retention period defined in job settings plus 10 more days..</param>
        /// <param name="type">Repository type. (required).</param>
        /// <param name="glacierDeepArchiveEnabled">glacierDeepArchiveEnabled.</param>
        /// <param name="glacierInstantRetrievalEnabled">glacierInstantRetrievalEnabled.</param>
        /// <param name="amazonBucketS3Aws">amazonBucketS3Aws.</param>
        /// <param name="iaStorageClassEnabled">iaStorageClassEnabled.</param>
        /// <param name="useArchiverAppliance">useArchiverAppliance.</param>
        /// <param name="amazonArchiverAppliance">amazonArchiverAppliance.</param>
        /// <param name="azureContainer">azureContainer.</param>
        /// <param name="azureFolder">azureFolder.</param>
        /// <param name="azureServiceAccount">azureServiceAccount.</param>
        /// <param name="azureSubscription">azureSubscription.</param>
        /// <param name="azureArchiverAppliance">azureArchiverAppliance.</param>
        public RESTObjectStorageRepositoryComposed(RESTAmazonBucketS3Compatible amazonBucketS3Compatible = default(RESTAmazonBucketS3Compatible), string s3Folder = default(string), Guid? id = default(Guid?), string name = default(string), string description = default(string), Guid? accountId = default(Guid?), bool? sizeLimitEnabled = default(bool?), long? sizeLimitGB = default(long?), bool? enableImmutability = default(bool?), RESTObjectStorageType type = default(RESTObjectStorageType), bool? glacierDeepArchiveEnabled = default(bool?), bool? glacierInstantRetrievalEnabled = default(bool?), RESTAmazonBucketS3Aws amazonBucketS3Aws = default(RESTAmazonBucketS3Aws), bool? iaStorageClassEnabled = default(bool?), bool? useArchiverAppliance = default(bool?), RESTAmazonArchiverAppliance amazonArchiverAppliance = default(RESTAmazonArchiverAppliance), RESTAzureContainer azureContainer = default(RESTAzureContainer), string azureFolder = default(string), RESTServiceAccountInfo azureServiceAccount = default(RESTServiceAccountInfo), RESTAzureSubscription azureSubscription = default(RESTAzureSubscription), RESTAzureArchiverAppliance azureArchiverAppliance = default(RESTAzureArchiverAppliance))
        {
            // The constructor copies every argument as given, with no null or range checks. Any
            // parameter left out keeps its default: null for references and nullables, and the
            // enum default for type.
            this.AmazonBucketS3Compatible = amazonBucketS3Compatible;
            this.S3Folder = s3Folder;
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.AccountId = accountId;
            this.SizeLimitEnabled = sizeLimitEnabled;
            // SizeLimitGB is stored independently of SizeLimitEnabled. Nothing here requires one
            // to be set when the other is, and nothing requires the limit to be positive.
            this.SizeLimitGB = sizeLimitGB;
            this.EnableImmutability = enableImmutability;
            // type is documented as required, but it has a default and is not validated. Omitting
            // it gives the enum's default value, not an error.
            this.Type = type;
            this.GlacierDeepArchiveEnabled = glacierDeepArchiveEnabled;
            this.GlacierInstantRetrievalEnabled = glacierInstantRetrievalEnabled;
            this.AmazonBucketS3Aws = amazonBucketS3Aws;
            this.IaStorageClassEnabled = iaStorageClassEnabled;
            this.UseArchiverAppliance = useArchiverAppliance;
            this.AmazonArchiverAppliance = amazonArchiverAppliance;
            this.AzureContainer = azureContainer;
            this.AzureFolder = azureFolder;
            this.AzureServiceAccount = azureServiceAccount;
            this.AzureSubscription = azureSubscription;
            this.AzureArchiverAppliance = azureArchiverAppliance;
        }

        /// <summary>
        /// Gets or Sets AmazonBucketS3Compatible
        /// </summary>
        [DataMember(Name = "amazonBucketS3Compatible", EmitDefaultValue = false)]
        public RESTAmazonBucketS3Compatible AmazonBucketS3Compatible { get; set; }

        /// <summary>
        /// Gets or Sets S3Folder
        /// </summary>
        [DataMember(Name = "s3Folder", EmitDefaultValue = false)]
        public string S3Folder { get; set; }

        /// <summary>
        /// Repository ID
        /// </summary>
        /// <value>Repository ID</value>
        [DataMember(Name = "id", IsRequired = false, EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Repository name
        /// </summary>
        /// <value>Repository name</value>
        [DataMember(Name = "name", IsRequired = false, EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Repository description
        /// </summary>
        /// <value>Repository description</value>
        [DataMember(Name = "description", IsRequired = false, EmitDefaultValue = false)]
        public string Description { get; set; }

        /// <summary>
        /// Account ID generated on the object storage side to access the object storage repository
        /// </summary>
        /// <value>Account ID generated on the object storage side to access the object storage repository</value>
        [DataMember(Name = "accountId", IsRequired = false, EmitDefaultValue = false)]
        public Guid? AccountId { get; set; }

        /// <summary>
        /// True indicates that Veeam Backup &amp; Replication monitors the amount of space used by backup files in the object storage repository. If it detects that the size limit is almost reached, Veeam Backup &amp; Replication shows a warning in the Veeam UI. When the size limit is reached, Veeam Backup &amp; Replication attempts to free up space by deleting backup files that are out of retention and were not modified in the object storage repository for the retention period. If the size limit is reached and Veeam Backup &amp; Replication could not automatically free up enough space, you will not be able to run backups that use the object storage repository. To resume running backup jobs, you will need to increase the object storage size limit.  False object indicates that the Veeam Backup &amp; Replication does not monitor the space used in the object storage repository. If more space is needed, the backup repository will automatically detect more available space and use it.  In both cases, Veeam Backup &amp; Replication will show a warning once the available space falls below a certain threshold.
        /// </summary>
        /// <value>True indicates that Veeam Backup &amp; Replication monitors the amount of space used by backup files in the object storage repository. If it detects that the size limit is almost reached, Veeam Backup &amp; Replication shows a warning in the Veeam UI. When the size limit is reached, Veeam Backup &amp; Replication attempts to free up space by deleting backup files that are out of retention and were not modified in the object storage repository for the retention period. If the size limit is reached and Veeam Backup &amp; Replication could not automatically free up enough space, you will not be able to run backups that use the object storage repository. To resume running backup jobs, you will need to increase the object storage size limit.  False object indicates that the Veeam Backup &amp; Replication does not monitor the space used in the object storage repository. If more space is needed, the backup repository will automatically detect more available space and use it.  In both cases, Veeam Backup &amp; Replication will show a warning once the available space falls below a certain threshold.</value>
        [DataMember(Name = "sizeLimitEnabled", IsRequired = false, EmitDefaultValue = false)]
        public bool? SizeLimitEnabled { get; set; }

        /// <summary>
        /// Object storage size limit
        /// </summary>
        /// <value>Object storage size limit</value>
        [DataMember(Name = "sizeLimitGB", IsRequired = false, EmitDefaultValue = false)]
        public long? SizeLimitGB { get; set; }

        /// <summary>
        /// Gets or Sets UsedSpaceBytes
        /// </summary>
        [DataMember(Name = "usedSpaceBytes", EmitDefaultValue = false)]
        public long? UsedSpaceBytes { get; private set; }

        /// <summary>
        /// Gets or Sets FreeSpaceBytes
        /// </summary>
        [DataMember(Name = "freeSpaceBytes", EmitDefaultValue = false)]
        public long? FreeSpaceBytes { get; private set; }

        /// <summary>
        /// True indicates that Veeam Backup &amp; Replication uses the immutability feature of the object storage for the duration of the retention period defined in job settings plus 10 more days.
        /// </summary>
        /// <value>True indicates that Veeam Backup &amp; Replication uses the immutability feature of the object storage for the duration of the retention period defined in job settings plus 10 more days.</value>
        [DataMember(Name = "enableImmutability", IsRequired = false, EmitDefaultValue = false)]
        public bool? EnableImmutability { get; set; }

        /// <summary>
        /// Repository type.
        /// </summary>
        /// <value>Repository type.</value>
        [DataMember(Name = "type", IsRequired = false, EmitDefaultValue = false)]
        public RESTObjectStorageType Type { get; set; }

        /// <summary>
        /// Gets or Sets Links
        /// </summary>
        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, RESTLinkHAL> Links { get; private set; }

        /// <summary>
        /// Gets or Sets GlacierDeepArchiveEnabled
        /// </summary>
        [DataMember(Name = "glacierDeepArchiveEnabled", EmitDefaultValue = false)]
        public bool? GlacierDeepArchiveEnabled { get; set; }

        /// <summary>
        /// Gets or Sets GlacierInstantRetrievalEnabled
        /// </summary>
        [DataMember(Name = "glacierInstantRetrievalEnabled", EmitDefaultValue = false)]
        public bool? GlacierInstantRetrievalEnabled { get; set; }

        /// <summary>
        /// Gets or Sets AmazonBucketS3Aws
        /// </summary>
        [DataMember(Name = "amazonBucketS3Aws", EmitDefaultValue = false)]
        public RESTAmazonBucketS3Aws AmazonBucketS3Aws { get; set; }

        /// <summary>
        /// Gets or Sets IaStorageClassEnabled
        /// </summary>
        [DataMember(Name = "iaStorageClassEnabled", EmitDefaultValue = false)]
        public bool? IaStorageClassEnabled { get; set; }

        /// <summary>
        /// Gets or Sets UseArchiverAppliance
        /// </summary>
        [DataMember(Name = "useArchiverAppliance", EmitDefaultValue = false)]
        public bool? UseArchiverAppliance { get; set; }

        /// <summary>
        /// Gets or Sets AmazonArchiverAppliance
        /// </summary>
        [DataMember(Name = "amazonArchiverAppliance", EmitDefaultValue = false)]
        public RESTAmazonArchiverAppliance AmazonArchiverAppliance { get; set; }

        /// <summary>
        /// Gets or Sets AzureContainer
        /// </summary>
        [DataMember(Name = "azureContainer", EmitDefaultValue = false)]
        public RESTAzureContainer AzureContainer { get; set; }

        /// <summary>
        /// Gets or Sets AzureFolder
        /// </summary>
        [DataMember(Name = "azureFolder", EmitDefaultValue = false)]
        public string AzureFolder { get; set; }

        /// <summary>
        /// Gets or Sets AzureServiceAccount
        /// </summary>
        [DataMember(Name = "azureServiceAccount", EmitDefaultValue = false)]
        public RESTServiceAccountInfo AzureServiceAccount { get; set; }

        /// <summary>
        /// Gets or Sets AzureSubscription
        /// </summary>
        [DataMember(Name = "azureSubscription", EmitDefaultValue = false)]
        public RESTAzureSubscription AzureSubscription { get; set; }

        /// <summary>
        /// Gets or Sets AzureArchiverAppliance
        /// </summary>
        [DataMember(Name = "azureArchiverAppliance", EmitDefaultValue = false)]
        public RESTAzureArchiverAppliance AzureArchiverAppliance { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // This produces a multi-line, human-readable dump with one "Name: value" line per
            // property. A null property is appended as an empty string, so it shows as a label
            // with nothing after it. Nested models are rendered through their own ToString.
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTObjectStorageRepositoryComposed {\n");
            sb.Append("  AmazonBucketS3Compatible: ").Append(AmazonBucketS3Compatible).Append("\n");
            sb.Append("  S3Folder: ").Append(S3Folder).Append("\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  AccountId: ").Append(AccountId).Append("\n");
            sb.Append("  SizeLimitEnabled: ").Append(SizeLimitEnabled).Append("\n");
            sb.Append("  SizeLimitGB: ").Append(SizeLimitGB).Append("\n");
            // UsedSpaceBytes, FreeSpaceBytes and Links have private setters and are not parameters
            // of the constructor. They get values only when an instance is populated by
            // deserialization from a server response. They still take part in ToString, Equals and
            // GetHashCode. As a result, two instances built with identical constructor arguments
            // can compare unequal once one of them has been filled from the server.
            sb.Append("  UsedSpaceBytes: ").Append(UsedSpaceBytes).Append("\n");
            sb.Append("  FreeSpaceBytes: ").Append(FreeSpaceBytes).Append("\n");
            sb.Append("  EnableImmutability: ").Append(EnableImmutability).Append("\n");
            sb.Append("  Type: ").Append(Type).Append("\n");
            // StringBuilder.Append(object) calls the dictionary's ToString, which prints its type
            // name rather than its entries.
            sb.Append("  Links: ").Append(Links).Append("\n");
            sb.Append("  GlacierDeepArchiveEnabled: ").Append(GlacierDeepArchiveEnabled).Append("\n");
            sb.Append("  GlacierInstantRetrievalEnabled: ").Append(GlacierInstantRetrievalEnabled).Append("\n");
            sb.Append("  AmazonBucketS3Aws: ").Append(AmazonBucketS3Aws).Append("\n");
            sb.Append("  IaStorageClassEnabled: ").Append(IaStorageClassEnabled).Append("\n");
            sb.Append("  UseArchiverAppliance: ").Append(UseArchiverAppliance).Append("\n");
            sb.Append("  AmazonArchiverAppliance: ").Append(AmazonArchiverAppliance).Append("\n");
            sb.Append("  AzureContainer: ").Append(AzureContainer).Append("\n");
            sb.Append("  AzureFolder: ").Append(AzureFolder).Append("\n");
            sb.Append("  AzureServiceAccount: ").Append(AzureServiceAccount).Append("\n");
            sb.Append("  AzureSubscription: ").Append(AzureSubscription).Append("\n");
            sb.Append("  AzureArchiverAppliance: ").Append(AzureArchiverAppliance).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Newtonsoft honours the DataContract and DataMember attributes on this class. JSON
            // property names therefore come from the Name values, such as "_links" and
            // "sizeLimitGB", not from the C# property names. With EmitDefaultValue set to false, a
            // property holding its default value is left out of the output. That covers every null
            // reference or nullable, and also Type when it holds the enum's default.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast turns an argument of any other type into null. The typed overload then
            // returns false for it rather than throwing.
            return this.Equals(input as RESTObjectStorageRepositoryComposed);
        }

        /// <summary>
        /// Returns true if RESTObjectStorageRepositoryComposed instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTObjectStorageRepositoryComposed to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTObjectStorageRepositoryComposed input)
        {
            // A null argument is never equal to an existing instance. Without this check, the
            // field comparisons below would dereference null.
            if (input == null)
                return false;

            // Each pair of fields counts as equal when both are null, both refer to the same
            // instance, or the left value's Equals accepts the right one. For nullable value types
            // such as Guid? and bool?, the == test already compares the wrapped values, so the
            // Equals branch only matters for reference types. Fields are checked in declaration
            // order and the chain stops at the first mismatch.
            return 
                (
                    this.AmazonBucketS3Compatible == input.AmazonBucketS3Compatible ||
                    (this.AmazonBucketS3Compatible != null &&
                    this.AmazonBucketS3Compatible.Equals(input.AmazonBucketS3Compatible))
                ) && 
                (
                    this.S3Folder == input.S3Folder ||
                    (this.S3Folder != null &&
                    this.S3Folder.Equals(input.S3Folder))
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
                    this.Description == input.Description ||
                    (this.Description != null &&
                    this.Description.Equals(input.Description))
                ) && 
                (
                    this.AccountId == input.AccountId ||
                    (this.AccountId != null &&
                    this.AccountId.Equals(input.AccountId))
                ) && 
                (
                    this.SizeLimitEnabled == input.SizeLimitEnabled ||
                    (this.SizeLimitEnabled != null &&
                    this.SizeLimitEnabled.Equals(input.SizeLimitEnabled))
                ) && 
                (
                    this.SizeLimitGB == input.SizeLimitGB ||
                    (this.SizeLimitGB != null &&
                    this.SizeLimitGB.Equals(input.SizeLimitGB))
                ) && 
                (
                    this.UsedSpaceBytes == input.UsedSpaceBytes ||
                    (this.UsedSpaceBytes != null &&
                    this.UsedSpaceBytes.Equals(input.UsedSpaceBytes))
                ) && 
                (
                    this.FreeSpaceBytes == input.FreeSpaceBytes ||
                    (this.FreeSpaceBytes != null &&
                    this.FreeSpaceBytes.Equals(input.FreeSpaceBytes))
                ) && 
                (
                    this.EnableImmutability == input.EnableImmutability ||
                    (this.EnableImmutability != null &&
                    this.EnableImmutability.Equals(input.EnableImmutability))
                ) && 
                (
                    this.Type == input.Type ||
                    this.Type.Equals(input.Type)
                ) && 
                (
                    this.Links == input.Links ||
                    this.Links != null &&
                    input.Links != null &&
                    this.Links.SequenceEqual(input.Links)
                ) && 
                (
                    this.GlacierDeepArchiveEnabled == input.GlacierDeepArchiveEnabled ||
                    (this.GlacierDeepArchiveEnabled != null &&
                    this.GlacierDeepArchiveEnabled.Equals(input.GlacierDeepArchiveEnabled))
                ) && 
                (
                    this.GlacierInstantRetrievalEnabled == input.GlacierInstantRetrievalEnabled ||
                    (this.GlacierInstantRetrievalEnabled != null &&
                    this.GlacierInstantRetrievalEnabled.Equals(input.GlacierInstantRetrievalEnabled))
                ) && 
                (
                    this.AmazonBucketS3Aws == input.AmazonBucketS3Aws ||
                    (this.AmazonBucketS3Aws != null &&
                    this.AmazonBucketS3Aws.Equals(input.AmazonBucketS3Aws))
                ) && 
                (
                    this.IaStorageClassEnabled == input.IaStorageClassEnabled ||
                    (this.IaStorageClassEnabled != null &&
                    this.IaStorageClassEnabled.Equals(input.IaStorageClassEnabled))
                ) && 
                (
                    this.UseArchiverAppliance == input.UseArchiverAppliance ||
                    (this.UseArchiverAppliance != null &&
                    this.UseArchiverAppliance.Equals(input.UseArchiverAppliance))
                ) && 
                (
                    this.AmazonArchiverAppliance == input.AmazonArchiverAppliance ||
                    (this.AmazonArchiverAppliance != null &&
                    this.AmazonArchiverAppliance.Equals(input.AmazonArchiverAppliance))
                ) && 
                (
                    this.AzureContainer == input.AzureContainer ||
                    (this.AzureContainer != null &&
                    this.AzureContainer.Equals(input.AzureContainer))
                ) && 
                (
                    this.AzureFolder == input.AzureFolder ||
                    (this.AzureFolder != null &&
                    this.AzureFolder.Equals(input.AzureFolder))
                ) && 
                (
                    this.AzureServiceAccount == input.AzureServiceAccount ||
                    (this.AzureServiceAccount != null &&
                    this.AzureServiceAccount.Equals(input.AzureServiceAccount))
                ) && 
                (
                    this.AzureSubscription == input.AzureSubscription ||
                    (this.AzureSubscription != null &&
                    this.AzureSubscription.Equals(input.AzureSubscription))
                ) && 
                (
                    this.AzureArchiverAppliance == input.AzureArchiverAppliance ||
                    (this.AzureArchiverAppliance != null &&
                    this.AzureArchiverAppliance.Equals(input.AzureArchiverAppliance))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The running hash is multiplied and added across more than twenty fields, so it
            // routinely exceeds int range. Unchecked arithmetic lets it wrap silently rather than
            // throw OverflowException when the project is built with overflow checking on.
            unchecked // Overflow is fine, just wrap
            {
                // The hash starts at 41, and each non-null field folds in as hash * 59 +
                // fieldHash. For example, if only Type is set and its hash is h, the result is 41
                // * 59 + h = 2419 + h. A null field is skipped entirely rather than mixed in as
                // zero, so field order and nullness both shape the result. Any field added to
                // Equals must also be added here, or equal objects could hash differently.
                int hashCode = 41;
                if (this.AmazonBucketS3Compatible != null)
                    hashCode = hashCode * 59 + this.AmazonBucketS3Compatible.GetHashCode();
                if (this.S3Folder != null)
                    hashCode = hashCode * 59 + this.S3Folder.GetHashCode();
                if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.AccountId != null)
                    hashCode = hashCode * 59 + this.AccountId.GetHashCode();
                if (this.SizeLimitEnabled != null)
                    hashCode = hashCode * 59 + this.SizeLimitEnabled.GetHashCode();
                if (this.SizeLimitGB != null)
                    hashCode = hashCode * 59 + this.SizeLimitGB.GetHashCode();
                if (this.UsedSpaceBytes != null)
                    hashCode = hashCode * 59 + this.UsedSpaceBytes.GetHashCode();
                if (this.FreeSpaceBytes != null)
                    hashCode = hashCode * 59 + this.FreeSpaceBytes.GetHashCode();
                if (this.EnableImmutability != null)
                    hashCode = hashCode * 59 + this.EnableImmutability.GetHashCode();
                // Type is an enum value, so it can never be null. It is always mixed into the
                // hash, even when it holds the enum's default value.
                hashCode = hashCode * 59 + this.Type.GetHashCode();
                // This adds the dictionary instance's own hash. Equals compares Links by their
                // entries, so keep that in mind before relying on hashes of objects whose Links
                // were filled separately.
                if (this.Links != null)
                    hashCode = hashCode * 59 + this.Links.GetHashCode();
                if (this.GlacierDeepArchiveEnabled != null)
                    hashCode = hashCode * 59 + this.GlacierDeepArchiveEnabled.GetHashCode();
                if (this.GlacierInstantRetrievalEnabled != null)
                    hashCode = hashCode * 59 + this.GlacierInstantRetrievalEnabled.GetHashCode();
                if (this.AmazonBucketS3Aws != null)
                    hashCode = hashCode * 59 + this.AmazonBucketS3Aws.GetHashCode();
                if (this.IaStorageClassEnabled != null)
                    hashCode = hashCode * 59 + this.IaStorageClassEnabled.GetHashCode();
                if (this.UseArchiverAppliance != null)
                    hashCode = hashCode * 59 + this.UseArchiverAppliance.GetHashCode();
                if (this.AmazonArchiverAppliance != null)
                    hashCode = hashCode * 59 + this.AmazonArchiverAppliance.GetHashCode();
                if (this.AzureContainer != null)
                    hashCode = hashCode * 59 + this.AzureContainer.GetHashCode();
                if (this.AzureFolder != null)
                    hashCode = hashCode * 59 + this.AzureFolder.GetHashCode();
                if (this.AzureServiceAccount != null)
                    hashCode = hashCode * 59 + this.AzureServiceAccount.GetHashCode();
                if (this.AzureSubscription != null)
                    hashCode = hashCode * 59 + this.AzureSubscription.GetHashCode();
                if (this.AzureArchiverAppliance != null)
                    hashCode = hashCode * 59 + this.AzureArchiverAppliance.GetHashCode();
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
            // No property rules are enforced. Validation always yields an empty result, so every
            // instance passes, including one with all fields unset.
            yield break;
        }
    }
}
