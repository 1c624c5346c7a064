/*
 * Holds one backup repository record as it is exchanged in JSON. The record covers storage
 * location and capacity figures, object-storage and encryption identifiers, and a retention and
 * scheduling policy expressed through six string-backed enums. The DataMember names map each
 * property to a key, mostly camel-case with Links under "_links", and null properties are left out
 * when writing. The constructor only copies its optional arguments into settable properties, and
 * nothing checks them later, since validation yields no errors. Equals and GetHashCode walk the
 * same 25 properties, and ToString and ToJson render that same set.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Dynamic;
namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// DataContract makes serialization opt-in: Json.NET and DataContractSerializer include only
    /// members tagged with DataMember, so a new property added without that attribute never appears
    /// in JSON. The class is neither sealed nor immutable, and any caller can change any property
    /// after construction.
    /// </summary>
    [DataContractAttribute]
    
    public class RESTBackupRepository :  IEquatable<RESTBackupRepository>, IValidatableObject
    {



        /// <summary>
        /// StringEnumConverter on the enum type makes Json.NET write and read the EnumMember text,
        /// such as "SnapshotBased", instead of the number 2. Members start at 1, so an unset value
        /// is expressed by the nullable property being null rather than by 0.
        /// </summary>
        [JsonConverterAttribute(typeof(StringEnumConverter))]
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
        /// Like the other five enum-typed properties, this sits next to its enum. With
        /// EmitDefaultValue false, a null RetentionType is omitted from the output rather than
        /// written as null.
        /// </summary>
        [DataMember(Name="retentionType", EmitDefaultValue=false)]
        public RetentionTypeEnum? RetentionType { get; set; }
        /// <summary>
        /// The numbering here is Monthly 1, Daily 2, the reverse of RetentionFrequencyTypeEnum
        /// below. The two enums must therefore never be converted into each other through their
        /// integer values; map them by name instead.
        /// </summary>
        [JsonConverterAttribute(typeof(StringEnumConverter))]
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
        /// Null means no period type is given. When set, the value is serialized as its EnumMember
        /// text, so Daily becomes "Daily", not 2.
        /// </summary>
        [DataMember(Name="retentionPeriodType", EmitDefaultValue=false)]
        public RetentionPeriodTypeEnum? RetentionPeriodType { get; set; }
        /// <summary>
        /// The integer values are positions, not year counts: Years5 is 4, Years10 is 6, Years25 is
        /// 7, and Keep is 8 with no count at all. Code that needs a number of years must switch on
        /// the member rather than cast it to int. Inserting a member in the middle would renumber
        /// those after it, which matters only where the integer is stored or compared, since JSON
        /// carries the text.
        /// </summary>
        [JsonConverterAttribute(typeof(StringEnumConverter))]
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
        /// Only the yearly period is an enum. DailyRetentionPeriod and MonthlyRetentionPeriod are
        /// plain nullable ints further down, so the three period fields have different types and
        /// cannot be handled by one code path.
        /// </summary>
        [DataMember(Name="yearlyRetentionPeriod", EmitDefaultValue=false)]
        public YearlyRetentionPeriodEnum? YearlyRetentionPeriod { get; set; }
        /// <summary>
        /// Here Daily is 1 and Monthly is 2, opposite to RetentionPeriodTypeEnum. The JSON text is
        /// the same word in both enums, so only integer conversions are affected by the difference.
        /// </summary>
        [JsonConverterAttribute(typeof(StringEnumConverter))]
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
        /// Null is omitted on write. The related DailyTime and MonthlyTime values are free strings
        /// that nothing in this class parses or checks.
        /// </summary>
        [DataMember(Name="retentionFrequencyType", EmitDefaultValue=false)]
        public RetentionFrequencyTypeEnum? RetentionFrequencyType { get; set; }
        /// <summary>
        /// The first three members name groups of days and the rest name single days starting from
        /// Monday, so Monday is 4 and Sunday is 10. These numbers match neither System.DayOfWeek
        /// nor MonthlyDayofweekEnum, where Monday is 2.
        /// </summary>
        [JsonConverterAttribute(typeof(StringEnumConverter))]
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
        /// Serialized as EnumMember text such as "Workdays". A null DailyType is left out of the
        /// output.
        /// </summary>
        [DataMember(Name="dailyType", EmitDefaultValue=false)]
        public DailyTypeEnum? DailyType { get; set; }
        /// <summary>
        /// First to Fourth carry the values 1 to 4, matching their ordinal words. Last carries 5,
        /// so code that reads the integer must treat 5 as Last and not as a count.
        /// </summary>
        [JsonConverterAttribute(typeof(StringEnumConverter))]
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
        /// Null is omitted on write. Nothing ties this property to MonthlyDayofweek, so either one
        /// may be set without the other.
        /// </summary>
        [DataMember(Name="monthlyDaynumber", EmitDefaultValue=false)]
        public MonthlyDaynumberEnum? MonthlyDaynumber { get; set; }
        /// <summary>
        /// Starts at Sunday = 1, so each value is one more than the matching System.DayOfWeek
        /// value, where Sunday is 0. Converting means subtracting one: Wednesday 4 becomes
        /// DayOfWeek 3. It also differs from DailyTypeEnum, where Wednesday is 6.
        /// </summary>
        [JsonConverterAttribute(typeof(StringEnumConverter))]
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
        /// The last of the enum-typed properties. Like the others, it is nullable, settable and
        /// dropped from JSON when null.
        /// </summary>
        [DataMember(Name="monthlyDayofweek", EmitDefaultValue=false)]
        public MonthlyDayofweekEnum? MonthlyDayofweek { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="RESTBackupRepository" /> class.
        /// </summary>
        /// <param name="objectStorageId">ObjectStorageId.</param>
        /// <param name="objectStorageCachePath">ObjectStorageCachePath.</param>
        /// <param name="objectStorageEncryptionEnabled">ObjectStorageEncryptionEnabled.</param>
        /// <param name="encryptionKeyId">EncryptionKeyId.</param>
        /// <param name="isOutOfSync">IsOutOfSync.</param>
        /// <param name="capacityBytes">CapacityBytes.</param>
        /// <param name="freeSpaceBytes">FreeSpaceBytes.</param>
        /// <param name="id">Id.</param>
        /// <param name="name">Name.</param>
        /// <param name="description">Description.</param>
        /// <param name="path">Path.</param>
        /// <param name="retentionType">RetentionType.</param>
        /// <param name="retentionPeriodType">RetentionPeriodType.</param>
        /// <param name="dailyRetentionPeriod">DailyRetentionPeriod.</param>
        /// <param name="monthlyRetentionPeriod">MonthlyRetentionPeriod.</param>
        /// <param name="yearlyRetentionPeriod">YearlyRetentionPeriod.</param>
        /// <param name="retentionFrequencyType">RetentionFrequencyType.</param>
        /// <param name="dailyTime">DailyTime.</param>
        /// <param name="dailyType">DailyType.</param>
        /// <param name="monthlyTime">MonthlyTime.</param>
        /// <param name="monthlyDaynumber">MonthlyDaynumber.</param>
        /// <param name="monthlyDayofweek">MonthlyDayofweek.</param>
        /// <param name="proxyId">ProxyId.</param>
        /// <param name="isLongTerm">IsLongTerm.</param>
        /// <param name="links">Links.</param>
        public RESTBackupRepository(Guid? objectStorageId = default(Guid?), string objectStorageCachePath = default(string), bool? objectStorageEncryptionEnabled = default(bool?), Guid? encryptionKeyId = default(Guid?), bool? isOutOfSync = default(bool?), long? capacityBytes = default(long?), long? freeSpaceBytes = default(long?), Guid? id = default(Guid?), string name = default(string), string description = default(string), string path = default(string), RetentionTypeEnum? retentionType = default(RetentionTypeEnum?), RetentionPeriodTypeEnum? retentionPeriodType = default(RetentionPeriodTypeEnum?), int? dailyRetentionPeriod = default(int?), int? monthlyRetentionPeriod = default(int?), YearlyRetentionPeriodEnum? yearlyRetentionPeriod = default(YearlyRetentionPeriodEnum?), RetentionFrequencyTypeEnum? retentionFrequencyType = default(RetentionFrequencyTypeEnum?), string dailyTime = default(string), DailyTypeEnum? dailyType = default(DailyTypeEnum?), string monthlyTime = default(string), MonthlyDaynumberEnum? monthlyDaynumber = default(MonthlyDaynumberEnum?), MonthlyDayofweekEnum? monthlyDayofweek = default(MonthlyDayofweekEnum?), Guid? proxyId = default(Guid?), bool? isLongTerm = default(bool?), RESTLinkHALDictionary links = default(RESTLinkHALDictionary))
        {
            // Every parameter defaults to null, so calling the constructor with no arguments gives
            // an instance whose 25 properties are all null. Each argument is stored exactly as
            // passed, with no checks, and the assignments are independent of one another, so their
            // order carries no meaning.
            this.ObjectStorageId = objectStorageId;
            this.ObjectStorageCachePath = objectStorageCachePath;
            // Encryption is described by two separate values. Nothing requires EncryptionKeyId to
            // be set when ObjectStorageEncryptionEnabled is true, or to be null when it is false.
            this.ObjectStorageEncryptionEnabled = objectStorageEncryptionEnabled;
            this.EncryptionKeyId = encryptionKeyId;
            this.IsOutOfSync = isOutOfSync;
            // CapacityBytes and FreeSpaceBytes are unrelated as far as this class is concerned. A
            // FreeSpaceBytes above CapacityBytes, or a negative value, is stored unchanged.
            this.CapacityBytes = capacityBytes;
            this.FreeSpaceBytes = freeSpaceBytes;
            // Id is nullable, so an instance can exist without an identity. Equals never treats Id
            // as a key; it is just one of the 25 compared values.
            this.Id = id;
            this.Name = name;
            this.Description = description;
            this.Path = path;
            // The retention fields are stored independently. For example, a RetentionPeriodType of
            // Daily with a null DailyRetentionPeriod, or with YearlyRetentionPeriod also set, is
            // accepted as given.
            this.RetentionType = retentionType;
            this.RetentionPeriodType = retentionPeriodType;
            // The daily and monthly periods are raw ints with no range check, so zero or negative
            // values pass through to JSON.
            this.DailyRetentionPeriod = dailyRetentionPeriod;
            this.MonthlyRetentionPeriod = monthlyRetentionPeriod;
            this.YearlyRetentionPeriod = yearlyRetentionPeriod;
            this.RetentionFrequencyType = retentionFrequencyType;
            // Times are kept as strings and their format is not checked here. The text reaches
            // JSON exactly as supplied.
            this.DailyTime = dailyTime;
            this.DailyType = dailyType;
            this.MonthlyTime = monthlyTime;
            this.MonthlyDaynumber = monthlyDaynumber;
            this.MonthlyDayofweek = monthlyDayofweek;
            this.ProxyId = proxyId;
            this.IsLongTerm = isLongTerm;
            // Links is stored as the object passed in, or null. It is serialized under the key
            // "_links".
            this.Links = links;
        }

        /// <summary>
        /// Gets or Sets ObjectStorageId
        /// </summary>
        [DataMember(Name="objectStorageId", EmitDefaultValue=false)]
        public Guid? ObjectStorageId { get; set; }
        /// <summary>
        /// Gets or Sets ObjectStorageCachePath
        /// </summary>
        [DataMember(Name="objectStorageCachePath", EmitDefaultValue=false)]
        public string ObjectStorageCachePath { get; set; }
        /// <summary>
        /// Gets or Sets ObjectStorageEncryptionEnabled
        /// </summary>
        [DataMember(Name="objectStorageEncryptionEnabled", EmitDefaultValue=false)]
        public bool? ObjectStorageEncryptionEnabled { get; set; }
        /// <summary>
        /// Gets or Sets EncryptionKeyId
        /// </summary>
        [DataMember(Name="encryptionKeyId", EmitDefaultValue=false)]
        public Guid? EncryptionKeyId { get; set; }
        /// <summary>
        /// Gets or Sets IsOutOfSync
        /// </summary>
        [DataMember(Name="isOutOfSync", EmitDefaultValue=false)]
        public bool? IsOutOfSync { get; set; }
        /// <summary>
        /// Gets or Sets CapacityBytes
        /// </summary>
        [DataMember(Name="capacityBytes", EmitDefaultValue=false)]
        public long? CapacityBytes { get; set; }
        /// <summary>
        /// Gets or Sets FreeSpaceBytes
        /// </summary>
        [DataMember(Name="freeSpaceBytes", EmitDefaultValue=false)]
        public long? FreeSpaceBytes { get; set; }
        /// <summary>
        /// Gets or Sets Id
        /// </summary>
        [DataMember(Name="id", EmitDefaultValue=false)]
        public Guid? Id { get; set; }
        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }
        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        [DataMember(Name="description", EmitDefaultValue=false)]
        public string Description { get; set; }
        /// <summary>
        /// Gets or Sets Path
        /// </summary>
        [DataMember(Name="path", EmitDefaultValue=false)]
        public string Path { get; set; }
        /// <summary>
        /// Gets or Sets DailyRetentionPeriod
        /// </summary>
        [DataMember(Name="dailyRetentionPeriod", EmitDefaultValue=false)]
        public int? DailyRetentionPeriod { get; set; }
        /// <summary>
        /// Gets or Sets MonthlyRetentionPeriod
        /// </summary>
        [DataMember(Name="monthlyRetentionPeriod", EmitDefaultValue=false)]
        public int? MonthlyRetentionPeriod { get; set; }
        /// <summary>
        /// Gets or Sets DailyTime
        /// </summary>
        [DataMember(Name="dailyTime", EmitDefaultValue=false)]
        public string DailyTime { get; set; }
        /// <summary>
        /// Gets or Sets MonthlyTime
        /// </summary>
        [DataMember(Name="monthlyTime", EmitDefaultValue=false)]
        public string MonthlyTime { get; set; }
        /// <summary>
        /// Gets or Sets ProxyId
        /// </summary>
        [DataMember(Name="proxyId", EmitDefaultValue=false)]
        public Guid? ProxyId { get; set; }
        /// <summary>
        /// Gets or Sets IsLongTerm
        /// </summary>
        [DataMember(Name="isLongTerm", EmitDefaultValue=false)]
        public bool? IsLongTerm { get; set; }
        /// <summary>
        /// Gets or Sets Links
        /// </summary>
        [DataMember(Name="_links", EmitDefaultValue=false)]
        public RESTLinkHALDictionary Links { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Builds a multi-line dump framed by "class RESTBackupRepository {" and "}". Each
            // property gets one line of the form two spaces, name, colon, value, in the same order
            // as the constructor assigns them. Every line ends in "\n" whatever the platform's
            // newline is.
            var sb = new StringBuilder();
            sb.Append("class RESTBackupRepository {\n");
            // Nullable values go through Append(object), where a null appends nothing. An unset
            // ObjectStorageId therefore prints as "  ObjectStorageId: " with an empty value.
            sb.Append("  ObjectStorageId: ").Append(ObjectStorageId).Append("\n");
            // Append(string) also appends nothing for null, so a null ObjectStorageCachePath and
            // an empty one produce identical text. ToString cannot tell the two apart.
            sb.Append("  ObjectStorageCachePath: ").Append(ObjectStorageCachePath).Append("\n");
            // A bool? prints as "True" or "False", the boxed Boolean's text, and prints nothing
            // when null.
            sb.Append("  ObjectStorageEncryptionEnabled: ").Append(ObjectStorageEncryptionEnabled).Append("\n");
            sb.Append("  EncryptionKeyId: ").Append(EncryptionKeyId).Append("\n");
            sb.Append("  IsOutOfSync: ").Append(IsOutOfSync).Append("\n");
            // The byte counts print as plain integers in the current culture with no unit or
            // grouping, for example "  CapacityBytes: 1073741824".
            sb.Append("  CapacityBytes: ").Append(CapacityBytes).Append("\n");
            sb.Append("  FreeSpaceBytes: ").Append(FreeSpaceBytes).Append("\n");
            sb.Append("  Id: ").Append(Id).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  Description: ").Append(Description).Append("\n");
            sb.Append("  Path: ").Append(Path).Append("\n");
            // Enum values print by member name, for example SnapshotBased, rather than by number.
            // For every enum in this class the member names equal their EnumMember text.
            sb.Append("  RetentionType: ").Append(RetentionType).Append("\n");
            sb.Append("  RetentionPeriodType: ").Append(RetentionPeriodType).Append("\n");
            sb.Append("  DailyRetentionPeriod: ").Append(DailyRetentionPeriod).Append("\n");
            sb.Append("  MonthlyRetentionPeriod: ").Append(MonthlyRetentionPeriod).Append("\n");
            sb.Append("  YearlyRetentionPeriod: ").Append(YearlyRetentionPeriod).Append("\n");
            sb.Append("  RetentionFrequencyType: ").Append(RetentionFrequencyType).Append("\n");
            sb.Append("  DailyTime: ").Append(DailyTime).Append("\n");
            sb.Append("  DailyType: ").Append(DailyType).Append("\n");
            sb.Append("  MonthlyTime: ").Append(MonthlyTime).Append("\n");
            sb.Append("  MonthlyDaynumber: ").Append(MonthlyDaynumber).Append("\n");
            sb.Append("  MonthlyDayofweek: ").Append(MonthlyDayofweek).Append("\n");
            sb.Append("  ProxyId: ").Append(ProxyId).Append("\n");
            sb.Append("  IsLongTerm: ").Append(IsLongTerm).Append("\n");
            // Links is appended through its own ToString, so the shape of this line depends on
            // that type. A null Links leaves the value empty.
            sb.Append("  Links: ").Append(Links).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            // Serializes with Json.NET defaults plus indentation. Keys come from the DataMember
            // names, nulls are skipped because of EmitDefaultValue false, and enums are written as
            // text through StringEnumConverter. An instance with only Name = "A" set yields an
            // object with the single key "name". The method is virtual, so a derived type can
            // change the output.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as cast turns null, or an object of another type, into null, and the typed
            // overload answers that with false. An instance of a derived class passes the cast and
            // is compared on these properties only.
            return this.Equals(input as RESTBackupRepository);
        }

        /// <summary>
        /// Returns true if RESTBackupRepository instances are equal
        /// </summary>
        /// <param name="input">Instance of RESTBackupRepository to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(RESTBackupRepository input)
        {
            // A null argument returns false at once. There is no reference check first, so
            // comparing an instance with itself still runs the full property walk below.
            if (input == null)
                return false;

            // A property matches when == holds, which covers both sides null and equal text for
            // strings, or when this side is non-null and its Equals accepts the other side. The &&
            // chain stops at the first mismatch. String comparison is ordinal and case-sensitive,
            // so Name "Repo" and "repo" are unequal. Volatile fields such as FreeSpaceBytes and
            // IsOutOfSync are compared too, so two snapshots with the same Id are unequal if free
            // space changed. New properties must be added here and in GetHashCode together.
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
                    this.IsOutOfSync == input.IsOutOfSync ||
                    (this.IsOutOfSync != null &&
                    this.IsOutOfSync.Equals(input.IsOutOfSync))
                ) && 
                (
                    this.CapacityBytes == input.CapacityBytes ||
                    (this.CapacityBytes != null &&
                    this.CapacityBytes.Equals(input.CapacityBytes))
                ) && 
                (
                    this.FreeSpaceBytes == input.FreeSpaceBytes ||
                    (this.FreeSpaceBytes != null &&
                    this.FreeSpaceBytes.Equals(input.FreeSpaceBytes))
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
                    this.RetentionType == input.RetentionType ||
                    (this.RetentionType != null &&
                    this.RetentionType.Equals(input.RetentionType))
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
                    this.IsLongTerm == input.IsLongTerm ||
                    (this.IsLongTerm != null &&
                    this.IsLongTerm.Equals(input.IsLongTerm))
                ) && 
                (
                    this.Links == input.Links ||
                    (this.Links != null &&
                    this.Links.Equals(input.Links))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // With 25 terms, the multiplication easily exceeds the int range. Unchecked makes it
            // wrap instead of throwing, even when the project enables overflow checking for
            // arithmetic.
            unchecked // Overflow is fine, just wrap
            {
                // Starts from 41, then folds in each non-null property as hash * 59 + its hash
                // code, in the same order Equals uses. With every property null the result stays
                // 41. With only DailyRetentionPeriod = 7 set, it is 41 * 59 + 7 = 2426.
                int hashCode = 41;
                // Null properties are skipped rather than counted as zero. All-null gives 41,
                // while DailyRetentionPeriod = 0 alone gives 2419, so the two states hash
                // differently.
                if (this.ObjectStorageId != null)
                    hashCode = hashCode * 59 + this.ObjectStorageId.GetHashCode();
                if (this.ObjectStorageCachePath != null)
                    hashCode = hashCode * 59 + this.ObjectStorageCachePath.GetHashCode();
                if (this.ObjectStorageEncryptionEnabled != null)
                    hashCode = hashCode * 59 + this.ObjectStorageEncryptionEnabled.GetHashCode();
                if (this.EncryptionKeyId != null)
                    hashCode = hashCode * 59 + this.EncryptionKeyId.GetHashCode();
                if (this.IsOutOfSync != null)
                    hashCode = hashCode * 59 + this.IsOutOfSync.GetHashCode();
                if (this.CapacityBytes != null)
                    hashCode = hashCode * 59 + this.CapacityBytes.GetHashCode();
                if (this.FreeSpaceBytes != null)
                    hashCode = hashCode * 59 + this.FreeSpaceBytes.GetHashCode();
                if (this.Id != null)
                    hashCode = hashCode * 59 + this.Id.GetHashCode();
                // String hash codes can differ between processes (on .NET Core they are randomized
                // per process), so this result must stay in memory. It must not be stored or sent
                // elsewhere.
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                if (this.Description != null)
                    hashCode = hashCode * 59 + this.Description.GetHashCode();
                if (this.Path != null)
                    hashCode = hashCode * 59 + this.Path.GetHashCode();
                // A nullable enum hashes through its underlying int, so RetentionType
                // SnapshotBased contributes 2 at this step.
                if (this.RetentionType != null)
                    hashCode = hashCode * 59 + this.RetentionType.GetHashCode();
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
                if (this.IsLongTerm != null)
                    hashCode = hashCode * 59 + this.IsLongTerm.GetHashCode();
                // Links contributes through its own GetHashCode. The result stays consistent with
                // Equals only if that type's hash agrees with its own equality.
                if (this.Links != null)
                    hashCode = hashCode * 59 + this.Links.GetHashCode();
                // Every property is settable, so changing one after the instance is placed in a
                // HashSet or used as a Dictionary key changes this result. The entry then can no
                // longer be found.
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
          // Yield break makes this an iterator that returns an empty sequence, so this method adds
          // no validation errors for any property values. As an explicit interface implementation,
          // it is reached only through an IValidatableObject reference, for example by the
          // DataAnnotations Validator, and not as a method on the class.
          yield break;
        }
    }
}
