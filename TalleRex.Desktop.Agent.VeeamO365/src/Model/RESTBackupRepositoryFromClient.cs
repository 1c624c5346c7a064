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
    /// Backup repository settings.
    /// </summary>
    [DataContract]
    public class RESTBackupRepositoryFromClient : IEquatable<RESTBackupRepositoryFromClient>, IValidatableObject
    {
        /// <summary>
        /// Defines RetentionPeriodType
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum RetentionPeriodTypeEnum
        {
            /// <summary>
            /// Enum Monthly for value: Monthly
            /// </summary>
            [EnumMember(Value = "Monthly")]
            Monthly = 1,
            /// <summary>
            /// Enum Daily for value: Daily
            /// </summary>
            [EnumMember(Value = "Daily")]
            Daily = 2,
            /// <summary>
            /// Enum Yearly for value: Yearly
            /// </summary>
            [EnumMember(Value = "Yearly")]
            Yearly = 3
        }

        /// <summary>
        /// Gets or Sets RetentionPeriodType
        /// </summary>
        [DataMember(Name = "retentionPeriodType", EmitDefaultValue = false)]
        public RetentionPeriodTypeEnum? RetentionPeriodType { get; set; }

        /// <summary>
        /// Defines YearlyRetentionPeriod
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum YearlyRetentionPeriodEnum
        {
            /// <summary>
            /// Enum Year1 for value: Year1
            /// </summary>
            [EnumMember(Value = "Year1")]
            Year1 = 1,
            /// <summary>
            /// Enum Years2 for value: Years2
            /// </summary>
            [EnumMember(Value = "Years2")]
            Years2 = 2,
            /// <summary>
            /// Enum Years3 for value: Years3
            /// </summary>
            [EnumMember(Value = "Years3")]
            Years3 = 3,
            /// <summary>
            /// Enum Years5 for value: Years5
            /// </summary>
            [EnumMember(Value = "Years5")]
            Years5 = 4,
            /// <summary>
            /// Enum Years7 for value: Years7
            /// </summary>
            [EnumMember(Value = "Years7")]
            Years7 = 5,
            /// <summary>
            /// Enum Years10 for value: Years10
            /// </summary>
            [EnumMember(Value = "Years10")]
            Years10 = 6,
            /// <summary>
            /// Enum Years25 for value: Years25
            /// </summary>
            [EnumMember(Value = "Years25")]
            Years25 = 7,
            /// <summary>
            /// Enum Keep for value: Keep
            /// </summary>
            [EnumMember(Value = "Keep")]
            Keep = 8
        }

        /// <summary>
        /// Gets or Sets YearlyRetentionPeriod
        /// </summary>
        [DataMember(Name = "yearlyRetentionPeriod", EmitDefaultValue = false)]
        public YearlyRetentionPeriodEnum? YearlyRetentionPeriod { get; set; }

        /// <summary>
        /// Defines RetentionFrequencyType
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum RetentionFrequencyTypeEnum
        {
            /// <summary>
            /// Enum Daily for value: Daily
            /// </summary>
            [EnumMember(Value = "Daily")]
            Daily = 1,
            /// <summary>
            /// Enum Monthly for value: Monthly
            /// </summary>
            [EnumMember(Value = "Monthly")]
            Monthly = 2
        }

        /// <summary>
        /// Gets or Sets RetentionFrequencyType
        /// </summary>
        [DataMember(Name = "retentionFrequencyType", EmitDefaultValue = false)]
        public RetentionFrequencyTypeEnum? RetentionFrequencyType { get; set; }

        /// <summary>
        /// Defines RetentionType
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum RetentionTypeEnum
        {
            /// <summary>
            /// Enum ItemLevel for value: ItemLevel
            /// </summary>
            [EnumMember(Value = "ItemLevel")]
            ItemLevel = 1,
            /// <summary>
            /// Enum SnapshotBased for value: SnapshotBased
            /// </summary>
            [EnumMember(Value = "SnapshotBased")]
            SnapshotBased = 2
        }

        /// <summary>
        /// Gets or Sets RetentionType
        /// </summary>
        [DataMember(Name = "retentionType", EmitDefaultValue = false)]
        public RetentionTypeEnum RetentionType { get; set; }

        /// <summary>
        /// Defines DailyType
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum DailyTypeEnum
        {
            /// <summary>
            /// Enum Everyday for value: Everyday
            /// </summary>
            [EnumMember(Value = "Everyday")]
            Everyday = 1,
            /// <summary>
            /// Enum Workdays for value: Workdays
            /// </summary>
            [EnumMember(Value = "Workdays")]
            Workdays = 2,
            /// <summary>
            /// Enum Weekends for value: Weekends
            /// </summary>
            [EnumMember(Value = "Weekends")]
            Weekends = 3,
            /// <summary>
            /// Enum Monday for value: Monday
            /// </summary>
            [EnumMember(Value = "Monday")]
            Monday = 4,
            /// <summary>
            /// Enum Tuesday for value: Tuesday
            /// </summary>
            [EnumMember(Value = "Tuesday")]
            Tuesday = 5,
            /// <summary>
            /// Enum Wednesday for value: Wednesday
            /// </summary>
            [EnumMember(Value = "Wednesday")]
            Wednesday = 6,
            /// <summary>
            /// Enum Thursday for value: Thursday
            /// </summary>
            [EnumMember(Value = "Thursday")]
            Thursday = 7,
            /// <summary>
            /// Enum Friday for value: Friday
            /// </summary>
            [EnumMember(Value = "Friday")]
            Friday = 8,
            /// <summary>
            /// Enum Saturday for value: Saturday
            /// </summary>
            [EnumMember(Value = "Saturday")]
            Saturday = 9,
            /// <summary>
            /// Enum Sunday for value: Sunday
            /// </summary>
            [EnumMember(Value = "Sunday")]
            Sunday = 10
        }

        /// <summary>
        /// Gets or Sets DailyType
        /// </summary>
        [DataMember(Name = "dailyType", EmitDefaultValue = false)]
        public DailyTypeEnum? DailyType { get; set; }

        /// <summary>
        /// Defines MonthlyDaynumber
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum MonthlyDaynumberEnum
        {
            /// <summary>
            /// Enum First for value: First
            /// </summary>
            [EnumMember(Value = "First")]
            First = 1,
            /// <summary>
            /// Enum Second for value: Second
            /// </summary>
            [EnumMember(Value = "Second")]
            Second = 2,
            /// <summary>
            /// Enum Third for value: Third
            /// </summary>
            [EnumMember(Value = "Third")]
            Third = 3,
            /// <summary>
            /// Enum Fourth for value: Fourth
            /// </summary>
            [EnumMember(Value = "Fourth")]
            Fourth = 4,
            /// <summary>
            /// Enum Last for value: Last
            /// </summary>
            [EnumMember(Value = "Last")]
            Last = 5
        }

        /// <summary>
        /// Gets or Sets MonthlyDaynumber
        /// </summary>
        [DataMember(Name = "monthlyDaynumber", EmitDefaultValue = false)]
        public MonthlyDaynumberEnum? MonthlyDaynumber { get; set; }

        /// <summary>
        /// Defines MonthlyDayofweek
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum MonthlyDayofweekEnum
        {
            /// <summary>
            /// Enum Sunday for value: Sunday
            /// </summary>
            [EnumMember(Value = "Sunday")]
            Sunday = 1,
            /// <summary>
            /// Enum Monday for value: Monday
            /// </summary>
            [EnumMember(Value = "Monday")]
            Monday = 2,
            /// <summary>
            /// Enum Tuesday for value: Tuesday
            /// </summary>
            [EnumMember(Value = "Tuesday")]
            Tuesday = 3,
            /// <summary>
            /// Enum Wednesday for value: Wednesday
            /// </summary>
            [EnumMember(Value = "Wednesday")]
            Wednesday = 4,
            /// <summary>
            /// Enum Thursday for value: Thursday
            /// </summary>
            [EnumMember(Value = "Thursday")]
            Thursday = 5,
            /// <summary>
            /// Enum Friday for value: Friday
            /// </summary>
            [EnumMember(Value = "Friday")]
            Friday = 6,
            /// <summary>
            /// Enum Saturday for value: Saturday
            /// </summary>
            [EnumMember(Value = "Saturday")]
            Saturday = 7
        }

        /// <summary>
        /// Gets or Sets MonthlyDayofweek
        /// </summary>
        [DataMember(Name = "monthlyDayofweek", EmitDefaultValue = false)]
        public MonthlyDayofweekEnum? MonthlyDayofweek { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RESTBackupRepositoryFromClient" /> class.
        /// </summary>
        /// <param name="objectStorageId">Object storage ID..</param>
        /// <param name="objectStorageCachePath">Specifies the local cache folder path..</param>
        /// <param name="objectStorageEncryptionEnabled">Specifies if encryption is enabled.</param>
        /// <param name="encryptionKeyId">Specifies the encryption key ID..</param>
        /// <param name="id">Backup repository ID..</param>
        /// <param name="name">Backup repository name..</param>
        /// <param name="description">Description of the backup repository..</param>
        /// <param name="path">Path to the backup repository..</param>
        /// <param name="retentionPeriodType">retentionPeriodType.</param>
        /// <param name="dailyRetentionPeriod">dailyRetentionPeriod.</param>
        /// <param name="monthlyRetentionPeriod">monthlyRetentionPeriod.</param>
        /// <param name="yearlyRetentionPeriod">yearlyRetentionPeriod.</param>
        /// <param name="retentionFrequencyType">retentionFrequencyType.</param>
        /// <param name="retentionType">retentionType (required).</param>
        /// <param name="dailyTime">dailyTime.</param>
        /// <param name="dailyType">dailyType.</param>
        /// <param name="monthlyTime">monthlyTime.</param>
        /// <param name="monthlyDaynumber">monthlyDaynumber.</param>
        /// <param name="monthlyDayofweek">monthlyDayofweek.</param>
        /// <param name="proxyId">Specifies the backup proxy ID..</param>
        /// <param name="attachUsedRepository">If &#x60;true&#x60;, the backup repository is attached automatically to either an on-premises or cloud-based proxy server..</param>
        public RESTBackupRepositoryFromClient(Guid? objectStorageId = default, string objectStorageCachePath = default, bool? objectStorageEncryptionEnabled = default, Guid? encryptionKeyId = default, Guid? id = default, string name = default, string description = default, string path = default, RetentionPeriodTypeEnum? retentionPeriodType = default, int? dailyRetentionPeriod = default, int? monthlyRetentionPeriod = default, YearlyRetentionPeriodEnum? yearlyRetentionPeriod = default, RetentionFrequencyTypeEnum? retentionFrequencyType = default, RetentionTypeEnum retentionType = default, string dailyTime = default, DailyTypeEnum? dailyType = default, string monthlyTime = default, MonthlyDaynumberEnum? monthlyDaynumber = default, MonthlyDayofweekEnum? monthlyDayofweek = default, Guid? proxyId = default, bool? attachUsedRepository = default)
        {
            // RetentionType is the only non-nullable enum here. Left at its default it holds 0,
            // which is not a named member, and EmitDefaultValue = false then drops it from the
            // JSON. Any named value (ItemLevel = 1, SnapshotBased = 2) is always written.
            this.RetentionType = retentionType;
            // Every other argument defaults to null. EmitDefaultValue = false omits a null member,
            // so a property the caller never passes does not appear in the request body at all.
            this.ObjectStorageId = objectStorageId;
            this.ObjectStorageCachePath = objectStorageCachePath;
            // For nullable members the default being compared is null, not false or 0. An explicit
            // false here, or 0 for the retention periods, is therefore still serialized and
            // reaches the service.
            this.ObjectStorageEncryptionEnabled = objectStorageEncryptionEnabled;
            this.EncryptionKeyId = encryptionKeyId;
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.Path = path;
            // The enum arguments travel as names, not as their numeric values, because each enum
            // carries StringEnumConverter and EnumMember. For example,
            // YearlyRetentionPeriodEnum.Years5 is sent as "Years5", not 4, so the numbers can be
            // reordered without changing the wire format.
            this.RetentionPeriodType = retentionPeriodType;
            this.DailyRetentionPeriod = dailyRetentionPeriod;
            this.MonthlyRetentionPeriod = monthlyRetentionPeriod;
            this.YearlyRetentionPeriod = yearlyRetentionPeriod;
            this.RetentionFrequencyType = retentionFrequencyType;
            // DailyTime and MonthlyTime are passed through as raw strings. Nothing in this class
            // parses or checks their format.
            this.DailyTime = dailyTime;
            this.DailyType = dailyType;
            this.MonthlyTime = monthlyTime;
            this.MonthlyDaynumber = monthlyDaynumber;
            this.MonthlyDayofweek = monthlyDayofweek;
            this.ProxyId = proxyId;
            this.AttachUsedRepository = attachUsedRepository;
        }

        /// <summary>
        /// Object storage ID.
        /// </summary>
        /// <value>Object storage ID.</value>
        [DataMember(Name = "objectStorageId", EmitDefaultValue = false)]
        public Guid? ObjectStorageId { get; set; }

        /// <summary>
        /// Specifies the local cache folder path.
        /// </summary>
        /// <value>Specifies the local cache folder path.</value>
        [DataMember(Name = "objectStorageCachePath", EmitDefaultValue = false)]
        public string ObjectStorageCachePath { get; set; }

        /// <summary>
        /// Specifies if encryption is enabled
        /// </summary>
        /// <value>Specifies if encryption is enabled</value>
        [DataMember(Name = "objectStorageEncryptionEnabled", EmitDefaultValue = false)]
        public bool? ObjectStorageEncryptionEnabled { get; set; }

        /// <summary>
        /// Specifies the encryption key ID.
        /// </summary>
        /// <value>Specifies the encryption key ID.</value>
        [DataMember(Name = "encryptionKeyId", EmitDefaultValue = false)]
        public Guid? EncryptionKeyId { get; set; }

        /// <summary>
        /// Backup repository ID.
        /// </summary>
        /// <value>Backup repository ID.</value>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Backup repository name.
        /// </summary>
        /// <value>Backup repository name.</value>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Description of the backup repository.
        /// </summary>
        /// <value>Description of the backup repository.</value>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        /// <summary>
        /// Path to the backup repository.
        /// </summary>
        /// <value>Path to the backup repository.</value>
        [DataMember(Name = "path", EmitDefaultValue = false)]
        public string Path { get; set; }

        /// <summary>
        /// Gets or Sets DailyRetentionPeriod
        /// </summary>
        [DataMember(Name = "dailyRetentionPeriod", EmitDefaultValue = false)]
        public int? DailyRetentionPeriod { get; set; }

        /// <summary>
        /// Gets or Sets MonthlyRetentionPeriod
        /// </summary>
        [DataMember(Name = "monthlyRetentionPeriod", EmitDefaultValue = false)]
        public int? MonthlyRetentionPeriod { get; set; }

        /// <summary>
        /// Gets or Sets DailyTime
        /// </summary>
        [DataMember(Name = "dailyTime", EmitDefaultValue = false)]
        public string DailyTime { get; set; }

        /// <summary>
        /// Gets or Sets MonthlyTime
        /// </summary>
        [DataMember(Name = "monthlyTime", EmitDefaultValue = false)]
        public string MonthlyTime { get; set; }

        /// <summary>
        /// Specifies the backup proxy ID.
        /// </summary>
        /// <value>Specifies the backup proxy ID.</value>
        [DataMember(Name = "proxyId", EmitDefaultValue = false)]
        public Guid? ProxyId { get; set; }

        /// <summary>
        /// If &#x60;true&#x60;, the backup repository is attached automatically to either an on-premises or cloud-based proxy server.
        /// </summary>
        /// <value>If &#x60;true&#x60;, the backup repository is attached automatically to either an on-premises or cloud-based proxy server.</value>
        [DataMember(Name = "attachUsedRepository", EmitDefaultValue = false)]
        public bool? AttachUsedRepository { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Each property goes on its own line in declaration order. A null value appends
            // nothing, so an unset field shows as an empty value after its label rather than as
            // the word null.
            StringBuilder sb = new StringBuilder();
            sb.Append("class RESTBackupRepositoryFromClient {\n");
            sb.Append("  ObjectStorageId: ").Append(ObjectStorageId).Append("\n");
            sb.Append("  ObjectStorageCachePath: ").Append(ObjectStorageCachePath).Append("\n");
            sb.Append("  ObjectStorageEncryptionEnabled: ").Append(ObjectStorageEncryptionEnabled).Append("\n");
            sb.Append("  EncryptionKeyId: ").Append(EncryptionKeyId).Append("\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  Path: ").Append(Path).Append("\n");
            sb.Append("  RetentionPeriodType: ").Append(RetentionPeriodType).Append("\n");
            sb.Append("  DailyRetentionPeriod: ").Append(DailyRetentionPeriod).Append("\n");
            sb.Append("  MonthlyRetentionPeriod: ").Append(MonthlyRetentionPeriod).Append("\n");
            sb.Append("  YearlyRetentionPeriod: ").Append(YearlyRetentionPeriod).Append("\n");
            sb.Append("  RetentionFrequencyType: ").Append(RetentionFrequencyType).Append("\n");
            // RetentionType always prints something. When it was never set it prints the number 0,
            // because 0 has no member name.
            sb.Append("  RetentionType: ").Append(RetentionType).Append("\n");
            sb.Append("  DailyTime: ").Append(DailyTime).Append("\n");
            sb.Append("  DailyType: ").Append(DailyType).Append("\n");
            sb.Append("  MonthlyTime: ").Append(MonthlyTime).Append("\n");
            sb.Append("  MonthlyDaynumber: ").Append(MonthlyDaynumber).Append("\n");
            sb.Append("  MonthlyDayofweek: ").Append(MonthlyDayofweek).Append("\n");
            sb.Append("  ProxyId: ").Append(ProxyId).Append("\n");
            sb.Append("  AttachUsedRepository: ").Append(AttachUsedRepository).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Serialization goes through the DataMember names, such as "retentionPeriodType" and
            // "objectStorageId", not the C# property names. Renaming a property does not change
            // the JSON, but changing a DataMember Name does.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // Any argument that is not a RESTBackupRepositoryFromClient, including null, becomes
            // null through the as cast and so compares unequal.
            return this.Equals(input as RESTBackupRepositoryFromClient);
        }

        /// <summary>
        /// Returns true if RESTBackupRepositoryFromClient instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTBackupRepositoryFromClient to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTBackupRepositoryFromClient input)
        {
            // A null argument is never equal, even to an instance whose fields are all unset.
            if (input == null)
                return false;

            // Each field matches when both sides are null or both hold equal values. The first
            // test catches both-null and equal nullable values; the second covers the remaining
            // reference cases. String fields compare ordinally and case-sensitively, so "Repo" and
            // "repo" differ. Every field counts, including Id, so two settings objects that differ
            // only in Id are unequal. Any field added to the class must also be added here and in
            // GetHashCode to keep the two consistent.
            return 
                (
                    this.ObjectStorageId == input.ObjectStorageId ||
                    (this.ObjectStorageId != null &&
                    this.ObjectStorageId.Equals(input.ObjectStorageId))
                ) && 
                (
                    this.ObjectStorageCachePath == input.ObjectStorageCachePath ||
                    (this.ObjectStorageCachePath != null &&
                    this.ObjectStorageCachePath.Equals(input.ObjectStorageCachePath))
                ) && 
                (
                    this.ObjectStorageEncryptionEnabled == input.ObjectStorageEncryptionEnabled ||
                    (this.ObjectStorageEncryptionEnabled != null &&
                    this.ObjectStorageEncryptionEnabled.Equals(input.ObjectStorageEncryptionEnabled))
                ) && 
                (
                    this.EncryptionKeyId == input.EncryptionKeyId ||
                    (this.EncryptionKeyId != null &&
                    this.EncryptionKeyId.Equals(input.EncryptionKeyId))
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
                    this.Path == input.Path ||
                    (this.Path != null &&
                    this.Path.Equals(input.Path))
                ) && 
                (
                    this.RetentionPeriodType == input.RetentionPeriodType ||
                    (this.RetentionPeriodType != null &&
                    this.RetentionPeriodType.Equals(input.RetentionPeriodType))
                ) && 
                (
                    this.DailyRetentionPeriod == input.DailyRetentionPeriod ||
                    (this.DailyRetentionPeriod != null &&
                    this.DailyRetentionPeriod.Equals(input.DailyRetentionPeriod))
                ) && 
                (
                    this.MonthlyRetentionPeriod == input.MonthlyRetentionPeriod ||
                    (this.MonthlyRetentionPeriod != null &&
                    this.MonthlyRetentionPeriod.Equals(input.MonthlyRetentionPeriod))
                ) && 
                (
                    this.YearlyRetentionPeriod == input.YearlyRetentionPeriod ||
                    (this.YearlyRetentionPeriod != null &&
                    this.YearlyRetentionPeriod.Equals(input.YearlyRetentionPeriod))
                ) && 
                (
                    this.RetentionFrequencyType == input.RetentionFrequencyType ||
                    (this.RetentionFrequencyType != null &&
                    this.RetentionFrequencyType.Equals(input.RetentionFrequencyType))
                ) && 
                (
                    this.RetentionType == input.RetentionType ||
                    (this.RetentionType != null &&
                    this.RetentionType.Equals(input.RetentionType))
                ) && 
                (
                    this.DailyTime == input.DailyTime ||
                    (this.DailyTime != null &&
                    this.DailyTime.Equals(input.DailyTime))
                ) && 
                (
                    this.DailyType == input.DailyType ||
                    (this.DailyType != null &&
                    this.DailyType.Equals(input.DailyType))
                ) && 
                (
                    this.MonthlyTime == input.MonthlyTime ||
                    (this.MonthlyTime != null &&
                    this.MonthlyTime.Equals(input.MonthlyTime))
                ) && 
                (
                    this.MonthlyDaynumber == input.MonthlyDaynumber ||
                    (this.MonthlyDaynumber != null &&
                    this.MonthlyDaynumber.Equals(input.MonthlyDaynumber))
                ) && 
                (
                    this.MonthlyDayofweek == input.MonthlyDayofweek ||
                    (this.MonthlyDayofweek != null &&
                    this.MonthlyDayofweek.Equals(input.MonthlyDayofweek))
                ) && 
                (
                    this.ProxyId == input.ProxyId ||
                    (this.ProxyId != null &&
                    this.ProxyId.Equals(input.ProxyId))
                ) && 
                (
                    this.AttachUsedRepository == input.AttachUsedRepository ||
                    (this.AttachUsedRepository != null &&
                    this.AttachUsedRepository.Equals(input.AttachUsedRepository))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Repeated multiplication by 59 exceeds the int range after a few fields, and the
            // unchecked block lets it wrap instead of throwing OverflowException.
            unchecked // Overflow is fine, just wrap
            {
                // The hash starts at 41 and folds in each non-null field as hashCode * 59 +
                // fieldHash, in declaration order. For example, with only Id set, the result is 41
                // * 59 + Id.GetHashCode() = 2419 + Id.GetHashCode(). Null fields are skipped, so
                // they add nothing; equal objects still always hash alike because Equals treats
                // two nulls as equal.
                int hashCode = 41;
                if (this.ObjectStorageId != null)
                    hashCode = hashCode * 59 + this.ObjectStorageId.GetHashCode();
                if (this.ObjectStorageCachePath != null)
                    hashCode = hashCode * 59 + this.ObjectStorageCachePath.GetHashCode();
                if (this.ObjectStorageEncryptionEnabled != null)
                    hashCode = hashCode * 59 + this.ObjectStorageEncryptionEnabled.GetHashCode();
                if (this.EncryptionKeyId != null)
                    hashCode = hashCode * 59 + this.EncryptionKeyId.GetHashCode();
                if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.Path != null)
                    hashCode = hashCode * 59 + this.Path.GetHashCode();
                if (this.RetentionPeriodType != null)
                    hashCode = hashCode * 59 + this.RetentionPeriodType.GetHashCode();
                if (this.DailyRetentionPeriod != null)
                    hashCode = hashCode * 59 + this.DailyRetentionPeriod.GetHashCode();
                if (this.MonthlyRetentionPeriod != null)
                    hashCode = hashCode * 59 + this.MonthlyRetentionPeriod.GetHashCode();
                if (this.YearlyRetentionPeriod != null)
                    hashCode = hashCode * 59 + this.YearlyRetentionPeriod.GetHashCode();
                if (this.RetentionFrequencyType != null)
                    hashCode = hashCode * 59 + this.RetentionFrequencyType.GetHashCode();
                // RetentionType cannot be null, so it always contributes, even at its unset value
                // of 0.
                if (this.RetentionType != null)
                    hashCode = hashCode * 59 + this.RetentionType.GetHashCode();
                if (this.DailyTime != null)
                    hashCode = hashCode * 59 + this.DailyTime.GetHashCode();
                if (this.DailyType != null)
                    hashCode = hashCode * 59 + this.DailyType.GetHashCode();
                if (this.MonthlyTime != null)
                    hashCode = hashCode * 59 + this.MonthlyTime.GetHashCode();
                if (this.MonthlyDaynumber != null)
                    hashCode = hashCode * 59 + this.MonthlyDaynumber.GetHashCode();
                if (this.MonthlyDayofweek != null)
                    hashCode = hashCode * 59 + this.MonthlyDayofweek.GetHashCode();
                if (this.ProxyId != null)
                    hashCode = hashCode * 59 + this.ProxyId.GetHashCode();
                if (this.AttachUsedRepository != null)
                    hashCode = hashCode * 59 + this.AttachUsedRepository.GetHashCode();
                // The order of the steps above affects the result. Reordering the fields gives
                // different hash values, which matters only for hashes kept across such a change.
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
            // No checks are made, so Validator always reports this object as valid. The required
            // retentionType and the relations between the schedule fields are left to the service.
            yield break;
        }
    }

}
