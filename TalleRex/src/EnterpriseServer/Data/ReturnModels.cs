using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;    
using Newtonsoft.Json;
using System.Data.Common;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using System.Runtime.Serialization;
using System.CodeDom.Compiler;
namespace TalleRex.EnterpriseServer.Data
{
	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountEmailSignatureIdReturnModel
	{
		[DataMember(Order = 1, IsRequired = false)]
		public int? EmailSignatureId{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountDisclaimerIdReturnModel
	{
		[DataMember(Order = 1, IsRequired = false)]
		public int? ExchangeDisclaimerId{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountByUserPrincipalNameReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int ItemID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public int AccountType{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string AccountName{get;set;}
		[DataMember(Order = 5, IsRequired = true)]
		public string DisplayName{get;set;}
		[DataMember(Order = 6, IsRequired = true)]
		public string PrimaryEmailAddress{get;set;}
		[DataMember(Order = 7, IsRequired = false)]
		public bool? MailEnabledPublicFolder{get;set;}
		[DataMember(Order = 8, IsRequired = true)]
		public string MailboxManagerActions{get;set;}
		[DataMember(Order = 9, IsRequired = true)]
		public string SamAccountName{get;set;}
		[DataMember(Order = 10, IsRequired = false)]
		public int? MailboxPlanId{get;set;}
		[DataMember(Order = 11, IsRequired = true)]
		public bool IsO365Account{get;set;}
		[DataMember(Order = 12, IsRequired = true)]
		public string MailboxPlan{get;set;}
		[DataMember(Order = 13, IsRequired = true)]
		public string SubscriberNumber{get;set;}
		[DataMember(Order = 14, IsRequired = true)]
		public string UserPrincipalName{get;set;}
		[DataMember(Order = 15, IsRequired = false)]
		public int? ArchivingMailboxPlanID{get;set;}
		[DataMember(Order = 16, IsRequired = true)]
		public string ArchivingMailboxPlan{get;set;}
		[DataMember(Order = 17, IsRequired = false)]
		public bool? EnableArchiving{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountByAzureObjectIdReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int ItemID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public int AccountType{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string AccountName{get;set;}
		[DataMember(Order = 5, IsRequired = true)]
		public string DisplayName{get;set;}
		[DataMember(Order = 6, IsRequired = true)]
		public string PrimaryEmailAddress{get;set;}
		[DataMember(Order = 7, IsRequired = false)]
		public bool? MailEnabledPublicFolder{get;set;}
		[DataMember(Order = 8, IsRequired = true)]
		public string MailboxManagerActions{get;set;}
		[DataMember(Order = 9, IsRequired = true)]
		public string SamAccountName{get;set;}
		[DataMember(Order = 10, IsRequired = false)]
		public int? MailboxPlanId{get;set;}
		[DataMember(Order = 11, IsRequired = true)]
		public bool IsO365Account{get;set;}
		[DataMember(Order = 12, IsRequired = true)]
		public string MailboxPlan{get;set;}
		[DataMember(Order = 13, IsRequired = true)]
		public string SubscriberNumber{get;set;}
		[DataMember(Order = 14, IsRequired = true)]
		public string UserPrincipalName{get;set;}
		[DataMember(Order = 15, IsRequired = false)]
		public int? ArchivingMailboxPlanID{get;set;}
		[DataMember(Order = 16, IsRequired = true)]
		public string ArchivingMailboxPlan{get;set;}
		[DataMember(Order = 17, IsRequired = false)]
		public bool? EnableArchiving{get;set;}
		[DataMember(Order = 18, IsRequired = true)]
		public string AzureObjectId{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountsReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int ItemID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public int AccountType{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string AccountName{get;set;}
		[DataMember(Order = 5, IsRequired = true)]
		public string DisplayName{get;set;}
		[DataMember(Order = 6, IsRequired = true)]
		public string PrimaryEmailAddress{get;set;}
		[DataMember(Order = 7, IsRequired = false)]
		public bool? MailEnabledPublicFolder{get;set;}
		[DataMember(Order = 8, IsRequired = false)]
		public int? MailboxPlanId{get;set;}
		[DataMember(Order = 9, IsRequired = true)]
		public string MailboxPlan{get;set;}
		[DataMember(Order = 10, IsRequired = true)]
		public string SubscriberNumber{get;set;}
		[DataMember(Order = 11, IsRequired = true)]
		public string UserPrincipalName{get;set;}
		[DataMember(Order = 12, IsRequired = true)]
		public bool IsO365Account{get;set;}
		[DataMember(Order = 13, IsRequired = false)]
		public int? OrganizationLocationId{get;set;}
		[DataMember(Order = 14, IsRequired = true)]
		public int AccountStatus{get;set;}
		[DataMember(Order = 15, IsRequired = true)]
		public string AzureObjectId{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountsWithJournalingRuleReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int AccountID{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountsWithPasswordResetStatesReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int OrganizationItemId{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public string OrganizationName{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string AccountName{get;set;}
		[DataMember(Order = 5, IsRequired = true)]
		public string DisplayName{get;set;}
		[DataMember(Order = 6, IsRequired = true)]
		public string PrimaryEmailAddress{get;set;}
		[DataMember(Order = 7, IsRequired = true)]
		public string UserPrincipalName{get;set;}
		[DataMember(Order = 8, IsRequired = true)]
		public string Address{get;set;}
		[DataMember(Order = 9, IsRequired = false)]
		public DateTime? LastReminderTime{get;set;}
		[DataMember(Order = 10, IsRequired = true)]
		public DateTime NotifyAfter{get;set;}
		[DataMember(Order = 11, IsRequired = true)]
		public int NumberOfReminders{get;set;}
		[DataMember(Order = 12, IsRequired = true)]
		public string ResetReason{get;set;}
		[DataMember(Order = 13, IsRequired = true)]
		public string RestoreType{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountEmailAddressesReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int AddressID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public string EmailAddress{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int ItemID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public int AccountType{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string AccountName{get;set;}
		[DataMember(Order = 5, IsRequired = true)]
		public string DisplayName{get;set;}
		[DataMember(Order = 6, IsRequired = true)]
		public string PrimaryEmailAddress{get;set;}
		[DataMember(Order = 7, IsRequired = false)]
		public bool? MailEnabledPublicFolder{get;set;}
		[DataMember(Order = 8, IsRequired = true)]
		public string MailboxManagerActions{get;set;}
		[DataMember(Order = 9, IsRequired = true)]
		public string SamAccountName{get;set;}
		[DataMember(Order = 10, IsRequired = false)]
		public int? MailboxPlanId{get;set;}
		[DataMember(Order = 11, IsRequired = true)]
		public string MailboxPlan{get;set;}
		[DataMember(Order = 12, IsRequired = true)]
		public string SubscriberNumber{get;set;}
		[DataMember(Order = 13, IsRequired = true)]
		public string UserPrincipalName{get;set;}
		[DataMember(Order = 14, IsRequired = false)]
		public int? ArchivingMailboxPlanID{get;set;}
		[DataMember(Order = 15, IsRequired = true)]
		public string ArchivingMailboxPlan{get;set;}
		[DataMember(Order = 16, IsRequired = false)]
		public bool? EnableArchiving{get;set;}
		[DataMember(Order = 17, IsRequired = false)]
		public int? LevelID{get;set;}
		[DataMember(Order = 18, IsRequired = true)]
		public bool IsVIP{get;set;}
		[DataMember(Order = 19, IsRequired = true)]
		public bool IsO365Account{get;set;}
		[DataMember(Order = 20, IsRequired = true)]
		public bool IsO365PasswordSynced{get;set;}
		[DataMember(Order = 21, IsRequired = false)]
		public bool? O365WrongAccount{get;set;}
		[DataMember(Order = 22, IsRequired = false)]
		public int? OrganizationLocationId{get;set;}
		[DataMember(Order = 23, IsRequired = true)]
		public int AccountStatus{get;set;}
		[DataMember(Order = 24, IsRequired = true)]
		public bool ExcludedFromIUReport{get;set;}
		[DataMember(Order = 25, IsRequired = true)]
		public string AlternateEmailAddress{get;set;}
		[DataMember(Order = 26, IsRequired = true)]
		public string AzureObjectId{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountsPasswordChangeRequestsReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int ItemID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string Password{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountFoldersByAccountIdReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public string Name{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string AccountName{get;set;}
		[DataMember(Order = 5, IsRequired = true)]
		public string DisplayName{get;set;}
		[DataMember(Order = 6, IsRequired = true)]
		public int StorageSpaceId{get;set;}
		[DataMember(Order = 7, IsRequired = true)]
		public string Path{get;set;}
		[DataMember(Order = 8, IsRequired = true)]
		public string UncPath{get;set;}
		[DataMember(Order = 9, IsRequired = true)]
		public bool IsShared{get;set;}
		[DataMember(Order = 10, IsRequired = true)]
		public int FsrmQuotaType{get;set;}
		[DataMember(Order = 11, IsRequired = true)]
		public long FsrmQuotaSizeBytes{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountsArchivesByAccountIdReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ID{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int AccountID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public string Name{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string ArchivePath{get;set;}
		[DataMember(Order = 5, IsRequired = true)]
		public DateTime Date{get;set;}
		[DataMember(Order = 6, IsRequired = true)]
		public int Type{get;set;}
		[DataMember(Order = 7, IsRequired = true)]
		public long Size{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountLocationIdReturnModel
	{
		[DataMember(Order = 1, IsRequired = false)]
		public int? OrganizationLocationId{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountJournalingRuleIdReturnModel
	{
		[DataMember(Order = 1, IsRequired = false)]
		public int? JournalingRuleId{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeDisclaimerReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ExchangeDisclaimerId{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int ItemID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public string DisclaimerName{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string DisclaimerText{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeDisclaimersReturnModel
	{
		[DataMember(Order = 1, IsRequired = true)]
		public int ExchangeDisclaimerId{get;set;}
		[DataMember(Order = 2, IsRequired = true)]
		public int ItemID{get;set;}
		[DataMember(Order = 3, IsRequired = true)]
		public string DisclaimerName{get;set;}
		[DataMember(Order = 4, IsRequired = true)]
		public string DisclaimerText{get;set;}
	}

	[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
	[DataContract]
	public partial class GetExchangeAccountByMailboxPlanIdReturnModel
	{
		[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
		public partial class ResultSetModel1
		{
			[DataMember(Order = 1, IsRequired = true)]
			public int AccountID{get;set;}
			[DataMember(Order = 2, IsRequired = true)]
			public int ItemID{get;set;}
			[DataMember(Order = 3, IsRequired = true)]
			public int AccountType{get;set;}
			[DataMember(Order = 4, IsRequired = true)]
			public string AccountName{get;set;}
			[DataMember(Order = 5, IsRequired = true)]
			public string DisplayName{get;set;}
			[DataMember(Order = 6, IsRequired = true)]
			public string PrimaryEmailAddress{get;set;}
			[DataMember(Order = 7, IsRequired = false)]
			public bool? MailEnabledPublicFolder{get;set;}
			[DataMember(Order = 8, IsRequired = true)]
			public string MailboxManagerActions{get;set;}
			[DataMember(Order = 9, IsRequired = true)]
			public string SamAccountName{get;set;}
			[DataMember(Order = 10, IsRequired = false)]
			public int? MailboxPlanId{get;set;}
			[DataMember(Order = 11, IsRequired = true)]
			public string MailboxPlan{get;set;}
			[DataMember(Order = 12, IsRequired = true)]
			public string SubscriberNumber{get;set;}
			[DataMember(Order = 13, IsRequired = true)]
			public string UserPrincipalName{get;set;}
			[DataMember(Order = 14, IsRequired = false)]
			public int? ArchivingMailboxPlanID{get;set;}
			[DataMember(Order = 15, IsRequired = true)]
			public string ArchivingMailboxPlan{get;set;}
			[DataMember(Order = 16, IsRequired = false)]
			public bool? EnableArchiving{get;set;}
		}

		[DataMember(Order = 1, IsRequired = true)]
		public List<ResultSetModel1> ResultSet1;

		[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
		public partial class ResultSetModel2
		{
			[DataMember(Order = 1, IsRequired = true)]
			public int AccountID{get;set;}
			[DataMember(Order = 2, IsRequired = true)]
			public int ItemID{get;set;}
			[DataMember(Order = 3, IsRequired = true)]
			public int AccountType{get;set;}
			[DataMember(Order = 4, IsRequired = true)]
			public string AccountName{get;set;}
			[DataMember(Order = 5, IsRequired = true)]
			public string DisplayName{get;set;}
			[DataMember(Order = 6, IsRequired = true)]
			public string PrimaryEmailAddress{get;set;}
			[DataMember(Order = 7, IsRequired = false)]
			public bool? MailEnabledPublicFolder{get;set;}
			[DataMember(Order = 8, IsRequired = true)]
			public string MailboxManagerActions{get;set;}
			[DataMember(Order = 9, IsRequired = true)]
			public string SamAccountName{get;set;}
			[DataMember(Order = 10, IsRequired = false)]
			public int? MailboxPlanId{get;set;}
			[DataMember(Order = 11, IsRequired = true)]
			public string MailboxPlan{get;set;}
			[DataMember(Order = 12, IsRequired = true)]
			public string SubscriberNumber{get;set;}
			[DataMember(Order = 13, IsRequired = true)]
			public string UserPrincipalName{get;set;}
			[DataMember(Order = 14, IsRequired = false)]
			public int? ArchivingMailboxPlanID{get;set;}
			[DataMember(Order = 15, IsRequired = true)]
			public string ArchivingMailboxPlan{get;set;}
			[DataMember(Order = 16, IsRequired = false)]
			public bool? EnableArchiving{get;set;}
		}

		[DataMember(Order = 2, IsRequired = true)]
		public List<ResultSetModel2> ResultSet2;

		[GeneratedCode("EF.Reverse.POCO.Generator", "2.28.0.0")]
		public partial class ResultSetModel3
		{
			[DataMember(Order = 1, IsRequired = true)]
			public int AccountID{get;set;}
			[DataMember(Order = 2, IsRequired = true)]
			public int ItemID{get;set;}
			[DataMember(Order = 3, IsRequired = true)]
			public int AccountType{get;set;}
			[DataMember(Order = 4, IsRequired = true)]
			public string AccountName{get;set;}
			[DataMember(Order = 5, IsRequired = true)]
			public string DisplayName{get;set;}
			[DataMember(Order = 6, IsRequired = true)]
			public string PrimaryEmailAddress{get;set;}
			[DataMember(Order = 7, IsRequired = false)]
			public bool? MailEnabledPublicFolder{get;set;}
			[DataMember(Order = 8, IsRequired = true)]
			public string MailboxManagerActions{get;set;}
			[DataMember(Order = 9, IsRequired = true)]
			public string SamAccountName{get;set;}
			[DataMember(Order = 10, IsRequired = false)]
			public int? MailboxPlanId{get;set;}
			[DataMember(Order = 11, IsRequired = true)]
			public string MailboxPlan{get;set;}
			[DataMember(Order = 12, IsRequired = true)]
			public string SubscriberNumber{get;set;}
			[DataMember(Order = 13, IsRequired = true)]
			public string UserPrincipalName{get;set;}
			[DataMember(Order = 14, IsRequired = false)]
			public int? ArchivingMailboxPlanID{get;set;}
			[DataMember(Order = 15, IsRequired = true)]
			public string ArchivingMailboxPlan{get;set;}
			[DataMember(Order = 16, IsRequired = false)]
			public bool? EnableArchiving{get;set;}
		}

		[DataMember(Order = 3, IsRequired = true)]
		public List<ResultSetModel3> ResultSet3;
	}
}
