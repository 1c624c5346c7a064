namespace TalleRex.EnterpriseServer.Data
{
	using System;
	using System.Collections.Generic;
	using System.Data.SqlClient;
	using System.Runtime.Serialization;

	using TalleRex.EnterpriseServer.Data;

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetSiteCertReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public int UserID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int SiteID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public string FriendlyName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public string Hostname { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public string DistinguishedName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public string CSR { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=false)]
		public int? CSRLength { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=true)]
		public string Certificate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=true)]
		public string Hash { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=false)]
		public bool? Installed { get; set; }
		[System.Runtime.Serialization.DataMember(Order=12, IsRequired=false)]
		public bool? IsRenewal { get; set; }
		[System.Runtime.Serialization.DataMember(Order=13, IsRequired=false)]
		public DateTime? ValidFrom { get; set; }
		[System.Runtime.Serialization.DataMember(Order=14, IsRequired=false)]
		public DateTime? ExpiryDate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=15, IsRequired=true)]
		public string SerialNumber { get; set; }
		[System.Runtime.Serialization.DataMember(Order=16, IsRequired=false)]
		public int? PreviousId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=17, IsRequired=true)]
		public bool IsLetsEncryptCertificate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=18, IsRequired=true)]
		public string SAN { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetSslCertificateByIdReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public int UserID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int SiteID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public string FriendlyName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public string Hostname { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public string DistinguishedName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public string CSR { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=false)]
		public int? CSRLength { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=true)]
		public string Certificate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=true)]
		public string Hash { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=false)]
		public bool? Installed { get; set; }
		[System.Runtime.Serialization.DataMember(Order=12, IsRequired=false)]
		public bool? IsRenewal { get; set; }
		[System.Runtime.Serialization.DataMember(Order=13, IsRequired=false)]
		public DateTime? ValidFrom { get; set; }
		[System.Runtime.Serialization.DataMember(Order=14, IsRequired=false)]
		public DateTime? ExpiryDate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=15, IsRequired=true)]
		public string SerialNumber { get; set; }
		[System.Runtime.Serialization.DataMember(Order=16, IsRequired=false)]
		public int? PreviousId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=17, IsRequired=true)]
		public bool IsLetsEncryptCertificate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=18, IsRequired=true)]
		public string SAN { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStorageSpaceByIdReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Name { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int ServiceId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public int ServerId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public int LevelId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public string Path { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public string UncPath { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=true)]
		public int FsrmQuotaType { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=true)]
		public long FsrmQuotaSizeBytes { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=true)]
		public bool IsShared { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=true)]
		public bool IsDisabled { get; set; }
		[System.Runtime.Serialization.DataMember(Order=12, IsRequired=false)]
		public long? UsedSizeBytes { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStorageSpaceByServiceAndPathReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Name { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int ServiceId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public int ServerId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public int LevelId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public string Path { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public string UncPath { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=true)]
		public int FsrmQuotaType { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=true)]
		public long FsrmQuotaSizeBytes { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=true)]
		public bool IsShared { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=true)]
		public bool IsDisabled { get; set; }
		[System.Runtime.Serialization.DataMember(Order=12, IsRequired=false)]
		public long? UsedSizeBytes { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStorageSpaceFolderByIdReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Name { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int StorageSpaceId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public string Path { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public string UncPath { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public bool IsShared { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public int FsrmQuotaType { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=true)]
		public long FsrmQuotaSizeBytes { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=true)]
		public string AdministratorEmail { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=false)]
		public int? LimitPercent { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStorageSpaceFoldersByStorageSpaceIdReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Name { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int StorageSpaceId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public string Path { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public string UncPath { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public bool IsShared { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public int FsrmQuotaType { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=true)]
		public long FsrmQuotaSizeBytes { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStorageSpaceLevelByIdReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Name { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public string Description { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStorageSpacesByLevelIdReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Name { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int ServiceId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public int ServerId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public int LevelId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public string Path { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public string UncPath { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=true)]
		public int FsrmQuotaType { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=true)]
		public long FsrmQuotaSizeBytes { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=true)]
		public bool IsShared { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=true)]
		public bool IsDisabled { get; set; }
		[System.Runtime.Serialization.DataMember(Order=12, IsRequired=false)]
		public long? UsedSizeBytes { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStorageSpacesByResourceGroupNameReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Name { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public int ServiceId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public int ServerId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public int LevelId { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public string Path { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public string UncPath { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=true)]
		public int FsrmQuotaType { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=true)]
		public long FsrmQuotaSizeBytes { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=true)]
		public bool IsShared { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=true)]
		public bool IsDisabled { get; set; }
		[System.Runtime.Serialization.DataMember(Order=12, IsRequired=false)]
		public long? UsedSizeBytes { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetStringValuesReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public string Value { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetSupportServiceLevelReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int LevelID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string LevelName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public string LevelDescription { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public string Color { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetSupportServiceLevelsReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int LevelID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string LevelName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public string LevelDescription { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public string Color { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetSystemSettingsReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public string PropertyName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string PropertyValue { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=false)]
		public int? PropertyValueInt { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetThreadBackgroundTasksReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public Guid Guid { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public string TaskID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public int ScheduleID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public int PackageID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
		public int UserID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
		public int EffectiveUserID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=true)]
		public string TaskName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=false)]
		public int? ItemID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=true)]
		public string ItemName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=true)]
		public DateTime StartDate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=12, IsRequired=false)]
		public DateTime? FinishDate { get; set; }
		[System.Runtime.Serialization.DataMember(Order=13, IsRequired=true)]
		public int IndicatorCurrent { get; set; }
		[System.Runtime.Serialization.DataMember(Order=14, IsRequired=true)]
		public int IndicatorMaximum { get; set; }
		[System.Runtime.Serialization.DataMember(Order=15, IsRequired=true)]
		public int MaximumExecutionTime { get; set; }
		[System.Runtime.Serialization.DataMember(Order=16, IsRequired=true)]
		public string Source { get; set; }
		[System.Runtime.Serialization.DataMember(Order=17, IsRequired=true)]
		public int Severity { get; set; }
		[System.Runtime.Serialization.DataMember(Order=18, IsRequired=false)]
		public bool? Completed { get; set; }
		[System.Runtime.Serialization.DataMember(Order=19, IsRequired=false)]
		public bool? NotifyOnComplete { get; set; }
		[System.Runtime.Serialization.DataMember(Order=20, IsRequired=true)]
		public int Status { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetTrustedSiteByIdReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int ID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public string Url { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public string Comments { get; set; }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetUnallottedIpAddressesReturnModel
    {
		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public List<ResultSetModel1> ResultSet1;
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
		public List<ResultSetModel2> ResultSet2;
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public List<ResultSetModel3> ResultSet3;
        [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public partial class ResultSetModel1
        {

			[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
			public int AddressID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
			public string ExternalIP { get; set; }
			[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
			public string InternalIP { get; set; }
			[System.Runtime.Serialization.DataMember(Order=4, IsRequired=false)]
			public int? ServerID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=5, IsRequired=false)]
			public int? PoolID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
			public string SubnetMask { get; set; }
			[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
			public string DefaultGateway { get; set; }
        }

        [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public partial class ResultSetModel2
        {

			[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
			public int AddressID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
			public string ExternalIP { get; set; }
			[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
			public string InternalIP { get; set; }
			[System.Runtime.Serialization.DataMember(Order=4, IsRequired=false)]
			public int? ServerID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=5, IsRequired=false)]
			public int? PoolID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
			public string SubnetMask { get; set; }
			[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
			public string DefaultGateway { get; set; }
        }

        [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
        public partial class ResultSetModel3
        {

			[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
			public int AddressID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=2, IsRequired=true)]
			public string ExternalIP { get; set; }
			[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
			public string InternalIP { get; set; }
			[System.Runtime.Serialization.DataMember(Order=4, IsRequired=false)]
			public int? ServerID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=5, IsRequired=false)]
			public int? PoolID { get; set; }
			[System.Runtime.Serialization.DataMember(Order=6, IsRequired=true)]
			public string SubnetMask { get; set; }
			[System.Runtime.Serialization.DataMember(Order=7, IsRequired=true)]
			public string DefaultGateway { get; set; }
        }
    }

	[System.Runtime.Serialization.DataContract]
    [System.CodeDom.Compiler.GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
    public partial class GetUserAvailableHostingAddonsReturnModel
    {

		[System.Runtime.Serialization.DataMember(Order=1, IsRequired=true)]
		public int PlanID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=2, IsRequired=false)]
		public int? PackageID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=3, IsRequired=true)]
		public string PlanName { get; set; }
		[System.Runtime.Serialization.DataMember(Order=4, IsRequired=true)]
		public string PlanDescription { get; set; }
		[System.Runtime.Serialization.DataMember(Order=5, IsRequired=true)]
		public bool Available { get; set; }
		[System.Runtime.Serialization.DataMember(Order=6, IsRequired=false)]
		public int? ServerID { get; set; }
		[System.Runtime.Serialization.DataMember(Order=7, IsRequired=false)]
		public decimal? SetupPrice { get; set; }
		[System.Runtime.Serialization.DataMember(Order=8, IsRequired=false)]
		public decimal? RecurringPrice { get; set; }
		[System.Runtime.Serialization.DataMember(Order=9, IsRequired=false)]
		public int? RecurrenceLength { get; set; }
		[System.Runtime.Serialization.DataMember(Order=10, IsRequired=false)]
		public int? RecurrenceUnit { get; set; }
		[System.Runtime.Serialization.DataMember(Order=11, IsRequired=false)]
		public bool? IsAddon { get; set; }
    }
}
