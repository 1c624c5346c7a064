DECLARE @init varchar(100);
IF OBJECT_ID(N'[dbo].[__EFMigrationsHistory]', 'U') IS NOT NULL
BEGIN
        DECLARE CursorDels CURSOR 
        FAST_FORWARD FOR 
        SELECT MigrationId FROM __EFMigrationsHistory
        ORDER BY MigrationId;
 
        OPEN CursorDels 
        FETCH NEXT FROM CursorDels INTO @init
        -- обработка возможных ошибок чтения
        WHILE @@FETCH_STATUS = 0 
        BEGIN 
                EXECUTE get_object_defaults '__EFMigrationsHistory', 'MigrationId', 'delete';
 
                -- чтение следующего значения
                FETCH NEXT FROM CursorDels INTO @init
        END 
 
        CLOSE CursorDels 
        DEALLOCATE CursorDels
END
GO
-- update_db reads the history table: it stays, empty, in a new database.
IF OBJECT_ID(N'[dbo].[__EFMigrationsHistory]', 'U') IS NULL
    CREATE TABLE [dbo].[__EFMigrationsHistory]
    (
        [MigrationId] NVARCHAR(150) NOT NULL,
        [ProductVersion] NVARCHAR(32) NOT NULL,
        CONSTRAINT [PK___EFMigrationsHistory] PRIMARY KEY ([MigrationId])
    );
GO
-- The old-style encrypted values and their SQL-encrypted replacements (SystemController.ConvertEncrypteds fills it).
CREATE TYPE [dbo].[ConvertEncryptedsType] AS TABLE
(
	[Original] NVARCHAR(MAX) NULL,
	[NewPass] NVARCHAR(MAX) NULL
)
GO
-- AccessItems: who may see a documentation item (LinkedItemType 1 note, 2 password, 5 certificate ...; LinkedItemId its
-- ID) and how (AccessStatus, SettedAccessAvailable + ViewAvaialbleHours, ExpirationDate).
-- IPAddress (3160), ExpirationDate (3173) and RequestReviewedResult (4199) are added by the migrations with a check; they
-- stand here because GetAccessItemById returns them. Left to 4199: RequestReason, RequestReviewedBy (with its key),
-- RequestReviewedDateUtc, RequestExpirationDateUtc.
CREATE TABLE [dbo].[AccessItems]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[LinkedItemType] INT NOT NULL,
	[LinkedItemId] INT NOT NULL,
	[CreatedDate] DATETIME NOT NULL,
	[AccessStatus] INT NOT NULL,
	[AccessUserId] INT NOT NULL,
	[Comment] NVARCHAR(MAX) NULL,
	[UpdatedBy] INT NULL,
	[UpdatedDate] DATETIME NULL,
	[SettedAccessAvailable] DATETIME NULL,
	[ViewAvaialbleHours] INT NULL,
	[IPAddress] VARCHAR(50) NULL,
	[ExpirationDate] DATETIME NULL,
	[RequestReviewedResult] BIT NULL,
	CONSTRAINT [PK_AccessItems] PRIMARY KEY ([ID])
);
GO
CREATE NONCLUSTERED INDEX [IX_AccessItems_LinkedItem] ON [dbo].[AccessItems] ([LinkedItemType], [LinkedItemId]);
GO
-- AccessTokens: one-time tokens sent to accounts (password reset, SMS codes, ...). LastSendDate is added by migration 33,
-- NotificationEmail by 4476, AllowVerifiedId by 4825.
CREATE TABLE [dbo].[AccessTokens]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[AccessTokenGuid] UNIQUEIDENTIFIER NOT NULL,
	[ExpirationDate] DATETIME NOT NULL,
	[AccountID] INT NOT NULL,
	[ItemID] INT NOT NULL,
	[TokenType] INT NOT NULL,
	[SmsResponse] NVARCHAR(MAX) NULL,
	[SendTo] NVARCHAR(300) NULL,
	[ResponseMessage] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_AccessTokens] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_AccessTokens_AccessTokenGuid] ON [dbo].[AccessTokens] ([AccessTokenGuid])
GO
-- AdditionalGroups: the additional groups a user (UserID) keeps for the organization users.
CREATE TABLE [dbo].[AdditionalGroups]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[UserID] INT NOT NULL,
	[GroupName] NVARCHAR(255) NOT NULL,
	CONSTRAINT [PK_AdditionalGroups] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_AdditionalGroups_UserID] ON [dbo].[AdditionalGroups] ([UserID])
GO
-- AlertsActionGroups: the Azure alert action groups of the alert templates (their e-mail receivers in
-- AlertsEmailReceivers).
CREATE TABLE [dbo].[AlertsActionGroups]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	CONSTRAINT [PK_AlertsActionGroups] PRIMARY KEY ([Id])
);
GO
-- AlertsActivityLogAlertTemplates: the activity log condition of an alert template (AlertTemplate_Id). 4283 adds
-- SavedSearchEntityId with its key to AlertsSavedSearches.
CREATE TABLE [dbo].[AlertsActivityLogAlertTemplates]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[AlertTemplate_Id] INT NOT NULL,
	[Category] NVARCHAR(256) NULL,
	[Level] NVARCHAR(256) NULL,
	[Status] NVARCHAR(256) NULL,
	[OperationName] NVARCHAR(512) NULL,
	[Caller] NVARCHAR(256) NULL,
	CONSTRAINT [PK_AlertsActivityLogAlertTemplates] PRIMARY KEY ([Id])
);
GO
-- AlertsEmailReceivers: the e-mail addresses an alert action group (ActionGroupEntityId) notifies.
CREATE TABLE [dbo].[AlertsEmailReceivers]
(
	[ActionGroupEntityId] INT NOT NULL,
	[EmailAddress] NVARCHAR(256) NOT NULL,
	CONSTRAINT [PK_AlertsEmailReceivers] PRIMARY KEY ([ActionGroupEntityId], [EmailAddress])
);
GO
-- AlertsMetricAlertTemplates: the metric condition of an alert template (AlertTemplate_Id; its criteria in
-- AlertsMetricCriterias). 4283 adds SavedSearchEntityId with its key to AlertsSavedSearches.
CREATE TABLE [dbo].[AlertsMetricAlertTemplates]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[AlertTemplate_Id] INT NOT NULL,
	[Severity] INT NOT NULL,
	[EvaluationFrequency] NVARCHAR(30) NULL,
	[WindowSize] NVARCHAR(30) NULL,
	CONSTRAINT [PK_AlertsMetricAlertTemplates] PRIMARY KEY ([Id])
);
GO
-- AlertsMetricCriterias: the criteria of a metric alert template (MetricAlertTemplateId), numbered by Id within it.
CREATE TABLE [dbo].[AlertsMetricCriterias]
(
	[MetricAlertTemplateId] INT NOT NULL,
	[Id] INT NOT NULL,
	[MetricName] NVARCHAR(256) NULL,
	[MetricNameSpace] NVARCHAR(256) NULL,
	[Operator] NVARCHAR(30) NULL,
	[Aggregation] NVARCHAR(30) NULL,
	[Threshold] DECIMAL(18, 8) NOT NULL,
	CONSTRAINT [PK_AlertsMetricCriterias] PRIMARY KEY ([MetricAlertTemplateId], [Id])
);
GO
-- AlertsTemplates: Azure alert rule templates of a user (AlertType: activity log, metric or log alert; the details in
-- AlertsActivityLogAlertTemplates, AlertsMetricAlertTemplates and migration 12's AlertsLogAlertActionTemplates, all by
-- AlertTemplate_Id). Left to the migrations that add them with a check: ResourceGroup (2005), AzureRuleId and
-- AzureTargetResourceId (4877), ImportedFromItemId (4974).
CREATE TABLE [dbo].[AlertsTemplates]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[Name] NVARCHAR(256) NOT NULL,
	[Description] NVARCHAR(MAX) NULL,
	[ResourceType] NVARCHAR(256) NULL,
	[Enabled] BIT NOT NULL CONSTRAINT [DF_AlertsTemplates_Enabled] DEFAULT (1),
	[DisablingOnCustomerLevel] BIT NOT NULL CONSTRAINT [DF_AlertsTemplates_DisablingOnCustomerLevel] DEFAULT (0),
	[AlertType] INT NOT NULL,
	[ActionGroupEntity_Id] INT NULL,
	CONSTRAINT [PK_AlertsTemplates] PRIMARY KEY ([Id])
);
GO
-- AntivirusInfectedFiles: the infected files a site's scan found.
CREATE TABLE [dbo].[AntivirusInfectedFiles]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[ScanId] INT NOT NULL,
	[SiteId] INT NOT NULL,
	[FileName] NVARCHAR(MAX) NULL,
	[VirusName] NVARCHAR(500) NULL,
	[AddedTime] DATETIME NULL,
	CONSTRAINT [PK_AntivirusInfectedFiles] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_AntivirusInfectedFiles_ScanId] ON [dbo].[AntivirusInfectedFiles] ([ScanId])
GO
-- AntivirusScanHistory: the antivirus scans of web sites (Result: ClamScanResults) with the scanner's raw output.
CREATE TABLE [dbo].[AntivirusScanHistory]
(
	[ScanId] INT IDENTITY(1,1) NOT NULL,
	[SiteID] INT NOT NULL,
	[SiteName] NVARCHAR(255) NULL,
	[Result] INT NULL,
	[RawResult] NVARCHAR(MAX) NULL,
	[Start] DATETIME NULL,
	[End] DATETIME NULL,
	CONSTRAINT [PK_AntivirusScanHistory] PRIMARY KEY CLUSTERED ([ScanId] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_AntivirusScanHistory_SiteID] ON [dbo].[AntivirusScanHistory] ([SiteID])
GO
-- AssetManagerAssetPredecessorProperties: the property values of a predecessor asset (AssetId is
-- AssetManagerAssetPredecessors.Id). Migration 4117 adds the primary key on ID only when none exists.
CREATE TABLE [dbo].[AssetManagerAssetPredecessorProperties]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[AssetId] INT NOT NULL,
	[PropertyId] INT NOT NULL,
	[Value] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_AssetManagerAssetPredecessorProperties] PRIMARY KEY ([Id])
);
GO
-- AssetManagerAssetPredecessors: the earlier assets an asset replaced (AssetManagerController; EF's
-- AssetManagerAssetPredecessorsEntity).
CREATE TABLE [dbo].[AssetManagerAssetPredecessors]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[AssetId] INT NOT NULL,
	[AssetTypeId] INT NOT NULL,
	[Name] NVARCHAR(MAX) NULL,
	[UserId] INT NOT NULL,
	[CreatedAt] DATETIME NOT NULL,
	[IsActive] BIT NOT NULL,
	[IsPrivate] BIT NOT NULL,
	CONSTRAINT [PK_AssetManagerAssetPredecessors] PRIMARY KEY ([Id])
);
GO
-- AuditLog: the audit log as it stands before migration 4581, which renames it AuditLogArchive and creates the new
-- AuditLog (Id, varbinary ExecutionLog). RecordID is the record's text key; ExecutionLog is stored through
-- dbo.NewBigFieldEncrypt. The key is not named PK_AuditLog: the new table of 4581 takes that name.
CREATE TABLE [dbo].[AuditLog]
(
	[RecordID] VARCHAR(32) COLLATE Latin1_General_CI_AS NOT NULL,
	[UserID] INT NULL,
	[Username] NVARCHAR(50) COLLATE Latin1_General_CI_AS NULL,
	[ItemID] INT NULL,
	[SeverityID] INT NOT NULL,
	[StartDate] DATETIME NOT NULL,
	[FinishDate] DATETIME NOT NULL,
	[SourceName] VARCHAR(50) COLLATE Latin1_General_CI_AS NULL,
	[TaskName] VARCHAR(50) COLLATE Latin1_General_CI_AS NULL,
	[ItemName] NVARCHAR(100) COLLATE Latin1_General_CI_AS NULL,
	[ExecutionLog] NVARCHAR(MAX) NULL,
	[PackageID] INT NULL,
	CONSTRAINT [PK_AuditLog_RecordID] PRIMARY KEY ([RecordID])
);
GO
CREATE NONCLUSTERED INDEX [IX_AuditLog_StartDate] ON [dbo].[AuditLog] ([StartDate]);
GO
CREATE TABLE [dbo].[AzureAccountStatements](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[OrganizationItemId] [int] NOT NULL,
	[BillingPeriodStartDate] [date] NOT NULL,
	[BillingPeriodEndDate] [date] NOT NULL,
	[Amount] [money] NOT NULL,
	[Currency] [nvarchar](10) NOT NULL,
	[IsClosed] [bit] NOT NULL CONSTRAINT [DF_AzureAccountStatements_IsClosed] DEFAULT ((0)),
	[AddingTime] [datetime] NOT NULL CONSTRAINT [DF_AzureAccountStatements_AddingTime] DEFAULT (getdate()),
 CONSTRAINT [PK_AzureAccountStatements] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[AzureApplicationActiveTickets](
	[Id] [int] NOT NULL,
	[ApplicationId] [nvarchar](256) NULL,
	[CreatedTime] [datetime] NOT NULL,
	[OrgItemId] [int] NOT NULL,
 CONSTRAINT [PK_AzureApplicationActiveTickets] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[AzureBackupsProtectedItemStorage](
	[ProtectedItemId] [int] NOT NULL,
	[ProvisioningStatus] [int] NULL,
	[ProtectionStatus] [int] NULL,
	[RestorableDaysCount] [int] NOT NULL CONSTRAINT [DF_AzureBackupsProtectedItemStorage_RestorableDaysCount] DEFAULT ((0)),
	[RestorableTimeRanges] [nvarchar](max) NULL,
 CONSTRAINT [PK_AzureBackupsProtectedItemStorage] PRIMARY KEY CLUSTERED ([ProtectedItemId] ASC)
)
GO
CREATE TABLE [dbo].[AzureBackupsProtectedItemsSettings](
	[ItemId] [int] NOT NULL,
	[AzureId] [nvarchar](450) NOT NULL,
	[RowTimestamp] [rowversion] NOT NULL,
 CONSTRAINT [PK_AzureBackupsProtectedItemsSettings] PRIMARY KEY CLUSTERED ([ItemId] ASC, [AzureId] ASC)
)
GO
CREATE TABLE [dbo].[AzureConsumedReportByResourcesCache](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[OrganizationItemId] [int] NOT NULL,
	[ResourceCategory] [nvarchar](256) NULL,
	[ResourceGroup] [nvarchar](256) NULL,
	[BillingYear] [int] NOT NULL,
	[BillingMonth] [int] NOT NULL,
	[Day] [int] NOT NULL,
	[ExternalCost] [float] NOT NULL,
	[ExternalPrice] [float] NOT NULL,
	[Margin] [float] NOT NULL,
	[BillingPeriodStartDate] [date] NOT NULL,
 CONSTRAINT [PK_AzureConsumedReportByResourcesCache] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_AzureConsumedReportByResourcesCache_Period] ON [dbo].[AzureConsumedReportByResourcesCache]
(
	[OrganizationItemId] ASC,
	[BillingYear] ASC,
	[BillingMonth] ASC,
	[Day] ASC
)
GO
CREATE TABLE [dbo].[AzureConsumedReportCache](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[OrganizationItemId] [int] NOT NULL,
	[ResourceGroup] [nvarchar](256) NULL,
	[BillingYear] [int] NOT NULL,
	[BillingMonth] [int] NOT NULL,
	[Day] [int] NOT NULL,
	[ExternalCost] [float] NOT NULL,
	[ExternalPrice] [float] NOT NULL,
	[Margin] [float] NOT NULL,
	[BillingPeriodStartDate] [date] NOT NULL,
 CONSTRAINT [PK_AzureConsumedReportCache] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_AzureConsumedReportCache_Period] ON [dbo].[AzureConsumedReportCache]
(
	[OrganizationItemId] ASC,
	[BillingYear] ASC,
	[BillingMonth] ASC,
	[Day] ASC
)
GO
CREATE TABLE [dbo].[AzureDefenderMachineRecommendationSnapshot](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[RecommendationId] [nvarchar](256) NULL,
	[AzureDefenderMachineId] [nvarchar](256) NULL,
	[ActionsAndPrograms] [nvarchar](max) NULL,
	[ChangedAt] [datetime] NULL,
	[UpdatedAt] [datetime] NOT NULL,
	[ExecutedAt] [datetime] NOT NULL,
 CONSTRAINT [PK_AzureDefenderMachineRecommendationSnapshot] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[AzureDefenderMachineRecommendationVulnerability](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[SnapshotId] [int] NOT NULL,
	[AzureDefenderVulnerabilityId] [nvarchar](256) NULL,
	[CreatedAt] [datetime] NOT NULL,
 CONSTRAINT [PK_AzureDefenderMachineRecommendationVulnerability] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[AzureEcInvoiceItems](
	[InvoiceId] [int] NOT NULL,
	[ResourceId] [nvarchar](36) NOT NULL,
	[ResourceUri] [nvarchar](256) NOT NULL,
	[ResourceName] [nvarchar](256) NOT NULL,
	[ResourceCategory] [nvarchar](256) NOT NULL,
	[ResourceSubcategory] [nvarchar](256) NOT NULL,
	[Unit] [nvarchar](50) NULL,
	[ConsumedBillable] [float] NOT NULL,
	[Currency] [nvarchar](10) NULL,
	[CostRounded] [money] NOT NULL,
	[StartDateTime] [datetime] NOT NULL,
	[EndDateTime] [datetime] NOT NULL,
 CONSTRAINT [PK_AzureEcInvoiceItems] PRIMARY KEY CLUSTERED ([InvoiceId] ASC, [ResourceId] ASC, [ResourceUri] ASC)
)
GO
CREATE TABLE [dbo].[AzureEcInvoices](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[OrganizationItemId] [int] NOT NULL,
	[Amount] [money] NOT NULL,
	[Currency] [nvarchar](10) NOT NULL,
	[TransactionId] [int] NULL,
	[Comment] [nvarchar](256) NULL,
	[AddingTime] [datetime] NOT NULL CONSTRAINT [DF_AzureEcInvoices_AddingTime] DEFAULT (getdate()),
	[EcInvoiceId] [int] NOT NULL CONSTRAINT [DF_AzureEcInvoices_EcInvoiceId] DEFAULT ((0)),
 CONSTRAINT [PK_AzureEcInvoices] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_AzureEcInvoices_OrganizationItemId] ON [dbo].[AzureEcInvoices]
(
	[OrganizationItemId] ASC
)
GO

CREATE NONCLUSTERED INDEX [IX_AzureEcInvoices_EcInvoiceId] ON [dbo].[AzureEcInvoices]
(
	[EcInvoiceId] ASC
)
GO
CREATE TABLE [dbo].[AzureOffers](
	[OfferId] [nvarchar](200) NOT NULL,
	[DisplayName] [nvarchar](300) NOT NULL,
	[OfferUrl] [nvarchar](500) NOT NULL,
	[Updated] [bit] NOT NULL CONSTRAINT [DF_AzureOffers_Updated] DEFAULT ((0)),
 CONSTRAINT [PK_AzureOffers] PRIMARY KEY CLUSTERED ([OfferId] ASC)
)
GO
CREATE TABLE [dbo].[AzureRateCardMeterRates](
	[MeterId] [bigint] NOT NULL,
	[MinimumValue] [money] NOT NULL,
	[Price] [float] NOT NULL,
 CONSTRAINT [PK_AzureRateCardMeterRates] PRIMARY KEY CLUSTERED ([MeterId] ASC, [MinimumValue] ASC)
)
GO
CREATE TABLE [dbo].[AzureRateCardMeters](
	[Id] [bigint] IDENTITY(1,1) NOT NULL,
	[ResourceId] [nvarchar](36) NOT NULL,
	[EffectiveDate] [datetime] NOT NULL,
	[Name] [nvarchar](256) NOT NULL,
	[Category] [nvarchar](256) NOT NULL,
	[Subcategory] [nvarchar](256) NOT NULL,
	[Region] [nvarchar](50) NOT NULL,
	[Unit] [nvarchar](50) NOT NULL,
	[IncludedQuantity] [float] NOT NULL,
	[RateCardId] [int] NOT NULL,
	[Enabled] [bit] NOT NULL CONSTRAINT [DF_AzureRateCardMeters_Enabled] DEFAULT ((1)),
	[AddingTime] [datetime] NOT NULL CONSTRAINT [DF_AzureRateCardMeters_AddingTime] DEFAULT (getdate()),
 CONSTRAINT [PK_AzureRateCardMeters] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_AzureRateCardMeters_RateCardId_ResourceId] ON [dbo].[AzureRateCardMeters]
(
	[RateCardId] ASC,
	[ResourceId] ASC,
	[EffectiveDate] ASC
)
GO
CREATE TABLE [dbo].[AzureRateCards](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[Currency] [nvarchar](10) NOT NULL,
	[Region] [nvarchar](10) NOT NULL,
	[Locale] [nvarchar](10) NULL,
	[IsTaxIncluded] [bit] NOT NULL CONSTRAINT [DF_AzureRateCards_IsTaxIncluded] DEFAULT ((0)),
 CONSTRAINT [PK_AzureRateCards] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[AzureUtilizationRecordAccountsData](
	[UtilizationRecordId] [bigint] NOT NULL,
	[AccountStatementId] [int] NULL,
	[EcInvoiceId] [int] NULL,
	[AccountStatementIdForEcInvoice] [int] NULL,
	[AddingTime] [datetime] NOT NULL CONSTRAINT [DF_AzureUtilizationRecordAccountsData_AddingTime] DEFAULT (getdate()),
 CONSTRAINT [PK_AzureUtilizationRecordAccountsData] PRIMARY KEY CLUSTERED ([UtilizationRecordId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_AzureUtilizationRecordAccountsData_EcInvoiceId] ON [dbo].[AzureUtilizationRecordAccountsData]
(
	[EcInvoiceId] ASC
)
GO
CREATE TABLE [dbo].[AzureUtilizationRecords](
	[Id] [bigint] IDENTITY(1,1) NOT NULL,
	[OrganizationItemId] [int] NOT NULL,
	[UsageStartTimeUtc] [datetime] NOT NULL,
	[UsageEndTimeUtc] [datetime] NOT NULL,
	[OriginTimeOffset] [float] NOT NULL,
	[ResourceId] [nvarchar](36) NOT NULL,
	[ResourceName] [nvarchar](256) NOT NULL,
	[ResourceCategory] [nvarchar](256) NOT NULL,
	[ResourceSubcategory] [nvarchar](256) NOT NULL,
	[Quantity] [float] NOT NULL,
	[Unit] [nvarchar](50) NOT NULL,
	[ResourceUri] [nvarchar](256) NOT NULL,
	[Location] [nvarchar](50) NOT NULL,
	[PartNumber] [nvarchar](50) NOT NULL,
	[OrderNumber] [nvarchar](50) NOT NULL,
	[AttributesObjectType] [nvarchar](50) NOT NULL,
	[IsAccounted] [bit] NOT NULL CONSTRAINT [DF_AzureUtilizationRecords_IsAccounted] DEFAULT ((0)),
 CONSTRAINT [PK_AzureUtilizationRecords] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_AzureUtilizationRecords_Organization] ON [dbo].[AzureUtilizationRecords]
(
	[OrganizationItemId] ASC,
	[ResourceId] ASC,
	[UsageStartTimeUtc] ASC,
	[UsageEndTimeUtc] ASC
)
GO
-- BackgroundTaskLogs: a background task's log records (Severity 0 information, 1 warning, 2 error; TextIdent the
-- indentation; XmlParameters the text's parameters as a serialized string array).
CREATE TABLE [dbo].[BackgroundTaskLogs]
(
	[LogID] INT IDENTITY(1,1) NOT NULL,
	[TaskID] INT NOT NULL,
	[Date] DATETIME NOT NULL,
	[ExceptionStackTrace] NVARCHAR(MAX) NULL,
	[InnerTaskStart] INT NOT NULL CONSTRAINT [DF_BackgroundTaskLogs_InnerTaskStart] DEFAULT (0),
	[Severity] INT NOT NULL CONSTRAINT [DF_BackgroundTaskLogs_Severity] DEFAULT (0),
	[Text] NVARCHAR(MAX) NULL,
	[TextIdent] INT NOT NULL CONSTRAINT [DF_BackgroundTaskLogs_TextIdent] DEFAULT (0),
	[XmlParameters] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_BackgroundTaskLogs] PRIMARY KEY ([LogID])
);
GO
CREATE NONCLUSTERED INDEX [IX_BackgroundTaskLogs_TaskID] ON [dbo].[BackgroundTaskLogs] ([TaskID], [LogID]);
GO
-- BackgroundTaskParameters: a background task's parameters, the value as text (SerializerValue) with its type's name.
CREATE TABLE [dbo].[BackgroundTaskParameters]
(
	[ParameterID] INT IDENTITY(1,1) NOT NULL,
	[TaskID] INT NOT NULL,
	[Name] NVARCHAR(255) NULL,
	[SerializerValue] NVARCHAR(MAX) NULL,
	[TypeName] NVARCHAR(255) NULL,
	CONSTRAINT [PK_BackgroundTaskParameters] PRIMARY KEY ([ParameterID])
);
GO
CREATE NONCLUSTERED INDEX [IX_BackgroundTaskParameters_TaskID] ON [dbo].[BackgroundTaskParameters] ([TaskID]);
GO
-- BackgroundTaskStack: the background tasks still on the task manager's stack (running).
CREATE TABLE [dbo].[BackgroundTaskStack]
(
	[TaskStackID] INT IDENTITY(1,1) NOT NULL,
	[TaskID] INT NOT NULL,
	CONSTRAINT [PK_BackgroundTaskStack] PRIMARY KEY ([TaskStackID])
);
GO
CREATE NONCLUSTERED INDEX [IX_BackgroundTaskStack_TaskID] ON [dbo].[BackgroundTaskStack] ([TaskID]);
GO
-- BackgroundTasks: the running and finished tasks of the task manager (a task and the tasks it starts share Guid;
-- Status: BackgroundTaskStatus; the indicator fields show progress).
CREATE TABLE [dbo].[BackgroundTasks]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[Guid] UNIQUEIDENTIFIER NOT NULL,
	[TaskID] NVARCHAR(255) NOT NULL,
	[ScheduleID] INT NOT NULL CONSTRAINT [DF_BackgroundTasks_ScheduleID] DEFAULT (0),
	[PackageID] INT NOT NULL CONSTRAINT [DF_BackgroundTasks_PackageID] DEFAULT (0),
	[UserID] INT NOT NULL,
	[EffectiveUserID] INT NOT NULL,
	[TaskName] NVARCHAR(255) NULL,
	[ItemID] INT NULL,
	[ItemName] NVARCHAR(MAX) NULL,
	[StartDate] DATETIME NOT NULL,
	[FinishDate] DATETIME NULL,
	[IndicatorCurrent] INT NULL,
	[IndicatorMaximum] INT NULL,
	[MaximumExecutionTime] INT NULL,
	[Source] NVARCHAR(255) NULL,
	[Severity] INT NULL,
	[Completed] BIT NULL,
	[NotifyOnComplete] BIT NULL,
	[Status] INT NOT NULL CONSTRAINT [DF_BackgroundTasks_Status] DEFAULT (0),
	[MinimumRecordSeverityForSave] INT NOT NULL CONSTRAINT [DF_BackgroundTasks_MinimumRecordSeverityForSave] DEFAULT (0),
	CONSTRAINT [PK_BackgroundTasks] PRIMARY KEY ([ID])
);
GO
CREATE NONCLUSTERED INDEX [IX_BackgroundTasks_Guid] ON [dbo].[BackgroundTasks] ([Guid]);
GO
CREATE NONCLUSTERED INDEX [IX_BackgroundTasks_TaskID] ON [dbo].[BackgroundTasks] ([TaskID]);
GO
-- The Belnetia GSM sites imported into a space (BelnetiaDataProvider writes it by column name).
CREATE TABLE [dbo].[BelnetiaSites]
(
    [Id] int IDENTITY(1,1) NOT NULL,
    [PackageId] int NOT NULL,
    [SiteId] nvarchar(100) NOT NULL,
    [SiteName] nvarchar(255) NULL,
    CONSTRAINT [PK_BelnetiaSites] PRIMARY KEY CLUSTERED ([Id] ASC)
);
GO
-- BlackBerryUsers: the accounts enabled for BlackBerry. Dropped with its procedures by migration 3122.
CREATE TABLE [dbo].[BlackBerryUsers]
(
	[BlackBerryUserId] INT IDENTITY(1,1) NOT NULL,
	[AccountId] INT NOT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_BlackBerryUsers_CreatedDate] DEFAULT (GETDATE()),
	[ModifiedDate] DATETIME NOT NULL CONSTRAINT [DF_BlackBerryUsers_ModifiedDate] DEFAULT (GETDATE()),
	CONSTRAINT [PK_BlackBerryUsers] PRIMARY KEY CLUSTERED ([BlackBerryUserId] ASC)
)
GO
-- CRMUsers: organization accounts given a CRM user (CRMUserGUID) and their client access license type. Dropped with its
-- procedures by migration 3122.
CREATE TABLE [dbo].[CRMUsers]
(
	[CRMUserID] INT IDENTITY(1,1) NOT NULL,
	[AccountID] INT NOT NULL,
	[CRMUserGUID] UNIQUEIDENTIFIER NULL,
	[BusinessUnitID] UNIQUEIDENTIFIER NULL,
	[CALType] INT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_CRMUsers_CreatedDate] DEFAULT (GETDATE()),
	[ChangedDate] DATETIME NOT NULL CONSTRAINT [DF_CRMUsers_ChangedDate] DEFAULT (GETDATE()),
	CONSTRAINT [PK_CRMUsers] PRIMARY KEY CLUSTERED ([CRMUserID] ASC)
)
GO
-- CacheAllocatedQuotas: GetPackageAllocatedQuota's results per package and quota (MakeCacheAllocatedQuotas fills it,
-- changes of plans, add-ons and packages clear it). Migration 4214 makes it memory-optimized where the server can.
CREATE TABLE [dbo].[CacheAllocatedQuotas]
(
	[PackageId] INT NOT NULL,
	[QuotaId] INT NOT NULL,
	[QuotaValue] INT NULL,
	CONSTRAINT [CacheAllocatedQuotas_primaryKey] PRIMARY KEY CLUSTERED ([PackageId] ASC, [QuotaId] ASC)
)
GO
-- CertificationSkillsetAssignments: the skills (and level) a certification grants (CertificationId is
-- SkillCertifications.CertificationId, a table migration 4442 creates; EF's CertificationSkillsetAssignmentsEntity).
CREATE TABLE [dbo].[CertificationSkillsetAssignments]
(
	[CertificationSkillsetAssignmentId] INT IDENTITY(1,1) NOT NULL,
	[CertificationId] INT NOT NULL,
	[SkillsetDefinitionId] INT NOT NULL,
	[GrantedSkillLevel] INT NOT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_CertificationSkillsetAssignments_CreatedDate] DEFAULT (GETUTCDATE()),
	[LastModifiedDate] DATETIME NOT NULL CONSTRAINT [DF_CertificationSkillsetAssignments_LastModifiedDate] DEFAULT (GETUTCDATE()),
	CONSTRAINT [PK_CertificationSkillsetAssignments] PRIMARY KEY ([CertificationSkillsetAssignmentId])
);
GO
-- ChocoSourcePackages: the packages of a Chocolatey feed (SourceID), kept by ChocoPackagesSyncTask (Status:
-- ChocoPackageStatus, whether the package is offered).
CREATE TABLE [dbo].[ChocoSourcePackages]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[SourceID] INT NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	[Title] NVARCHAR(500) NULL,
	[Version] NVARCHAR(100) NULL,
	[PublishedDate] DATETIME NULL,
	[Description] NVARCHAR(MAX) NULL,
	[Status] INT NOT NULL CONSTRAINT [DF_ChocoSourcePackages_Status] DEFAULT (0),
	CONSTRAINT [PK_ChocoSourcePackages] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ChocoSourcePackages_SourceID] ON [dbo].[ChocoSourcePackages] ([SourceID])
GO
-- ChocoSources: the Chocolatey package feeds (Status: ChocoSourceStatus).
CREATE TABLE [dbo].[ChocoSources]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	[Url] NVARCHAR(1000) NOT NULL,
	[Status] INT NOT NULL CONSTRAINT [DF_ChocoSources_Status] DEFAULT (1),
	CONSTRAINT [PK_ChocoSources] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[Clusters]
(
    [ClusterID] int IDENTITY(1,1) NOT NULL,
    [ClusterName] nvarchar(100) NOT NULL,
    CONSTRAINT [PK_Clusters] PRIMARY KEY CLUSTERED ([ClusterID] ASC)
);
GO
-- Comments: comments on items (ItemTypeID names the kind, e.g. USER, PACKAGE, SERVICE; ItemID the item). CommentText is
-- stored through dbo.NewFieldEncrypt.
CREATE TABLE [dbo].[Comments]
(
	[CommentID] INT IDENTITY(1,1) NOT NULL,
	[ItemTypeID] VARCHAR(50) NOT NULL,
	[ItemID] INT NOT NULL,
	[UserID] INT NOT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_Comments_CreatedDate] DEFAULT (GETDATE()),
	[CommentText] NVARCHAR(MAX) NULL,
	[SeverityID] INT NULL,
	CONSTRAINT [PK_Comments] PRIMARY KEY CLUSTERED ([CommentID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_Comments_ItemTypeID_ItemID] ON [dbo].[Comments] ([ItemTypeID], [ItemID])
GO
-- ConnectWiseDomainRecordsDoesNotExist: ConnectWise tickets opened for a space's domain that lacks a DNS record of a
-- kind (TypeId: ConnectWiseDomainRecordsDoesNotExistType); EF's ConnectWiseDomainRecordsDoesNotExistEntity.
CREATE TABLE [dbo].[ConnectWiseDomainRecordsDoesNotExist]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[PackageId] INT NOT NULL,
	[TypeId] TINYINT NOT NULL,
	[TicketId] INT NULL,
	[DomainId] INT NOT NULL,
	[IsTicketClosed] BIT NOT NULL CONSTRAINT [DF_ConnectWiseDomainRecordsDoesNotExist_IsTicketClosed] DEFAULT (0),
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_ConnectWiseDomainRecordsDoesNotExist_CreatedDate] DEFAULT (GETUTCDATE()),
	CONSTRAINT [PK_ConnectWiseDomainRecordsDoesNotExist] PRIMARY KEY ([Id])
);
GO
-- ConnectWiseTickets: the ConnectWise tickets opened for a device (Type 1-3), with their status; migration 4693 adds
-- IsTicketClosed and 4916 rebuilds the table without the IDENTITY (TicketId is then ConnectWise's ticket number).
CREATE TABLE [dbo].[ConnectWiseTickets]
(
	[TicketId] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_ConnectWiseTickets] PRIMARY KEY,
	[DeviceId] INT NOT NULL,
	[Type] INT NOT NULL CONSTRAINT [CK_ConnectWiseTickets_Type] CHECK ([Type] BETWEEN 1 AND 3),
	[CreatedDate] DATETIMEOFFSET NOT NULL CONSTRAINT [DF_ConnectWiseTickets_CreatedDate] DEFAULT (SYSDATETIMEOFFSET()),
	[Status] NVARCHAR(50) NULL
);
GO
-- ConnectWiseSecurityRecommendations: the ConnectWise ticket (TicketId) opened for a Defender security recommendation
-- (WindowsDefenderRecommendationId) of an organization (ItemId), as ConnectWiseSecurityRecommendation maps it.
CREATE TABLE [dbo].[ConnectWiseSecurityRecommendations]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[ItemId] INT NOT NULL,
	[TicketId] INT NOT NULL,
	[WindowsDefenderRecommendationId] NVARCHAR(255) NOT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_ConnectWiseSecurityRecommendations_CreatedDate] DEFAULT (GETUTCDATE()),
	CONSTRAINT [PK_ConnectWiseSecurityRecommendations] PRIMARY KEY ([Id])
);
GO
CREATE NONCLUSTERED INDEX [IX_ConnectWiseSecurityRecommendations_ItemId] ON [dbo].[ConnectWiseSecurityRecommendations] ([ItemId]);
GO
-- Countries: the countries the regional data lists (names may hold HTML entities, see migration 4287).
CREATE TABLE [dbo].[Countries]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(200) NOT NULL,
	[Code] NVARCHAR(10) NOT NULL,
	[IsStateRequired] BIT NOT NULL CONSTRAINT [DF_Countries_IsStateRequired] DEFAULT (0),
	[IsPostalCodeRequired] BIT NOT NULL CONSTRAINT [DF_Countries_IsPostalCodeRequired] DEFAULT (0),
	[PostalCodePattern] NVARCHAR(200) NULL,
	CONSTRAINT [PK_Countries] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[CustomersPendingForDelete](
	[TenantId] [uniqueidentifier] NOT NULL,
	[Name] [nvarchar](256) NULL,
	[StartDeleteTime] [datetime] NOT NULL,
 CONSTRAINT [PK_CustomersPendingForDelete] PRIMARY KEY CLUSTERED ([TenantId] ASC)
)
GO
-- DataCollectionRules: Azure data collection rules of an organization and the log analytics workspace they send to.
CREATE TABLE [dbo].[DataCollectionRules]
(
	[Id] NVARCHAR(450) NOT NULL,
	[OrgItemId] INT NOT NULL,
	[WorkspaceId] INT NOT NULL,
	CONSTRAINT [PK_DataCollectionRules] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- DeletedPeers: what is kept of a deleted peer (its identifier and name) for the pages that still name it.
-- Email is widened to NVARCHAR(MAX) by migration 4525.
CREATE TABLE [dbo].[DeletedPeers]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[PeerId] INT NOT NULL,
	[AccountId] INT NOT NULL,
	[Identifier] NVARCHAR(255) NULL,
	[Email] NVARCHAR(255) NOT NULL,
	[FirstName] NVARCHAR(255) NULL,
	[LastName] NVARCHAR(255) NULL,
	[DeletedDate] DATETIME NOT NULL CONSTRAINT [DF_DeletedPeers_DeletedDate] DEFAULT (GETDATE()),
	CONSTRAINT [PK_DeletedPeers] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- Device: the computers running the desktop agent, one row per device (Guid) and organization (ItemID). Info (agent
-- data, NewBigFieldEncrypt), ApiKey (NewFieldEncrypt) and Settings (the DeviceSettings JSON, CYNEDEXEncryptString) are
-- stored encrypted. Left to the migrations: UpdateInProcess (10, FluentMigrator), IntuneCompliantStatus (2134) and the
-- later guarded columns; 4674 replaces UQ_Device_Guid by UQ_Device_Guid_ItemID.
CREATE TABLE [dbo].[Device]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[Guid] UNIQUEIDENTIFIER NOT NULL,
	[Name] NVARCHAR(500) NULL,
	[FriendlyName] NVARCHAR(500) NULL,
	[LastHeartbeat] DATETIME NOT NULL CONSTRAINT [DF_Device_LastHeartbeat] DEFAULT (GETDATE()),
	[ItemID] INT NULL,
	[Info] NVARCHAR(MAX) NULL,
	[DeviceType] INT NOT NULL CONSTRAINT [DF_Device_DeviceType] DEFAULT (0),
	[Deleted] BIT NOT NULL CONSTRAINT [DF_Device_Deleted] DEFAULT (0),
	[ApiKey] NVARCHAR(MAX) NULL,
	[IsRemoteAd] BIT NOT NULL CONSTRAINT [DF_Device_IsRemoteAd] DEFAULT (0),
	[IoTName] NVARCHAR(255) NULL,
	[OrganizationLocationId] INT NULL,
	[SettingId] INT NULL,
	[Settings] NVARCHAR(MAX) NULL,
	[LastBackupSyncDate] DATETIME NULL,
	[VeeamLicenseExpirationDate] DATETIME NULL,
	[AntivirusStatus] NVARCHAR(255) NULL,
	CONSTRAINT [PK_Device] PRIMARY KEY CLUSTERED ([ID] ASC),
	CONSTRAINT [UQ_Device_Guid] UNIQUE ([Guid])
)
GO
CREATE NONCLUSTERED INDEX [IX_Device_ItemID] ON [dbo].[Device] ([ItemID])
GO
-- DeviceBackupJob: the Veeam backup jobs a device's agent reports (Id: the job's id there); IsRunning: in the last
-- report's running jobs.
CREATE TABLE [dbo].[DeviceBackupJob]
(
	[DeviceId] INT NOT NULL,
	[Id] UNIQUEIDENTIFIER NOT NULL,
	[Name] NVARCHAR(500) NULL,
	[IsDeleted] BIT NOT NULL CONSTRAINT [DF_DeviceBackupJob_IsDeleted] DEFAULT (0),
	[LatestResult] INT NOT NULL CONSTRAINT [DF_DeviceBackupJob_LatestResult] DEFAULT (0),
	[Description] NVARCHAR(MAX) NULL,
	[CreationDate] DATETIME NULL,
	[Version] BIGINT NULL,
	[Type] INT NOT NULL CONSTRAINT [DF_DeviceBackupJob_Type] DEFAULT (0),
	[Enabled] BIT NOT NULL CONSTRAINT [DF_DeviceBackupJob_Enabled] DEFAULT (0),
	[IsRunning] BIT NOT NULL CONSTRAINT [DF_DeviceBackupJob_IsRunning] DEFAULT (0),
	CONSTRAINT [PK_DeviceBackupJob] PRIMARY KEY CLUSTERED ([DeviceId] ASC, [Id] ASC)
)
GO
-- DeviceBackupJobSession: the runs of a device's backup jobs.
CREATE TABLE [dbo].[DeviceBackupJobSession]
(
	[DeviceId] INT NOT NULL,
	[Id] UNIQUEIDENTIFIER NOT NULL,
	[JobId] UNIQUEIDENTIFIER NOT NULL,
	[CreationTime] DATETIME NOT NULL,
	[EndTime] DATETIME NULL,
	[Result] INT NOT NULL CONSTRAINT [DF_DeviceBackupJobSession_Result] DEFAULT (0),
	[Progress] INT NOT NULL CONSTRAINT [DF_DeviceBackupJobSession_Progress] DEFAULT (0),
	[LogXml] NVARCHAR(MAX) NULL,
	[Reason] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_DeviceBackupJobSession] PRIMARY KEY CLUSTERED ([DeviceId] ASC, [Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_DeviceBackupJobSession_JobId] ON [dbo].[DeviceBackupJobSession] ([DeviceId], [JobId])
GO
-- DeviceBackupObject: the machines/objects a device's backup jobs protect (Id: the object's id there); DeletedAt: no
-- longer reported; IsArchived and the policy thresholds: set from the backup report (SetLastBackupReportObjectHistoryItem).
CREATE TABLE [dbo].[DeviceBackupObject]
(
	[DeviceId] INT NOT NULL,
	[Id] UNIQUEIDENTIFIER NOT NULL,
	[ObjectName] NVARCHAR(500) NULL,
	[LastSeenDate] DATETIME NULL,
	[DeletedAt] DATETIME NULL,
	[IsArchived] BIT NOT NULL CONSTRAINT [DF_DeviceBackupObject_IsArchived] DEFAULT (0),
	[MaxLastSeenDaysCount] INT NULL,
	[MinCopiesCount] INT NULL,
	[MinRestorePointsCount] INT NULL,
	CONSTRAINT [PK_DeviceBackupObject] PRIMARY KEY CLUSTERED ([DeviceId] ASC, [Id] ASC)
)
GO
-- DeviceBackupObjectHistory: the states an operator gave a backup object over time (status, reason, notes, archived).
CREATE TABLE [dbo].[DeviceBackupObjectHistory]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[DeviceId] INT NOT NULL,
	[ObjectId] UNIQUEIDENTIFIER NOT NULL,
	[CreationTime] DATETIME NOT NULL,
	[StatusCode] INT NULL,
	[ReasonCode] INT NULL,
	[Notes] NVARCHAR(MAX) NULL,
	[IsArchived] BIT NOT NULL CONSTRAINT [DF_DeviceBackupObjectHistory_IsArchived] DEFAULT (0),
	CONSTRAINT [PK_DeviceBackupObjectHistory] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_DeviceBackupObjectHistory_Object] ON [dbo].[DeviceBackupObjectHistory] ([DeviceId], [ObjectId])
GO
-- DeviceBackupReportObject: the daily backup report of an object (BackupReportObject without Copies/ResultFlag).
-- MinRpoDaysAllowed is added by migration 4742.
CREATE TABLE [dbo].[DeviceBackupReportObject]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[DeviceId] INT NOT NULL,
	[ObjectId] UNIQUEIDENTIFIER NOT NULL,
	[CreationTime] DATETIME NOT NULL,
	[MinValidCopyCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_MinValidCopyCount] DEFAULT (0),
	[MaxLastSeenDaysCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_MaxLastSeenDaysCount] DEFAULT (0),
	[MinRestorePointsCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_MinRestorePointsCount] DEFAULT (0),
	[Result] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_Result] DEFAULT (0),
	[LastBackupSyncDate] DATETIME NULL,
	[LastSeenDate] DATETIME NULL,
	[LastBackupDate] DATETIME NULL,
	[Category] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_Category] DEFAULT (0),
	[SuccessCopiesCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_SuccessCopiesCount] DEFAULT (0),
	[ErrorCopiesCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_ErrorCopiesCount] DEFAULT (0),
	[WarningCopiesCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObject_WarningCopiesCount] DEFAULT (0),
	CONSTRAINT [PK_DeviceBackupReportObject] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_DeviceBackupReportObject_Object] ON [dbo].[DeviceBackupReportObject] ([DeviceId], [ObjectId], [CreationTime])
GO
-- DeviceBackupReportObjectCopy: the copies (one per job) a report of an object (ReportObjectId) found.
CREATE TABLE [dbo].[DeviceBackupReportObjectCopy]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[DeviceId] INT NOT NULL,
	[ReportObjectId] INT NOT NULL,
	[JobId] UNIQUEIDENTIFIER NOT NULL,
	[CreationTime] DATETIME NOT NULL,
	[MaxLastSeenDaysCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_MaxLastSeenDaysCount] DEFAULT (0),
	[MinRestorePointsCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_MinRestorePointsCount] DEFAULT (0),
	[ValidRestorePointsCount] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_ValidRestorePointsCount] DEFAULT (0),
	[LastBackupIsOk] BIT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_LastBackupIsOk] DEFAULT (0),
	[FullBackupIsOk] BIT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_FullBackupIsOk] DEFAULT (0),
	[RestorePointsCountIsOk] BIT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_RestorePointsCountIsOk] DEFAULT (0),
	[LastBackupDateIsOk] BIT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_LastBackupDateIsOk] DEFAULT (0),
	[LastBackupDate] DATETIME NULL,
	[Result] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopy_Result] DEFAULT (0),
	[LastSessionId] UNIQUEIDENTIFIER NULL,
	CONSTRAINT [PK_DeviceBackupReportObjectCopy] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_DeviceBackupReportObjectCopy_ReportObjectId] ON [dbo].[DeviceBackupReportObjectCopy] ([ReportObjectId])
GO
-- DeviceBackupReportObjectCopyRestorePoint: the restore points a report's copy (CopyId) counted.
CREATE TABLE [dbo].[DeviceBackupReportObjectCopyRestorePoint]
(
	[DeviceId] INT NOT NULL,
	[CopyId] INT NOT NULL,
	[Id] UNIQUEIDENTIFIER NOT NULL,
	[StorageId] UNIQUEIDENTIFIER NOT NULL,
	[JobId] UNIQUEIDENTIFIER NOT NULL,
	[ObjectId] UNIQUEIDENTIFIER NOT NULL,
	[IsCorrupted] BIT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopyRestorePoint_IsCorrupted] DEFAULT (0),
	[IsConsistent] BIT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopyRestorePoint_IsConsistent] DEFAULT (0),
	[State] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopyRestorePoint_State] DEFAULT (0),
	[Type] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopyRestorePoint_Type] DEFAULT (0),
	[Alg] INT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopyRestorePoint_Alg] DEFAULT (0),
	[CreationTime] DATETIME NOT NULL,
	[ApproxSize] BIGINT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopyRestorePoint_ApproxSize] DEFAULT (0),
	[IsRecheckCorrupted] BIT NOT NULL CONSTRAINT [DF_DeviceBackupReportObjectCopyRestorePoint_IsRecheckCorrupted] DEFAULT (0),
	CONSTRAINT [PK_DeviceBackupReportObjectCopyRestorePoint] PRIMARY KEY CLUSTERED ([CopyId] ASC, [Id] ASC)
)
GO
-- DeviceBackupRestorePoint: the restore points of a device's backup objects (DeletedAt: no longer reported).
CREATE TABLE [dbo].[DeviceBackupRestorePoint]
(
	[DeviceId] INT NOT NULL,
	[Id] UNIQUEIDENTIFIER NOT NULL,
	[CreatedAt] DATETIME NOT NULL,
	[StorageId] UNIQUEIDENTIFIER NOT NULL,
	[ObjectId] UNIQUEIDENTIFIER NOT NULL,
	[IsCorrupted] BIT NOT NULL CONSTRAINT [DF_DeviceBackupRestorePoint_IsCorrupted] DEFAULT (0),
	[IsConsistent] BIT NOT NULL CONSTRAINT [DF_DeviceBackupRestorePoint_IsConsistent] DEFAULT (0),
	[State] INT NOT NULL CONSTRAINT [DF_DeviceBackupRestorePoint_State] DEFAULT (0),
	[Type] INT NOT NULL CONSTRAINT [DF_DeviceBackupRestorePoint_Type] DEFAULT (0),
	[Alg] INT NOT NULL CONSTRAINT [DF_DeviceBackupRestorePoint_Alg] DEFAULT (0),
	[CreationTime] DATETIME NOT NULL,
	[ApproxSize] BIGINT NOT NULL CONSTRAINT [DF_DeviceBackupRestorePoint_ApproxSize] DEFAULT (0),
	[IsRecheckCorrupted] BIT NOT NULL CONSTRAINT [DF_DeviceBackupRestorePoint_IsRecheckCorrupted] DEFAULT (0),
	[JobId] UNIQUEIDENTIFIER NOT NULL,
	[DeletedAt] DATETIME NULL,
	CONSTRAINT [PK_DeviceBackupRestorePoint] PRIMARY KEY CLUSTERED ([DeviceId] ASC, [Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_DeviceBackupRestorePoint_Object] ON [dbo].[DeviceBackupRestorePoint] ([DeviceId], [ObjectId])
GO
-- DeviceBackupStorage: the backup files of a device's backup jobs.
CREATE TABLE [dbo].[DeviceBackupStorage]
(
	[DeviceId] INT NOT NULL,
	[Id] UNIQUEIDENTIFIER NOT NULL,
	[FilePath] NVARCHAR(MAX) NULL,
	[JobId] UNIQUEIDENTIFIER NOT NULL,
	[CreationTime] DATETIME NOT NULL,
	[ModificationTime] DATETIME NOT NULL,
	[Version] INT NOT NULL CONSTRAINT [DF_DeviceBackupStorage_Version] DEFAULT (0),
	[BackupSize] BIGINT NOT NULL CONSTRAINT [DF_DeviceBackupStorage_BackupSize] DEFAULT (0),
	[DataSize] BIGINT NOT NULL CONSTRAINT [DF_DeviceBackupStorage_DataSize] DEFAULT (0),
	[DedupRatio] INT NOT NULL CONSTRAINT [DF_DeviceBackupStorage_DedupRatio] DEFAULT (0),
	[CompressRatio] INT NOT NULL CONSTRAINT [DF_DeviceBackupStorage_CompressRatio] DEFAULT (0),
	[Type] INT NOT NULL CONSTRAINT [DF_DeviceBackupStorage_Type] DEFAULT (0),
	CONSTRAINT [PK_DeviceBackupStorage] PRIMARY KEY CLUSTERED ([DeviceId] ASC, [Id] ASC)
)
GO
-- DeviceCommands: commands queued for a device's agent (CommandType: the command's type name, SerializedContent).
-- Migration 3000 renames the type names, 3131 turns the pending ones into Device.HeartbeatCommandFlag and drops the
-- table with its procedures.
CREATE TABLE [dbo].[DeviceCommands]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[DeviceId] INT NOT NULL,
	[CreateDate] DATETIME NOT NULL CONSTRAINT [DF_DeviceCommands_CreateDate] DEFAULT (GETDATE()),
	[CommandType] NVARCHAR(500) NOT NULL,
	[SerializedContent] NVARCHAR(MAX) NULL,
	[DeviceUserId] INT NULL,
	CONSTRAINT [PK_DeviceCommands] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- DeviceInfo: the agent's data of a device (Id = Device.ID), Info stored through NewBigFieldEncrypt. The reported
-- fields (AgentVersion, OsCaption, ...) are added by migration 4232 and the later ones; 4674 drops UC_DeviceInfo_Guid.
CREATE TABLE [dbo].[DeviceInfo]
(
	[Id] INT NOT NULL,
	[Guid] UNIQUEIDENTIFIER NOT NULL,
	[Info] NVARCHAR(MAX) NULL,
	[WindowsAutopilotId] UNIQUEIDENTIFIER NULL,
	[WindowsAutopilotState] NVARCHAR(100) NULL,
	CONSTRAINT [PK_DeviceInfo] PRIMARY KEY CLUSTERED ([Id] ASC),
	CONSTRAINT [UC_DeviceInfo_Guid] UNIQUE ([Guid])
)
GO
-- DeviceUsers: the Windows users the agent reports on a device, with the organization account (AccountID) they are.
-- 4674 replaces UQ_DeviceUsers_Guid by UQ_DeviceUsers_Guid_DeviceId.
CREATE TABLE [dbo].[DeviceUsers]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[Guid] UNIQUEIDENTIFIER NOT NULL,
	[Name] NVARCHAR(MAX) NULL,
	[AccountID] INT NULL,
	[LastHeartbeat] DATETIME NOT NULL CONSTRAINT [DF_DeviceUsers_LastHeartbeat] DEFAULT (GETDATE()),
	[DeviceId] INT NULL,
	CONSTRAINT [PK_DeviceUsers] PRIMARY KEY CLUSTERED ([ID] ASC),
	CONSTRAINT [UQ_DeviceUsers_Guid] UNIQUE ([Guid])
)
GO
CREATE NONCLUSTERED INDEX [IX_DeviceUsers_DeviceId] ON [dbo].[DeviceUsers] ([DeviceId])
GO
CREATE NONCLUSTERED INDEX [IX_DeviceUsers_AccountID] ON [dbo].[DeviceUsers] ([AccountID])
GO
-- The DNS records found for a domain (RecordType: DnsRecordType) on a DNS server.
CREATE TABLE [dbo].[DomainDnsRecords]
(
    [ID] int IDENTITY(1,1) NOT NULL,
    [DomainID] int NOT NULL,
    [RecordType] int NOT NULL,
    [DnsServer] nvarchar(255) NULL,
    [Value] nvarchar(255) NULL,
    [Date] datetime NULL,
    CONSTRAINT [PK_DomainDnsRecords] PRIMARY KEY CLUSTERED ([ID] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_DomainDnsRecords_DomainID] ON [dbo].[DomainDnsRecords] ([DomainID]);
GO
-- Domains registered through the registrar service (DomainRegistrarDataProvider reads and writes it by column name;
-- Contact* are the Contact's properties). CynedexDomainId is left to migration 0014 (guarded, with its key).
CREATE TABLE [dbo].[DomainRegistrarDomains]
(
    [Id] int IDENTITY(1,1) NOT NULL,
    [PackageId] int NOT NULL,
    [DomainId] nvarchar(256) NULL,
    [Name] nvarchar(256) NULL,
    [Status] nvarchar(256) NULL,
    [Expires] datetime NULL,
    [ExpirationProtected] bit NULL,
    [HoldRegistrar] bit NULL,
    [Locked] bit NULL,
    [Privacy] bit NOT NULL CONSTRAINT [DF_DomainRegistrarDomains_Privacy] DEFAULT (0),
    [Premium] bit NOT NULL CONSTRAINT [DF_DomainRegistrarDomains_Premium] DEFAULT (0),
    [Protection] bit NOT NULL CONSTRAINT [DF_DomainRegistrarDomains_Protection] DEFAULT (0), -- DomainRegistrarDataProvider.CreateDomain writes it
    [RenewAuto] bit NULL,
    [Renewable] bit NULL,
    [RenewDeadline] datetime NULL,
    [TransferProtected] bit NULL,
    [CreatedAt] datetime NULL CONSTRAINT [DF_DomainRegistrarDomains_CreatedAt] DEFAULT (GETDATE()),
    [AuthCode] nvarchar(256) NULL,
    [NameServers] nvarchar(1024) NULL,
    [Active] bit NOT NULL CONSTRAINT [DF_DomainRegistrarDomains_Active] DEFAULT (1),
    [PeriodYears] int NOT NULL CONSTRAINT [DF_DomainRegistrarDomains_PeriodYears] DEFAULT (1),
    [OrderId] nvarchar(256) NULL,
    [PrivacyOrderId] nvarchar(256) NULL,
    [SubscriptionId] int NULL,
    [AutoRenew] bit NOT NULL CONSTRAINT [DF_DomainRegistrarDomains_AutoRenew] DEFAULT (0),
    [DnsRefreshed] bit NOT NULL CONSTRAINT [DF_DomainRegistrarDomains_DnsRefreshed] DEFAULT (0),
    [ContactFirstName] nvarchar(256) NULL,
    [ContactMiddleName] nvarchar(256) NULL,
    [ContactLastName] nvarchar(256) NULL,
    [ContactOrg] nvarchar(256) NULL,
    [ContactJobTitle] nvarchar(256) NULL,
    [ContactEmail] nvarchar(256) NULL,
    [ContactPhone] nvarchar(256) NULL,
    [ContactFax] nvarchar(256) NULL,
    [ContactAddress1] nvarchar(256) NULL,
    [ContactAddress2] nvarchar(256) NULL,
    [ContactCity] nvarchar(256) NULL,
    [ContactState] nvarchar(256) NULL,
    [ContactZip] nvarchar(256) NULL,
    [ContactCountry] nvarchar(256) NULL,
    CONSTRAINT [PK_DomainRegistrarDomains] PRIMARY KEY CLUSTERED ([Id] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_DomainRegistrarDomains_PackageId] ON [dbo].[DomainRegistrarDomains] ([PackageId]);
GO
-- The registrar's shopper id of a user for a registrar service (a row a call: SetShopperId always inserts).
CREATE TABLE [dbo].[DomainRegistrarShoppers]
(
    [Id] int IDENTITY(1,1) NOT NULL,
    [UserId] int NOT NULL,
    [ServiceId] int NOT NULL,
    [ShopperId] nvarchar(128) NULL,
    CONSTRAINT [PK_DomainRegistrarShoppers] PRIMARY KEY CLUSTERED ([Id] ASC)
);
GO
-- The top-level domains the registrar policy offers (Flag: the quota bit of each). ProductId is left to migration 2071
-- (guarded add).
CREATE TABLE [dbo].[DomainRegistrarTopLevelDomains]
(
    [Id] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(100) NOT NULL,
    [Flag] bigint NOT NULL,
    [DeletedAt] datetime NULL,
    CONSTRAINT [PK_DomainRegistrarTopLevelDomains] PRIMARY KEY CLUSTERED ([Id] ASC)
);
GO
-- Domains of the spaces. Left to migration 4608, which adds them with a check: ExcludeDomainFromDmarcAutoCorrection,
-- CwDisableTicketCreationDmarcRecordIsNonCompliant.
CREATE TABLE [dbo].[Domains]
(
    [DomainID] int IDENTITY(1,1) NOT NULL,
    [PackageID] int NOT NULL,
    [ZoneItemID] int NULL,
    [DomainItemID] int NULL,
    [DomainName] nvarchar(200) NOT NULL,
    [HostingAllowed] bit NOT NULL CONSTRAINT [DF_Domains_HostingAllowed] DEFAULT (0),
    [WebSiteID] int NULL,
    [MailDomainID] int NULL,
    [IsSubDomain] bit NOT NULL CONSTRAINT [DF_Domains_IsSubDomain] DEFAULT (0),
    [IsInstantAlias] bit NOT NULL CONSTRAINT [DF_Domains_IsInstantAlias] DEFAULT (0),
    [IsDomainPointer] bit NOT NULL CONSTRAINT [DF_Domains_IsDomainPointer] DEFAULT (0),
    [InstantAliasId] int NULL,
    [CreationDate] datetime NULL,
    [ExpirationDate] datetime NULL,
    [LastUpdateDate] datetime NULL,
    [RegistrarName] nvarchar(max) NULL,
    [WhoisLastRefreshedDate] datetime NULL,
    [IsAutoRenew] bit NOT NULL CONSTRAINT [DF_Domains_IsAutoRenew] DEFAULT (0),
    [IsExpirationDisabled] bit NOT NULL CONSTRAINT [DF_Domains_IsExpirationDisabled] DEFAULT (0),
    [IsDisableExpirationNotifications] bit NOT NULL CONSTRAINT [DF_Domains_IsDisableExpirationNotifications] DEFAULT (0),
    [IsUseForInstanceAliasHostnames] bit NOT NULL CONSTRAINT [DF_Domains_IsUseForInstanceAliasHostnames] DEFAULT (0),
    [AllowHypervHostnames] bit NOT NULL CONSTRAINT [DF_Domains_AllowHypervHostnames] DEFAULT (0),
    [AllowHypervForAllCustomers] bit NOT NULL CONSTRAINT [DF_Domains_AllowHypervForAllCustomers] DEFAULT (0),
    [Status] int NOT NULL CONSTRAINT [DF_Domains_Status] DEFAULT (0),
    [CwDisableTicketCreationDkimDnsMissing] bit NOT NULL CONSTRAINT [DF_Domains_CwDisableTicketCreationDkimDnsMissing] DEFAULT (0),
    [CwDisableTicketCreationSpfDnsMissing] bit NOT NULL CONSTRAINT [DF_Domains_CwDisableTicketCreationSpfDnsMissing] DEFAULT (0),
    [CwDisableTicketCreationDmarcDnsMissing] bit NOT NULL CONSTRAINT [DF_Domains_CwDisableTicketCreationDmarcDnsMissing] DEFAULT (0),
    [CwDisableTicketCreationDkimSignatureNotConfigured] bit NOT NULL CONSTRAINT [DF_Domains_CwDisableTicketCreationDkimSignatureNotConfigured] DEFAULT (0),
    CONSTRAINT [PK_Domains] PRIMARY KEY CLUSTERED ([DomainID] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_Domains_PackageID] ON [dbo].[Domains] ([PackageID]);
GO
CREATE NONCLUSTERED INDEX [IX_Domains_DomainName] ON [dbo].[Domains] ([DomainName]);
GO
-- Access links to a domain's details. IsNotificationSent is left to migration 3006 (guarded add).
CREATE TABLE [dbo].[DomainsAccessTokens]
(
    [ID] int IDENTITY(1,1) NOT NULL,
    [OwnerUserID] int NULL,
    [CustomerID] int NULL,
    [DomainID] int NOT NULL,
    [AccessTokenGuid] uniqueidentifier NOT NULL,
    [ExpirationDate] datetime NOT NULL,
    [TokenType] int NOT NULL CONSTRAINT [DF_DomainsAccessTokens_TokenType] DEFAULT (0),
    [CreatedDate] datetime NOT NULL CONSTRAINT [DF_DomainsAccessTokens_CreatedDate] DEFAULT (GETDATE()),
    CONSTRAINT [PK_DomainsAccessTokens] PRIMARY KEY CLUSTERED ([ID] ASC)
);
GO
-- Description and Email are widened to NVARCHAR(MAX) and encrypted by migration 18.
CREATE TABLE [dbo].[EcCustomers](
	[MerchantCustomerId] [int] NOT NULL,
	[CustomerProfileId] [nvarchar](256) NULL,
	[Description] [nvarchar](256) NULL,
	[Email] [nvarchar](256) NULL,
	[UserId] [int] NULL,
 CONSTRAINT [PK_EcCustomers] PRIMARY KEY CLUSTERED ([MerchantCustomerId] ASC)
)
GO
-- Name and Description are widened to NVARCHAR(MAX) and encrypted by migration 18; TaxCode widened by 4107.
CREATE TABLE [dbo].[EcInvoiceItems](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[InvoiceId] [int] NULL,
	[TransactionId] [int] NOT NULL,
	[Quantity] [int] NOT NULL CONSTRAINT [DF_EcInvoiceItems_Quantity] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[Description] [nvarchar](512) NULL,
	[Amount] [decimal](18, 2) NOT NULL,
	[StartDateTime] [datetime] NULL,
	[EndDateTime] [datetime] NULL,
	[TaxCode] [nvarchar](10) NULL,
 CONSTRAINT [PK_EcInvoiceItems] PRIMARY KEY CLUSTERED ([Id] ASC, [UserId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcInvoiceItems_InvoiceId] ON [dbo].[EcInvoiceItems]
(
	[InvoiceId] ASC,
	[UserId] ASC
)
GO

CREATE NONCLUSTERED INDEX [IX_EcInvoiceItems_TransactionId] ON [dbo].[EcInvoiceItems]
(
	[TransactionId] ASC,
	[UserId] ASC
)
GO
CREATE TABLE [dbo].[EcInvoicePayments](
	[UserId] [int] NOT NULL,
	[InvoiceId] [int] NOT NULL,
	[TransactionId] [int] NOT NULL,
	[Amount] [decimal](18, 2) NOT NULL,
	[CreatedAt] [datetime] NOT NULL CONSTRAINT [DF_EcInvoicePayments_CreatedAt] DEFAULT (getdate()),
 CONSTRAINT [PK_EcInvoicePayments] PRIMARY KEY CLUSTERED ([InvoiceId] ASC, [TransactionId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcInvoicePayments_UserId] ON [dbo].[EcInvoicePayments]
(
	[UserId] ASC,
	[TransactionId] ASC
)
GO
CREATE TABLE [dbo].[EcInvoiceTerms](
	[TermId] [int] IDENTITY(1,1) NOT NULL,
	[TermName] [nvarchar](256) NOT NULL,
	[TermDays] [int] NOT NULL,
	[IsDefault] [bit] NOT NULL CONSTRAINT [DF_EcInvoiceTerms_IsDefault] DEFAULT ((0)),
 CONSTRAINT [PK_EcInvoiceTerms] PRIMARY KEY CLUSTERED ([TermId] ASC)
)
GO
-- Left to the migrations: TaxesAmount (2047) and InvoicesDate (4614, renamed InvoiceDate by 4615).
CREATE TABLE [dbo].[EcInvoices](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[SubscriptionId] [int] NULL,
	[CreatedAt] [datetime] NOT NULL CONSTRAINT [DF_EcInvoices_CreatedAt] DEFAULT (getdate()),
	[IsAzure] [bit] NOT NULL CONSTRAINT [DF_EcInvoices_IsAzure] DEFAULT ((0)),
	[Amount] [decimal](18, 2) NULL,
	[UnpaidAmount] [decimal](18, 2) NULL,
	[Comment] [nvarchar](256) NULL,
 CONSTRAINT [PK_EcInvoices] PRIMARY KEY CLUSTERED ([Id] ASC, [UserId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcInvoices_UserId] ON [dbo].[EcInvoices]
(
	[UserId] ASC,
	[SubscriptionId] ASC
)
GO
CREATE TABLE [dbo].[EcNexusAddresses](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[Street] [nvarchar](256) NULL,
	[City] [nvarchar](256) NULL,
	[State] [nvarchar](256) NULL,
	[Zip] [nvarchar](50) NULL,
	[Country] [nvarchar](256) NULL,
 CONSTRAINT [PK_EcNexusAddresses] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[EcPaymentProfileTransactionAttachments](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[TransactionId] [int] NOT NULL,
	[FileId] [int] NOT NULL,
 CONSTRAINT [PK_EcPaymentProfileTransactionAttachments] PRIMARY KEY CLUSTERED ([Id] ASC, [UserId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcPaymentProfileTransactionAttachments_TransactionId] ON [dbo].[EcPaymentProfileTransactionAttachments]
(
	[TransactionId] ASC,
	[UserId] ASC
)
GO

CREATE NONCLUSTERED INDEX [IX_EcPaymentProfileTransactionAttachments_FileId] ON [dbo].[EcPaymentProfileTransactionAttachments]
(
	[FileId] ASC
)
GO
CREATE TABLE [dbo].[EcPaymentProfileTransactions](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[PaymentProfileId] [int] NOT NULL,
	[TransactionPaymentProfileId] [int] NULL,
	[SubscriptionId] [int] NULL,
	[TransactionType] [int] NOT NULL CONSTRAINT [DF_EcPaymentProfileTransactions_TransactionType] DEFAULT ((0)),
	[TransactionId] [nvarchar](256) NULL,
	[Amount] [decimal](18, 2) NOT NULL,
	[StartBalance] [decimal](18, 2) NOT NULL CONSTRAINT [DF_EcPaymentProfileTransactions_StartBalance] DEFAULT ((0)),
	[EndBalance] [decimal](18, 2) NOT NULL CONSTRAINT [DF_EcPaymentProfileTransactions_EndBalance] DEFAULT ((0)),
	[Comment] [nvarchar](max) NULL,
	[CreatedAt] [datetime] NOT NULL CONSTRAINT [DF_EcPaymentProfileTransactions_CreatedAt] DEFAULT (getdate()),
 CONSTRAINT [PK_EcPaymentProfileTransactions] PRIMARY KEY CLUSTERED ([Id] ASC, [UserId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcPaymentProfileTransactions_PaymentProfileId] ON [dbo].[EcPaymentProfileTransactions]
(
	[UserId] ASC,
	[PaymentProfileId] ASC
)
GO
-- The personal fields are widened to NVARCHAR(MAX) and encrypted by migration 18, which also moves the expiration
-- date into ExpirationDateYearStr/ExpirationDateMonthStr (left to it, as ProfileType is left to 3065).
CREATE TABLE [dbo].[EcPaymentProfiles](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[MerchantCustomerId] [int] NULL,
	[CustomerPaymentProfileId] [nvarchar](256) NULL,
	[CustomerType] [int] NOT NULL CONSTRAINT [DF_EcPaymentProfiles_CustomerType] DEFAULT ((0)),
	[FirstName] [nvarchar](256) NULL,
	[LastName] [nvarchar](256) NULL,
	[Company] [nvarchar](256) NULL,
	[Address] [nvarchar](256) NULL,
	[City] [nvarchar](256) NULL,
	[State] [nvarchar](256) NULL,
	[Zip] [nvarchar](256) NULL,
	[Country] [nvarchar](256) NULL,
	[Phone] [nvarchar](256) NULL,
	[Fax] [nvarchar](256) NULL,
	[CardNumber] [nvarchar](256) NULL,
	[ExpirationDateYear] [int] NULL,
	[ExpirationDateMonth] [int] NULL,
	[CardCode] [nvarchar](256) NULL,
	[NameOnAccount] [nvarchar](256) NULL,
	[AccountType] [int] NULL,
	[AbaRoutingNumber] [nvarchar](256) NULL,
	[AccountNumber] [nvarchar](256) NULL,
	[BankName] [nvarchar](256) NULL,
	[CreditAccountName] [nvarchar](256) NULL,
	[ArchivedAt] [datetime] NULL,
 CONSTRAINT [PK_EcPaymentProfiles] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcPaymentProfiles_UserId] ON [dbo].[EcPaymentProfiles]
(
	[UserId] ASC
)
GO
CREATE TABLE [dbo].[EcProductCategories](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[ParentId] [int] NULL,
	[ImageId] [int] NULL,
	[Name] [nvarchar](256) NOT NULL,
	[Description] [nvarchar](max) NULL,
 CONSTRAINT [PK_EcProductCategories] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[EcProductPriceQuantityIntervals](
	[IntervalId] [int] IDENTITY(1,1) NOT NULL,
	[PriceId] [int] NOT NULL,
	[StartingQuantity] [int] NULL,
	[EndingQuantity] [int] NULL,
	[Price] [decimal](18, 2) NOT NULL,
	[PrivateDomainPrice] [decimal](18, 2) NULL,
 CONSTRAINT [PK_EcProductPriceQuantityIntervals] PRIMARY KEY CLUSTERED ([IntervalId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcProductPriceQuantityIntervals_PriceId] ON [dbo].[EcProductPriceQuantityIntervals]
(
	[PriceId] ASC
)
GO
-- Left to migration 25 (FluentMigrator Create.Column): Disabled, Custom, ParentPlanId.
CREATE TABLE [dbo].[EcProductPrices](
	[PriceId] [int] IDENTITY(1,1) NOT NULL,
	[PlanId] [int] NOT NULL,
	[Name] [nvarchar](256) NULL,
	[Price] [decimal](18, 2) NULL,
	[Interval] [int] NOT NULL CONSTRAINT [DF_EcProductPrices_Interval] DEFAULT ((1)),
	[IntervalUnit] [int] NOT NULL CONSTRAINT [DF_EcProductPrices_IntervalUnit] DEFAULT ((0)),
	[PricingScheme] [int] NOT NULL CONSTRAINT [DF_EcProductPrices_PricingScheme] DEFAULT ((0)),
	[ParentPriceId] [int] NULL,
	[PrivateDomainPrice] [decimal](18, 2) NULL,
	[ArchivedAt] [datetime] NULL,
 CONSTRAINT [PK_EcProductPrices] PRIMARY KEY CLUSTERED ([PriceId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcProductPrices_PlanId] ON [dbo].[EcProductPrices]
(
	[PlanId] ASC
)
GO
-- One product a hosting plan (PlanId). Left to the migrations: HideInMarketplace (4272, added without a check);
-- 3010 widens TaxCategory and TaxCategorySetup.
CREATE TABLE [dbo].[EcProducts](
	[PlanId] [int] NOT NULL,
	[CategoryId] [int] NULL,
	[ImageId] [int] NULL,
	[Name] [nvarchar](256) NOT NULL,
	[Description] [nvarchar](max) NULL,
	[ProductInfo] [nvarchar](max) NULL,
	[Cost] [decimal](18, 2) NULL,
	[SetupFee] [decimal](18, 2) NULL,
	[Popular] [bit] NULL,
	[TaxCategory] [nvarchar](10) NULL,
	[TaxCategorySetup] [nvarchar](10) NULL,
	[DomainTransferFee] [decimal](18, 2) NULL,
 CONSTRAINT [PK_EcProducts] PRIMARY KEY CLUSTERED ([PlanId] ASC)
)
GO
-- Left to migration 36 (FluentMigrator Create.Column): Email.
CREATE TABLE [dbo].[EcSubscriptionBillingAddresses](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[SubscriptionId] [int] NOT NULL,
	[Street] [nvarchar](256) NULL,
	[City] [nvarchar](256) NULL,
	[State] [nvarchar](256) NULL,
	[Zip] [nvarchar](50) NULL,
	[Country] [nvarchar](256) NULL,
 CONSTRAINT [PK_EcSubscriptionBillingAddresses] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcSubscriptionBillingAddresses_Subscription] ON [dbo].[EcSubscriptionBillingAddresses]
(
	[UserId] ASC,
	[SubscriptionId] ASC
)
GO
-- Left to the migrations: IsNew (2050), CustomerPo (4110), MinBillingAt (4884).
CREATE TABLE [dbo].[EcSubscriptions](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[ParentId] [int] NULL,
	[PackageId] [int] NULL,
	[PackageAddonId] [int] NULL,
	[PriceId] [int] NOT NULL,
	[PaymentProfileId] [int] NULL,
	[CreatedAt] [datetime] NOT NULL CONSTRAINT [DF_EcSubscriptions_CreatedAt] DEFAULT (getdate()),
	[NextBillingAt] [datetime] NOT NULL,
	[ArchivedAt] [datetime] NULL,
	[CanceledAt] [datetime] NULL,
	[CancelAtEndOfPeriod] [bit] NOT NULL CONSTRAINT [DF_EcSubscriptions_CancelAtEndOfPeriod] DEFAULT ((0)),
	[FirstFailedPaymentDate] [datetime] NULL,
	[StatusChanged] [datetime] NULL,
 CONSTRAINT [PK_EcSubscriptions] PRIMARY KEY CLUSTERED ([UserId] ASC, [Id] ASC)
)
GO

CREATE UNIQUE NONCLUSTERED INDEX [IX_EcSubscriptions_Id] ON [dbo].[EcSubscriptions]
(
	[Id] ASC
)
GO

CREATE NONCLUSTERED INDEX [IX_EcSubscriptions_PackageId] ON [dbo].[EcSubscriptions]
(
	[PackageId] ASC,
	[PackageAddonId] ASC
)
GO
-- Dropped by migration 26.
CREATE TABLE [dbo].[EcSubscriptionsAzureParams](
	[SubscriptionId] [int] NOT NULL,
	[OrganizationItemId] [int] NOT NULL,
 CONSTRAINT [PK_EcSubscriptionsAzureParams] PRIMARY KEY CLUSTERED ([SubscriptionId] ASC)
)
GO
CREATE TABLE [dbo].[EcTransactionAttachments](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[TransactionId] [int] NOT NULL,
	[FileId] [int] NOT NULL,
 CONSTRAINT [PK_EcTransactionAttachments] PRIMARY KEY CLUSTERED ([Id] ASC, [UserId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcTransactionAttachments_TransactionId] ON [dbo].[EcTransactionAttachments]
(
	[TransactionId] ASC,
	[UserId] ASC
)
GO

CREATE NONCLUSTERED INDEX [IX_EcTransactionAttachments_FileId] ON [dbo].[EcTransactionAttachments]
(
	[FileId] ASC
)
GO
-- Comment and CheckNumber are widened to NVARCHAR(MAX) and encrypted by migration 18. Left to the migrations:
-- TransactionState (3065), InvoiceDate (4615).
CREATE TABLE [dbo].[EcTransactions](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[UserId] [int] NOT NULL,
	[TransactionId] [nvarchar](256) NULL,
	[Amount] [decimal](18, 2) NOT NULL,
	[TransactionType] [int] NOT NULL,
	[PaymentProfileId] [int] NULL,
	[SubscriptionId] [int] NOT NULL,
	[CreatedAt] [datetime] NOT NULL CONSTRAINT [DF_EcTransactions_CreatedAt] DEFAULT (getdate()),
	[StartBalance] [decimal](18, 2) NOT NULL CONSTRAINT [DF_EcTransactions_StartBalance] DEFAULT ((0)),
	[EndBalance] [decimal](18, 2) NOT NULL CONSTRAINT [DF_EcTransactions_EndBalance] DEFAULT ((0)),
	[Comment] [nvarchar](256) NULL,
	[CheckNumber] [nvarchar](255) NULL,
 CONSTRAINT [PK_EcTransactions] PRIMARY KEY CLUSTERED ([Id] ASC, [UserId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_EcTransactions_Subscription] ON [dbo].[EcTransactions]
(
	[UserId] ASC,
	[SubscriptionId] ASC
)
GO
-- EmailRouteConnectors: the Exchange Online inbound connectors (by identity) attached to an email security route
-- (EmailRouteId is EmailSecurityRoute.ID; migration 4598's DeleteEmailSecurityRoute deletes them with the route).
CREATE TABLE [dbo].[EmailRouteConnectors]
(
	[EmailRouteId] INT NOT NULL,
	[ConnectorIdentity] NVARCHAR(450) NOT NULL,
	CONSTRAINT [PK_EmailRouteConnectors] PRIMARY KEY ([EmailRouteId], [ConnectorIdentity])
);
GO
-- EmailSecurityRoute: mail routes of a user (UserID; NULL or 0 the system level); AuthUsername and AuthPassword are
-- stored through dbo.NewFieldEncrypt. Left to the migrations: DisplayName (2124, renamed Type by 3350), MxHosts and
-- EnableSpamExperts (4629).
CREATE TABLE [dbo].[EmailSecurityRoute]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[UserID] INT NULL,
	[Name] NVARCHAR(255) NULL,
	[Route] NVARCHAR(MAX) NULL,
	[RouteType] INT NULL,
	[SmartHostAuthMechanism] INT NULL,
	[RequireTls] BIT NULL,
	[AuthUsername] NVARCHAR(MAX) NULL,
	[AuthPassword] NVARCHAR(MAX) NULL,
	[Port] INT NULL,
	[MaxMessageSize] INT NULL,
	CONSTRAINT [PK_EmailSecurityRoute] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
-- EmailSignatures: the e-mail signatures of an organization (ItemID), with their QR code settings; AccountId and
-- UsersEnabled as migration 4441 adds them when missing.
CREATE TABLE [dbo].[EmailSignatures]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	[Html] NVARCHAR(MAX) NULL,
	[Text] NVARCHAR(MAX) NULL,
	[QrCodeFields] NVARCHAR(500) NULL,
	[QrCodeSize] INT NULL,
	[QrCodeColor] NVARCHAR(7) NULL,
	[QrCodeSecondaryColor] NVARCHAR(7) NULL,
	[QrCodeTransparent] BIT NULL,
	[AccountId] INT NULL,
	[UsersEnabled] BIT NULL,
	CONSTRAINT [PK_EmailSignatures] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_EmailSignatures_ItemID] ON [dbo].[EmailSignatures] ([ItemID])
GO
-- EmployeeLockedWeeks: the check-in weeks locked for an employee (an organization account). LockedDateTime is added by
-- migration 4445.
CREATE TABLE [dbo].[EmployeeLockedWeeks]
(
	[AccountId] INT NOT NULL,
	[WeekStartDate] DATETIME NOT NULL,
	[LockedByUserId] INT NULL,
	CONSTRAINT [PK_EmployeeLockedWeeks] PRIMARY KEY CLUSTERED ([AccountId] ASC, [WeekStartDate] ASC)
)
GO
-- EnterpriseFoldersOwaPermissions: the accounts that may edit the files of an enterprise (shared) folder from Outlook
-- on the web; FolderID is a StorageSpaceFolders row.
CREATE TABLE [dbo].[EnterpriseFoldersOwaPermissions]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[FolderID] INT NOT NULL,
	[AccountID] INT NOT NULL,
	CONSTRAINT [PK_EnterpriseFoldersOwaPermissions] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_EnterpriseFoldersOwaPermissions_FolderID] ON [dbo].[EnterpriseFoldersOwaPermissions] ([FolderID])
GO
CREATE NONCLUSTERED INDEX [IX_EnterpriseFoldersOwaPermissions_AccountID] ON [dbo].[EnterpriseFoldersOwaPermissions] ([AccountID])
GO
-- ExchangeAccountEmailAddresses: the e-mail addresses (primary and aliases) of an account.
CREATE TABLE [dbo].[ExchangeAccountEmailAddresses]
(
	[AddressID] INT IDENTITY(1,1) NOT NULL,
	[AccountID] INT NOT NULL,
	[EmailAddress] NVARCHAR(300) NOT NULL,
	CONSTRAINT [PK_ExchangeAccountEmailAddresses] PRIMARY KEY CLUSTERED ([AddressID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeAccountEmailAddresses_AccountID] ON [dbo].[ExchangeAccountEmailAddresses] ([AccountID])
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeAccountEmailAddresses_EmailAddress] ON [dbo].[ExchangeAccountEmailAddresses] ([EmailAddress])
GO
-- ExchangeAccountPasswordResetState: an organization account's pending password reset (one row an account): when to
-- notify (NotifyAfter), how (RestoreType: 'Email', 'Sms' or 'OneTimePassword', as 4938's CreatePasswordResetStates
-- writes it), where (Address), why, and the reminders sent.
CREATE TABLE [dbo].[ExchangeAccountPasswordResetState]
(
	[AccountID] INT NOT NULL,
	[NotifyAfter] DATETIME NOT NULL,
	[RestoreType] NVARCHAR(10) NOT NULL,
	[Address] NVARCHAR(MAX) NULL,
	[ResetReason] NVARCHAR(256) NULL,
	[NumberOfReminders] INT NOT NULL CONSTRAINT [DF_ExchangeAccountPasswordResetState_NumberOfReminders] DEFAULT (0),
	[LastReminderTime] DATETIME NULL,
	CONSTRAINT [PK_ExchangeAccountPasswordResetState] PRIMARY KEY ([AccountID])
);
GO
-- ExchangeAccountPasswordResetStateArchive: password reset states moved out of ExchangeAccountPasswordResetState
-- (UserPasswordExpirationNotificationTask, once the reminder limit is reached; RemoveAccountPasswordResetState when the
-- password was reset: TimeOfPasswordReset).
CREATE TABLE [dbo].[ExchangeAccountPasswordResetStateArchive]
(
	[Id] BIGINT IDENTITY(1,1) NOT NULL,
	[AccountID] INT NOT NULL,
	[NotifyAfter] DATETIME NOT NULL,
	[RestoreType] NVARCHAR(10) NOT NULL,
	[Address] NVARCHAR(MAX) NULL,
	[ResetReason] NVARCHAR(256) NULL,
	[NumberOfReminders] INT NOT NULL CONSTRAINT [DF_ExchangeAccountPasswordResetStateArchive_NumberOfReminders] DEFAULT (0),
	[LastReminderTime] DATETIME NULL,
	[TimeOfPasswordReset] DATETIME NULL,
	CONSTRAINT [PK_ExchangeAccountPasswordResetStateArchive] PRIMARY KEY ([Id])
);
GO
-- ExchangeAccounts: the accounts of an organization (ItemID): users, mailboxes, contacts, groups, public folders.
-- The personal fields are stored through dbo.NewFieldEncrypt (base64 text) and found through the *Hash columns
-- (dbo.CYNEDEXHash of the lower-case text); ExchangeAccountsDecrypted reads them in plain text.
-- Left to the migrations that add them: TwoFactorProvider (2047) and the later flags, PeerId (3394, no check),
-- DisabledTicketNumber/DisabledReason (4080, no check), MigrationDestination* (4679/4692),
-- ExcludeFromMailboxLogonBlocking (5052).
CREATE TABLE [dbo].[ExchangeAccounts]
(
	[AccountID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[AccountType] INT NOT NULL,
	[AccountName] NVARCHAR(MAX) NULL,
	[DisplayName] NVARCHAR(MAX) NULL,
	[PrimaryEmailAddress] NVARCHAR(MAX) NULL,
	[MailEnabledPublicFolder] BIT NULL,
	[MailboxManagerActions] VARCHAR(200) NULL,
	[SamAccountName] NVARCHAR(MAX) NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_ExchangeAccounts_CreatedDate] DEFAULT (GETDATE()),
	[MailboxPlanId] INT NULL,
	[SubscriberNumber] NVARCHAR(MAX) NULL,
	[UserPrincipalName] NVARCHAR(MAX) NULL,
	[ExchangeDisclaimerId] INT NULL,
	[ArchivingMailboxPlanID] INT NULL,
	[EnableArchiving] BIT NULL,
	[O365WrongAccount] BIT NULL,
	[AccountStatus] INT NOT NULL CONSTRAINT [DF_ExchangeAccounts_AccountStatus] DEFAULT (0),
	[LevelID] INT NULL,
	[IsVIP] BIT NOT NULL CONSTRAINT [DF_ExchangeAccounts_IsVIP] DEFAULT (0),
	[IsO365Account] BIT NOT NULL CONSTRAINT [DF_ExchangeAccounts_IsO365Account] DEFAULT (0),
	[IsO365PasswordSynced] BIT NOT NULL CONSTRAINT [DF_ExchangeAccounts_IsO365PasswordSynced] DEFAULT (0),
	[JournalingRuleId] INT NULL,
	[OrganizationLocationId] INT NULL,
	[MailboxDeleted] BIT NULL CONSTRAINT [DF_ExchangeAccounts_MailboxDeleted] DEFAULT (0),
	[ExcludedFromIUReport] BIT NOT NULL CONSTRAINT [DF_ExchangeAccounts_ExcludedFromIUReport] DEFAULT (0),
	[AlternateEmailAddress] NVARCHAR(MAX) NULL,
	[AzureObjectId] NVARCHAR(MAX) NULL,
	[AccountNameHash] VARBINARY(64) NULL,
	[PrimaryEmailAddressHash] VARBINARY(64) NULL,
	[UserPrincipalNameHash] VARBINARY(64) NULL,
	[EmailSignatureId] INT NULL,
	[EmailReplySignatureId] INT NULL,
	[MfaPassed] BIT NULL,
	[IsBotAdmin] BIT NULL, -- m365-azure: UpdateBotUserAdminRole (2251 adds it only when missing)
	CONSTRAINT [PK_ExchangeAccounts] PRIMARY KEY CLUSTERED ([AccountID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [ExchangeAccounts_ItemId_Index] ON [dbo].[ExchangeAccounts] ([ItemID])
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_AccountNameHash] ON [dbo].[ExchangeAccounts] ([AccountNameHash])
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_PrimaryEmailAddressHash] ON [dbo].[ExchangeAccounts] ([PrimaryEmailAddressHash])
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeAccounts_UserPrincipalNameHash] ON [dbo].[ExchangeAccounts] ([UserPrincipalNameHash])
GO
-- ExchangeAccountsArchives: the exported archives of an account; ArchivePath is stored through
-- dbo.CYNEDEXEncryptString.
CREATE TABLE [dbo].[ExchangeAccountsArchives]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[AccountId] INT NOT NULL,
	[Name] NVARCHAR(MAX) NULL,
	[ArchivePath] NVARCHAR(MAX) NULL,
	[Date] DATETIME NOT NULL,
	[Type] INT NOT NULL,
	[Size] BIGINT NULL,
	CONSTRAINT [PK_ExchangeAccountsArchives] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeAccountsArchives_AccountId] ON [dbo].[ExchangeAccountsArchives] ([AccountId])
GO
-- ExchangeAccountsPasswordChangeRequests: passwords waiting to be set on organization accounts (ItemId, AccountId); the
-- password is stored through dbo.NewFieldEncrypt.
CREATE TABLE [dbo].[ExchangeAccountsPasswordChangeRequests]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[ItemId] INT NOT NULL,
	[AccountId] INT NOT NULL,
	[Password] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_ExchangeAccountsPasswordChangeRequests] PRIMARY KEY ([Id])
);
GO
-- ExchangeDeletedAccounts: accounts marked deleted (one row per account), with the account type they had (OriginAT)
-- and where their data was kept. Left to the migrations: the columns 3165 adds without a check, RDSCollectionIds (4856),
-- BoundPeerUserId (4872), HadPendingPasswordReset (4952).
CREATE TABLE [dbo].[ExchangeDeletedAccounts]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[AccountID] INT NOT NULL,
	[OriginAT] INT NOT NULL,
	[DeletedOn] DATETIME NULL,
	[DeletedBy] INT NULL,
	[StoragePath] NVARCHAR(MAX) NULL,
	[FolderName] NVARCHAR(MAX) NULL,
	[FileName] NVARCHAR(MAX) NULL,
	[ExpirationDate] DATETIME NULL,
	[ArchivingRequired] BIT NULL,
	[IsOneDriveExists] BIT NOT NULL CONSTRAINT [DF_ExchangeDeletedAccounts_IsOneDriveExists] DEFAULT (0),
	[OneDriveRetentionDays] INT NULL,
	[OneDriveNewOwner] VARCHAR(MAX) NULL,
	CONSTRAINT [PK_ExchangeDeletedAccounts] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeDeletedAccounts_AccountID] ON [dbo].[ExchangeDeletedAccounts] ([AccountID])
GO
-- ExchangeDisclaimers: the e-mail disclaimers of an organization (ItemID).
CREATE TABLE [dbo].[ExchangeDisclaimers]
(
	[ExchangeDisclaimerId] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[DisclaimerName] NVARCHAR(300) NOT NULL,
	[DisclaimerText] NVARCHAR(1024) NULL,
	CONSTRAINT [PK_ExchangeDisclaimers] PRIMARY KEY CLUSTERED ([ExchangeDisclaimerId] ASC)
)
GO
-- ExchangeDynamicDistributionGroup: the dynamic distribution groups (by their Exchange identity) of an organization.
CREATE TABLE [dbo].[ExchangeDynamicDistributionGroup]
(
	[DynamicDistributionGroupId] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[IdentityGuid] UNIQUEIDENTIFIER NOT NULL,
	CONSTRAINT [PK_ExchangeDynamicDistributionGroup] PRIMARY KEY CLUSTERED ([DynamicDistributionGroupId] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeDynamicDistributionGroup_ItemID] ON [dbo].[ExchangeDynamicDistributionGroup] ([ItemID])
GO
-- ExchangeMailboxAccountRules: the mailbox rule templates applied to an account, with the identity of the inbox rule
-- made from the template in that mailbox.
CREATE TABLE [dbo].[ExchangeMailboxAccountRules]
(
	[MailboxRuleID] INT NOT NULL,
	[AccountID] INT NOT NULL,
	[RuleIdentity] NVARCHAR(128) NULL,
	CONSTRAINT [PK_ExchangeMailboxAccountRules] PRIMARY KEY CLUSTERED ([MailboxRuleID] ASC, [AccountID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeMailboxAccountRules_AccountID] ON [dbo].[ExchangeMailboxAccountRules] ([AccountID])
GO
-- ExchangeMailboxAutomaticRules: per organization, whether a mailbox rule template is applied to new mailboxes.
CREATE TABLE [dbo].[ExchangeMailboxAutomaticRules]
(
	[MailboxRuleID] INT NOT NULL,
	[ItemID] INT NOT NULL,
	[AddToNewMailboxesAutomatically] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxAutomaticRules_AddToNew] DEFAULT (0),
	CONSTRAINT [PK_ExchangeMailboxAutomaticRules] PRIMARY KEY CLUSTERED ([MailboxRuleID] ASC, [ItemID] ASC)
)
GO
-- ExchangeMailboxPlanRetentionPolicyTags: the retention policy tags (TagID) a mailbox plan (MailboxPlanId) applies.
CREATE TABLE [dbo].[ExchangeMailboxPlanRetentionPolicyTags]
(
	[PlanTagID] INT IDENTITY(1,1) NOT NULL,
	[TagID] INT NOT NULL,
	[MailboxPlanId] INT NOT NULL,
	CONSTRAINT [PK_ExchangeMailboxPlanRetentionPolicyTags] PRIMARY KEY ([PlanTagID])
);
GO
-- ExchangeMailboxPlans: the mailbox plans of an organization (ItemID); MailboxPlanType tells a plan from an archiving
-- plan (Archiving), IsDefault marks the organization's default.
CREATE TABLE [dbo].[ExchangeMailboxPlans]
(
	[MailboxPlanId] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[MailboxPlan] NVARCHAR(300) NOT NULL,
	[MailboxPlanType] INT NULL,
	[IsDefault] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_IsDefault] DEFAULT (0),
	[EnableActiveSync] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_EnableActiveSync] DEFAULT (0),
	[EnableIMAP] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_EnableIMAP] DEFAULT (0),
	[EnableMAPI] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_EnableMAPI] DEFAULT (0),
	[EnableOWA] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_EnableOWA] DEFAULT (0),
	[EnablePOP] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_EnablePOP] DEFAULT (0),
	[IssueWarningPct] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_IssueWarningPct] DEFAULT (0),
	[KeepDeletedItemsDays] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_KeepDeletedItemsDays] DEFAULT (0),
	[MailboxSizeMB] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_MailboxSizeMB] DEFAULT (0),
	[MaxReceiveMessageSizeKB] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_MaxReceiveMessageSizeKB] DEFAULT (0),
	[MaxRecipients] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_MaxRecipients] DEFAULT (0),
	[MaxSendMessageSizeKB] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_MaxSendMessageSizeKB] DEFAULT (0),
	[ProhibitSendPct] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_ProhibitSendPct] DEFAULT (0),
	[ProhibitSendReceivePct] INT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_ProhibitSendReceivePct] DEFAULT (0),
	[HideFromAddressBook] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxPlans_HideFromAddressBook] DEFAULT (0),
	[AllowLitigationHold] BIT NULL,
	[RecoverableItemsSpace] BIGINT NULL,
	[RecoverableItemsWarningPct] BIGINT NULL,
	[LitigationHoldUrl] NVARCHAR(256) NULL,
	[LitigationHoldMsg] NVARCHAR(512) NULL,
	[LitigationHoldDuration] INT NULL,
	[Archiving] BIT NULL,
	[EnableArchiving] BIT NULL,
	[ArchiveSizeMB] INT NULL,
	[ArchiveWarningPct] INT NULL,
	CONSTRAINT [PK_ExchangeMailboxPlans] PRIMARY KEY CLUSTERED ([MailboxPlanId] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeMailboxPlans_ItemID] ON [dbo].[ExchangeMailboxPlans] ([ItemID])
GO
-- ExchangeMailboxRules: mailbox rule templates, global (ItemID NULL) or of an organization; the conditions, exceptions and
-- actions are the Exchange inbox rule's parameters of the same names.
CREATE TABLE [dbo].[ExchangeMailboxRules]
(
	[MailboxRuleID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NULL,
	[MailboxRuleName] NVARCHAR(255) NOT NULL,
	[ValidateOnly] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_ValidateOnly] DEFAULT (0),
	[AddToNewMailboxesAutomatically] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_AddToNewMailboxesAutomatically] DEFAULT (0),
	[AlwaysDeleteOutlookRulesBlob] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_AlwaysDeleteOutlookRulesBlob] DEFAULT (0),
	[ApplyCategory] NVARCHAR(512) NULL,
	[ApplySystemCategory] NVARCHAR(512) NULL,
	[BodyContainsWords] NVARCHAR(512) NULL,
	[Confirm] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_Confirm] DEFAULT (0),
	[CopyToFolder] NVARCHAR(128) NULL,
	[DeleteMessage] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_DeleteMessage] DEFAULT (0),
	[DeleteSystemCategory] NVARCHAR(512) NULL,
	[DomainController] NVARCHAR(64) NULL,
	[ExceptIfBodyContainsWords] NVARCHAR(512) NULL,
	[ExceptIfFlaggedForAction] INT NULL,
	[ExceptIfFrom] NVARCHAR(512) NULL,
	[ExceptIfFromAddressContainsWords] NVARCHAR(512) NULL,
	[ExceptIfFromSubscription] NVARCHAR(128) NULL,
	[ExceptIfHasAttachment] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_ExceptIfHasAttachment] DEFAULT (0),
	[ExceptIfHasClassification] NVARCHAR(512) NULL,
	[ExceptIfHeaderContainsWords] NVARCHAR(512) NULL,
	[ExceptIfMessageTypeMatches] INT NULL,
	[ExceptIfMyNameInCcBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_ExceptIfMyNameInCcBox] DEFAULT (0),
	[ExceptIfMyNameInToBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_ExceptIfMyNameInToBox] DEFAULT (0),
	[ExceptIfMyNameInToOrCcBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_ExceptIfMyNameInToOrCcBox] DEFAULT (0),
	[ExceptIfMyNameNotInToBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_ExceptIfMyNameNotInToBox] DEFAULT (0),
	[ExceptIfReceivedAfterDate] DATETIME NULL,
	[ExceptIfReceivedBeforeDate] DATETIME NULL,
	[ExceptIfRecipientAddressContainsWords] NVARCHAR(512) NULL,
	[ExceptIfSentOnlyToMe] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_ExceptIfSentOnlyToMe] DEFAULT (0),
	[ExceptIfSentTo] NVARCHAR(512) NULL,
	[ExceptIfSubjectContainsWords] NVARCHAR(512) NULL,
	[ExceptIfSubjectOrBodyContainsWords] NVARCHAR(512) NULL,
	[ExceptIfWithImportance] INT NULL,
	[ExceptIfWithinSizeRangeMaximum] INT NULL,
	[ExceptIfWithinSizeRangeMinimum] INT NULL,
	[ExceptIfWithSensitivity] INT NULL,
	[FlaggedForAction] INT NULL,
	[Force] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_Force] DEFAULT (0),
	[ForwardAsAttachmentTo] NVARCHAR(512) NULL,
	[ForwardTo] NVARCHAR(512) NULL,
	[From] NVARCHAR(512) NULL,
	[FromAddressContainsWords] NVARCHAR(512) NULL,
	[FromSubscription] NVARCHAR(128) NULL,
	[HasAttachment] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_HasAttachment] DEFAULT (0),
	[HasClassification] NVARCHAR(512) NULL,
	[HeaderContainsWords] NVARCHAR(512) NULL,
	[MarkAsRead] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_MarkAsRead] DEFAULT (0),
	[MarkImportance] INT NULL,
	[MessageTypeMatches] INT NULL,
	[MoveToFolder] NVARCHAR(128) NULL,
	[MyNameInCcBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_MyNameInCcBox] DEFAULT (0),
	[MyNameInToBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_MyNameInToBox] DEFAULT (0),
	[MyNameInToOrCcBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_MyNameInToOrCcBox] DEFAULT (0),
	[MyNameNotInToBox] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_MyNameNotInToBox] DEFAULT (0),
	[PinMessage] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_PinMessage] DEFAULT (0),
	[ReceivedAfterDate] DATETIME NULL,
	[ReceivedBeforeDate] DATETIME NULL,
	[RecipientAddressContainsWords] NVARCHAR(512) NULL,
	[RedirectTo] NVARCHAR(512) NULL,
	[SendTextMessageNotificationTo] NVARCHAR(512) NULL,
	[SentOnlyToMe] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_SentOnlyToMe] DEFAULT (0),
	[SentTo] NVARCHAR(512) NULL,
	[StopProcessingRules] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_StopProcessingRules] DEFAULT (0),
	[SubjectContainsWords] NVARCHAR(512) NULL,
	[SubjectOrBodyContainsWords] NVARCHAR(512) NULL,
	[WhatIf] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_WhatIf] DEFAULT (0),
	[WithImportance] INT NULL,
	[WithinSizeRangeMaximum] INT NULL,
	[WithinSizeRangeMinimum] INT NULL,
	[WithSensitivity] INT NULL,
	[Comments] NVARCHAR(512) NULL,
	[Enabled] BIT NOT NULL CONSTRAINT [DF_ExchangeMailboxRules_Enabled] DEFAULT (1),
	CONSTRAINT [PK_ExchangeMailboxRules] PRIMARY KEY CLUSTERED ([MailboxRuleID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeMailboxRules_ItemID] ON [dbo].[ExchangeMailboxRules] ([ItemID])
GO
-- Migration 2091 creates this table only when it is missing, and 4032 renames it to ExchangeOnlineMailboxAutomaticRules;
-- 4032's AddOrUpdateExchangeOnlineMailboxAutomatictRule writes AddToNewMailboxesAutomatically.
CREATE TABLE [dbo].[ExchangeOnlineMailboxAutomatictRules](
	[MailboxRuleID] [int] NOT NULL,
	[ItemID] [int] NOT NULL,
	[AddToNewMailboxesAutomatically] [bit] NOT NULL CONSTRAINT [DF_ExchangeOnlineMailboxAutomatictRules_AddToNewMailboxesAutomatically] DEFAULT ((1)),
 CONSTRAINT [PK_ExchangeOnlineMailboxAutomatictRules] PRIMARY KEY CLUSTERED ([MailboxRuleID] ASC, [ItemID] ASC)
)
GO
-- ExchangeOrganizationDomains: the domains (Domains.DomainID) of an organization; IsHost marks its default domain,
-- DomainTypeID the accepted domain type, MosDomainType / MosIsVerified the Microsoft 365 domain type and verification.
CREATE TABLE [dbo].[ExchangeOrganizationDomains]
(
	[ItemID] INT NOT NULL,
	[DomainID] INT NOT NULL,
	[IsHost] BIT NOT NULL CONSTRAINT [DF_ExchangeOrganizationDomains_IsHost] DEFAULT (0),
	[DomainTypeID] INT NOT NULL CONSTRAINT [DF_ExchangeOrganizationDomains_DomainTypeID] DEFAULT (0),
	[MosDomainType] INT NOT NULL CONSTRAINT [DF_ExchangeOrganizationDomains_MosDomainType] DEFAULT (0),
	[MosIsVerified] BIT NOT NULL CONSTRAINT [DF_ExchangeOrganizationDomains_MosIsVerified] DEFAULT (0),
	CONSTRAINT [PK_ExchangeOrganizationDomains] PRIMARY KEY CLUSTERED ([ItemID] ASC, [DomainID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeOrganizationDomains_DomainID] ON [dbo].[ExchangeOrganizationDomains] ([DomainID])
GO
-- ExchangeOrganizationSettings: named settings of an organization (one row per ItemID and SettingsName), Xml stored
-- through dbo.NewBigFieldEncrypt. No key: migration 4847 adds the index on (ItemID, SettingsName).
CREATE TABLE [dbo].[ExchangeOrganizationSettings]
(
	[ItemID] INT NOT NULL,
	[SettingsName] NVARCHAR(100) NOT NULL,
	[Xml] NVARCHAR(MAX) NOT NULL
)
GO
-- ExchangeOrganizations: the organization service items (ItemID) and their default plans.
-- Left to the migrations: IsDefault (5052). SkypeOnlineUserPlanID is dropped by 4285, LyncUserPlanID renamed by 4654.
CREATE TABLE [dbo].[ExchangeOrganizations]
(
	[ItemID] INT NOT NULL,
	[OrganizationID] NVARCHAR(128) NOT NULL,
	[ExchangeMailboxPlanID] INT NULL,
	[LyncUserPlanID] INT NULL,
	[SkypeOnlineUserPlanID] INT NULL,
	[TeamsUserPlanId] INT NULL,
	CONSTRAINT [PK_ExchangeOrganizations] PRIMARY KEY CLUSTERED ([ItemID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ExchangeOrganizations_OrganizationID] ON [dbo].[ExchangeOrganizations] ([OrganizationID])
GO
-- ExchangeRetentionPolicyTags: Exchange retention policy tags of an organization (ItemID; 0 or NULL a global tag of the
-- hosting plans), as ExchangeRetentionPolicyTag maps them.
CREATE TABLE [dbo].[ExchangeRetentionPolicyTags]
(
	[TagID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[TagName] NVARCHAR(255) NULL,
	[TagType] INT NOT NULL,
	[AgeLimitForRetention] INT NOT NULL,
	[RetentionAction] INT NOT NULL,
	CONSTRAINT [PK_ExchangeRetentionPolicyTags] PRIMARY KEY ([TagID])
);
GO
-- Files: uploaded files (users' photos and thumbnails, product images), the content as base64 text.
-- OwnerUserId is added by migration 4961.
CREATE TABLE [dbo].[Files]
(
	[FileId] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(260) NULL,
	[Base64] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_Files] PRIMARY KEY CLUSTERED ([FileId] ASC)
)
GO
-- GdapTickets: the ConnectWise ticket (Id, the ticket's own id) opened for a GDAP admin relationship of an
-- organization (MicrosoftOnlineServicesController; EF's GdapTicketsEntity, the key not generated).
CREATE TABLE [dbo].[GdapTickets]
(
	[Id] INT NOT NULL,
	[AdminRelationshipId] NVARCHAR(255) NULL,
	[OrgItemId] INT NOT NULL,
	[CreatedTime] DATETIMEOFFSET NOT NULL,
	CONSTRAINT [PK_GdapTickets] PRIMARY KEY ([Id])
);
GO
-- GeneralAccessTokens: links sent by e-mail (AccessTokenGuid, TokenType) until ExpirationDate. Migration 3099
-- creates the table, without TwoFactorAuthCode, only when it is missing, and no migration adds that column, which
-- 4377's procedures read and write (dbo.NewFieldEncrypt text) and 4612 renames TokenData: so it stands here with
-- 3099's columns and default. Left to the migrations: RequiresAuthorization (4377; 4612 drops it with UserId and
-- SentToEmail).
CREATE TABLE [dbo].[GeneralAccessTokens]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[AccessTokenGuid] UNIQUEIDENTIFIER NOT NULL,
	[TokenType] INT NOT NULL,
	[SentToEmail] NVARCHAR(512) NULL,
	[ExpirationDate] DATETIME NOT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_GeneralAccessTokens_CreatedDate] DEFAULT (getdate()),
	[TwoFactorAuthCode] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_GeneralAccessTokens] PRIMARY KEY CLUSTERED ([ID])
);
GO
-- DNS record templates of a service, a server or a space (whichever is set).
CREATE TABLE [dbo].[GlobalDnsRecords]
(
    [RecordID] int IDENTITY(1,1) NOT NULL,
    [RecordType] varchar(10) NOT NULL,
    [RecordName] nvarchar(50) NULL,
    [RecordData] nvarchar(500) NULL,
    [MXPriority] int NULL,
    [ServiceID] int NULL,
    [ServerID] int NULL,
    [PackageID] int NULL,
    [IPAddressID] int NULL,
    [SrvPriority] int NULL,
    [SrvWeight] int NULL,
    [SrvPort] int NULL,
    CONSTRAINT [PK_GlobalDnsRecords] PRIMARY KEY CLUSTERED ([RecordID] ASC)
);
GO
-- HostingPlanQuotas: a quota's value in a hosting plan (-1 unlimited, 0 none/disabled, 1 enabled for type 1).
CREATE TABLE [dbo].[HostingPlanQuotas]
(
	[PlanID] INT NOT NULL,
	[QuotaID] INT NOT NULL,
	[QuotaValue] INT NOT NULL,
	CONSTRAINT [PK_HostingPlanQuotas] PRIMARY KEY CLUSTERED ([PlanID] ASC, [QuotaID] ASC)
)
GO
-- HostingPlanResources: the resource groups a hosting plan enables, and whether their disk space and bandwidth count.
CREATE TABLE [dbo].[HostingPlanResources]
(
	[PlanID] INT NOT NULL,
	[GroupID] INT NOT NULL,
	[CalculateDiskSpace] BIT NULL,
	[CalculateBandwidth] BIT NULL,
	CONSTRAINT [PK_HostingPlanResources] PRIMARY KEY CLUSTERED ([PlanID] ASC, [GroupID] ASC)
)
GO
-- HostingPlans: hosting plans and add-ons (IsAddon = 1) that packages are made from. PackageID is the space the plan's
-- resources come from, UserID its owner (NULL for none).
CREATE TABLE [dbo].[HostingPlans]
(
	[PlanID] INT IDENTITY(1,1) NOT NULL,
	[UserID] INT NULL,
	[PackageID] INT NULL,
	[ServerID] INT NULL,
	[PlanName] NVARCHAR(200) NOT NULL,
	[PlanDescription] NVARCHAR(MAX) NULL,
	[Available] BIT NOT NULL CONSTRAINT [DF_HostingPlans_Available] DEFAULT (1),
	[SetupPrice] MONEY NULL,
	[RecurringPrice] MONEY NULL,
	[RecurrenceUnit] INT NULL,
	[RecurrenceLength] INT NULL,
	[IsAddon] BIT NOT NULL CONSTRAINT [DF_HostingPlans_IsAddon] DEFAULT (0),
	[InheritableByReseller] BIT NULL,
	[ParentPlanID] INT NULL,
	CONSTRAINT [PK_HostingPlans] PRIMARY KEY CLUSTERED ([PlanID] ASC)
)
GO
CREATE TABLE [dbo].[IPAddresses]
(
    [AddressID] int IDENTITY(1,1) NOT NULL,
    [ExternalIP] varchar(24) NOT NULL,
    [InternalIP] varchar(24) NULL,
    [ServerID] int NULL,
    [Comments] ntext NULL,
    [SubnetMask] varchar(15) NULL,
    [DefaultGateway] varchar(15) NULL,
    [PoolID] int NULL,
    CONSTRAINT [PK_IPAddresses] PRIMARY KEY CLUSTERED ([AddressID] ASC)
);
GO
CREATE TABLE [dbo].[IntuneSettingsCatalogTemplateSettings](
	[TemplateId] [int] NOT NULL,
	[SettingId] [int] NOT NULL,
 CONSTRAINT [PK_IntuneSettingsCatalogTemplateSettings] PRIMARY KEY CLUSTERED ([TemplateId] ASC, [SettingId] ASC)
)
GO
CREATE TABLE [dbo].[IntuneSettingsCatalogTemplates](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[SettingTemplateId] [int] NOT NULL,
	[Deleted] [bit] NOT NULL CONSTRAINT [DF_IntuneSettingsCatalogTemplates_Deleted] DEFAULT ((0)),
	[Sort] [int] NOT NULL CONSTRAINT [DF_IntuneSettingsCatalogTemplates_Sort] DEFAULT ((0)),
 CONSTRAINT [PK_IntuneSettingsCatalogTemplates] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- LyncUserPlans: the Lync (Skype for Business) user plans of an organization. Migration 4654 renames the table, its
-- columns and constraints to SkypeForBusiness*.
CREATE TABLE [dbo].[LyncUserPlans]
(
	[LyncUserPlanID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[LyncUserPlanName] NVARCHAR(300) NOT NULL,
	[LyncUserPlanType] INT NULL,
	[IM] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_IM] DEFAULT (0),
	[Mobility] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_Mobility] DEFAULT (0),
	[MobilityEnableOutsideVoice] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_MobilityEnableOutsideVoice] DEFAULT (0),
	[Federation] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_Federation] DEFAULT (0),
	[Conferencing] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_Conferencing] DEFAULT (0),
	[EnterpriseVoice] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_EnterpriseVoice] DEFAULT (0),
	[VoicePolicy] INT NOT NULL CONSTRAINT [DF_LyncUserPlans_VoicePolicy] DEFAULT (0),
	[IsDefault] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_IsDefault] DEFAULT (0),
	[RemoteUserAccess] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_RemoteUserAccess] DEFAULT (0),
	[PublicIMConnectivity] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_PublicIMConnectivity] DEFAULT (0),
	[AllowOrganizeMeetingsWithExternalAnonymous] BIT NOT NULL CONSTRAINT [DF_LyncUserPlans_AllowOrganizeMeetings] DEFAULT (0),
	[Telephony] INT NULL,
	[ServerURI] NVARCHAR(300) NULL,
	[ArchivePolicy] NVARCHAR(300) NULL,
	[TelephonyDialPlanPolicy] NVARCHAR(300) NULL,
	[TelephonyVoicePolicy] NVARCHAR(300) NULL,
	CONSTRAINT [PK_LyncUserPlans] PRIMARY KEY CLUSTERED ([LyncUserPlanID] ASC),
	CONSTRAINT [IX_LyncUserPlans] UNIQUE NONCLUSTERED ([LyncUserPlanID] ASC)
)
GO
-- LyncUsers: the accounts enabled for Lync (Skype for Business) with their plan and SIP address. Migration 4654 renames
-- it to SkypeForBusinessUsers.
CREATE TABLE [dbo].[LyncUsers]
(
	[LyncUserID] INT IDENTITY(1,1) NOT NULL,
	[AccountID] INT NOT NULL,
	[LyncUserPlanID] INT NOT NULL,
	[SipAddress] NVARCHAR(300) NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_LyncUsers_CreatedDate] DEFAULT (GETDATE()),
	[ModifiedDate] DATETIME NOT NULL CONSTRAINT [DF_LyncUsers_ModifiedDate] DEFAULT (GETDATE()),
	CONSTRAINT [PK_LyncUsers] PRIMARY KEY CLUSTERED ([LyncUserID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_LyncUsers_AccountID] ON [dbo].[LyncUsers] ([AccountID])
GO
-- MicrosoftProducts: Microsoft license products (Id matches MicrosoftProductsServicePlans.ProductId).
CREATE TABLE [dbo].[MicrosoftProducts]
(
	[Id] NVARCHAR(100) NOT NULL,
	[Name] NVARCHAR(500) NULL,
	[StringId] NVARCHAR(200) NULL,
	[NameCapitalized] NVARCHAR(500) NULL,
	CONSTRAINT [PK_MicrosoftProducts] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[MicrosoftProductsServicePlans]
(
    [MicrosoftProductId] nvarchar(100) NOT NULL,
    [MicrosoftServicePlanId] nvarchar(100) NOT NULL,
    CONSTRAINT [PK_MicrosoftProductsServicePlans] PRIMARY KEY CLUSTERED ([MicrosoftProductId] ASC, [MicrosoftServicePlanId] ASC)
);
GO
CREATE TABLE [dbo].[MicrosoftServicePlan]
(
    [Id] nvarchar(100) NOT NULL,
    [Name] nvarchar(500) NULL,
    [StringId] nvarchar(200) NULL,
    [NameCapitalized] nvarchar(500) NULL,
    CONSTRAINT [PK_MicrosoftServicePlan] PRIMARY KEY CLUSTERED ([Id] ASC)
);
GO
-- Notes: the documentation notes. UseInAIDecisionMaking is left to migration 4704 (it adds the column and re-creates
-- AddNote, UpdateNote and GetNoteById with it).
CREATE TABLE [dbo].[Notes]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[Note] NVARCHAR(MAX) NULL,
	[IsPrivate] BIT NOT NULL CONSTRAINT [DF_Notes_IsPrivate] DEFAULT (0),
	[CreatedDate] DATETIME NOT NULL,
	[UpdatedDate] DATETIME NOT NULL,
	[CreatedBy] INT NOT NULL CONSTRAINT [DF_Notes_CreatedBy] DEFAULT (1),
	[UpdatedBy] INT NOT NULL CONSTRAINT [DF_Notes_UpdatedBy] DEFAULT (1),
	CONSTRAINT [PK_Notes] PRIMARY KEY ([ID])
);
GO
-- NotesLog: what was done to a note, by whom and when (AddNoteLog; EF's NotesLogEntity).
CREATE TABLE [dbo].[NotesLog]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[NoteId] INT NOT NULL,
	[UserId] INT NOT NULL,
	[CreatedDate] DATETIME NOT NULL,
	[Comment] NVARCHAR(MAX) NOT NULL,
	CONSTRAINT [PK_NotesLog] PRIMARY KEY ([Id])
);
GO
-- NotificationGroups: named groups of recipients a user (UserId) defines for device and schedule notifications
-- (migrations 4468 and 4478 create the NotificationGroupSchedules / NotificationGroupDevices links to Id).
CREATE TABLE [dbo].[NotificationGroups]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	[Description] NVARCHAR(MAX) NULL,
	[UserId] INT NOT NULL,
	CONSTRAINT [PK_NotificationGroups] PRIMARY KEY ([Id])
);
GO
CREATE TABLE [dbo].[O365OfferPrice](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[OfferId] [nvarchar](200) NOT NULL,
	[Currency] [nvarchar](10) NOT NULL,
	[ListPrice] [float] NOT NULL CONSTRAINT [DF_O365OfferPrice_ListPrice] DEFAULT ((0)),
	[ErpPrice] [float] NOT NULL CONSTRAINT [DF_O365OfferPrice_ErpPrice] DEFAULT ((0)),
	[RowTimestamp] [rowversion] NOT NULL,
 CONSTRAINT [PK_O365OfferPrice] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_O365OfferPrice_OfferId] ON [dbo].[O365OfferPrice]
(
	[OfferId] ASC
)
GO
CREATE TABLE [dbo].[O365OfferResourceGroups](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[OfferId] [nvarchar](200) NOT NULL,
	[ResourceGroupId] [int] NOT NULL,
 CONSTRAINT [PK_O365OfferResourceGroups] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_O365OfferResourceGroups_OfferId] ON [dbo].[O365OfferResourceGroups]
(
	[OfferId] ASC
)
GO
CREATE TABLE [dbo].[O365Offers](
	[OfferId] [nvarchar](200) NOT NULL,
	[DisplayName] [nvarchar](300) NULL,
	[OfferUrl] [nvarchar](500) NULL,
	[LicenseAgreementType] [int] NOT NULL CONSTRAINT [DF_O365Offers_LicenseAgreementType] DEFAULT ((0)),
	[IsAddon] [bit] NOT NULL CONSTRAINT [DF_O365Offers_IsAddon] DEFAULT ((0)),
	[UnitType] [nvarchar](50) NULL,
	[IsNotAvailableForPurchase] [bit] NOT NULL CONSTRAINT [DF_O365Offers_IsNotAvailableForPurchase] DEFAULT ((0)),
	[RowTimestamp] [rowversion] NOT NULL,
 CONSTRAINT [PK_O365Offers] PRIMARY KEY CLUSTERED ([OfferId] ASC)
)
GO
-- OfferId is the prerequisite (parent) offer, ChildOfferId the add-on that needs it.
CREATE TABLE [dbo].[O365OffersHierarchy](
	[OfferId] [nvarchar](200) NOT NULL,
	[ChildOfferId] [nvarchar](200) NOT NULL,
 CONSTRAINT [PK_O365OffersHierarchy] PRIMARY KEY CLUSTERED ([OfferId] ASC, [ChildOfferId] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_O365OffersHierarchy_ChildOfferId] ON [dbo].[O365OffersHierarchy]
(
	[ChildOfferId] ASC
)
GO
-- O365ResourceGroups: the Microsoft 365 service groups an offer can hold. Exactly ID and Name: migrations 3009, 3348
-- and 4069 insert by position one value; 4595 adds DependOfId and ParentId.
CREATE TABLE [dbo].[O365ResourceGroups](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[Name] [nvarchar](100) NOT NULL,
 CONSTRAINT [PK_O365ResourceGroups] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE TABLE [dbo].[O365UserLicenses](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[AccountID] [int] NOT NULL,
	[ItemID] [int] NOT NULL,
	[OfferId] [nvarchar](200) NULL,
	[SkuId] [uniqueidentifier] NOT NULL,
	[Name] [nvarchar](256) NULL,
	[IsExternal] [bit] NULL,
 CONSTRAINT [PK_O365UserLicenses] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_O365UserLicenses_AccountID] ON [dbo].[O365UserLicenses]
(
	[AccountID] ASC
)
GO

CREATE NONCLUSTERED INDEX [IX_O365UserLicenses_ItemID] ON [dbo].[O365UserLicenses]
(
	[ItemID] ASC
)
GO
-- The Microsoft 365 admin roles of an account: O365UserRole holds the O365UserRoles flags.
CREATE TABLE [dbo].[O365UserRoles](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[ItemID] [int] NOT NULL,
	[AccountID] [int] NOT NULL,
	[O365UserRole] [int] NOT NULL,
 CONSTRAINT [PK_O365UserRoles] PRIMARY KEY CLUSTERED ([ID] ASC),
 CONSTRAINT [IX_O365UserRoles_AccountID] UNIQUE NONCLUSTERED ([AccountID] ASC)
)
GO
-- OCSUsers: organization accounts enabled for OCS (InstanceID the server's id of the user). Dropped with its procedures
-- by migration 3122.
CREATE TABLE [dbo].[OCSUsers]
(
	[OCSUserID] INT IDENTITY(1,1) NOT NULL,
	[AccountID] INT NOT NULL,
	[InstanceID] NVARCHAR(50) NOT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_OCSUsers_CreatedDate] DEFAULT (GETDATE()),
	[ModifiedDate] DATETIME NOT NULL CONSTRAINT [DF_OCSUsers_ModifiedDate] DEFAULT (GETDATE()),
	CONSTRAINT [PK_OCSUsers] PRIMARY KEY CLUSTERED ([OCSUserID] ASC)
)
GO
-- OS: operating system names. update_db_2_0 (migration 2000) renames the Windows Server 2019 Core and Nano
-- editions in it to Windows Server 2019; nothing else reads it.
CREATE TABLE [dbo].[OS]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	CONSTRAINT [PK_OS] PRIMARY KEY ([ID])
);
GO
CREATE TABLE [dbo].[Office365OfferReferences](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[OfferId] [nvarchar](200) NOT NULL,
	[ParentOfferId] [nvarchar](200) NOT NULL,
 CONSTRAINT [PK_Office365OfferReferences] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_Office365OfferReferences_ParentOfferId] ON [dbo].[Office365OfferReferences]
(
	[ParentOfferId] ASC
)
GO
-- OrganizationLocations: the offices of an organization (ItemID). Left to the migrations: ExcludeFromManagerRequirement
-- (2276), AzureObjectId (3096), LocationCode (4253), WebsiteUrl (4305, added without a check).
CREATE TABLE [dbo].[OrganizationLocations]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[LocationName] NVARCHAR(300) NULL,
	[LocationId] NVARCHAR(300) NULL,
	[ManagerAccountId] INT NULL,
	[UpdateAddressOfAllAssociatedLocationUsers] BIT NOT NULL CONSTRAINT [DF_OrganizationLocations_UpdateAddress] DEFAULT (0),
	CONSTRAINT [PK_OrganizationLocations] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_OrganizationLocations_ItemID] ON [dbo].[OrganizationLocations] ([ItemID])
GO
-- PackageAddons: add-on plans bought for a package (StatusID 1 = active). Ticket is added by migration 4278.
CREATE TABLE [dbo].[PackageAddons]
(
	[PackageAddonID] INT IDENTITY(1,1) NOT NULL,
	[PackageID] INT NOT NULL,
	[PlanID] INT NOT NULL,
	[Quantity] INT NOT NULL CONSTRAINT [DF_PackageAddons_Quantity] DEFAULT (1),
	[PurchaseDate] DATETIME NULL,
	[StatusID] INT NOT NULL CONSTRAINT [DF_PackageAddons_StatusID] DEFAULT (1),
	[Comments] NVARCHAR(MAX) NULL,
	[ModifiedByUserId] INT NULL,
	CONSTRAINT [PK_PackageAddons] PRIMARY KEY CLUSTERED ([PackageAddonID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_PackageAddons_PackageID] ON [dbo].[PackageAddons] ([PackageID])
GO
CREATE TABLE [dbo].[PackageIPAddresses]
(
    [PackageAddressID] int IDENTITY(1,1) NOT NULL,
    [PackageID] int NOT NULL,
    [AddressID] int NOT NULL,
    [ItemID] int NULL,
    [IsPrimary] bit NULL,
    [OrgID] int NULL,
    CONSTRAINT [PK_PackageIPAddresses] PRIMARY KEY CLUSTERED ([PackageAddressID] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_PackageIPAddresses_PackageID] ON [dbo].[PackageIPAddresses] ([PackageID]);
GO
CREATE NONCLUSTERED INDEX [IX_PackageIPAddresses_ItemID] ON [dbo].[PackageIPAddresses] ([ItemID]);
GO
-- PackageQuotas: a package's own quota values, used when Packages.OverrideQuotas = 1.
CREATE TABLE [dbo].[PackageQuotas]
(
	[PackageID] INT NOT NULL,
	[QuotaID] INT NOT NULL,
	[QuotaValue] INT NOT NULL,
	CONSTRAINT [PK_PackageQuotas] PRIMARY KEY CLUSTERED ([PackageID] ASC, [QuotaID] ASC)
)
GO
-- PackageResources: a package's own resource groups, used when Packages.OverrideQuotas = 1.
CREATE TABLE [dbo].[PackageResources]
(
	[PackageID] INT NOT NULL,
	[GroupID] INT NOT NULL,
	[CalculateDiskSpace] BIT NULL,
	[CalculateBandwidth] BIT NULL,
	CONSTRAINT [PK_PackageResources] PRIMARY KEY CLUSTERED ([PackageID] ASC, [GroupID] ASC)
)
GO
CREATE TABLE [dbo].[PackageServices]
(
    [PackageID] int NOT NULL,
    [ServiceID] int NOT NULL,
    CONSTRAINT [PK_PackageServices] PRIMARY KEY CLUSTERED ([PackageID] ASC, [ServiceID] ASC)
);
GO
-- PackageSettings: named settings groups of a package (e.g. the name servers it overrides), one row per property.
CREATE TABLE [dbo].[PackageSettings]
(
	[PackageID] INT NOT NULL,
	[SettingsName] NVARCHAR(50) NOT NULL,
	[PropertyName] NVARCHAR(50) NOT NULL,
	[PropertyValue] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_PackageSettings] PRIMARY KEY CLUSTERED ([PackageID] ASC, [SettingsName] ASC, [PropertyName] ASC)
)
GO
-- Packages: hosting spaces. Package 1 is the system's root space (ParentPackageID NULL), owned by the administrator.
CREATE TABLE [dbo].[Packages]
(
	[PackageID] INT IDENTITY(1,1) NOT NULL,
	[ParentPackageID] INT NULL,
	[UserID] INT NOT NULL,
	[PackageName] NVARCHAR(300) NULL,
	[PackageComments] NVARCHAR(MAX) NULL,
	[ServerID] INT NULL,
	[StatusID] INT NOT NULL CONSTRAINT [DF_Packages_StatusID] DEFAULT (1),
	[PlanID] INT NULL,
	[PurchaseDate] DATETIME NULL,
	[OverrideQuotas] BIT NOT NULL CONSTRAINT [DF_Packages_OverrideQuotas] DEFAULT (0),
	[DefaultTopPackage] BIT NOT NULL CONSTRAINT [DF_Packages_DefaultTopPackage] DEFAULT (0),
	[BandwidthUpdated] DATETIME NULL,
	CONSTRAINT [PK_Packages] PRIMARY KEY CLUSTERED ([PackageID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_Packages_UserID] ON [dbo].[Packages] ([UserID])
GO
CREATE NONCLUSTERED INDEX [IX_Packages_ParentPackageID] ON [dbo].[Packages] ([ParentPackageID])
GO
-- PackagesBandwidth: a package's traffic per resource group and day.
CREATE TABLE [dbo].[PackagesBandwidth]
(
	[PackageID] INT NOT NULL,
	[GroupID] INT NOT NULL,
	[LogDate] DATETIME NOT NULL,
	[BytesSent] BIGINT NOT NULL CONSTRAINT [DF_PackagesBandwidth_BytesSent] DEFAULT (0),
	[BytesReceived] BIGINT NOT NULL CONSTRAINT [DF_PackagesBandwidth_BytesReceived] DEFAULT (0),
	CONSTRAINT [PK_PackagesBandwidth] PRIMARY KEY CLUSTERED ([PackageID] ASC, [GroupID] ASC, [LogDate] ASC)
)
GO
-- PackagesDiskspace: the disk space a package's items take, per resource group.
CREATE TABLE [dbo].[PackagesDiskspace]
(
	[PackageID] INT NOT NULL,
	[GroupID] INT NOT NULL,
	[DiskSpace] BIGINT NOT NULL CONSTRAINT [DF_PackagesDiskspace_DiskSpace] DEFAULT (0),
	CONSTRAINT [PK_PackagesDiskspace] PRIMARY KEY CLUSTERED ([PackageID] ASC, [GroupID] ASC)
)
GO
-- PackagesTreeCache: each package with every package above it and itself (ParentPackageID = PackageID for itself).
CREATE TABLE [dbo].[PackagesTreeCache]
(
	[ParentPackageID] INT NOT NULL,
	[PackageID] INT NOT NULL,
	CONSTRAINT [PK_PackagesTreeCache] PRIMARY KEY CLUSTERED ([ParentPackageID] ASC, [PackageID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_PackagesTreeCache_PackageID] ON [dbo].[PackagesTreeCache] ([PackageID])
GO
-- PeerInvitations: the invitation code sent to a new peer (UserId) and its validity. Migration 40 replaces the foreign
-- key on UserId with one that cascades.
CREATE TABLE [dbo].[PeerInvitations]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[InviteCode] NVARCHAR(255) NOT NULL,
	[CreatedCode] DATETIME NOT NULL,
	[ExpiredCode] DATETIME NULL,
	CONSTRAINT [PK_PeerInvitations] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
-- PeerRoleModules: a peer role's access (AccessType, RoleAccessType: 0 denied, 1 view, 2 edit, 22 add, 50 delete) to a
-- portal page or one of its controls.
-- Four columns after Id in this order: migrations insert by position (PeerRoleId, Page, Control, AccessType).
CREATE TABLE [dbo].[PeerRoleModules]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[PeerRoleId] INT NOT NULL,
	[Page] NVARCHAR(255) NOT NULL,
	[Control] NVARCHAR(255) NOT NULL CONSTRAINT [DF_PeerRoleModules_Control] DEFAULT (N''),
	[AccessType] INT NOT NULL CONSTRAINT [DF_PeerRoleModules_AccessType] DEFAULT (0),
	CONSTRAINT [PK_PeerRoleModules] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_PeerRoleModules_PeerRoleId] ON [dbo].[PeerRoleModules] ([PeerRoleId])
GO
-- PeerRoles: roles a user gives his peers (the pages and controls each may use are in PeerRoleModules).
-- SystemRole (1 Admin, 2 Reseller, 3 Customer: the permission sets the panel owns) is the column migration 5028 adds with a
-- check; migration 5028 fills the three system roles.
CREATE TABLE [dbo].[PeerRoles]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[OwnerUserId] INT NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	[Inheritable] BIT NULL,
	[SystemRole] INT NULL,
	CONSTRAINT [PK_PeerRoles] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
-- PeerUserLocations: the organization locations a peer (Users.IsPeer, PeerAllLocations = 0) may see.
CREATE TABLE [dbo].[PeerUserLocations]
(
	[UserId] INT NOT NULL,
	[LocationId] INT NOT NULL,
	CONSTRAINT [PK_PeerUserLocations] PRIMARY KEY CLUSTERED ([UserId] ASC, [LocationId] ASC)
)
GO
CREATE TABLE [dbo].[PrivateIPAddresses]
(
    [PrivateAddressID] int IDENTITY(1,1) NOT NULL,
    [ItemID] int NOT NULL,
    [IPAddress] varchar(15) NOT NULL,
    [IsPrimary] bit NOT NULL CONSTRAINT [DF_PrivateIPAddresses_IsPrimary] DEFAULT (0),
    CONSTRAINT [PK_PrivateIPAddresses] PRIMARY KEY CLUSTERED ([PrivateAddressID] ASC)
);
GO
-- PrivilegedAccessManagementRequest: a request for privileged access to a customer (CustomerId) by a user
-- (AccessUserId), its status and its reason (ReasonForElevation). Migration 3135 creates the table, without
-- ReasonForElevation, only when it is missing, and no migration adds that column, which 3157 ... 5025 read and
-- write: so it stands here with 3135's columns and default. Left to the migrations: IPAddress (3157),
-- ExpirationDate (3170), CurrentAccessStatus (4800).
CREATE TABLE [dbo].[PrivilegedAccessManagementRequest]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[AccessTokenGuid] UNIQUEIDENTIFIER NOT NULL,
	[CustomerId] INT NOT NULL,
	[AccessUserId] INT NOT NULL,
	[TimeToLeave] INT NOT NULL,
	[AccessStatus] INT NOT NULL,
	[Comment] NVARCHAR(MAX) NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_PrivilegedAccessManagementRequest_CreatedDate] DEFAULT (getdate()),
	[UpdatedDate] DATETIME NULL,
	[UpdatedBy] INT NULL,
	[ReasonForElevation] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_PrivilegedAccessManagementRequest] PRIMARY KEY CLUSTERED ([Id])
);
GO
CREATE TABLE [dbo].[Providers]
(
    [ProviderID] int NOT NULL,
    [GroupID] int NOT NULL,
    [ProviderName] nvarchar(100) NULL,
    [DisplayName] nvarchar(200) NOT NULL,
    [ProviderType] nvarchar(400) NULL,
    [EditorControl] nvarchar(100) NULL,
    [DisableAutoDiscovery] bit NULL,
    CONSTRAINT [PK_Providers] PRIMARY KEY CLUSTERED ([ProviderID] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_Providers_GroupID] ON [dbo].[Providers] ([GroupID]);
GO
-- Quotas: the quota definitions of the resource groups (QuotaTypeID 1 = enabled/disabled, 2 = number, 3 = max of
-- number, 4 = number whose add-ons count by their largest value). QuotaName is widened to 120 by migration 2022;
-- DefaultValue is added by migration 4641. DataName and ResourceValue: migration 4705 updates ResourceValue where
-- QuotaId and DataName match.
CREATE TABLE [dbo].[Quotas]
(
	[QuotaID] INT NOT NULL,
	[GroupID] INT NULL,
	[QuotaOrder] INT NULL CONSTRAINT [DF_Quotas_QuotaOrder] DEFAULT (1),
	[QuotaName] NVARCHAR(50) NOT NULL,
	[QuotaDescription] NVARCHAR(200) NULL,
	[QuotaTypeID] INT NOT NULL CONSTRAINT [DF_Quotas_QuotaTypeID] DEFAULT (2),
	[ServiceQuota] BIT NULL CONSTRAINT [DF_Quotas_ServiceQuota] DEFAULT (0),
	[ItemTypeID] INT NULL,
	[HideQuota] BIT NULL,
	[Editor] NVARCHAR(200) NULL,
	[DataName] NVARCHAR(100) NULL,
	[ResourceValue] INT NULL,
	CONSTRAINT [PK_Quotas] PRIMARY KEY CLUSTERED ([QuotaID] ASC)
)
GO
-- RDPSettings: the RDP settings a collection may set (Type: a one-letter value kind), their default and whether the
-- portal hides them.
CREATE TABLE [dbo].[RDPSettings]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	[Code] INT NOT NULL,
	[Type] NVARCHAR(1) NOT NULL,
	[DefaultValue] NVARCHAR(MAX) NULL,
	[Description] NVARCHAR(MAX) NULL,
	[HideSetting] BIT NOT NULL CONSTRAINT [DF_RDPSettings_HideSetting] DEFAULT (0),
	CONSTRAINT [PK_RDPSettings] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- RDSCertificates: the certificate of an RDS service (ServiceId): the certificate file (Content, base64), its password
-- as the bytes the caller passes (Hash), the file name and validity.
CREATE TABLE [dbo].[RDSCertificates]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[ServiceId] INT NOT NULL,
	[Content] NVARCHAR(MAX) NOT NULL,
	[Hash] VARBINARY(MAX) NULL,
	[FileName] NVARCHAR(255) NULL,
	[ValidFrom] DATETIME NULL,
	[ExpiryDate] DATETIME NULL,
	CONSTRAINT [PK_RDSCertificates] PRIMARY KEY ([Id])
);
GO
-- RDSCollectionCustomSettings: a collection's values of RDP settings.
CREATE TABLE [dbo].[RDSCollectionCustomSettings]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[RdpSettingId] INT NOT NULL,
	[RdsCollectionId] INT NOT NULL,
	[Value] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_RDSCollectionCustomSettings] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- RDSCollectionProfileDisks: the user profile disk of a collection: the storage space folder that holds it and its
-- size and include/exclude lists.
CREATE TABLE [dbo].[RDSCollectionProfileDisks]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[RdsCollectionId] INT NOT NULL,
	[StorageFolderId] INT NOT NULL,
	[StorageSpaceId] INT NOT NULL,
	[DiskPath] NVARCHAR(MAX) NOT NULL,
	[MaxUserProfileDiskSizeGB] INT NULL,
	[IncludeFilePath] NVARCHAR(MAX) NULL,
	[IncludeFolderPath] NVARCHAR(MAX) NULL,
	[ExcludeFilePath] NVARCHAR(MAX) NULL,
	[ExcludeFolderPath] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_RDSCollectionProfileDisks] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_RDSCollectionProfileDisks_RdsCollectionId] ON [dbo].[RDSCollectionProfileDisks] ([RdsCollectionId])
GO
-- RDSCollectionSettings: session settings of a collection. DuoSecurity is added by migration 4071.
CREATE TABLE [dbo].[RDSCollectionSettings]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[RdsCollectionID] INT NOT NULL,
	[DisconnectedSessionLimitMin] INT NULL,
	[ActiveSessionLimitMin] INT NULL,
	[IdleSessionLimitMin] INT NULL,
	[BrokenConnectionAction] NVARCHAR(20) NULL,
	[AutomaticReconnectionEnabled] BIT NULL,
	[TemporaryFoldersDeletedOnExit] BIT NULL,
	[TemporaryFoldersPerSession] BIT NULL,
	[ClientDeviceRedirectionOptions] NVARCHAR(250) NULL,
	[ClientPrinterRedirected] BIT NULL,
	[ClientPrinterAsDefault] BIT NULL,
	[RDEasyPrintDriverEnabled] BIT NULL,
	[MaxRedirectedMonitors] INT NULL,
	[SecurityLayer] NVARCHAR(30) NULL,
	[EncryptionLevel] NVARCHAR(30) NULL,
	[AuthenticateUsingNLA] BIT NULL,
	CONSTRAINT [PK_RDSCollectionSettings] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
-- RDSCollectionUsers: the organization accounts of a collection; the New/MarkedForDeletion flags hold changes not yet
-- applied to the collection, the Admin* ones the same for its local administrators.
CREATE TABLE [dbo].[RDSCollectionUsers]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[RDSCollectionId] INT NOT NULL,
	[AccountID] INT NOT NULL,
	[IsLocalAdmin] BIT NULL,
	[NewRecord] BIT NULL,
	[MarkedForDeletion] BIT NULL,
	[AdminNewRecord] BIT NULL,
	[AdminMarkedForDeletion] BIT NULL,
	CONSTRAINT [PK_RDSCollectionUsers] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_RDSCollectionUsers_RDSCollectionId] ON [dbo].[RDSCollectionUsers] ([RDSCollectionId])
GO
-- RDSCollections: remote desktop session collections of an organization (ItemID).
CREATE TABLE [dbo].[RDSCollections]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[ItemID] INT NOT NULL,
	[Name] NVARCHAR(255) NULL,
	[Description] NVARCHAR(255) NULL,
	[DisplayName] NVARCHAR(255) NULL,
	CONSTRAINT [PK_RDSCollections] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
-- RDSMessages: the messages sent to a collection's sessions (MessageText stored through dbo.NewFieldEncrypt).
CREATE TABLE [dbo].[RDSMessages]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[RDSCollectionId] INT NOT NULL,
	[MessageText] NVARCHAR(MAX) NOT NULL,
	[UserName] NVARCHAR(250) NOT NULL,
	[Date] DATETIME NOT NULL CONSTRAINT [DF_RDSMessages_Date] DEFAULT (GETDATE()),
	CONSTRAINT [PK_RDSMessages] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- RDSServerChocoPackages: the Chocolatey packages installed on an RDS server (RdsServerId: RDSServers.ID), with the
-- version installed.
CREATE TABLE [dbo].[RDSServerChocoPackages]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[RdsServerId] INT NOT NULL,
	[PackageId] INT NOT NULL,
	[Version] NVARCHAR(100) NULL,
	[InstalledDate] DATETIME NOT NULL CONSTRAINT [DF_RDSServerChocoPackages_InstalledDate] DEFAULT (GETDATE()),
	CONSTRAINT [PK_RDSServerChocoPackages] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE UNIQUE NONCLUSTERED INDEX [IX_RDSServerChocoPackages_Server_Package] ON [dbo].[RDSServerChocoPackages] ([RdsServerId], [PackageId])
GO
-- RDS server group-policy settings (virtualization-storage; RdsServerId is RDSServers.ID).
CREATE TABLE [dbo].[RDSServerSettings]
(
    [RdsServerId] int NOT NULL,
    [SettingsName] nvarchar(50) NOT NULL,
    [PropertyName] nvarchar(50) NOT NULL,
    [PropertyValue] nvarchar(max) NULL,
    [ApplyUsers] bit NOT NULL CONSTRAINT [DF_RDSServerSettings_ApplyUsers] DEFAULT (0),
    [ApplyAdministrators] bit NOT NULL CONSTRAINT [DF_RDSServerSettings_ApplyAdministrators] DEFAULT (0),
    CONSTRAINT [PK_RDSServerSettings] PRIMARY KEY CLUSTERED ([RdsServerId] ASC, [SettingsName] ASC, [PropertyName] ASC)
);
GO
CREATE TABLE [dbo].[RDSServers]
(
    [ID] int IDENTITY(1,1) NOT NULL,
    [ItemID] int NULL,
    [Name] nvarchar(255) NULL,
    [FqdName] nvarchar(255) NULL,
    [Description] nvarchar(255) NULL,
    [RDSCollectionId] int NULL,
    [ConnectionEnabled] bit NOT NULL CONSTRAINT [DF_RDSServers_ConnectionEnabled] DEFAULT (1),
    [NetBiosName] nvarchar(255) NULL,
    [ServerId] int NULL,
    [AzureServiceId] int NULL,
    CONSTRAINT [PK_RDSServers] PRIMARY KEY CLUSTERED ([ID] ASC)
);
GO
-- RemoteAdUsers: the users of the Active Directory a device (DeviceId) reaches, as its agent reports them; DisplayName,
-- UserPrincipalName (NewFieldEncrypt) and Info (NewBigFieldEncrypt) stored encrypted; MappedAccountId: the
-- organization account the user is mapped to; IsImported: imported as an account.
CREATE TABLE [dbo].[RemoteAdUsers]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[DeviceId] INT NOT NULL,
	[DisplayName] NVARCHAR(MAX) NULL,
	[UserPrincipalName] NVARCHAR(MAX) NULL,
	[Info] NVARCHAR(MAX) NULL,
	[MappedAccountId] INT NULL,
	[IsImported] BIT NOT NULL CONSTRAINT [DF_RemoteAdUsers_IsImported] DEFAULT (0),
	CONSTRAINT [PK_RemoteAdUsers] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_RemoteAdUsers_DeviceId] ON [dbo].[RemoteAdUsers] ([DeviceId])
GO
-- ResourceGroupDnsRecords: the DNS record templates of a resource group (GetDnsRecordsByGroup); they go with their group.
CREATE TABLE [dbo].[ResourceGroupDnsRecords]
(
	[RecordID] INT IDENTITY(1,1) NOT NULL,
	[RecordOrder] INT NOT NULL CONSTRAINT [DF_ResourceGroupDnsRecords_RecordOrder] DEFAULT (1),
	[GroupID] INT NOT NULL,
	[RecordType] NVARCHAR(50) NOT NULL,
	[RecordName] NVARCHAR(50) NOT NULL,
	[RecordData] NVARCHAR(200) NOT NULL,
	[MXPriority] INT NULL,
	CONSTRAINT [PK_ResourceGroupDnsRecords] PRIMARY KEY CLUSTERED ([RecordID] ASC)
)
GO
CREATE TABLE [dbo].[ResourceGroups]
(
    [GroupID] int NOT NULL,
    [GroupName] nvarchar(100) NOT NULL,
    [GroupOrder] int NOT NULL CONSTRAINT [DF_ResourceGroups_GroupOrder] DEFAULT (1),
    [GroupController] nvarchar(1000) NULL,
    [ShowGroup] bit NULL,
    CONSTRAINT [PK_ResourceGroups] PRIMARY KEY CLUSTERED ([GroupID] ASC)
);
GO
-- SSLCertificates: web sites' certificate requests and installed certificates (SiteID the site's ServiceItems.ItemID).
-- CSR, Certificate, Hash, SerialNumber, Pfx and SAN are stored through dbo.NewFieldEncrypt.
CREATE TABLE [dbo].[SSLCertificates]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[UserID] INT NOT NULL,
	[SiteID] INT NOT NULL,
	[FriendlyName] NVARCHAR(255) NULL,
	[Hostname] NVARCHAR(255) NULL,
	[DistinguishedName] NVARCHAR(500) NULL,
	[CSR] NVARCHAR(MAX) NULL,
	[CSRLength] INT NULL,
	[Certificate] NVARCHAR(MAX) NULL,
	[Hash] NVARCHAR(MAX) NULL,
	[Installed] BIT NOT NULL CONSTRAINT [DF_SSLCertificates_Installed] DEFAULT (0),
	[IsRenewal] BIT NOT NULL CONSTRAINT [DF_SSLCertificates_IsRenewal] DEFAULT (0),
	[ValidFrom] DATETIME NULL,
	[ExpiryDate] DATETIME NULL,
	[SerialNumber] NVARCHAR(MAX) NULL,
	[Pfx] NVARCHAR(MAX) NULL,
	[PreviousId] INT NULL,
	[IsLetsEncryptCertificate] BIT NOT NULL CONSTRAINT [DF_SSLCertificates_IsLetsEncryptCertificate] DEFAULT (0),
	[SAN] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_SSLCertificates] PRIMARY KEY ([ID])
);
GO
-- Schedule: the scheduled tasks of the spaces (PackageID): which task (TaskID, ScheduleTasks), when (ScheduleTypeID
-- 'OneTime', 'Daily', 'Weekly', 'Monthly', 'Interval' ..., Interval seconds, FromTime/ToTime window, WeekMonthDay,
-- MonthDay, WeekDays), the last and next run. The times are datetime here: migration 4714 turns them into
-- datetimeoffset. Left to the migrations: SchedulerInstanceId (2023, with its key to SchedulerInstances),
-- ScheduleGrabbedAt (4643).
CREATE TABLE [dbo].[Schedule]
(
	[ScheduleID] INT IDENTITY(1,1) NOT NULL,
	[TaskID] NVARCHAR(100) NOT NULL,
	[PackageID] INT NULL,
	[ScheduleName] NVARCHAR(100) NULL,
	[ScheduleTypeID] NVARCHAR(50) NULL,
	[Interval] INT NULL,
	[FromTime] DATETIME NULL,
	[ToTime] DATETIME NULL,
	[StartTime] DATETIME NULL,
	[LastRun] DATETIME NULL,
	[NextRun] DATETIME NULL,
	[Enabled] BIT NOT NULL CONSTRAINT [DF_Schedule_Enabled] DEFAULT (0),
	[PriorityID] NVARCHAR(50) NULL,
	[HistoriesNumber] INT NULL,
	[MaxExecutionTime] INT NULL,
	[WeekMonthDay] INT NULL,
	[MonthDay] INT NULL,
	[WeekDays] INT NULL,
	[MinimumRecordSeverityForSave] INT NOT NULL CONSTRAINT [DF_Schedule_MinimumRecordSeverityForSave] DEFAULT (0),
	CONSTRAINT [PK_Schedule] PRIMARY KEY ([ScheduleID])
);
GO
CREATE NONCLUSTERED INDEX [IX_Schedule_PackageID] ON [dbo].[Schedule] ([PackageID]);
GO
-- ScheduleHistory: a schedule's runs (AddScheduleHistory, UpdateScheduleHistory): start, finish, status and log.
CREATE TABLE [dbo].[ScheduleHistory]
(
	[ScheduleHistoryID] INT IDENTITY(1,1) NOT NULL,
	[ScheduleID] INT NOT NULL,
	[StartTime] DATETIME NULL,
	[FinishTime] DATETIME NULL,
	[StatusID] NVARCHAR(50) NULL,
	[ExecutionLog] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_ScheduleHistory] PRIMARY KEY ([ScheduleHistoryID])
);
GO
CREATE NONCLUSTERED INDEX [IX_ScheduleHistory_ScheduleID] ON [dbo].[ScheduleHistory] ([ScheduleID]);
GO
-- ScheduleParameters: a schedule's values of its task's parameters (ScheduleTaskParameters.ParameterID). ParameterValue
-- holds serialized task data (migration 4647 makes sure it is nvarchar(max)).
CREATE TABLE [dbo].[ScheduleParameters]
(
	[ScheduleID] INT NOT NULL,
	[ParameterID] NVARCHAR(100) NOT NULL,
	[ParameterValue] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_ScheduleParameters] PRIMARY KEY ([ScheduleID], [ParameterID])
);
GO
-- ScheduleTaskParameters: the parameters of a task type (DataTypeID 'String', 'Int', 'Boolean', 'List', 'DateTime' ...),
-- their default values and display order.
CREATE TABLE [dbo].[ScheduleTaskParameters]
(
	[TaskID] NVARCHAR(100) NOT NULL,
	[ParameterID] NVARCHAR(100) NOT NULL,
	[DataTypeID] NVARCHAR(50) NOT NULL,
	[DefaultValue] NVARCHAR(MAX) NULL,
	[ParameterOrder] INT NOT NULL CONSTRAINT [DF_ScheduleTaskParameters_ParameterOrder] DEFAULT (0),
	CONSTRAINT [PK_ScheduleTaskParameters] PRIMARY KEY ([TaskID], [ParameterID])
);
GO
-- ScheduleTaskViewConfiguration: the control the portal shows for a task's parameters (Environment 'ASP.NET',
-- Description the control's path).
CREATE TABLE [dbo].[ScheduleTaskViewConfiguration]
(
	[TaskID] NVARCHAR(100) NOT NULL,
	[ConfigurationID] NVARCHAR(100) NOT NULL,
	[Environment] NVARCHAR(100) NOT NULL,
	[Description] NVARCHAR(1000) NULL,
	CONSTRAINT [PK_ScheduleTaskViewConfiguration] PRIMARY KEY ([TaskID], [ConfigurationID])
);
GO
-- ScheduleTasks: the task types a schedule can run (TaskType: the task class, "Type, Assembly") and the role that may
-- schedule them (RoleID: 1 administrator, 2 reseller, 3 user; 0 none). Exactly these three columns: migrations 2091 ...
-- 4338 insert rows by position. MaxNumberOfSimultaneousTasks is added by migration 4491 (the rows of 4580 on have it).
CREATE TABLE [dbo].[ScheduleTasks]
(
	[TaskID] NVARCHAR(100) NOT NULL,
	[TaskType] NVARCHAR(500) NOT NULL,
	[RoleID] INT NOT NULL,
	CONSTRAINT [PK_ScheduleTasks] PRIMARY KEY ([TaskID])
);
GO
-- ScreenConnectHelpers: the remote-support helper instances a user registered (InstanceId, its API secret), with the
-- two-factor code (stored through CYNEDEXEncryptString) and the access token they get. Migration 3093 replaces
-- DeviceId (the creating device) by CreationDeviceId.
CREATE TABLE [dbo].[ScreenConnectHelpers]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[InstanceId] UNIQUEIDENTIFIER NOT NULL,
	[ApiSecret] NVARCHAR(MAX) NULL,
	[CreationClientIp] NVARCHAR(50) NULL,
	[CreationDate] DATETIME NOT NULL,
	[CreationSessionId] UNIQUEIDENTIFIER NULL,
	[DeviceId] INT NULL,
	[ExpirationDate] DATETIME NOT NULL,
	[TwoFactorCode] NVARCHAR(MAX) NULL,
	[TwoFactorCodeExpirationDate] DATETIME NULL,
	[TwoFactorCodeAttemptsCount] INT NOT NULL CONSTRAINT [DF_ScreenConnectHelpers_TwoFactorCodeAttemptsCount] DEFAULT (0),
	[AccessToken] NVARCHAR(MAX) NULL,
	[AccessTokenExpirationDate] DATETIME NULL,
	CONSTRAINT [PK_ScreenConnectHelpers] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_ScreenConnectHelpers_User_Instance] ON [dbo].[ScreenConnectHelpers] ([UserId], [InstanceId])
GO
-- The e-mail security route (EmailSecurityRoute.ID) a domain's mail goes through.
CREATE TABLE [dbo].[SenderBasedRoutingDomains]
(
    [ID] int IDENTITY(1,1) NOT NULL,
    [DomainId] int NOT NULL,
    [RouteId] int NOT NULL,
    CONSTRAINT [PK_SenderBasedRoutingDomains] PRIMARY KEY CLUSTERED ([ID] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_SenderBasedRoutingDomains_DomainId] ON [dbo].[SenderBasedRoutingDomains] ([DomainId]);
GO
CREATE TABLE [dbo].[Servers]
(
    [ServerID] int IDENTITY(1,1) NOT NULL,
    [ServerName] nvarchar(100) NOT NULL,
    [ServerUrl] nvarchar(100) NULL,
    [Password] nvarchar(max) NULL,
    [Comments] ntext NULL,
    [VirtualServer] bit NOT NULL CONSTRAINT [DF_Servers_VirtualServer] DEFAULT (0),
    [InstantDomainAlias] nvarchar(200) NULL,
    [PrimaryGroupID] int NULL,
    [ADRootDomain] nvarchar(200) NULL,
    [ADUsername] nvarchar(100) NULL,
    [ADPassword] nvarchar(max) NULL,
    [ADAuthenticationType] varchar(50) NULL,
    [ADEnabled] bit NULL CONSTRAINT [DF_Servers_ADEnabled] DEFAULT (0),
    CONSTRAINT [PK_Servers] PRIMARY KEY CLUSTERED ([ServerID] ASC)
);
GO
CREATE TABLE [dbo].[ServiceDefaultProperties]
(
    [ProviderID] int NOT NULL,
    [PropertyName] nvarchar(50) NOT NULL,
    [PropertyValue] nvarchar(1000) NULL,
    CONSTRAINT [PK_ServiceDefaultProperties] PRIMARY KEY CLUSTERED ([ProviderID] ASC, [PropertyName] ASC)
);
GO
CREATE TABLE [dbo].[ServiceItemProperties]
(
    [ItemID] int NOT NULL,
    [PropertyName] nvarchar(50) NOT NULL,
    [PropertyValue] nvarchar(max) NULL,
    CONSTRAINT [PK_ServiceItemProperties] PRIMARY KEY CLUSTERED ([ItemID] ASC, [PropertyName] ASC)
);
GO
CREATE TABLE [dbo].[ServiceItemTypes]
(
    [ItemTypeID] int NOT NULL,
    [GroupID] int NULL,
    [DisplayName] nvarchar(50) NULL,
    [TypeName] nvarchar(200) NULL,
    [TypeOrder] int NOT NULL CONSTRAINT [DF_ServiceItemTypes_TypeOrder] DEFAULT (1),
    [CalculateDiskSpace] bit NULL,
    [CalculateBandwidth] bit NULL,
    [Suspendable] bit NULL,
    [Disposable] bit NULL,
    [Searchable] bit NULL,
    [Importable] bit NOT NULL CONSTRAINT [DF_ServiceItemTypes_Importable] DEFAULT (1),
    [Backupable] bit NOT NULL CONSTRAINT [DF_ServiceItemTypes_Backupable] DEFAULT (1),
    CONSTRAINT [PK_ServiceItemTypes] PRIMARY KEY CLUSTERED ([ItemTypeID] ASC)
);
GO
CREATE TABLE [dbo].[ServiceItems]
(
    [ItemID] int IDENTITY(1,1) NOT NULL,
    [PackageID] int NULL,
    [ItemTypeID] int NULL,
    [ServiceID] int NULL,
    [ItemName] nvarchar(500) NULL,
    [CreatedDate] datetime NULL,
    CONSTRAINT [PK_ServiceItems] PRIMARY KEY CLUSTERED ([ItemID] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_ServiceItems_PackageID] ON [dbo].[ServiceItems] ([PackageID]);
GO
CREATE NONCLUSTERED INDEX [IX_ServiceItems_ServiceID] ON [dbo].[ServiceItems] ([ServiceID]);
GO
CREATE NONCLUSTERED INDEX [IX_ServiceItems_ItemTypeID] ON [dbo].[ServiceItems] ([ItemTypeID]);
GO
CREATE TABLE [dbo].[ServiceProperties]
(
    [ServiceID] int NOT NULL,
    [PropertyName] nvarchar(50) NOT NULL,
    [PropertyValue] nvarchar(max) NULL,
    CONSTRAINT [PK_ServiceProperties] PRIMARY KEY CLUSTERED ([ServiceID] ASC, [PropertyName] ASC)
);
GO
CREATE TABLE [dbo].[Services]
(
    [ServiceID] int IDENTITY(1,1) NOT NULL,
    [ServerID] int NOT NULL,
    [ProviderID] int NOT NULL,
    [ServiceName] nvarchar(100) NOT NULL,
    [Comments] ntext NULL,
    [ServiceQuotaValue] int NULL,
    [ClusterID] int NULL,
    CONSTRAINT [PK_Services] PRIMARY KEY CLUSTERED ([ServiceID] ASC)
);
GO
CREATE NONCLUSTERED INDEX [IX_Services_ServerID] ON [dbo].[Services] ([ServerID]);
GO
CREATE NONCLUSTERED INDEX [IX_Services_ProviderID] ON [dbo].[Services] ([ProviderID]);
GO
-- SkillsetDefinitions: the skills a reseller (UserID) defines, with a description for each level (EF's
-- SkillsetDefinitionsEntity). Migration 4442's SkillCertifications refers to SkillsetDefinitionId.
CREATE TABLE [dbo].[SkillsetDefinitions]
(
	[SkillsetDefinitionId] INT IDENTITY(1,1) NOT NULL,
	[UserID] INT NOT NULL,
	[Name] NVARCHAR(100) NOT NULL,
	[Description] NVARCHAR(1000) NULL,
	[BeginnerDescription] NVARCHAR(1000) NULL,
	[IntermediateDescription] NVARCHAR(1000) NULL,
	[AdvancedDescription] NVARCHAR(1000) NULL,
	[ExpertDescription] NVARCHAR(1000) NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_SkillsetDefinitions_CreatedDate] DEFAULT (GETUTCDATE()),
	[LastModifiedDate] DATETIME NOT NULL CONSTRAINT [DF_SkillsetDefinitions_LastModifiedDate] DEFAULT (GETUTCDATE()),
	CONSTRAINT [PK_SkillsetDefinitions] PRIMARY KEY ([SkillsetDefinitionId])
);
GO
-- Migration 4285 drops this table (unguarded), before SkypeOnlineUsers: no foreign key may point at it.
CREATE TABLE [dbo].[SkypeOnlineUserPlans](
	[SkypeOnlineUserPlanId] [int] IDENTITY(1,1) NOT NULL,
	[ItemID] [int] NOT NULL,
	[PlanName] [nvarchar](300) NOT NULL,
	[PlanType] [int] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_PlanType] DEFAULT ((0)),
	[IsDefault] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_IsDefault] DEFAULT ((0)),
	[IM] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_IM] DEFAULT ((0)),
	[EnterpriseVoiceEnabled] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_EnterpriseVoiceEnabled] DEFAULT ((0)),
	[TelephonyVoicePolicy] [nvarchar](300) NULL,
	[TelephonyDialPlanPolicy] [nvarchar](300) NULL,
	[EnableOutsideVoice] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_EnableOutsideVoice] DEFAULT ((0)),
	[EnableMobility] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_EnableMobility] DEFAULT ((0)),
	[AllowIPVideo] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_AllowIPVideo] DEFAULT ((0)),
	[EnableFederationAccess] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_EnableFederationAccess] DEFAULT ((0)),
	[EnableOutsideAccess] [bit] NOT NULL CONSTRAINT [DF_SkypeOnlineUserPlans_EnableOutsideAccess] DEFAULT ((0)),
 CONSTRAINT [PK_SkypeOnlineUserPlans] PRIMARY KEY CLUSTERED ([SkypeOnlineUserPlanId] ASC)
)
GO
-- Migration 4285 drops this table (unguarded) after SkypeOnlineUserPlans.
CREATE TABLE [dbo].[SkypeOnlineUsers](
	[SkypeOnlineUserID] [int] IDENTITY(1,1) NOT NULL,
	[AccountID] [int] NOT NULL,
	[SkypeOnlineUserPlanId] [int] NOT NULL,
	[CreatedDate] [datetime] NOT NULL CONSTRAINT [DF_SkypeOnlineUsers_CreatedDate] DEFAULT (getdate()),
	[ModifiedDate] [datetime] NOT NULL CONSTRAINT [DF_SkypeOnlineUsers_ModifiedDate] DEFAULT (getdate()),
 CONSTRAINT [PK_SkypeOnlineUsers] PRIMARY KEY CLUSTERED ([SkypeOnlineUserID] ASC),
 CONSTRAINT [IX_SkypeOnlineUsers_AccountID] UNIQUE NONCLUSTERED ([AccountID] ASC)
)
GO
-- SocIncidentInvestigation: the investigation text written for a security incident ticket of an item.
CREATE TABLE [dbo].[SocIncidentInvestigation]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[ItemId] INT NOT NULL,
	[CwTicketId] INT NOT NULL,
	[Investigation] NVARCHAR(MAX) NULL,
	[WrittenBy] NVARCHAR(255) NULL,
	[CreatedDateUtc] DATETIME NOT NULL CONSTRAINT [DF_SocIncidentInvestigation_CreatedDateUtc] DEFAULT (GETUTCDATE()),
	[UpdatedDateUtc] DATETIME NOT NULL CONSTRAINT [DF_SocIncidentInvestigation_UpdatedDateUtc] DEFAULT (GETUTCDATE()),
	CONSTRAINT [PK_SocIncidentInvestigation] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- States: the states or regions of a country.
CREATE TABLE [dbo].[States]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[CountryId] INT NOT NULL,
	[Name] NVARCHAR(200) NOT NULL,
	[Code] NVARCHAR(10) NULL,
	CONSTRAINT [PK_States] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_States_CountryId] ON [dbo].[States] ([CountryId])
GO
-- StorageSpaceFolders: the folders of the organizations on the storage spaces (FolderType: shared/enterprise,
-- personal, ...; AccountID for a personal folder). Path and UncPath are stored encrypted (NewFieldEncrypt /
-- CYNEDEXEncryptString). UpdatedAt is added by migration 4509.
CREATE TABLE [dbo].[StorageSpaceFolders]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(300) NOT NULL,
	[StorageSpaceId] INT NOT NULL,
	[Path] NVARCHAR(MAX) NULL,
	[UncPath] NVARCHAR(MAX) NULL,
	[IsShared] BIT NOT NULL CONSTRAINT [DF_StorageSpaceFolders_IsShared] DEFAULT (0),
	[FsrmQuotaType] INT NOT NULL CONSTRAINT [DF_StorageSpaceFolders_FsrmQuotaType] DEFAULT (0),
	[FsrmQuotaSizeBytes] BIGINT NOT NULL CONSTRAINT [DF_StorageSpaceFolders_FsrmQuotaSizeBytes] DEFAULT (0),
	[AdministratorEmail] NVARCHAR(255) NULL,
	[LimitPercent] INT NULL,
	[Domain] NVARCHAR(255) NULL,
	[ItemID] INT NULL,
	[AccountID] INT NULL,
	[FolderType] INT NOT NULL CONSTRAINT [DF_StorageSpaceFolders_FolderType] DEFAULT (0),
	CONSTRAINT [PK_StorageSpaceFolders] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_StorageSpaceFolders_StorageSpaceId] ON [dbo].[StorageSpaceFolders] ([StorageSpaceId])
GO
CREATE NONCLUSTERED INDEX [IX_StorageSpaceFolders_ItemID] ON [dbo].[StorageSpaceFolders] ([ItemID])
GO
CREATE NONCLUSTERED INDEX [IX_StorageSpaceFolders_AccountID] ON [dbo].[StorageSpaceFolders] ([AccountID])
GO
-- StorageSpaceLevelResourceGroups: the resource groups whose folders a storage space level serves.
CREATE TABLE [dbo].[StorageSpaceLevelResourceGroups]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[LevelId] INT NOT NULL,
	[GroupId] INT NOT NULL,
	CONSTRAINT [PK_StorageSpaceLevelResourceGroups] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_StorageSpaceLevelResourceGroups_LevelId] ON [dbo].[StorageSpaceLevelResourceGroups] ([LevelId])
GO
-- StorageSpaceLevels: the levels (tiers) the storage spaces are grouped in. IsCSV is added by migration 2102 and dropped
-- by 2159.
CREATE TABLE [dbo].[StorageSpaceLevels]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(300) NOT NULL,
	[Description] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_StorageSpaceLevels] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
-- StorageSpaces: the file server shares (path on a storage service) that hold the organizations' folders. Path and
-- UncPath are stored through NewFieldEncrypt. VolumeId is added by migration 2075, IsTurnedOff by 3287; 2149 drops
-- ServerId (with FK_StorageSpaces_ServerId).
CREATE TABLE [dbo].[StorageSpaces]
(
	[ID] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(300) NOT NULL,
	[ServiceId] INT NOT NULL,
	[ServerId] INT NULL,
	[LevelId] INT NOT NULL,
	[Path] NVARCHAR(MAX) NOT NULL,
	[FsrmQuotaType] INT NOT NULL CONSTRAINT [DF_StorageSpaces_FsrmQuotaType] DEFAULT (0),
	[FsrmQuotaSizeBytes] BIGINT NOT NULL CONSTRAINT [DF_StorageSpaces_FsrmQuotaSizeBytes] DEFAULT (0),
	[IsShared] BIT NOT NULL CONSTRAINT [DF_StorageSpaces_IsShared] DEFAULT (0),
	[UncPath] NVARCHAR(MAX) NULL,
	[IsDisabled] BIT NOT NULL CONSTRAINT [DF_StorageSpaces_IsDisabled] DEFAULT (0),
	CONSTRAINT [PK_StorageSpaces] PRIMARY KEY CLUSTERED ([ID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_StorageSpaces_LevelId] ON [dbo].[StorageSpaces] ([LevelId])
GO
-- EnforceLicenseAssignment as migration 4558 adds it (guarded): GetSupportServiceLevel(s), which no migration alters, return it.
CREATE TABLE [dbo].[SupportServiceLevels]
(
    [LevelID] int IDENTITY(1,1) NOT NULL,
    [LevelName] nvarchar(100) NOT NULL,
    [LevelDescription] nvarchar(1000) NULL,
    [Color] nvarchar(6) NOT NULL CONSTRAINT [DF_SupportServiceLevels_Color] DEFAULT (N'FFFFFF'),
    [ConnectWiseContactTypeName] nvarchar(255) NULL,
    [ConnectWiseContactsSyncDisabled] bit NOT NULL CONSTRAINT [DF_SupportServiceLevels_ConnectWiseContactsSyncDisabled] DEFAULT (0),
    [EnforceLicenseAssignment] bit NOT NULL CONSTRAINT [DF_SupportServiceLevels_EnforceLicenseAssignment] DEFAULT (0),
    CONSTRAINT [PK_SupportServiceLevels] PRIMARY KEY CLUSTERED ([LevelID] ASC)
);
GO
-- Four columns in this order: migrations insert into it by position (VALUES(SettingsName, PropertyName, PropertyValue, PropertyValueInt)).
CREATE TABLE [dbo].[SystemSettings]
(
    [SettingsName] nvarchar(50) NOT NULL,
    [PropertyName] nvarchar(50) NOT NULL,
    [PropertyValue] nvarchar(max) NULL,
    [PropertyValueInt] int NULL,
    CONSTRAINT [PK_SystemSettings] PRIMARY KEY CLUSTERED ([SettingsName] ASC, [PropertyName] ASC)
);
GO
-- TaggedItems: the tags of a documentation item (LinkedItemType, LinkedItemId): a tag names a customer, organization,
-- device ... (TagType, TagTypeId) with its display name (TagTypeName; 4223 widens it to nvarchar(max)).
CREATE TABLE [dbo].[TaggedItems]
(
	[ID] BIGINT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[TagType] INT NOT NULL,
	[TagTypeId] INT NOT NULL,
	[LinkedItemType] INT NOT NULL,
	[LinkedItemId] INT NOT NULL,
	[CreatedDate] DATETIME NOT NULL,
	[TagTypeName] NVARCHAR(255) NULL,
	CONSTRAINT [PK_TaggedItems] PRIMARY KEY ([ID])
);
GO
CREATE NONCLUSTERED INDEX [IX_TaggedItems_LinkedItem] ON [dbo].[TaggedItems] ([LinkedItemType], [LinkedItemId]);
GO
CREATE TABLE [dbo].[TeamsCallParkPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsCallParkPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsCallParkPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[AllowCallPark] [bit] NOT NULL,
 CONSTRAINT [PK_TeamsCallParkPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsCallerIdPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsCallerIdPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsCallerIdPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[BlockIncomingPstnCallerID] [bit] NOT NULL,
	[EnableUserOverride] [bit] NOT NULL,
	[CallingIDSubstitute] [int] NOT NULL,
	[ServiceNumber] [nvarchar](50) NULL,
 CONSTRAINT [PK_TeamsCallerIdPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsCallingPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsCallingPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsCallingPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[AllowPrivateCalling] [bit] NOT NULL,
	[AllowCallForwardingToUser] [bit] NOT NULL,
	[AllowCallForwardingToPhone] [bit] NOT NULL,
	[AllowVoicemail] [nvarchar](50) NULL,
	[AllowCallGroups] [bit] NOT NULL,
	[AllowDelegation] [bit] NOT NULL,
	[PreventTollBypass] [bit] NOT NULL,
	[BusyOnBusyEnabledType] [nvarchar](50) NULL,
	[AllowWebPSTNCalling] [bit] NOT NULL,
 CONSTRAINT [PK_TeamsCallingPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsChannelsPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsChannelsPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsChannelsPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[AllowPrivateChannelCreation] [bit] NOT NULL,
 CONSTRAINT [PK_TeamsChannelsPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsMeetingBroadcastPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsMeetingBroadcastPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsMeetingBroadcastPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[AllowBroadcastScheduling] [bit] NOT NULL,
	[AllowBroadcastTranscription] [bit] NOT NULL,
	[BroadcastAttendeeVisibilityMode] [nvarchar](50) NULL,
	[BroadcastRecordingMode] [nvarchar](50) NULL,
 CONSTRAINT [PK_TeamsMeetingBroadcastPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsMeetingPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsMeetingPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsMeetingPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[AllowMeetNow] [bit] NOT NULL,
	[AllowOutlookAddIn] [bit] NOT NULL,
	[AllowChannelMeetingScheduling] [bit] NOT NULL,
	[AllowPrivateMeetingScheduling] [bit] NOT NULL,
	[AllowTranscription] [bit] NOT NULL,
	[AllowCloudRecording] [bit] NOT NULL,
	[IPAudioMode] [nvarchar](50) NULL,
	[IPVideoMode] [nvarchar](50) NULL,
	[AllowIPVideo] [bit] NOT NULL,
	[AllowNDIStreaming] [bit] NOT NULL,
	[MediaBitRateKb] [int] NOT NULL,
	[ScreenSharingMode] [nvarchar](50) NULL,
	[AllowParticipantGiveRequestControl] [bit] NOT NULL,
	[AllowExternalParticipantGiveRequestControl] [bit] NOT NULL,
	[AllowPowerPointSharing] [bit] NOT NULL,
	[AllowWhiteboard] [bit] NOT NULL,
	[AllowSharedNotes] [bit] NOT NULL,
	[AllowAnonymousUsersToStartMeeting] [bit] NOT NULL,
	[DesignatedPresenterRoleMode] [nvarchar](50) NULL,
	[AutoAdmittedUsers] [nvarchar](50) NULL,
	[AllowPSTNUsersToBypassLobby] [bit] NOT NULL,
	[AllowPrivateMeetNow] [bit] NOT NULL,
	[LiveCaptionsEnabledType] [nvarchar](50) NULL,
	[MeetingChatEnabledType] [nvarchar](50) NULL,
 CONSTRAINT [PK_TeamsMeetingPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsMessagingPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsMessagingPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsMessagingPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[AllowUrlPreviews] [bit] NOT NULL,
	[AllowOwnerDeleteMessage] [bit] NOT NULL,
	[AllowUserEditMessage] [bit] NOT NULL,
	[AllowUserDeleteMessage] [bit] NOT NULL,
	[AllowUserChat] [bit] NOT NULL,
	[AllowGiphy] [bit] NOT NULL,
	[GiphyRatingType] [nvarchar](50) NULL,
	[AllowMemes] [bit] NOT NULL,
	[AllowStickers] [bit] NOT NULL,
	[AllowUserTranslation] [bit] NOT NULL,
	[AllowImmersiveReader] [bit] NOT NULL,
	[AllowRemoveUser] [bit] NOT NULL,
	[AllowPriorityMessages] [bit] NOT NULL,
	[AllowSmartReply] [bit] NOT NULL,
	[ReadReceiptsEnabledType] [nvarchar](50) NULL,
	[AudioMessageEnabledType] [int] NOT NULL,
	[ChannelsInChatListEnabledType] [int] NOT NULL,
 CONSTRAINT [PK_TeamsMessagingPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsUpdateManagementPolicies](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[UseDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsUpdateManagementPolicies_UseDefault] DEFAULT ((1)),
	[Name] [nvarchar](256) NULL,
	[OriginName] [nvarchar](256) NULL,
	[CanBeDefinedOnlyInsideOrg] [bit] NOT NULL CONSTRAINT [DF_TeamsUpdateManagementPolicies_CanBeDefinedOnlyInsideOrg] DEFAULT ((0)),
	[AllowPreview] [bit] NOT NULL,
 CONSTRAINT [PK_TeamsUpdateManagementPolicies] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsUserPlans](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[ItemId] [int] NOT NULL,
	[CustomerId] [int] NOT NULL,
	[PlanName] [nvarchar](300) NOT NULL,
	[PlanType] [int] NOT NULL CONSTRAINT [DF_TeamsUserPlans_PlanType] DEFAULT ((0)),
	[IsDefault] [bit] NOT NULL CONSTRAINT [DF_TeamsUserPlans_IsDefault] DEFAULT ((0)),
 CONSTRAINT [PK_TeamsUserPlans] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE TABLE [dbo].[TeamsUsers](
	[Id] [int] IDENTITY(1,1) NOT NULL,
	[AccountId] [int] NOT NULL,
	[TeamsUserPlanId] [int] NOT NULL,
	[CreatedDate] [datetime] NOT NULL CONSTRAINT [DF_TeamsUsers_CreatedDate] DEFAULT (getdate()),
	[ModifiedDate] [datetime] NOT NULL CONSTRAINT [DF_TeamsUsers_ModifiedDate] DEFAULT (getdate()),
	[SipAddress] [nvarchar](256) NULL,
	[UserPrincipalName] [nvarchar](256) NULL,
	[DisplayName] [nvarchar](256) NULL,
	[LineUri] [nvarchar](256) NULL,
	[ObjectId] [uniqueidentifier] NOT NULL,
	[Identity] [nvarchar](256) NULL,
	[CallingLineIdentity] [nvarchar](256) NULL,
	[TeamsCallingPolicy] [nvarchar](256) NULL,
	[TeamsCallParkPolicy] [nvarchar](256) NULL,
	[TeamsChannelsPolicy] [nvarchar](256) NULL,
	[TeamsMeetingBroadcastPolicy] [nvarchar](256) NULL,
	[TeamsMeetingPolicy] [nvarchar](256) NULL,
	[TeamsMessagingPolicy] [nvarchar](256) NULL,
	[TeamsUpdateManagementPolicy] [nvarchar](256) NULL,
	[TeamsEmergencyCallingPolicy] [nvarchar](256) NULL,
	[TenantDialPlan] [nvarchar](256) NULL,
	[OnlineVoiceRoutingPolicy] [nvarchar](256) NULL,
	[TeamsEmergencyCallRoutingPolicy] [nvarchar](256) NULL,
 CONSTRAINT [PK_TeamsUsers] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO

CREATE NONCLUSTERED INDEX [IX_TeamsUsers_AccountId] ON [dbo].[TeamsUsers]
(
	[AccountId] ASC
)
GO
-- UserJwtRefreshTokens: refresh tokens issued to a user's sign-ins (hash and salt only).
CREATE TABLE [dbo].[UserJwtRefreshTokens]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[TokenHash] NVARCHAR(500) NOT NULL,
	[TokenSalt] NVARCHAR(200) NOT NULL,
	[DeviceInfo] NVARCHAR(1000) NULL,
	[IpAddress] NVARCHAR(100) NULL,
	[CreatedAt] DATETIME NOT NULL CONSTRAINT [DF_UserJwtRefreshTokens_CreatedAt] DEFAULT (GETUTCDATE()),
	[ExpiresAt] DATETIME NOT NULL,
	[IsRevoked] BIT NOT NULL CONSTRAINT [DF_UserJwtRefreshTokens_IsRevoked] DEFAULT (0),
	[RevokedAt] DATETIME NULL,
	CONSTRAINT [PK_UserJwtRefreshTokens] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_UserJwtRefreshTokens_UserId] ON [dbo].[UserJwtRefreshTokens] ([UserId])
GO
-- UserPasswords: an account's earlier passwords (hash and salt), which a password policy with history forbids reusing.
CREATE TABLE [dbo].[UserPasswords]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[UserId] INT NOT NULL,
	[PasswordDate] DATETIME NOT NULL CONSTRAINT [DF_UserPasswords_PasswordDate] DEFAULT (GETDATE()),
	[Password] NVARCHAR(MAX) NOT NULL,
	[Salt] NVARCHAR(100) NULL,
	CONSTRAINT [PK_UserPasswords] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_UserPasswords_UserId] ON [dbo].[UserPasswords] ([UserId])
GO
-- UserSettings: named settings groups of a user (letters, policies, ...), one row per property; a user without a
-- group inherits its owner's. No key here: migration 4263 widens SettingsName to 60 and adds PK_UserSettings.
CREATE TABLE [dbo].[UserSettings]
(
	[UserID] INT NOT NULL,
	[SettingsName] NVARCHAR(50) NOT NULL,
	[PropertyName] NVARCHAR(50) NOT NULL,
	[PropertyValue] NVARCHAR(MAX) NULL
)
GO
-- UserSkillAssignments: a person's level in a skill (UserID the reseller, UserIdentifier the person). Left to the
-- migrations that add them with a check: Source and CertificationId (4442, with its key to SkillCertifications),
-- IsCertificateOverrided (4611). 4442 drops the unique index below.
CREATE TABLE [dbo].[UserSkillAssignments]
(
	[UserSkillAssignmentId] INT IDENTITY(1,1) NOT NULL,
	[UserID] INT NOT NULL,
	[UserIdentifier] NVARCHAR(100) NOT NULL,
	[SkillsetDefinitionId] INT NOT NULL,
	[Level] INT NOT NULL,
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_UserSkillAssignments_CreatedDate] DEFAULT (GETUTCDATE()),
	[LastModifiedDate] DATETIME NOT NULL CONSTRAINT [DF_UserSkillAssignments_LastModifiedDate] DEFAULT (GETUTCDATE()),
	CONSTRAINT [PK_UserSkillAssignments] PRIMARY KEY ([UserSkillAssignmentId])
);
GO
CREATE UNIQUE NONCLUSTERED INDEX [IX_UserSkillAssignments_UserID_UserIdentifier_SkillsetDefinitionId]
	ON [dbo].[UserSkillAssignments] ([UserID], [UserIdentifier], [SkillsetDefinitionId]);
GO
-- Users: the control panel's accounts (administrator, resellers, customers) and their peers (IsPeer = 1).
-- The personal fields are stored through dbo.NewFieldEncrypt (base64 text) and read through UsersDecrypted.
-- Left to the migrations that add them without a check: PeerId (3387), RequireAuthorizationForSendingPasswords (4486),
-- UseDocNotesInAI (4704), AiKey* (4765).
CREATE TABLE [dbo].[Users]
(
	[UserID] INT IDENTITY(1,1) NOT NULL,
	[OwnerID] INT NULL,
	[RoleID] INT NOT NULL,
	[StatusID] INT NOT NULL,
	[StatusChanged] DATETIME NULL,
	[IsPeer] BIT NOT NULL CONSTRAINT [DF_Users_IsPeer] DEFAULT (0),
	[PeerRoleId] INT NULL,
	[PeerAllLocations] BIT NULL,
	[SubscriberNumber] NVARCHAR(MAX) NULL,
	[LoginStatusID] INT NOT NULL CONSTRAINT [DF_Users_LoginStatusID] DEFAULT (0),
	[FailedLogins] INT NOT NULL CONSTRAINT [DF_Users_FailedLogins] DEFAULT (0),
	[FailedLoginUtc] DATETIME NULL,
	[LoginLockedUtc] DATETIME NULL,
	[Created] DATETIME NOT NULL CONSTRAINT [DF_Users_Created] DEFAULT (GETDATE()),
	[Changed] DATETIME NOT NULL CONSTRAINT [DF_Users_Changed] DEFAULT (GETDATE()),
	[PasswordChanged] DATETIME NULL,
	[LastLoginDate] DATETIME NULL,
	[Comments] NVARCHAR(MAX) NULL,
	[Username] NVARCHAR(101) NULL,
	[Password] NVARCHAR(MAX) NULL,
	[Salt] NVARCHAR(100) NULL,
	[OneTimePasswordState] NVARCHAR(200) NULL,
	[MfaPassed] BIT NULL,
	[FirstName] NVARCHAR(MAX) NULL,
	[LastName] NVARCHAR(MAX) NULL,
	[Email] NVARCHAR(MAX) NULL,
	[SecondaryEmail] NVARCHAR(MAX) NULL,
	[Address] NVARCHAR(MAX) NULL,
	[City] NVARCHAR(MAX) NULL,
	[State] NVARCHAR(MAX) NULL,
	[Country] NVARCHAR(MAX) NULL,
	[Zip] NVARCHAR(MAX) NULL,
	[PrimaryPhone] NVARCHAR(MAX) NULL,
	[SecondaryPhone] NVARCHAR(MAX) NULL,
	[Fax] NVARCHAR(MAX) NULL,
	[HtmlMail] BIT NOT NULL CONSTRAINT [DF_Users_HtmlMail] DEFAULT (1),
	[CompanyName] NVARCHAR(MAX) NULL,
	[EcommerceEnabled] BIT NOT NULL CONSTRAINT [DF_Users_EcommerceEnabled] DEFAULT (0),
	[AdditionalParams] NVARCHAR(MAX) NULL,
	[TwoFactorToken] NVARCHAR(MAX) NULL,
	[TwoFactorProvider] NVARCHAR(255) NULL,
	[ScreenConnectUserName] NVARCHAR(255) NULL,
	[ScreenConnectPassword] NVARCHAR(255) NULL,
	[PhotoFileId] INT NULL,
	[ThumbnailFileId] INT NULL,
	[RequireExternalLogin] BIT NOT NULL CONSTRAINT [DF_Users_RequireExternalLogin] DEFAULT (0),
	[NeedApproving] BIT NOT NULL CONSTRAINT [DF_Users_NeedApproving] DEFAULT (0),
	[AzureBackupReportNotificationEmail] NVARCHAR(MAX) NULL,
	[AzureBackupReportNotificationEnabled] BIT NOT NULL DEFAULT (1),
	[AzureBackupReportResultFlag] INT NOT NULL CONSTRAINT [DF_Users_AzureBackupReportResultFlag] DEFAULT (15),
	[PAMIdentity] NVARCHAR(255) NULL,
	[ConnectWiseCompanyId] NVARCHAR(255) NULL,
	[AuthToken] NVARCHAR(255) NULL,
	[AuthTokenSalt] NVARCHAR(100) NULL,
	[AuthTokenExpirationDate] DATETIME NULL,
	[ExternalToken] NVARCHAR(255) NULL,
	[ExternalTokenSalt] NVARCHAR(100) NULL,
	[ExternalTokenExpirationDate] DATETIME NULL,
	[AuthenticatorOtpSecret] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_Users] PRIMARY KEY CLUSTERED ([UserID] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_Users_OwnerID] ON [dbo].[Users] ([OwnerID])
GO
CREATE NONCLUSTERED INDEX [IX_Users_Username] ON [dbo].[Users] ([Username])
GO
-- UsersExternalLogins: the external identity (Microsoft, Google, ...: Type) a user signs in with. Migration 2006 adds the
-- cascading foreign key to Users.
CREATE TABLE [dbo].[UsersExternalLogins]
(
	[UserId] INT NOT NULL,
	[Type] INT NOT NULL,
	[Identity] NVARCHAR(256) NOT NULL,
	CONSTRAINT [PK_UsersExternalLogins] PRIMARY KEY CLUSTERED ([UserId] ASC, [Type] ASC)
)
GO
CREATE TABLE [dbo].[VirtualGroups]
(
    [VirtualGroupID] int IDENTITY(1,1) NOT NULL,
    [ServerID] int NOT NULL,
    [GroupID] int NOT NULL,
    [DistributionType] int NULL,
    [BindDistributionToPrimary] bit NULL,
    CONSTRAINT [PK_VirtualGroups] PRIMARY KEY CLUSTERED ([VirtualGroupID] ASC)
);
GO
-- VirtualNetworks: the virtual networks of the virtualization services (Ip, Comment, Vlan: VirtualNetwork, written by
-- VirtualizationServerDataProvider), of a space (PackageId: CalculateQuotaUsage counts them for
-- VPS2016.NumberOfVirtualNetworks from migration 2179 on). Migration 2074 creates the table, without PackageId and
-- Vlan, only when it is missing, and no migration adds them: so it stands here whole.
CREATE TABLE [dbo].[VirtualNetworks]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[Ip] NVARCHAR(256) NOT NULL,
	[Comment] NVARCHAR(256) NULL,
	[Vlan] INT NOT NULL CONSTRAINT [DF_VirtualNetworks_Vlan] DEFAULT (0),
	[PackageId] INT NULL,
	CONSTRAINT [PK_VirtualNetworks] PRIMARY KEY ([Id])
);
GO
CREATE TABLE [dbo].[VirtualServices]
(
    [VirtualServiceID] int IDENTITY(1,1) NOT NULL,
    [ServerID] int NOT NULL,
    [ServiceID] int NOT NULL,
    CONSTRAINT [PK_VirtualServices] PRIMARY KEY CLUSTERED ([VirtualServiceID] ASC)
);
GO
-- WebDavAccessTokens: short-lived tokens that open one file of an organization's cloud folders for an account
-- (AddWebDavAccessToken, GetWebDavAccessTokenBy*; DeleteExpiredWebDavAccessTokens removes the expired ones).
CREATE TABLE [dbo].[WebDavAccessTokens]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[FilePath] NVARCHAR(MAX) NOT NULL,
	[AccessToken] UNIQUEIDENTIFIER NOT NULL,
	[ExpirationDate] DATETIME NOT NULL,
	[AccountId] INT NOT NULL,
	[ItemId] INT NOT NULL,
	CONSTRAINT [PK_WebDavAccessTokens] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE NONCLUSTERED INDEX [IX_WebDavAccessTokens_AccessToken] ON [dbo].[WebDavAccessTokens] ([AccessToken])
GO
-- WebDavPortalUsersSettings: the cloud folders portal's settings of an account (serialized by the portal).
CREATE TABLE [dbo].[WebDavPortalUsersSettings]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[AccountId] INT NOT NULL,
	[Settings] NVARCHAR(MAX) NULL,
	CONSTRAINT [PK_WebDavPortalUsersSettings] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE UNIQUE NONCLUSTERED INDEX [IX_WebDavPortalUsersSettings_AccountId] ON [dbo].[WebDavPortalUsersSettings] ([AccountId])
GO
-- WinAgentSettings: the desktop agent's settings profiles: global (ItemId NULL) or of an organization, per device type
-- (Type; 99: the default template), ParentId: the profile it inherits from. Migration 2 adds FK_WinAgentSettings_ItemId;
-- UpdatedAt is added by 4505.
CREATE TABLE [dbo].[WinAgentSettings]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(255) NULL,
	[Type] INT NOT NULL CONSTRAINT [DF_WinAgentSettings_Type] DEFAULT (0),
	[ItemId] INT NULL,
	[ParentId] INT NULL,
	CONSTRAINT [PK_WinAgentSettings] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- WinAgentSettingsKeys: the names of the desktop agent's settings.
CREATE TABLE [dbo].[WinAgentSettingsKeys]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[Name] NVARCHAR(255) NOT NULL,
	CONSTRAINT [PK_WinAgentSettingsKeys] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
CREATE UNIQUE NONCLUSTERED INDEX [IX_WinAgentSettingsKeys_Name] ON [dbo].[WinAgentSettingsKeys] ([Name])
GO
-- WinAgentSettingsValues: a profile's (SettingId) value of a setting (KeyId), stored through CYNEDEXEncryptBigString;
-- AllowUserControl: an organization's profile may override it. Migration 2 adds FK_WinAgentSettingsValues_SettingId.
CREATE TABLE [dbo].[WinAgentSettingsValues]
(
	[SettingId] INT NOT NULL,
	[KeyId] INT NOT NULL,
	[Value] NVARCHAR(MAX) NULL,
	[AllowUserControl] BIT NULL,
	CONSTRAINT [PK_WinAgentSettingsValues] PRIMARY KEY CLUSTERED ([SettingId] ASC, [KeyId] ASC)
)
GO
-- WindowsAutopilotTemplate: Windows Autopilot deployment profiles (global, ItemId NULL, or of an organization), as
-- EnterpriseServerContext maps them.
CREATE TABLE [dbo].[WindowsAutopilotTemplate]
(
	[Id] INT IDENTITY(1,1) NOT NULL,
	[ItemId] INT NULL,
	[Type] INT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_Type] DEFAULT (0),
	[Name] NVARCHAR(255) NULL,
	[Description] NVARCHAR(MAX) NULL,
	[DeploymentMode] INT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_DeploymentMode] DEFAULT (0),
	[AzureAdJoinType] INT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_AzureAdJoinType] DEFAULT (0),
	[HybridAzureADJoinSkipConnectivityCheck] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_HybridSkip] DEFAULT (0),
	[EulaHidden] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_EulaHidden] DEFAULT (0),
	[PrivacySettingsHidden] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_PrivacySettingsHidden] DEFAULT (0),
	[EscapeLinkHidden] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_EscapeLinkHidden] DEFAULT (0),
	[UserAccountType] INT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_UserAccountType] DEFAULT (0),
	[PreprovisioningAllowed] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_PreprovisioningAllowed] DEFAULT (0),
	[Locale] NVARCHAR(50) NULL,
	[LocaleName] NVARCHAR(255) NULL,
	[KeyboardSelectionPageSkipped] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_KeyboardSkipped] DEFAULT (0),
	[DeviceNameTemplate] NVARCHAR(255) NULL,
	[ConvertAllTargetedDevicesToAutopilot] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_ConvertAll] DEFAULT (0),
	[IsDefaultForNewDeviceSettings] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_IsDefault] DEFAULT (0),
	[ReferencedInSettingsProfilesCount] INT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_RefCount] DEFAULT (0),
	[CreatedDate] DATETIME NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_CreatedDate] DEFAULT (GETDATE()),
	[UpdatedDate] DATETIME NULL,
	[AzurePowerShellScript] NVARCHAR(MAX) NULL,
	[PowerShellExecutionException] NVARCHAR(MAX) NULL,
	[PsLastScriptExportTime] DATETIME NULL,
	[EnableWhiteGlove] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_EnableWhiteGlove] DEFAULT (0),
	[SyncJobId] NVARCHAR(255) NULL,
	[NeedsRebootAfterWindowsAutoPilotConfigApply] BIT NOT NULL CONSTRAINT [DF_WindowsAutopilotTemplate_NeedsReboot] DEFAULT (0),
	[PackageIdForCustomerGroup] INT NULL,
	[PackageGuidForCustomerGroup] UNIQUEIDENTIFIER NULL,
	CONSTRAINT [PK_WindowsAutopilotTemplate] PRIMARY KEY CLUSTERED ([Id] ASC)
)
GO
-- WindowsAutopilotTemplateLocaleList: the locales an Autopilot profile can use (EnterpriseServerContext maps it keyless).
CREATE TABLE [dbo].[WindowsAutopilotTemplateLocaleList]
(
	[Locale] NVARCHAR(50) NOT NULL,
	[Name] NVARCHAR(255) NULL,
	[CheckedFilesystemTimestamp] DATETIME NULL,
	[CheckedDbTimestamp] DATETIME NULL,
	CONSTRAINT [PK_WindowsAutopilotTemplateLocaleList] PRIMARY KEY CLUSTERED ([Locale] ASC)
)
GO
-- A note's access rows (LinkedItemType 1): migration 2016 drops this key, once the rows serve passwords and
-- certificates too.
ALTER TABLE [dbo].[AccessItems] ADD CONSTRAINT [FK_Notes_AccessItems] FOREIGN KEY ([LinkedItemId]) REFERENCES [dbo].[Notes] ([ID]);
GO
ALTER TABLE [dbo].[AzureDefenderMachineRecommendationVulnerability] ADD CONSTRAINT [FK_AzureDefenderMachineRecommendationVulnerability_Snapshot] FOREIGN KEY ([SnapshotId]) REFERENCES [dbo].[AzureDefenderMachineRecommendationSnapshot] ([Id]) ON DELETE CASCADE
GO
-- Migration 2046 looks this key up by its column (PriceId) and drops it.
ALTER TABLE [dbo].[EcSubscriptions] ADD CONSTRAINT [FK_EcSubscriptions_EcProductPrices] FOREIGN KEY ([PriceId]) REFERENCES [dbo].[EcProductPrices] ([PriceId])
GO
-- A connector row belongs to its email security route (migration 4598: the route is deleted after its connectors).
ALTER TABLE [dbo].[EmailRouteConnectors] ADD CONSTRAINT [FK_EmailRouteConnectors_EmailSecurityRoute] FOREIGN KEY ([EmailRouteId]) REFERENCES [dbo].[EmailSecurityRoute] ([ID]);
GO
-- An account's addresses go with it (the account is also removed through EnterpriseServerContext).
ALTER TABLE [dbo].[ExchangeAccountEmailAddresses] WITH CHECK ADD CONSTRAINT [FK_ExchangeAccountEmailAddresses_ExchangeAccounts]
	FOREIGN KEY ([AccountID]) REFERENCES [dbo].[ExchangeAccounts] ([AccountID]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[IntuneSettingsCatalogTemplateSettings] ADD CONSTRAINT [FK_IntuneSettingsCatalogTemplateSettings_IntuneSettingsCatalogTemplates] FOREIGN KEY ([TemplateId]) REFERENCES [dbo].[IntuneSettingsCatalogTemplates] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[LyncUserPlans] WITH CHECK ADD CONSTRAINT [FK_LyncUserPlans_ExchangeOrganizations] FOREIGN KEY ([ItemID])
	REFERENCES [dbo].[ExchangeOrganizations] ([ItemID])
GO
ALTER TABLE [dbo].[LyncUsers] WITH CHECK ADD CONSTRAINT [FK_LyncUsers_LyncUserPlans] FOREIGN KEY ([LyncUserPlanID])
	REFERENCES [dbo].[LyncUserPlans] ([LyncUserPlanID])
GO
-- A peer's invitation belongs to the peer's account; migration 40 replaces this key with User_PeerInvitations_Cascade,
-- which deletes the invitations with the account.
ALTER TABLE [dbo].[PeerInvitations] ADD CONSTRAINT [FK_PeerInvitations_Users] FOREIGN KEY ([UserId]) REFERENCES [dbo].[Users] ([UserID])
GO
-- Migration 4751 deletes resource groups relying on this cascade.
ALTER TABLE [dbo].[ResourceGroupDnsRecords] WITH CHECK ADD CONSTRAINT [FK_ResourceGroupDnsRecords_ResourceGroups]
	FOREIGN KEY ([GroupID]) REFERENCES [dbo].[ResourceGroups] ([GroupID]) ON DELETE CASCADE
GO
-- Migration 4751 re-keys PrimaryGroupID before it deletes the groups (a key without cascade).
ALTER TABLE [dbo].[Servers] ADD CONSTRAINT [FK_Servers_ResourceGroups] FOREIGN KEY ([PrimaryGroupID]) REFERENCES [dbo].[ResourceGroups] ([GroupID]);
GO
-- Migration 4751 deletes the item types of groups 51/54 before the groups (a key without cascade).
ALTER TABLE [dbo].[ServiceItemTypes] ADD CONSTRAINT [FK_ServiceItemTypes_ResourceGroups] FOREIGN KEY ([GroupID]) REFERENCES [dbo].[ResourceGroups] ([GroupID]);
GO
ALTER TABLE [dbo].[StorageSpaces] ADD CONSTRAINT [FK_StorageSpaces_ServerId] FOREIGN KEY ([ServerId]) REFERENCES [dbo].[Servers] ([ServerID])
GO
-- A note's tags: migration 2013 drops this key, once tags serve the other documentation items too.
ALTER TABLE [dbo].[TaggedItems] ADD CONSTRAINT [FK_Notes_TaggedItems] FOREIGN KEY ([LinkedItemId]) REFERENCES [dbo].[Notes] ([ID]);
GO
ALTER TABLE [dbo].[TeamsCallParkPolicies] ADD CONSTRAINT [FK_TeamsCallParkPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[TeamsCallerIdPolicies] ADD CONSTRAINT [FK_TeamsCallerIdPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[TeamsCallingPolicies] ADD CONSTRAINT [FK_TeamsCallingPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[TeamsChannelsPolicies] ADD CONSTRAINT [FK_TeamsChannelsPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[TeamsMeetingBroadcastPolicies] ADD CONSTRAINT [FK_TeamsMeetingBroadcastPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[TeamsMeetingPolicies] ADD CONSTRAINT [FK_TeamsMeetingPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[TeamsMessagingPolicies] ADD CONSTRAINT [FK_TeamsMessagingPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
ALTER TABLE [dbo].[TeamsUpdateManagementPolicies] ADD CONSTRAINT [FK_TeamsUpdateManagementPolicies_TeamsUserPlans] FOREIGN KEY ([TeamsUserPlanId]) REFERENCES [dbo].[TeamsUserPlans] ([Id]) ON DELETE CASCADE
GO
-- 1 when every account with a password has its salt (the passwords are stored as salted hashes).
CREATE FUNCTION [dbo].[AreAllPasswordsSalted]()
RETURNS bit
AS
BEGIN
	IF EXISTS (SELECT UserID FROM Users WHERE ISNULL(Password, N'') <> N'' AND ISNULL(Salt, N'') = N'')
		RETURN 0

	RETURN 1
END
GO
-- Data of any length encrypted with the symmetric key @KeyGuid (it must be open): ENCRYPTBYKEY takes at most 8000 bytes,
-- so the data is cut in parts of 7000 bytes, each stored as its 4-byte length and its encrypted bytes.
CREATE FUNCTION [dbo].[CYNEDEXEncryptBigData](@KeyGuid UNIQUEIDENTIFIER, @Data VARBINARY(MAX))
RETURNS VARBINARY(MAX)
AS
BEGIN
	IF @Data IS NULL OR @KeyGuid IS NULL
		RETURN NULL

	DECLARE @Result VARBINARY(MAX) = 0x
	DECLARE @Position BIGINT = 1
	DECLARE @Length BIGINT = DATALENGTH(@Data)
	DECLARE @Part VARBINARY(8000)

	WHILE @Position <= @Length OR (@Length = 0 AND @Position = 1)
	BEGIN
		SET @Part = ENCRYPTBYKEY(@KeyGuid, SUBSTRING(@Data, @Position, 7000))
		IF @Part IS NULL
			RETURN NULL

		SET @Result = @Result + CAST(DATALENGTH(@Part) AS BINARY(4)) + @Part
		SET @Position = @Position + 7000
	END

	RETURN @Result
END
GO
-- The text encrypted with the open symmetric key CYNEDEXSymmetricKey, as base64 text; NULL when no key is open or the
-- text is NULL. Migration 2188 re-creates it in this form.
CREATE FUNCTION [dbo].[CYNEDEXEncryptString](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	DECLARE @encryptedBytes VARBINARY(MAX)
	SET @encryptedBytes = ENCRYPTBYKEY(KEY_GUID('CYNEDEXSymmetricKey'), @Str)

	DECLARE @base64Str NVARCHAR(MAX)
	SELECT @base64Str = CAST(N'' AS xml).value('xs:base64Binary(sql:column("Base64Column"))', 'NVARCHAR(MAX)')
	FROM (SELECT @encryptedBytes AS Base64Column) A

	RETURN @base64Str
END
GO
-- SHA-512 of the text's UTF-16 bytes (the code computes the same with SHA512 over Encoding.Unicode), for lookups on
-- encrypted columns.
CREATE FUNCTION [dbo].[CYNEDEXHash](@Str NVARCHAR(MAX))
RETURNS VARBINARY(64)
AS
BEGIN
	IF @Str IS NULL
		RETURN NULL

	RETURN HASHBYTES('SHA2_512', @Str)
END
GO
-- The package's traffic this month in MB, over it and the packages below it, for the resource groups whose bandwidth its
-- plan counts.
CREATE FUNCTION [dbo].[CalculatePackageBandwidth]
(
	@PackageID int
)
RETURNS int
AS
BEGIN

DECLARE @StartDate datetime = DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)
DECLARE @EndDate datetime = DATEADD(month, 1, @StartDate)

DECLARE @Bandwidth bigint

SELECT @Bandwidth = SUM(PB.BytesSent + PB.BytesReceived)
FROM PackagesTreeCache AS PT
INNER JOIN PackagesBandwidth AS PB ON PT.PackageID = PB.PackageID
INNER JOIN Packages AS P ON PB.PackageID = P.PackageID
LEFT OUTER JOIN HostingPlanResources AS HPR ON P.PlanID = HPR.PlanID AND PB.GroupID = HPR.GroupID
WHERE PT.ParentPackageID = @PackageID
	AND PB.LogDate >= @StartDate AND PB.LogDate < @EndDate
	AND ISNULL(HPR.CalculateBandwidth, 1) = 1

RETURN CAST(ROUND(ISNULL(@Bandwidth, 0) / 1048576.0, 0) AS int)
END
GO
-- 1 when the actor may read the account's details. Migrations 3274-3277 re-create it in this form.
CREATE FUNCTION [dbo].[CanGetUserDetails]
(
	@ActorID int,
	@UserID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1
RETURN 1

-- check if the user requests himself
IF @ActorID = @UserID
BEGIN
	RETURN 1
END

DECLARE @IsPeer bit
DECLARE @OwnerID int

SELECT @IsPeer = IsPeer, @OwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

IF @IsPeer = 1
SET @ActorID = @OwnerID

-- get user's owner
SELECT @OwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

-- check if the user requests himself
IF @ActorID = @UserID
BEGIN
	RETURN 1
END

DECLARE @ParentUserID int, @TmpUserID int
SET @TmpUserID = @UserID

WHILE 10 = 10
BEGIN

	SET @ParentUserID = NULL --reset var

	-- get owner
	SELECT
		@ParentUserID = OwnerID
	FROM Users
	WHERE UserID = @TmpUserID

	IF @ParentUserID IS NULL -- the last parent
		BREAK

	IF @ParentUserID = @ActorID
	RETURN 1

	SET @TmpUserID = @ParentUserID
END

RETURN 0
END
GO
-- 1 when the actor may change the account: the system, the account itself, or one of its owners; a peer acts as its owner
-- but may not change the owner itself. Migrations 2242 and 4440 alter it.
CREATE FUNCTION [dbo].[CanUpdateUserDetails]
(
	@ActorID int,
	@UserID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1
	RETURN 1

-- check if the user requests himself
IF @ActorID = @UserID
	RETURN 1

DECLARE @IsPeer bit
DECLARE @OwnerID int

SELECT @IsPeer = IsPeer, @OwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

IF @IsPeer = 1
BEGIN
	-- check if the peer is trying to update his owner
	IF @UserID = @OwnerID
		RETURN 0

	SET @ActorID = @OwnerID
END

DECLARE @ParentUserID int, @TmpUserID int
SET @TmpUserID = @UserID

WHILE 10 = 10
BEGIN
	SET @ParentUserID = NULL --reset var

	-- get owner
	SELECT
		@ParentUserID = OwnerID
	FROM Users
	WHERE UserID = @TmpUserID

	IF @ParentUserID IS NULL -- the last parent
		BREAK

	IF @ParentUserID = @ActorID
	RETURN 1

	SET @TmpUserID = @ParentUserID
END

RETURN 0
END
GO
-- 1 for the system actor and the administrator's own account (not its peers). Migration 3297 re-creates it in this form.
CREATE FUNCTION [dbo].[CheckIsUserAdmin]
(
	@UserID int
)
RETURNS bit
AS
BEGIN

IF @UserID = -1
RETURN 1

IF EXISTS (SELECT UserID FROM Users
WHERE UserID = @UserID AND RoleID = 1 AND PeerRoleId = 0) -- administrator
RETURN 1

RETURN 0
END
GO
-- 1 when @ParentPackageID is @PackageID itself or one of the packages above it.
CREATE FUNCTION [dbo].[CheckPackageParent]
(
	@ParentPackageID int,
	@PackageID int
)
RETURNS bit
AS
BEGIN

IF @ParentPackageID IS NULL OR @PackageID IS NULL
RETURN 0

IF @ParentPackageID = @PackageID
RETURN 1

DECLARE @TmpPackageID int = @PackageID, @Parent int

WHILE 10 = 10
BEGIN
	SET @Parent = NULL

	SELECT @Parent = ParentPackageID FROM Packages
	WHERE PackageID = @TmpPackageID

	IF @Parent IS NULL
		BREAK

	IF @Parent = @ParentPackageID
	RETURN 1

	SET @TmpPackageID = @Parent
END

RETURN 0
END
GO
-- 1 when @OwnerID is @UserID itself or one of the users above it (its owner, the owner's owner, ...).
CREATE FUNCTION [dbo].[CheckUserParent]
(
	@OwnerID int,
	@UserID int
)
RETURNS bit
AS
BEGIN

IF @OwnerID IS NULL OR @UserID IS NULL
RETURN 0

IF @OwnerID = @UserID
RETURN 1

DECLARE @ParentUserID int, @TmpUserID int
SET @TmpUserID = @UserID

WHILE 10 = 10
BEGIN

	SET @ParentUserID = NULL --reset var

	-- get owner
	SELECT
		@ParentUserID = OwnerID
	FROM Users
	WHERE UserID = @TmpUserID

	IF @ParentUserID IS NULL -- the last parent
		BREAK

	IF @ParentUserID = @OwnerID
	RETURN 1

	SET @TmpUserID = @ParentUserID
END

RETURN 0
END
GO
-- The utilization records of an organization that fall inside a billing period (UTC bounds). Migration 2191 adds
-- @MinUsageStartTimeUtc, 2206 bounds it by the Azure plan records.
CREATE FUNCTION [dbo].[GetAzureUtilizationRecordsIdsForPeriod]
(
	@OrganizationItemId int = 13,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime
)
RETURNS
@Result TABLE (Id bigint)
AS
BEGIN
	INSERT INTO @Result
	SELECT DISTINCT aur.Id
	FROM AzureUtilizationRecords aur
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND aur.UsageStartTimeUtc >= @BillingPeriodStartTimeUtc AND aur.UsageEndTimeUtc <= @BillingPeriodEndTimeUtc

	RETURN
END
GO
-- The domain's mail exchangers last found (DomainDnsRecords of type MX, DnsRecordType 3), comma-separated.
CREATE FUNCTION [dbo].[GetDomainMXRecords]
(
	@DomainID int
)
RETURNS nvarchar(max)
AS
BEGIN
	RETURN STUFF((SELECT N', ' + R.[Value]
		FROM [dbo].[DomainDnsRecords] AS R
		WHERE R.[DomainID] = @DomainID AND R.[RecordType] = 3 AND R.[Value] IS NOT NULL
		ORDER BY R.[Value]
		FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)'), 1, 2, N'')
END
GO
-- The domain's name servers last found (DomainDnsRecords of type NS, DnsRecordType 2), comma-separated.
CREATE FUNCTION [dbo].[GetDomainNSRecords]
(
	@DomainID int
)
RETURNS nvarchar(max)
AS
BEGIN
	RETURN STUFF((SELECT N', ' + R.[Value]
		FROM [dbo].[DomainDnsRecords] AS R
		WHERE R.[DomainID] = @DomainID AND R.[RecordType] = 2 AND R.[Value] IS NOT NULL
		ORDER BY R.[Value]
		FOR XML PATH(''), TYPE).value('.', 'nvarchar(max)'), 1, 2, N'')
END
GO
-- The objects that use the domain name: here the e-mail addresses of the domain with their accounts (migration 4683
-- alters it to the accounts, addresses and Skype users by their decrypted names).
CREATE FUNCTION [dbo].[GetDomainUsage](@DomainName nvarchar(100))
RETURNS TABLE
AS
RETURN SELECT
	'ExchangeAccountEmailAddresses' AS ObjectName,
	EAM.AddressID AS ObjectID,
	EA.AccountType AS ObjectType,
	EAM.EmailAddress AS DisplayName,
	EAM.AccountID AS OwnerID
FROM
	dbo.ExchangeAccountEmailAddresses AS EAM
INNER JOIN
	dbo.ExchangeAccounts AS EA ON EA.AccountID = EAM.AccountID
WHERE
	EAM.EmailAddress LIKE N'%@' + @DomainName
GO
-- The address as lists show it: the external address, with the internal one in brackets when it differs.
CREATE FUNCTION [dbo].[GetFullIPAddress]
(
	@ExternalIP varchar(50),
	@InternalIP varchar(50)
)
RETURNS varchar(103)
AS
BEGIN
	DECLARE @IP varchar(103)
	SET @IP = ISNULL(@ExternalIP, '')

	IF @InternalIP IS NOT NULL AND @InternalIP <> '' AND @InternalIP <> @IP
		SET @IP = CASE WHEN @IP = '' THEN @InternalIP ELSE @IP + ' (' + @InternalIP + ')' END

	RETURN @IP
END
GO
-- The value of a quota a package may use: the smallest limit along the package and the packages above it (its plan's
-- value, or its own values when it overrides them, plus its active add-ons); -1 unlimited, 0 none. The results are kept
-- in CacheAllocatedQuotas. Migrations 4249, 4495 and 4837 alter it.
CREATE FUNCTION [dbo].[GetPackageAllocatedQuota]
(
	@PackageID int,
	@QuotaID int
)
RETURNS int
AS
BEGIN

DECLARE @Result int

SET @Result = (SELECT QuotaValue FROM CacheAllocatedQuotas WHERE PackageId = @PackageId AND QuotaId = @QuotaID)

if (@Result is not null)
	Return @Result

DECLARE @QuotaTypeID int
SELECT @QuotaTypeID = QuotaTypeID FROM Quotas
WHERE QuotaID = @QuotaID

IF @QuotaTypeID = 1
	SET @Result = 1 -- enabled
ELSE
	SET @Result = -1 -- unlimited

DECLARE @PID int, @ParentPackageID int
SET @PID = @PackageID

DECLARE @OverrideQuotas bit

WHILE 1 = 1
BEGIN

	DECLARE @QuotaValue int

	-- get package info
	SELECT
		@ParentPackageID = ParentPackageID,
		@OverrideQuotas = OverrideQuotas
	FROM Packages WHERE PackageID = @PID

	SET @QuotaValue = NULL

	IF @ParentPackageID IS NULL
	BEGIN
		SET @PID = 1;
	END

	-- check the current package
	IF @OverrideQuotas = 1
		SELECT @QuotaValue = QuotaValue FROM PackageQuotas WHERE QuotaID = @QuotaID AND PackageID = @PID
	ELSE
	BEGIN
		SELECT @QuotaValue = HPQ.QuotaValue
		FROM Packages AS P
		INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
		WHERE HPQ.QuotaID = @QuotaID AND P.PackageID = @PID

		IF @QuotaValue IS NULL
			SET @QuotaValue = CASE WHEN @ParentPackageID IS NULL THEN @Result ELSE 0 END

		-- check package addons
		DECLARE @QuotaAddonValue int
		DECLARE @HasUnlimitedAddon int
		SELECT
			@QuotaAddonValue = SUM(HPQ.QuotaValue * PA.Quantity),
			@HasUnlimitedAddon = MIN(HPQ.QuotaValue)
		FROM PackageAddons AS PA
		INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
		WHERE PA.PackageID = @PID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 -- active

		IF @QuotaAddonValue IS NOT NULL
		BEGIN
			IF @QuotaTypeID = 1
			BEGIN
				IF @QuotaAddonValue > 0 AND @QuotaValue = 0 -- enabled
				SET @QuotaValue = 1
			END
			ELSE
			BEGIN -- numeric quota
				IF @QuotaAddonValue < 0 OR @QuotaValue < 0 OR @HasUnlimitedAddon < 0 -- unlimited
					SET @QuotaValue = -1
				ELSE
					SET @QuotaValue = @QuotaValue + @QuotaAddonValue
			END
		END
	END

	-- process bool quota
	IF @QuotaTypeID = 1
	BEGIN
		IF @QuotaValue = 0 OR @QuotaValue IS NULL -- disabled
		BEGIN
			SET @Result = 0
			RETURN @Result
		END
	END
	ELSE
	BEGIN -- numeric quota
		IF @QuotaValue = 0 OR @QuotaValue IS NULL -- zero quantity
		BEGIN
			SET @Result = 0
			RETURN @Result
		END

		IF (@QuotaValue <> -1 AND @Result = -1) OR (@QuotaValue < @Result AND @QuotaValue <> -1)
			SET @Result = @QuotaValue
	END

	IF @ParentPackageID IS NULL -- exit from the loop
	BEGIN
		RETURN @Result
	END

	SET @PID = @ParentPackageID
END -- end while

RETURN @Result
END
GO
-- 1 when the resource group is enabled for the package: in its plan (or its own resources when it overrides its plan)
-- or an active add-on's plan, at the package and every package above it (the system space has every group), and, for a
-- server given (not NULL or 0), the server has a service of the group.
CREATE FUNCTION [dbo].[GetPackageAllocatedResource]
(
	@PackageID int,
	@GroupID int,
	@ServerID int
)
RETURNS bit
AS
BEGIN

IF @PackageID IS NULL
RETURN 1

IF @ServerID IS NOT NULL AND @ServerID <> 0
BEGIN
	IF NOT EXISTS (SELECT S.ServiceID FROM Services AS S
		INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
		WHERE S.ServerID = @ServerID AND P.GroupID = @GroupID)
	AND NOT EXISTS (SELECT VS.ServiceID FROM VirtualServices AS VS
		INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
		INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
		WHERE VS.ServerID = @ServerID AND P.GroupID = @GroupID)
	RETURN 0
END

DECLARE @PID int, @ParentPackageID int, @PlanID int, @OverrideQuotas bit
SET @PID = @PackageID

WHILE 1 = 1
BEGIN
	SET @ParentPackageID = NULL
	SET @PlanID = NULL
	SET @OverrideQuotas = NULL

	SELECT
		@ParentPackageID = ParentPackageID,
		@PlanID = PlanID,
		@OverrideQuotas = OverrideQuotas
	FROM Packages WHERE PackageID = @PID

	IF @OverrideQuotas IS NULL -- unexisting package
		RETURN 0

	IF @ParentPackageID IS NULL -- the system space
		RETURN 1

	IF @OverrideQuotas = 1
	BEGIN
		IF NOT EXISTS (SELECT GroupID FROM PackageResources WHERE PackageID = @PID AND GroupID = @GroupID)
			RETURN 0
	END
	ELSE
	BEGIN
		IF NOT EXISTS (SELECT GroupID FROM HostingPlanResources WHERE PlanID = @PlanID AND GroupID = @GroupID)
		AND NOT EXISTS (SELECT HPR.GroupID FROM PackageAddons AS PA
			INNER JOIN HostingPlanResources AS HPR ON PA.PlanID = HPR.PlanID
			WHERE PA.PackageID = @PID AND HPR.GroupID = @GroupID AND PA.StatusID = 1)
			RETURN 0
	END

	SET @PID = @ParentPackageID
END

RETURN 1
END
GO
-- The parts of a separated list (e.g. '3,7,12' with ','), trimmed, empty parts left out.
CREATE FUNCTION [dbo].[GetStringValues]
(
	@Values nvarchar(max),
	@Separator nvarchar(10)
)
RETURNS @T TABLE ([Value] nvarchar(max))
AS
BEGIN
	IF @Values IS NULL
		RETURN

	DECLARE @Position int = 1, @Next int, @Part nvarchar(max)
	DECLARE @SeparatorLength int = DATALENGTH(@Separator) / 2

	IF @SeparatorLength = 0
	BEGIN
		INSERT INTO @T VALUES (LTRIM(RTRIM(@Values)))
		RETURN
	END

	WHILE @Position <= LEN(@Values) + 1
	BEGIN
		SET @Next = CHARINDEX(@Separator, @Values, @Position)
		IF @Next = 0
			SET @Next = LEN(@Values) + 1

		SET @Part = LTRIM(RTRIM(SUBSTRING(@Values, @Position, @Next - @Position)))
		IF @Part <> N''
			INSERT INTO @T VALUES (@Part)

		SET @Position = @Next + @SeparatorLength
	END

	RETURN
END
GO
-- The part of a subscription's product name that tells it from the plan's other subscriptions: the registered domain
-- the subscription pays for (DomainRegistrarDomains.SubscriptionId), as " (example.com)"; empty when there is none.
CREATE FUNCTION [dbo].[GetSubscriptonProductNameSuffix]
(
	@SubscriptionId int
)
RETURNS nvarchar(300)
AS
BEGIN
	DECLARE @Suffix nvarchar(300)

	SELECT TOP 1 @Suffix = N' (' + D.Name + N')'
	FROM DomainRegistrarDomains AS D
	WHERE D.SubscriptionId = @SubscriptionId
	ORDER BY D.Id

	RETURN ISNULL(@Suffix, N'')
END
GO
-- 1 when the database master key is also protected by the server's service master key (it opens without its password).
CREATE FUNCTION [dbo].[IsMasterKeyEncryptedByServer]()
RETURNS BIT
AS
BEGIN
	RETURN ISNULL((SELECT is_master_key_encrypted_by_server FROM sys.databases WHERE database_id = DB_ID()), 0)
END
GO
-- SecuritySettings.MoreFieldsEncrypted: '1' once EncryptDatabaseTask has encrypted the stored personal fields; from then
-- on new values of those fields are stored encrypted.
CREATE FUNCTION [dbo].[IsMoreFieldsEncrypted]()
RETURNS NVARCHAR(MAX)
AS
BEGIN
	RETURN (SELECT TOP 1 PropertyValue FROM SystemSettings
		WHERE SettingsName = N'SecuritySettings' AND PropertyName = N'MoreFieldsEncrypted')
END
GO
-- 1 when the database has its master key (CreateMasterKey made it, with the encryption certificate and key).
CREATE FUNCTION [dbo].[MasterKeyExists]()
RETURNS BIT
AS
BEGIN
	IF EXISTS (SELECT * FROM sys.symmetric_keys WHERE name = N'##MS_DatabaseMasterKey##')
		RETURN 1

	RETURN 0
END
GO
-- The package and the packages above it, upwards (PackageOrder 1 the package itself).
CREATE FUNCTION [dbo].[PackageParents]
(
	@PackageID int
)
RETURNS @T TABLE (PackageOrder int IDENTITY(1,1), PackageID int)
AS
BEGIN
	DECLARE @TmpPackageID int = @PackageID, @ParentPackageID int

	WHILE @TmpPackageID IS NOT NULL
	BEGIN
		IF NOT EXISTS (SELECT PackageID FROM Packages WHERE PackageID = @TmpPackageID)
			BREAK

		INSERT @T VALUES (@TmpPackageID)

		SET @ParentPackageID = NULL
		SELECT @ParentPackageID = ParentPackageID FROM Packages WHERE PackageID = @TmpPackageID

		IF @ParentPackageID = @TmpPackageID
			BREAK

		SET @TmpPackageID = @ParentPackageID
	END

	RETURN
END
GO
-- The package and, when @Recursive = 1, every package below it.
CREATE FUNCTION [dbo].[PackagesTree]
(
	@PackageID int,
	@Recursive bit = 0
)
RETURNS @T TABLE (PackageID int PRIMARY KEY)
AS
BEGIN
	IF @PackageID IS NULL
		RETURN

	INSERT INTO @T (PackageID)
	SELECT PackageID FROM Packages WHERE PackageID = @PackageID

	IF @Recursive = 1
	BEGIN
		WITH Tree (PackageID) AS
		(
			SELECT PackageID FROM Packages WHERE ParentPackageID = @PackageID AND PackageID <> @PackageID
			UNION ALL
			SELECT P.PackageID FROM Packages AS P
			INNER JOIN Tree AS T ON P.ParentPackageID = T.PackageID
			WHERE P.PackageID <> @PackageID
		)
		INSERT INTO @T (PackageID)
		SELECT DISTINCT PackageID FROM Tree
		WHERE PackageID NOT IN (SELECT PackageID FROM @T)
	END
	RETURN
END
GO
-- The user and its owners upwards (UserOrder 1 the user itself) up to the actor's account (the actor's owner for a peer;
-- the top account for the system). Migration 3221 alters it.
CREATE FUNCTION [dbo].[UserParents]
(
	@ActorID int,
	@UserID int
)
RETURNS @T TABLE (UserOrder int IDENTITY(1,1), UserID int)
AS
BEGIN
	-- insert current user
	INSERT @T VALUES (@UserID)

	DECLARE @TopUserID int
	IF @ActorID = -1
	BEGIN
		SELECT @TopUserID = UserID FROM Users WHERE OwnerID IS NULL
	END
	ELSE
	BEGIN
		SET @TopUserID = @ActorID

		IF EXISTS (SELECT UserID FROM Users WHERE UserID = @ActorID AND IsPeer = 1)
		SELECT @TopUserID = OwnerID FROM Users WHERE UserID = @ActorID AND IsPeer = 1
	END

	-- owner
	DECLARE @OwnerID int, @TmpUserID int

	SET @TmpUserID = @UserID

	WHILE (@TmpUserID <> @TopUserID)
	BEGIN

		SET @OwnerID = NULL
		SELECT @OwnerID = OwnerID FROM Users WHERE UserID = @TmpUserID

		IF @OwnerID IS NOT NULL
		BEGIN
			INSERT @T VALUES (@OwnerID)
			SET @TmpUserID = @OwnerID
		END
		ELSE
		BEGIN
			Break;
		END
	END

RETURN
END
GO
-- The user @OwnerID and, when @Recursive = 1, every user below it (peers included, as accounts owned by their
-- principal).
CREATE FUNCTION [dbo].[UsersTree]
(
	@OwnerID int,
	@Recursive bit = 0
)
RETURNS @T TABLE (UserID int PRIMARY KEY)
AS
BEGIN
	IF @OwnerID IS NULL
		RETURN

	INSERT INTO @T (UserID)
	SELECT UserID FROM Users WHERE UserID = @OwnerID

	IF @Recursive = 1
	BEGIN
		WITH Tree (UserID) AS
		(
			SELECT UserID FROM Users WHERE OwnerID = @OwnerID AND UserID <> @OwnerID
			UNION ALL
			SELECT U.UserID FROM Users AS U
			INNER JOIN Tree AS T ON U.OwnerID = T.UserID
			WHERE U.UserID <> @OwnerID
		)
		INSERT INTO @T (UserID)
		SELECT DISTINCT UserID FROM Tree
		WHERE UserID NOT IN (SELECT UserID FROM @T)
	END
	RETURN
END
GO
-- Each rate card meter with the period its price holds: from its EffectiveDate to the next EffectiveDate of the same
-- resource on the same rate card (open-ended for the latest one).
CREATE VIEW [dbo].[AzureRateCardMetersWithEffectiveDateRegion]
AS
SELECT
	M.RateCardId,
	M.ResourceId,
	M.IncludedQuantity,
	M.Id,
	M.EffectiveDate AS StartEffectiveDate,
	ISNULL((SELECT MIN(N.EffectiveDate) FROM dbo.AzureRateCardMeters AS N
		WHERE N.RateCardId = M.RateCardId AND N.ResourceId = M.ResourceId AND N.EffectiveDate > M.EffectiveDate),
		CONVERT(datetime, '9999-12-31T23:59:59', 126)) AS EndEffectiveDate
FROM dbo.AzureRateCardMeters AS M
GO
-- A payment transaction's share paid into invoices (EcInvoicePayments): the amount and the list of those invoices, as
-- the transactions list shows them after the transaction's comment.
CREATE VIEW [dbo].[EcPaymentTransactions]
AS
SELECT
	P.[UserId],
	P.[TransactionId],
	SUM(P.[Amount]) AS [Amount],
	N' Invoices: ' + STUFF((SELECT N', #' + CAST(P2.[InvoiceId] AS nvarchar(20))
		FROM [dbo].[EcInvoicePayments] AS P2
		WHERE P2.[UserId] = P.[UserId] AND P2.[TransactionId] = P.[TransactionId]
		ORDER BY P2.[InvoiceId]
		FOR XML PATH('')), 1, 2, N'') AS [InvoiceList]
FROM [dbo].[EcInvoicePayments] AS P
GROUP BY P.[UserId], P.[TransactionId]
GO
-- Text of any length encrypted with the open key CYNEDEXSymmetricKey, as base64 text. Migration 2188 re-creates it in
-- this form.
CREATE FUNCTION [dbo].[CYNEDEXEncryptBigString](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	DECLARE @encryptedBytes VARBINARY(MAX)
	DECLARE @StrBytes VARBINARY(MAX) = CONVERT(VARBINARY(MAX), @Str)
	SET @encryptedBytes = dbo.CYNEDEXEncryptBigData(KEY_GUID('CYNEDEXSymmetricKey'), @StrBytes)

	DECLARE @base64Str NVARCHAR(MAX)
	SELECT @base64Str = CAST(N'' AS xml).value('xs:base64Binary(sql:column("Base64Column"))', 'NVARCHAR(MAX)')
	FROM (SELECT @encryptedBytes AS Base64Column) A

	RETURN @base64Str
END
GO
-- The data CYNEDEXEncryptBigData encrypted, with the key open; NULL when the value is not in that form or a part does not
-- decrypt.
CREATE FUNCTION [dbo].[CYNEDEXDecryptBigData](@Data VARBINARY(MAX))
RETURNS VARBINARY(MAX)
AS
BEGIN
	IF @Data IS NULL
		RETURN NULL

	DECLARE @Result VARBINARY(MAX) = 0x
	DECLARE @Position BIGINT = 1
	DECLARE @Length BIGINT = DATALENGTH(@Data)
	DECLARE @PartLength BIGINT
	DECLARE @Part VARBINARY(8000)

	IF @Length < 5
		RETURN NULL

	WHILE @Position <= @Length
	BEGIN
		IF @Position + 4 > @Length
			RETURN NULL

		SET @PartLength = CAST(SUBSTRING(@Data, @Position, 4) AS INT)
		IF @PartLength < 1 OR @PartLength > 8000 OR @Position + 3 + @PartLength > @Length
			RETURN NULL

		SET @Part = DECRYPTBYKEY(SUBSTRING(@Data, @Position + 4, @PartLength))
		IF @Part IS NULL
			RETURN NULL

		SET @Result = @Result + @Part
		SET @Position = @Position + 4 + @PartLength
	END

	RETURN @Result
END
GO
-- The text CYNEDEXEncryptString encrypted; NULL when the value is not such a text (plain or NULL) or no key is open.
CREATE FUNCTION [dbo].[CYNEDEXDecryptString](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	IF @Str IS NULL OR @Str = N''
		RETURN NULL

	DECLARE @encryptedBytes VARBINARY(MAX)
	SELECT @encryptedBytes = CAST(N'' AS xml).value('xs:base64Binary(sql:column("Base64Column"))', 'VARBINARY(MAX)')
	FROM (SELECT @Str AS Base64Column) A

	IF @encryptedBytes IS NULL OR DATALENGTH(@encryptedBytes) > 8000
		RETURN NULL

	RETURN CONVERT(NVARCHAR(MAX), DECRYPTBYKEY(@encryptedBytes))
END
GO
-- How much of a numeric quota the package and the packages below it use: the service items of the quota's item type
-- (the traffic for the bandwidth quota 51). Migration 2179 re-creates it with the usage of each quota it knows.
CREATE FUNCTION [dbo].[CalculateQuotaUsage]
(
	@PackageID int,
	@QuotaID int
)
RETURNS int
AS
BEGIN

	DECLARE @QuotaTypeID int
	DECLARE @ItemTypeID int
	SELECT @QuotaTypeID = QuotaTypeID, @ItemTypeID = ItemTypeID FROM Quotas
	WHERE QuotaID = @QuotaID

	IF @QuotaTypeID NOT IN (2,4)
		RETURN 0

	IF @QuotaID = 51
		RETURN dbo.CalculatePackageBandwidth(@PackageID)

	IF @ItemTypeID IS NULL
		RETURN 0

	RETURN (SELECT COUNT(SI.ItemID) FROM ServiceItems AS SI
		INNER JOIN PackagesTreeCache AS PT ON SI.PackageID = PT.PackageID
		WHERE PT.ParentPackageID = @PackageID AND SI.ItemTypeID = @ItemTypeID)
END
GO
-- 1 when the actor may access the account: the system (-1), the account itself, or one of its owners; a peer acts as
-- its owner (the account that made it).
CREATE FUNCTION [dbo].[CheckActorUserRights]
(
	@ActorID int,
	@UserID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1 OR @UserID IS NULL
RETURN 1

-- check if the user requests himself
IF @ActorID = @UserID
RETURN 1

DECLARE @IsPeer bit
DECLARE @OwnerID int

SELECT @IsPeer = IsPeer, @OwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

IF @IsPeer = 1
SET @ActorID = @OwnerID

IF @ActorID = @UserID
RETURN 1

RETURN dbo.CheckUserParent(@ActorID, @UserID)
END
GO
-- 1 when the actor may read the account's password fields: the system, the account itself or one of its owners (a peer
-- as its owner, but not its owner's own password). An owner's account is readable without them.
CREATE FUNCTION [dbo].[CanGetUserPassword]
(
	@ActorID int,
	@UserID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1
RETURN 1

IF @ActorID = @UserID
RETURN 1

DECLARE @IsPeer bit
DECLARE @OwnerID int

SELECT @IsPeer = IsPeer, @OwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

IF @IsPeer = 1
BEGIN
	IF @UserID = @OwnerID
		RETURN 0

	SET @ActorID = @OwnerID
END

IF @ActorID = @UserID
RETURN 0

RETURN dbo.CheckUserParent(@ActorID, @UserID)
END
GO
-- 1 when the actor may create an account owned by @OwnerID: the system, the owner itself or one of its owners (a peer
-- as its owner); customers (role 3) create only peers of their own account.
CREATE FUNCTION [dbo].[CanCreateUser]
(
	@ActorID int,
	@OwnerID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1
RETURN 1

DECLARE @IsPeer bit
DECLARE @ActorOwnerID int

SELECT @IsPeer = IsPeer, @ActorOwnerID = OwnerID FROM Users
WHERE UserID = @ActorID

IF @IsPeer = 1
SET @ActorID = @ActorOwnerID

IF @ActorID = @OwnerID
RETURN 1

RETURN dbo.CheckUserParent(@ActorID, @OwnerID)
END
GO
-- The value of a quota that hosting plan and package quota editors may give below the package (its allocated value).
-- Migrations 4719, 4752 and 4780 alter it.
CREATE FUNCTION [dbo].[GetPackageAvailableQuota]
(
	@PackageID int,
	@QuotaID int,
	@QuotaTypeID int
)
RETURNS int
AS
BEGIN
	RETURN dbo.GetPackageAllocatedQuota(@PackageID, @QuotaID)
END
GO
-- How far the packages directly below the package allocate more of a numeric quota than the package has (0 or less: not
-- exceeded). Migrations 2215, 4498 and 4504 alter it.
CREATE FUNCTION [dbo].[CheckExceedingQuota]
(
	@PackageID int,
	@QuotaID int,
	@QuotaTypeID int
)
RETURNS int
AS
BEGIN

DECLARE @ExceedValue int
SET @ExceedValue = 0

DECLARE @PackageQuotaValue int
SET @PackageQuotaValue = dbo.GetPackageAllocatedQuota(@PackageID, @QuotaID)

-- check boolean quota
IF @QuotaTypeID = 1
RETURN 0 -- can exceed

-- check numeric quota
IF @PackageQuotaValue = -1 -- unlimited
RETURN 0 -- can exceed

DECLARE @UsedQuantity int
DECLARE @UsedPlans int
DECLARE @UsedOverrides int
DECLARE @UsedAddons int

	-- limited by hosting plans
	SELECT @UsedPlans = SUM(HPQ.QuotaValue) FROM Packages AS P
	INNER JOIN HostingPlanQuotas AS HPQ ON P.PlanID = HPQ.PlanID
	WHERE HPQ.QuotaID = @QuotaID
		AND P.ParentPackageID = @PackageID
		AND P.OverrideQuotas = 0

	-- overrides
	SELECT @UsedOverrides = SUM(PQ.QuotaValue) FROM Packages AS P
	INNER JOIN PackageQuotas AS PQ ON P.PackageID = PQ.PackageID AND PQ.QuotaID = @QuotaID
	WHERE P.ParentPackageID = @PackageID
		AND P.OverrideQuotas = 1

	-- addons
	SELECT @UsedAddons = SUM(HPQ.QuotaValue * PA.Quantity)
	FROM Packages AS P
	INNER JOIN PackageAddons AS PA ON P.PackageID = PA.PackageID
	INNER JOIN HostingPlanQuotas AS HPQ ON PA.PlanID = HPQ.PlanID
	WHERE P.ParentPackageID = @PackageID AND HPQ.QuotaID = @QuotaID AND PA.StatusID = 1 -- active

SET @UsedQuantity = ISNULL(@UsedPlans, 0) + ISNULL(@UsedOverrides, 0) + ISNULL(@UsedAddons, 0)

SET @ExceedValue = @UsedQuantity - @PackageQuotaValue

RETURN @ExceedValue
END
GO
-- 1 when the package may use the "Service Levels" group: a package of no space (a plan's own) always may, else one of
-- the group's quotas (ServiceLevel.<level>) is allocated to the package (unlimited or more than none). @ServerID is
-- taken as GetPackageAllocatedResource takes it; service levels have no service on a server.
CREATE FUNCTION [dbo].[GetPackageServiceLevelResource]
(
	@PackageID int,
	@GroupID int,
	@ServerID int
)
RETURNS bit
AS
BEGIN

IF @PackageID IS NULL
RETURN 1

IF EXISTS (SELECT Q.QuotaID FROM Quotas AS Q
	WHERE Q.GroupID = @GroupID
	AND dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) <> 0)
RETURN 1

RETURN 0
END
GO
-- The column name a caller passes for a dynamic filter or sort, made safe to put into the statement: [alias.]column
-- where the column is one of the listed tables' columns or one of the listed words (output names, aliases) and the
-- alias is a plain identifier. Brackets are dropped; anything else gives NULL (the callers then use their default).
CREATE FUNCTION [dbo].[SqlSafeColumn]
(
	@Column nvarchar(300),
	@Tables nvarchar(max),
	@Words nvarchar(max)
)
RETURNS nvarchar(300)
AS
BEGIN
	IF @Column IS NULL
		RETURN NULL

	DECLARE @Text nvarchar(300) = LTRIM(RTRIM(REPLACE(REPLACE(@Column, N'[', N''), N']', N'')))
	IF @Text = N''
		RETURN N''

	IF @Text LIKE N'%[^0-9a-zA-Z_.]%'
		RETURN NULL

	DECLARE @Name sysname = PARSENAME(@Text, 1), @Qualifier sysname = PARSENAME(@Text, 2)
	IF @Name IS NULL OR PARSENAME(@Text, 3) IS NOT NULL OR @Name LIKE N'[0-9]%' OR @Qualifier LIKE N'[0-9]%'
		RETURN NULL

	IF NOT EXISTS (SELECT C.column_id
			FROM sys.columns AS C
			INNER JOIN dbo.GetStringValues(@Tables, N',') AS T ON C.object_id = OBJECT_ID(N'dbo.' + QUOTENAME(T.[Value]))
			WHERE C.name = @Name)
		AND NOT EXISTS (SELECT W.[Value] FROM dbo.GetStringValues(@Words, N',') AS W WHERE W.[Value] = @Name)
		RETURN NULL

	RETURN ISNULL(@Qualifier + N'.', N'') + @Name
END
GO
-- A personal field as it is stored: encrypted (CYNEDEXEncryptString) once the database's fields are encrypted
-- (IsMoreFieldsEncrypted) and the key is open, else as it is.
CREATE FUNCTION [dbo].[NewFieldEncrypt](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	IF @Str IS NULL
		RETURN NULL

	IF ISNULL(dbo.IsMoreFieldsEncrypted(), N'0') <> N'1'
		RETURN @Str

	RETURN ISNULL(dbo.CYNEDEXEncryptString(@Str), @Str)
END
GO
-- A long field (settings, agent data) as it is stored: encrypted (CYNEDEXEncryptBigString) once the database's fields are
-- encrypted and the key is open, else as it is.
CREATE FUNCTION [dbo].[NewBigFieldEncrypt](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	IF @Str IS NULL
		RETURN NULL

	IF ISNULL(dbo.IsMoreFieldsEncrypted(), N'0') <> N'1'
		RETURN @Str

	RETURN ISNULL(dbo.CYNEDEXEncryptBigString(@Str), @Str)
END
GO
-- The text CYNEDEXEncryptBigString encrypted; NULL when the value is not such a text or no key is open.
CREATE FUNCTION [dbo].[CYNEDEXDecryptBigString](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	IF @Str IS NULL OR @Str = N''
		RETURN NULL

	DECLARE @encryptedBytes VARBINARY(MAX)
	SELECT @encryptedBytes = CAST(N'' AS xml).value('xs:base64Binary(sql:column("Base64Column"))', 'VARBINARY(MAX)')
	FROM (SELECT @Str AS Base64Column) A

	RETURN CONVERT(NVARCHAR(MAX), dbo.CYNEDEXDecryptBigData(@encryptedBytes))
END
GO
-- The device settings (Device.Settings, the DeviceSettings JSON) decrypted, with the flags the device lists read.
-- Reading it needs the key open (OpenCYNEDEXKey).
CREATE VIEW [dbo].[DeviceSettingsView]
AS
SELECT
	D.ID,
	S.Settings,
	AdSyncEnabled = CAST(CASE WHEN ISJSON(S.Settings) = 1 AND JSON_VALUE(S.Settings, '$.AdEnabled') = 'true' THEN 1 ELSE 0 END AS bit),
	VeeamEnabled = CAST(CASE WHEN ISJSON(S.Settings) = 1 AND JSON_VALUE(S.Settings, '$.VeeamEnabled') = 'true' THEN 1 ELSE 0 END AS bit),
	VeeamLastConnectResult = CAST(CASE WHEN ISJSON(S.Settings) = 1 THEN
		CASE JSON_VALUE(S.Settings, '$.VeeamLastConnectResult') WHEN 'true' THEN 1 WHEN 'false' THEN 0 END END AS bit),
	VeeamLastConnectMessage = CASE WHEN ISJSON(S.Settings) = 1 THEN JSON_VALUE(S.Settings, '$.VeeamLastConnectMessage') END
FROM Device AS D
CROSS APPLY (SELECT Settings = ISNULL(dbo.CYNEDEXDecryptString(D.Settings), D.Settings)) AS S
GO
-- 1 when the actor may read the package as the space its own account's resources come from: the rights to the package
-- itself, or the package belongs to one of the actor's owners (a reseller's plans for its customers).
CREATE FUNCTION [dbo].[CheckActorParentPackageRights]
(
	@ActorID int,
	@PackageID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1
	OR @PackageID IS NULL OR @PackageID < 1
RETURN 1

DECLARE @UserID int
SELECT @UserID = UserID FROM Packages
WHERE PackageID = @PackageID

IF @UserID IS NULL
RETURN 1 -- unexisting package

IF dbo.CheckActorUserRights(@ActorID, @UserID) = 1
RETURN 1

-- the package's owner is above the actor
RETURN dbo.CheckUserParent(@UserID, @ActorID)
END
GO
-- 1 when the actor may access the package: through its rights to the package's owner; package 1 (the system space) only
-- for the administrator's accounts. Migration 4116 re-creates it in this form.
CREATE FUNCTION [dbo].[CheckActorPackageRights]
(
	@ActorID int,
	@PackageID int
)
RETURNS bit
AS
BEGIN

IF @ActorID = -1
    OR @PackageID IS NULL OR @PackageID < 1 -- unexisting package
RETURN 1

-- check if this is a 'system' package
IF @PackageID = 1
BEGIN
	IF NOT EXISTS (SELECT UserID FROM Users
	WHERE UserID = @ActorID AND RoleID = 1)
	RETURN 0
END

-- get package owner
DECLARE @UserID int
SELECT @UserID = UserID FROM Packages
WHERE PackageID = @PackageID

IF @UserID IS NULL
RETURN 1 -- unexisting package

-- check user
RETURN dbo.CheckActorUserRights(@ActorID, @UserID)
END
GO
-- The quotas of the package's plan (or its own quotas) that the packages directly below it exceed (QuotaValue > 0 is the
-- excess). Migration 2215 alters it.
CREATE FUNCTION [dbo].[GetPackageExceedingQuotas]
(
	@PackageID int
)
RETURNS @quotas TABLE (QuotaID int, QuotaName nvarchar(120), QuotaValue int)
AS
BEGIN

DECLARE @ParentPackageID int
DECLARE @PlanID int
DECLARE @OverrideQuotas bit

SELECT
	@ParentPackageID = ParentPackageID,
	@PlanID = PlanID,
	@OverrideQuotas = OverrideQuotas
FROM Packages WHERE PackageID = @PackageID

IF @ParentPackageID IS NOT NULL -- not root package
BEGIN

	IF @OverrideQuotas = 0 -- hosting plan quotas
		BEGIN
			INSERT INTO @quotas (QuotaID, QuotaName, QuotaValue)
			SELECT
				Q.QuotaID,
				Q.QuotaName,
				dbo.CheckExceedingQuota(@PackageID, Q.QuotaID, Q.QuotaTypeID) AS QuotaValue
			FROM HostingPlanQuotas AS HPQ
			INNER JOIN Quotas AS Q ON HPQ.QuotaID = Q.QuotaID
			WHERE HPQ.PlanID = @PlanID AND Q.QuotaTypeID <> 3
		END
	ELSE -- overriden quotas
		BEGIN
			INSERT INTO @quotas (QuotaID, QuotaName, QuotaValue)
			SELECT
				Q.QuotaID,
				Q.QuotaName,
				dbo.CheckExceedingQuota(@PackageID, Q.QuotaID, Q.QuotaTypeID) AS QuotaValue
			FROM PackageQuotas AS PQ
			INNER JOIN Quotas AS Q ON PQ.QuotaID = Q.QuotaID
			WHERE PQ.PackageID = @PackageID AND Q.QuotaTypeID <> 3
		END
END -- if 'root' package

RETURN
END
GO
-- The sort text a caller passes for a dynamic ORDER BY, made safe: comma-separated terms [alias.]column [ASC|DESC],
-- each column checked as SqlSafeColumn checks it. NULL when a term is not such (the callers then use their default).
CREATE FUNCTION [dbo].[SqlSafeSort]
(
	@Sort nvarchar(1000),
	@Tables nvarchar(max),
	@Words nvarchar(max)
)
RETURNS nvarchar(1000)
AS
BEGIN
	IF @Sort IS NULL
		RETURN NULL

	IF LTRIM(RTRIM(@Sort)) = N''
		RETURN N''

	DECLARE @Result nvarchar(1000) = N'', @Term nvarchar(1000), @Direction nvarchar(5), @Column nvarchar(300)

	DECLARE Terms CURSOR LOCAL FAST_FORWARD FOR
	SELECT [Value] FROM dbo.GetStringValues(@Sort, N',')

	OPEN Terms
	FETCH NEXT FROM Terms INTO @Term

	WHILE @@FETCH_STATUS = 0
	BEGIN
		SET @Direction = N''
		IF UPPER(RIGHT(@Term, 5)) = N' DESC'
		BEGIN
			SET @Direction = N' DESC'
			SET @Term = RTRIM(LEFT(@Term, LEN(@Term) - 5))
		END
		ELSE IF UPPER(RIGHT(@Term, 4)) = N' ASC'
		BEGIN
			SET @Direction = N' ASC'
			SET @Term = RTRIM(LEFT(@Term, LEN(@Term) - 4))
		END

		SET @Column = dbo.SqlSafeColumn(@Term, @Tables, @Words)
		IF @Column IS NULL OR @Column = N''
		BEGIN
			SET @Result = NULL
			BREAK
		END

		SET @Result = @Result + CASE WHEN @Result = N'' THEN N'' ELSE N', ' END + @Column + @Direction

		FETCH NEXT FROM Terms INTO @Term
	END

	CLOSE Terms
	DEALLOCATE Terms

	RETURN @Result
END
GO
-- A stored personal field read back: decrypted when NewFieldEncrypt encrypted it, else as it is.
CREATE FUNCTION [dbo].[NewFieldDecrypt](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	IF @Str IS NULL
		RETURN NULL

	RETURN ISNULL(dbo.CYNEDEXDecryptString(@Str), @Str)
END
GO
-- Every setting key of every settings profile: the profile's own value (Value), the value of the profile it inherits
-- from (ParentValue: its ParentId, else the global profile of its type) and whether that parent lets the profile
-- override it (AllowUserControl); values decrypted (the key must be open).
CREATE VIEW [dbo].[WinAgentSettingsValuesFullDecrypted]
AS
SELECT
	S.Id AS SettingId,
	K.Id AS KeyId,
	K.Name AS KeyName,
	Value = ISNULL(dbo.CYNEDEXDecryptBigString(V.Value), V.Value),
	ParentValue = ISNULL(dbo.CYNEDEXDecryptBigString(PV.Value), PV.Value),
	AllowUserControl = ISNULL(PV.AllowUserControl, V.AllowUserControl)
FROM WinAgentSettings AS S
CROSS JOIN WinAgentSettingsKeys AS K
LEFT JOIN WinAgentSettingsValues AS V ON V.SettingId = S.Id AND V.KeyId = K.Id
OUTER APPLY (
	SELECT TOP 1 P.Id
	FROM WinAgentSettings AS P
	WHERE P.Id = S.ParentId OR (S.ParentId IS NULL AND P.ItemId IS NULL AND P.Type = S.Type)
	ORDER BY CASE WHEN P.Id = S.ParentId THEN 0 ELSE 1 END, P.Id
) AS PS
LEFT JOIN WinAgentSettingsValues AS PV ON PV.SettingId = PS.Id AND PV.KeyId = K.Id
GO
-- A stored long field read back: decrypted when it was stored encrypted (big or short form), else as it is.
CREATE FUNCTION [dbo].[NewBigFieldDecrypt](@Str NVARCHAR(MAX))
RETURNS NVARCHAR(MAX)
AS
BEGIN
	IF @Str IS NULL
		RETURN NULL

	RETURN COALESCE(dbo.CYNEDEXDecryptBigString(@Str), dbo.CYNEDEXDecryptString(@Str), @Str)
END
GO
-- The accounts with their personal fields decrypted and their owner's name (migrations 2049 and 2116 alter it, later
-- ones re-create it).
CREATE VIEW [dbo].[UsersDecrypted]
AS
SELECT
	U.UserID,
	U.RoleID,
	U.StatusID,
	U.StatusChanged,
	U.LoginStatusID,
	U.SubscriberNumber,
	U.FailedLogins,
	U.OwnerID,
	U.Created,
	U.Changed,
	U.Comments,
	U.IsPeer,
	U.Username,
	U.Password,
	FirstName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS,
	LastName = dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS,
	Email = dbo.NewFieldDecrypt(U.Email) COLLATE Latin1_General_CI_AS,
	U.PeerRoleId,
	U.PasswordChanged,
	CompanyName = dbo.NewFieldDecrypt(U.CompanyName) COLLATE Latin1_General_CI_AS,
	FullName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS,
	[SecondaryEmail] = dbo.NewFieldDecrypt(U.SecondaryEmail) COLLATE Latin1_General_CI_AS,
	[Address] = dbo.NewFieldDecrypt(U.Address) COLLATE Latin1_General_CI_AS,
	[City] = dbo.NewFieldDecrypt(U.City) COLLATE Latin1_General_CI_AS,
	[State] = dbo.NewFieldDecrypt(U.[State]) COLLATE Latin1_General_CI_AS,
	[Country] = dbo.NewFieldDecrypt(U.Country) COLLATE Latin1_General_CI_AS,
	[Zip] = dbo.NewFieldDecrypt(U.Zip) COLLATE Latin1_General_CI_AS,
	[PrimaryPhone] = dbo.NewFieldDecrypt(U.PrimaryPhone) COLLATE Latin1_General_CI_AS,
	[SecondaryPhone] = dbo.NewFieldDecrypt(U.SecondaryPhone) COLLATE Latin1_General_CI_AS,
	[Fax] = dbo.NewFieldDecrypt(U.Fax) COLLATE Latin1_General_CI_AS,
	U.[HtmlMail],
	U.[AdditionalParams],
	U.[PeerAllLocations],
	U.[OneTimePasswordState],
	[TwoFactorToken] = dbo.NewFieldDecrypt(U.TwoFactorToken) COLLATE Latin1_General_CI_AS,
	U.[FailedLoginUtc],
	U.[LoginLockedUtc],
	U.[Salt],
	U.LastLoginDate,
	U.TwoFactorProvider,
	U.ScreenConnectUserName,
	U.ScreenConnectPassword,
	U.PhotoFileId,
	U.ThumbnailFileId,
	UP.Username AS OwnerUsername,
	OwnerFirstName = dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS,
	OwnerLastName = dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS,
	UP.RoleID AS OwnerRoleID,
	dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerFullName,
	OwnerEmail = dbo.NewFieldDecrypt(UP.Email) COLLATE Latin1_General_CI_AS,
	UP.RoleID AS Expr1,
	PackagesNumber = (SELECT COUNT(PackageID) AS Expr1 FROM dbo.Packages AS P WHERE (UserID = U.UserID)),
	U.EcommerceEnabled,
	U.RequireExternalLogin,
	U.NeedApproving,
	PAMIdentity = dbo.NewFieldDecrypt(U.PAMIdentity) COLLATE Latin1_General_CI_AS,
	ConnectWiseCompanyId = dbo.NewFieldDecrypt(U.ConnectWiseCompanyId) COLLATE Latin1_General_CI_AS,
	HasAuthenticatorOtpSecret = CAST(CASE WHEN U.AuthenticatorOtpSecret IS NULL THEN 0 ELSE 1 END AS bit)
FROM dbo.Users AS U
	LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID
GO
-- A device with its last reported Windows user (DeviceUser, DeviceUserId: DeviceUsers) and that user's organization
-- account (CurrentUser: its display name, CurrentUserId, UserItemID: the account's organization). Reading it needs the
-- key open (OpenCYNEDEXKey).
CREATE VIEW [dbo].[DeviceItemView]
AS
SELECT
	D.ID,
	D.ItemID,
	DeviceUserId = DU.ID,
	DeviceUser = DU.Name,
	CurrentUserId = DU.AccountID,
	CurrentUser = dbo.NewFieldDecrypt(EA.DisplayName),
	UserItemID = EA.ItemID
FROM Device AS D
OUTER APPLY (
	SELECT TOP 1 U.ID, U.Name, U.AccountID
	FROM DeviceUsers AS U
	WHERE U.DeviceId = D.ID
	ORDER BY U.LastHeartbeat DESC, U.ID DESC
) AS DU
LEFT JOIN ExchangeAccounts AS EA ON EA.AccountID = DU.AccountID
GO
-- The comments on an item written by the actor or the users below it (all for the system), as one text (newest first,
-- one a line).
CREATE FUNCTION [dbo].[GetItemComments]
(
	@ItemID int,
	@ItemTypeID varchar(50),
	@ActorID int
)
RETURNS nvarchar(max)
AS
BEGIN
	DECLARE @Text nvarchar(max)

	SELECT @Text = COALESCE(@Text + CHAR(13) + CHAR(10), N'') + ISNULL(dbo.NewFieldDecrypt(C.CommentText), N'')
	FROM Comments AS C
	WHERE C.ItemID = @ItemID AND C.ItemTypeID = @ItemTypeID
		AND (@ActorID = -1 OR dbo.CheckUserParent(@ActorID, C.UserID) = 1)
	ORDER BY C.CreatedDate DESC

	RETURN @Text
END
GO
-- The remote AD users with their names and data decrypted (the key must be open). AddOrUpdateRemoteAdUser deletes
-- duplicates through it.
CREATE VIEW [dbo].[RemoteAdUsersDecrypted]
AS
SELECT
	ID,
	DeviceId,
	DisplayName = dbo.NewFieldDecrypt(DisplayName),
	UserPrincipalName = dbo.NewFieldDecrypt(UserPrincipalName),
	Info = dbo.NewBigFieldDecrypt(Info),
	MappedAccountId,
	IsImported
FROM RemoteAdUsers
GO
-- Gives a user (AccessUserId) access to a documentation item unless a row for the user and item is already there; with
-- @AddToLog the grant is written to the item's log (notes, passwords, certificates) under @Comment. The caller passes the
-- properties of AccessItemModel (AccessUserId, AccessUserName) besides the item's values.
CREATE PROCEDURE [dbo].[AddAccessItemIfNotExists]
(
	@AccessStatus int,
	@LinkedItemType int,
	@LinkedItemId int,
	@CreatedDate datetime,
	@Comment nvarchar(max) = NULL,
	@UpdatedBy int,
	@UpdatedDate datetime,
	@SettedAccessAvailable datetime = NULL,
	@ViewAvaialbleHours int = NULL,
	@AddToLog bit = 1,
	@AccessUserId int,
	@AccessUserName nvarchar(255) = NULL
)
AS
BEGIN
	IF EXISTS (SELECT 1 FROM [dbo].[AccessItems]
		WHERE [LinkedItemType] = @LinkedItemType AND [LinkedItemId] = @LinkedItemId AND [AccessUserId] = @AccessUserId)
		RETURN

	INSERT INTO [dbo].[AccessItems]
		([LinkedItemType], [LinkedItemId], [CreatedDate], [AccessStatus], [AccessUserId], [Comment], [UpdatedBy],
		[UpdatedDate], [SettedAccessAvailable], [ViewAvaialbleHours])
	VALUES
		(@LinkedItemType, @LinkedItemId, @CreatedDate, @AccessStatus, @AccessUserId, @Comment, @UpdatedBy,
		@UpdatedDate, @SettedAccessAvailable, @ViewAvaialbleHours)

	IF @AddToLog = 1 AND @Comment IS NOT NULL AND @Comment <> ''
	BEGIN
		IF @LinkedItemType = 1
			INSERT INTO [dbo].[NotesLog] ([NoteId], [UserId], [CreatedDate], [Comment])
			VALUES (@LinkedItemId, @UpdatedBy, @UpdatedDate, @Comment)
		ELSE IF @LinkedItemType = 2
			INSERT INTO [dbo].[PasswordsLog] ([PasswordId], [UserId], [CreatedDate], [Comment])
			VALUES (@LinkedItemId, @UpdatedBy, @UpdatedDate, @Comment)
		ELSE IF @LinkedItemType = 5
			INSERT INTO [dbo].[CertificatesLog] ([CertificateId], [UserId], [CreatedDate], [Comment])
			VALUES (@LinkedItemId, @UpdatedBy, @UpdatedDate, @Comment)
	END
END
GO
-- Adds an access token (AccessTokenTypes: a password reset, an SMS code, ...) for an account; its id in @TokenID.
-- Migration 33 alters it (and adds LastSendDate).
CREATE PROCEDURE [dbo].[AddAccessToken]
(
	@TokenID INT OUTPUT,
	@AccessToken UNIQUEIDENTIFIER,
	@ExpirationDate DATETIME,
	@AccountID INT,
	@ItemID INT,
	@TokenType INT,
	@SendTo NVARCHAR(300)
)
AS
INSERT INTO AccessTokens
(
	AccessTokenGuid,
	ExpirationDate,
	AccountID,
	ItemID,
	TokenType,
	SendTo
)
VALUES
(
	@AccessToken,
	@ExpirationDate,
	@AccountID,
	@ItemID,
	@TokenType,
	@SendTo
)

SET @TokenID = SCOPE_IDENTITY()

RETURN
GO
CREATE PROCEDURE [dbo].[AddAdditionalGroup]
(
	@UserId int,
	@GroupName nvarchar(255)
)
AS
INSERT INTO AdditionalGroups (UserID, GroupName)
VALUES (@UserId, @GroupName)

RETURN CAST(SCOPE_IDENTITY() AS int)
GO
-- Records a scan of the site with its result (ClamScanResult: the site's name, from the site item when not given,
-- the result, the scanner's output, start and end); the new scan's id.
CREATE PROCEDURE [dbo].[AddAntivirusScanToHistory]
(
	@SiteID int,
	@siteName nvarchar(255) = NULL,
	@Result int = 0,
	@RawResult nvarchar(max) = NULL,
	@Start datetime = NULL,
	@End datetime = NULL
)
AS
DECLARE @ScanId int

INSERT INTO [dbo].[AntivirusScanHistory] ([SiteID], [SiteName], [Result], [RawResult], [Start], [End])
SELECT @SiteID, ISNULL(@siteName, (SELECT ItemName FROM ServiceItems WHERE ItemID = @SiteID)), @Result, @RawResult, ISNULL(@Start, GETDATE()), @End

SET @ScanId = SCOPE_IDENTITY()

RETURN @ScanId
GO
-- Writes an audit log record (the execution log stored through dbo.NewBigFieldEncrypt). Migration 4581 drops it with
-- the move of this table to AuditLogArchive.
CREATE PROCEDURE [dbo].[AddAuditLogRecord]
(
	@RecordId varchar(32),
	@SeverityId int,
	@UserId int,
	@Username nvarchar(50),
	@PackageId int,
	@ItemID int,
	@ItemName nvarchar(100),
	@StartDate datetime,
	@FinishDate datetime,
	@SourceName varchar(50),
	@TaskName varchar(50),
	@ExecutionLog nvarchar(max)
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO AuditLog
(
	RecordID, SeverityID, UserID, Username, PackageID, ItemID, ItemName, StartDate, FinishDate, SourceName, TaskName,
	ExecutionLog
)
VALUES
(
	@RecordId, @SeverityId, CASE WHEN @UserId = 0 THEN NULL ELSE @UserId END, @Username,
	CASE WHEN @PackageId = 0 THEN NULL ELSE @PackageId END, CASE WHEN @ItemID = 0 THEN NULL ELSE @ItemID END, @ItemName,
	@StartDate, @FinishDate, @SourceName, @TaskName, dbo.NewBigFieldEncrypt(@ExecutionLog)
)

EXEC CloseCYNEDEXKey
RETURN
GO
-- Adds one usage record, or raises the unaccounted quantity of the same usage window when a larger value arrives; returns
-- the new record's id (0 when none was added). Migration 2196 alters it (adding @SubscriptionCode to every test).
CREATE PROCEDURE [dbo].[AddAzureUtilizationRecord]
(
	@OrganizationItemId int,
	@UsageStartTimeUtc datetime,
	@UsageEndTimeUtc datetime,
	@OriginTimeOffset float,
	@ResourceId nvarchar(36),
	@ResourceName nvarchar(256),
	@ResourceCategory nvarchar(256),
	@ResourceSubcategory nvarchar(256),
	@Quantity float,
	@Unit nvarchar(50),
	@ResourceUri nvarchar(256),
	@Location nvarchar(50),
	@PartNumber nvarchar(50),
	@OrderNumber nvarchar(50),
	@AttributesObjectType nvarchar(50)
)
AS
	DECLARE @Id bigint
	SET @Id = 0
	DECLARE @QuantityExistingAndAccounted float
	DECLARE @QuantityExistingAndNotAccounted float

	SELECT @QuantityExistingAndAccounted = SUM(Quantity)
	FROM AzureUtilizationRecords 
	WHERE OrganizationItemId = @OrganizationItemId and ResourceId = @ResourceId 
		and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc and ResourceUri = @ResourceUri
		and IsAccounted = 1

	SELECT @QuantityExistingAndNotAccounted = Quantity
	FROM AzureUtilizationRecords 
	WHERE OrganizationItemId = @OrganizationItemId and ResourceId = @ResourceId 
		and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc and ResourceUri = @ResourceUri
		and IsAccounted = 0

	IF @QuantityExistingAndNotAccounted IS NOT NULL
		AND @QuantityExistingAndAccounted IS NULL
	BEGIN
		
		IF (@QuantityExistingAndNotAccounted) < @Quantity
			UPDATE AzureUtilizationRecords SET Quantity = @Quantity 
			WHERE OrganizationItemId = @OrganizationItemId and ResourceId = @ResourceId 
				and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc 
				and ResourceUri = @ResourceUri
				and Quantity < @Quantity

		RETURN @Id
	END

	IF 	@QuantityExistingAndAccounted IS NOT NULL
	BEGIN
		IF @QuantityExistingAndNotAccounted IS NULL 
		BEGIN
			
			IF (@QuantityExistingAndAccounted) < @Quantity
			BEGIN
				INSERT INTO [dbo].[AzureUtilizationRecords] 
					(OrganizationItemId, UsageStartTimeUtc, UsageEndTimeUtc, ResourceId, ResourceName, ResourceCategory, ResourceSubcategory, 
					Quantity, 
					Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset) 
				VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, 
					@Quantity - (@QuantityExistingAndAccounted), 
					@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset)
	
				RETURN @@IDENTITY
			END
		END
		ELSE
		BEGIN
			
			IF (@QuantityExistingAndAccounted + @QuantityExistingAndNotAccounted) < @Quantity
				UPDATE AzureUtilizationRecords SET Quantity = @Quantity - @QuantityExistingAndAccounted
				WHERE OrganizationItemId = @OrganizationItemId and ResourceId = @ResourceId 
					and UsageStartTimeUtc = @UsageStartTimeUtc and UsageEndTimeUtc = @UsageEndTimeUtc 
					and ResourceUri = @ResourceUri
					and IsAccounted = 0
		END

		RETURN @Id
	END

	IF EXISTS (SELECT Id FROM AzureUtilizationRecords WHERE OrganizationItemId = @OrganizationItemId and ResourceId = @ResourceId 
		and (UsageStartTimeUtc <= @UsageStartTimeUtc and @UsageEndTimeUtc <= UsageEndTimeUtc) and ResourceUri = @ResourceUri)
	BEGIN
		
		RAISERROR ('Daily granulated data already exists. Not possible use Hourly granulation. Remove existing data if need.', 16, 1)
		RETURN @Id
	END

	IF EXISTS (SELECT Id FROM AzureUtilizationRecords WHERE OrganizationItemId = @OrganizationItemId and ResourceId = @ResourceId 
		and (@UsageStartTimeUtc <= UsageStartTimeUtc and UsageEndTimeUtc <= @UsageEndTimeUtc) and ResourceUri = @ResourceUri)
	BEGIN
		
		RAISERROR ('Hourly granulated data already exists. Not possible use Daily granulation. Remove existing data if need.', 16, 1)
		RETURN @Id
	END

	INSERT INTO [dbo].[AzureUtilizationRecords] 
		(OrganizationItemId, UsageStartTimeUtc, UsageEndTimeUtc, ResourceId, ResourceName, ResourceCategory, ResourceSubcategory, Quantity, 
		Unit, ResourceUri, Location, OrderNumber, PartNumber, AttributesObjectType, OriginTimeOffset) 
	VALUES (@OrganizationItemId, @UsageStartTimeUtc, @UsageEndTimeUtc, @ResourceId, @ResourceName, @ResourceCategory, @ResourceSubcategory, @Quantity, 
		@Unit, @ResourceUri, @Location, @OrderNumber, @PartNumber, @AttributesObjectType, @OriginTimeOffset)

	RETURN @@IDENTITY
GO
-- Adds a background task of the task manager; returns its id.
CREATE PROCEDURE [dbo].[AddBackgroundTask]
(
	@Guid uniqueidentifier,
	@TaskId nvarchar(255),
	@ScheduleId int,
	@PackageId int,
	@UserId int,
	@EffectiveUserId int,
	@TaskName nvarchar(255),
	@ItemID int,
	@ItemName nvarchar(max),
	@StartDate datetime,
	@IndicatorCurrent int,
	@IndicatorMaximum int,
	@MaximumExecutionTime int,
	@Source nvarchar(255),
	@Severity int,
	@Completed bit,
	@NotifyOnComplete bit,
	@Status int,
	@MinimumRecordSeverityForSave int = 0
)
AS
BEGIN
	INSERT INTO [dbo].[BackgroundTasks]
	(
		[Guid], [TaskID], [ScheduleID], [PackageID], [UserID], [EffectiveUserID], [TaskName], [ItemID], [ItemName],
		[StartDate], [IndicatorCurrent], [IndicatorMaximum], [MaximumExecutionTime], [Source], [Severity], [Completed],
		[NotifyOnComplete], [Status], [MinimumRecordSeverityForSave]
	)
	VALUES
	(
		@Guid, @TaskId, @ScheduleId, @PackageId, @UserId, @EffectiveUserId, @TaskName, @ItemID, @ItemName,
		@StartDate, @IndicatorCurrent, @IndicatorMaximum, @MaximumExecutionTime, @Source, @Severity, @Completed,
		@NotifyOnComplete, @Status, ISNULL(@MinimumRecordSeverityForSave, 0)
	)

	RETURN SCOPE_IDENTITY()
END
GO
-- Adds a log record of a background task.
CREATE PROCEDURE [dbo].[AddBackgroundTaskLog]
(
	@TaskId int,
	@Date datetime,
	@ExceptionStackTrace nvarchar(max),
	@InnerTaskStart bit,
	@Severity int,
	@Text nvarchar(max),
	@TextIdent int,
	@XmlParameters nvarchar(max)
)
AS
BEGIN
	INSERT INTO [dbo].[BackgroundTaskLogs]
		([TaskID], [Date], [ExceptionStackTrace], [InnerTaskStart], [Severity], [Text], [TextIdent], [XmlParameters])
	VALUES
		(@TaskId, @Date, @ExceptionStackTrace, ISNULL(CAST(@InnerTaskStart AS int), 0), @Severity, @Text, @TextIdent, @XmlParameters)
END
GO
-- Adds a parameter of a background task (the value as text, with the name of its type).
CREATE PROCEDURE [dbo].[AddBackgroundTaskParam]
(
	@TaskId int,
	@Name nvarchar(255),
	@Value nvarchar(max),
	@TypeName nvarchar(255)
)
AS
BEGIN
	INSERT INTO [dbo].[BackgroundTaskParameters] ([TaskID], [Name], [SerializerValue], [TypeName])
	VALUES (@TaskId, @Name, @Value, @TypeName)
END
GO
-- Puts a background task (by id) on the stack of running tasks.
CREATE PROCEDURE [dbo].[AddBackgroundTaskStack]
(
	@TaskId int
)
AS
BEGIN
	INSERT INTO [dbo].[BackgroundTaskStack] ([TaskID]) VALUES (@TaskId)
END
GO
CREATE PROCEDURE [dbo].[AddBlackBerryUser]
(
	@AccountID int
)
AS
INSERT INTO BlackBerryUsers (AccountId, CreatedDate, ModifiedDate)
VALUES (@AccountID, GETDATE(), GETDATE())
RETURN
GO
-- Writes an entry to a documentation certificate's log (CertificatesLog, migration 2228).
CREATE PROCEDURE [dbo].[AddCertificateLog]
(
	@UserId int,
	@CertificateId int,
	@CreatedDate datetime,
	@Comment nvarchar(max)
)
AS
BEGIN
	INSERT INTO [dbo].[CertificatesLog] ([CertificateId], [UserId], [CreatedDate], [Comment])
	VALUES (@CertificateId, @UserId, @CreatedDate, ISNULL(@Comment, ''))
END
GO
-- Adds a package of a Chocolatey feed; returns its Id. The caller passes every field of its ChocoPackage, Id included
-- (ignored: the table numbers the rows).
CREATE PROCEDURE [dbo].[AddChocoPackage]
(
	@Id INT = NULL,
	@SourceId INT,
	@Name NVARCHAR(255),
	@Title NVARCHAR(500) = NULL,
	@Version NVARCHAR(100) = NULL,
	@PublishedDate DATETIME = NULL,
	@Description NVARCHAR(MAX) = NULL,
	@Status INT = 0
)
AS
INSERT INTO ChocoSourcePackages (SourceID, Name, Title, Version, PublishedDate, Description, Status)
VALUES (@SourceId, @Name, @Title, @Version, @PublishedDate, @Description, @Status)

RETURN SCOPE_IDENTITY()
GO
-- Records a feed's package as installed on an RDS server. The caller passes @ServerId and every field of its
-- ChocoPackage (@Id: the package).
CREATE PROCEDURE [dbo].[AddChocoPackageToRDSServer]
(
	@ServerId INT,
	@Id INT = NULL,
	@SourceId INT,
	@Name NVARCHAR(255),
	@Title NVARCHAR(500) = NULL,
	@Version NVARCHAR(100) = NULL,
	@PublishedDate DATETIME = NULL,
	@Description NVARCHAR(MAX) = NULL,
	@Status INT = 0
)
AS
IF NOT EXISTS (SELECT 1 FROM RDSServerChocoPackages WHERE RdsServerId = @ServerId AND PackageId = @Id)
	INSERT INTO RDSServerChocoPackages (RdsServerId, PackageId, Version)
	VALUES (@ServerId, @Id, @Version)
RETURN
GO
-- Adds a Chocolatey feed; returns its Id. The caller passes every field of its ChocoSource, Id included (ignored).
CREATE PROCEDURE [dbo].[AddChocoSource]
(
	@Id INT = NULL,
	@Name NVARCHAR(255),
	@Url NVARCHAR(1000),
	@Status INT = 1
)
AS
INSERT INTO ChocoSources (Name, Url, Status)
VALUES (@Name, @Url, @Status)

RETURN SCOPE_IDENTITY()
GO
-- The new cluster's id.
CREATE PROCEDURE [dbo].[AddCluster]
(
	@ClusterName nvarchar(100)
)
AS
DECLARE @ClusterID int

INSERT INTO Clusters (ClusterName)
VALUES (@ClusterName)

SET @ClusterID = SCOPE_IDENTITY()

RETURN @ClusterID
GO
-- Adds the actor's comment on an item.
CREATE PROCEDURE [dbo].[AddComment]
(
	@ActorId int,
	@ItemTypeId varchar(50),
	@ItemID int,
	@CommentText nvarchar(max),
	@SeverityId int
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO Comments (ItemTypeID, ItemID, UserID, CreatedDate, CommentText, SeverityID)
VALUES (@ItemTypeId, @ItemID, @ActorId, GETDATE(), dbo.NewFieldEncrypt(@CommentText), @SeverityId)

EXEC CloseCYNEDEXKey
RETURN
GO
-- Records the ConnectWise ticket opened for a Defender security recommendation of an organization; returns its id.
CREATE PROCEDURE [dbo].[AddConnectWiseSecurityRecommendation]
(
	@ItemId int,
	@TicketId int,
	@WindowsDefenderRecommendationId nvarchar(255)
)
AS
BEGIN
	INSERT INTO [dbo].[ConnectWiseSecurityRecommendations] ([ItemId], [TicketId], [WindowsDefenderRecommendationId], [CreatedDate])
	VALUES (@ItemId, @TicketId, @WindowsDefenderRecommendationId, GETUTCDATE())

	RETURN SCOPE_IDENTITY()
END
GO
-- Queues a command for a device's agent; returns its Id. Migration 3131 drops it with DeviceCommands.
CREATE PROCEDURE [dbo].[AddDeviceCommand]
(
	@DeviceId INT,
	@CommandType NVARCHAR(500),
	@SerializedContent NVARCHAR(MAX) = NULL,
	@DeviceUserId INT = NULL
)
AS
INSERT INTO DeviceCommands (DeviceId, CreateDate, CommandType, SerializedContent, DeviceUserId)
VALUES (@DeviceId, GETDATE(), @CommandType, @SerializedContent, @DeviceUserId)

RETURN SCOPE_IDENTITY()
GO
-- A DNS record template of a service, a server or a space (0: none). Server and service records are the
-- administrators'.
CREATE PROCEDURE [dbo].[AddDnsRecord]
(
	@ActorId int,
	@ServiceId int,
	@ServerId int,
	@PackageId int,
	@RecordType nvarchar(10),
	@RecordName nvarchar(50),
	@RecordData nvarchar(500),
	@MxPriority int,
	@SrvPriority int,
	@SrvWeight int,
	@SrvPort int,
	@IpAddressId int
)
AS

IF @ServiceId = 0 SET @ServiceId = NULL
IF @ServerId = 0 SET @ServerId = NULL
IF @PackageId = 0 SET @PackageId = NULL
IF @IpAddressId = 0 SET @IpAddressId = NULL

-- check rights
IF (@PackageId IS NULL AND dbo.CheckIsUserAdmin(@ActorId) = 0)
	OR (@PackageId IS NOT NULL AND dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0)
BEGIN
	RAISERROR('You are not allowed to perform this operation', 16, 1)
	RETURN
END

INSERT INTO GlobalDnsRecords
(
	ServiceID,
	ServerID,
	PackageID,
	RecordType,
	RecordName,
	RecordData,
	MXPriority,
	SrvPriority,
	SrvWeight,
	SrvPort,
	IPAddressID
)
VALUES
(
	@ServiceId,
	@ServerId,
	@PackageId,
	@RecordType,
	@RecordName,
	@RecordData,
	@MxPriority,
	@SrvPriority,
	@SrvWeight,
	@SrvPort,
	@IpAddressId
)

RETURN
GO
-- The Dmarc/Dkim settings without a column yet (ExcludeDomainFromDmarcAutoCorrection,
-- CwDisableTicketCreationDmarcRecordIsNonCompliant) are taken and stored once migration 4608 adds them (4608 alters
-- this procedure).
CREATE PROCEDURE [dbo].[AddDomain]
(
	@DomainID int OUTPUT,
	@ActorID int,
	@PackageID int,
	@ZoneItemID int,
	@DomainName nvarchar(200),
	@HostingAllowed bit,
	@WebSiteID int,
	@MailDomainID int,
	@IsSubDomain bit,
	@IsInstantAlias bit,
	@IsDomainPointer bit,
	@IsDisableExpirationNotifications bit = 0,
	@IsUseForInstanceAliasHostnames bit = 0,
	@AllowHypervHostnames bit = 0,
	@AllowHypervForAllCustomers bit = 0,
	@ExcludeDomainFromDmarcAutoCorrection bit = 0,
	@CwDisableTicketCreationDkimDnsMissing bit = 0,
	@CwDisableTicketCreationSpfDnsMissing bit = 0,
	@CwDisableTicketCreationDmarcDnsMissing bit = 0,
	@CwDisableTicketCreationDkimSignatureNotConfigured bit = 0,
	@CwDisableTicketCreationDmarcRecordIsNonCompliant bit = 0
)
AS

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

IF @ZoneItemID = 0 SET @ZoneItemID = NULL
IF @WebSiteID = 0 SET @WebSiteID = NULL
IF @MailDomainID = 0 SET @MailDomainID = NULL

INSERT INTO Domains
(
	PackageID,
	ZoneItemID,
	DomainName,
	HostingAllowed,
	WebSiteID,
	MailDomainID,
	IsSubDomain,
	IsInstantAlias,
	IsDomainPointer,
	IsDisableExpirationNotifications,
	IsUseForInstanceAliasHostnames,
	AllowHypervHostnames,
	AllowHypervForAllCustomers,
	CwDisableTicketCreationDkimDnsMissing,
	CwDisableTicketCreationSpfDnsMissing,
	CwDisableTicketCreationDmarcDnsMissing,
	CwDisableTicketCreationDkimSignatureNotConfigured
)
VALUES
(
	@PackageID,
	@ZoneItemID,
	@DomainName,
	@HostingAllowed,
	@WebSiteID,
	@MailDomainID,
	@IsSubDomain,
	@IsInstantAlias,
	@IsDomainPointer,
	ISNULL(@IsDisableExpirationNotifications, 0),
	ISNULL(@IsUseForInstanceAliasHostnames, 0),
	ISNULL(@AllowHypervHostnames, 0),
	ISNULL(@AllowHypervForAllCustomers, 0),
	ISNULL(@CwDisableTicketCreationDkimDnsMissing, 0),
	ISNULL(@CwDisableTicketCreationSpfDnsMissing, 0),
	ISNULL(@CwDisableTicketCreationDmarcDnsMissing, 0),
	ISNULL(@CwDisableTicketCreationDkimSignatureNotConfigured, 0)
)

SET @DomainID = SCOPE_IDENTITY()
RETURN
GO
-- Keeps a DNS record found for the domain; the caller passes the whole DnsRecordInfo (its Id is not used).
CREATE PROCEDURE [dbo].[AddDomainDnsRecord]
(
	@Id int = NULL,
	@DomainId int,
	@DnsServer nvarchar(255),
	@RecordType int,
	@Value nvarchar(255),
	@Date datetime = NULL
)
AS
INSERT INTO [dbo].[DomainDnsRecords] ([DomainID], [DnsServer], [RecordType], [Value], [Date])
VALUES (@DomainId, @DnsServer, @RecordType, @Value, ISNULL(@Date, GETDATE()))

RETURN
GO
-- Gives an account the right to edit the files of an enterprise folder from Outlook on the web; returns the new row's ID.
CREATE PROCEDURE [dbo].[AddEnterpriseFolderOwaUser]
(
	@FolderId INT,
	@AccountID INT
)
AS
DECLARE @ItemID INT
SELECT @ItemID = ItemID FROM StorageSpaceFolders WHERE ID = @FolderId

INSERT INTO EnterpriseFoldersOwaPermissions (ItemID, FolderID, AccountID)
VALUES (ISNULL(@ItemID, 0), @FolderId, @AccountID)

RETURN SCOPE_IDENTITY()
GO
CREATE PROCEDURE [dbo].[AddExchangeAccount]
(
	@AccountID int OUTPUT,
	@ItemID int,
	@AccountType int,
	@AccountName nvarchar(300),
	@DisplayName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@MailEnabledPublicFolder bit,
	@MailboxManagerActions varchar(200),
	@SamAccountName nvarchar(100),
	@MailboxPlanID int,
	@SubscriberNumber nvarchar(32),
	@AlternateEmailAddress nvarchar(300),
	@TwoFactorProvider nvarchar(128) = NULL,
	@DeviceProfileOverride int = NULL
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO ExchangeAccounts
(
	ItemID,
	AccountType,
	AccountName,
	DisplayName,
	PrimaryEmailAddress,
	MailEnabledPublicFolder,
	MailboxManagerActions,
	SamAccountName,
	MailboxPlanId,
	SubscriberNumber,
	UserPrincipalName,
	AlternateEmailAddress,
	AccountNameHash,
	PrimaryEmailAddressHash,
	UserPrincipalNameHash
)
VALUES
(
	@ItemID,
	@AccountType,
	dbo.NewFieldEncrypt(LOWER(@AccountName)),
	dbo.NewFieldEncrypt(@DisplayName),
	dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	@MailEnabledPublicFolder,
	@MailboxManagerActions,
	dbo.NewFieldEncrypt(@SamAccountName),
	@MailboxPlanID,
	dbo.NewFieldEncrypt(@SubscriberNumber),
	dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	dbo.NewFieldEncrypt(@AlternateEmailAddress),
	dbo.CYNEDEXHash(LOWER(@AccountName)),
	dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
	dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress))
)

SET @AccountID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[AddExchangeAccountArchive]
(
	@AccountID int,
	@Name nvarchar(max),
	@ArchivePath nvarchar(max),
	@Date datetime,
	@Type int,
	@Size bigint
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO ExchangeAccountsArchives (AccountId, Name, ArchivePath, [Date], [Type], Size)
VALUES (@AccountID, @Name, dbo.CYNEDEXEncryptString(@ArchivePath), @Date, @Type, ISNULL(@Size, 0))

DECLARE @ID int
SET @ID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey
RETURN @ID
GO
-- Queues a password to be set on an organization account; the password is stored encrypted. A newer request for the
-- account replaces the older one.
CREATE PROCEDURE [dbo].[AddExchangeAccountsPasswordChangeRequest]
(
	@ItemID int,
	@AccountID int,
	@Password nvarchar(max)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	DELETE FROM [dbo].[ExchangeAccountsPasswordChangeRequests]
	WHERE [ItemId] = @ItemID AND [AccountId] = @AccountID

	INSERT INTO [dbo].[ExchangeAccountsPasswordChangeRequests] ([ItemId], [AccountId], [Password])
	VALUES (@ItemID, @AccountID, dbo.NewFieldEncrypt(@Password))

	EXEC CloseCYNEDEXKey
END
GO
CREATE PROCEDURE [dbo].[AddExchangeDynamicDistributionGroup]
(
	@ItemId int,
	@IdentityGuid uniqueidentifier
)
AS
INSERT INTO ExchangeDynamicDistributionGroup (ItemID, IdentityGuid)
VALUES (@ItemId, @IdentityGuid)

RETURN CAST(SCOPE_IDENTITY() AS int)
GO
CREATE PROCEDURE [dbo].[AddExchangeMailboxPlan]
(
	@ItemID int,
	@MailboxPlan nvarchar(300),
	@EnableActiveSync bit,
	@EnableIMAP bit,
	@EnableMAPI bit,
	@EnableOWA bit,
	@EnablePOP bit,
	@IsDefault bit,
	@IssueWarningPct int,
	@KeepDeletedItemsDays int,
	@MailboxSizeMB int,
	@MaxReceiveMessageSizeKB int,
	@MaxRecipients int,
	@MaxSendMessageSizeKB int,
	@ProhibitSendPct int,
	@ProhibitSendReceivePct int,
	@HideFromAddressBook bit,
	@MailboxPlanType int,
	@EnabledLitigationHold bit,
	@RecoverabelItemsSpace bigint,
	@RecoverabelItemsWarning bigint,
	@LitigationHoldUrl nvarchar(256),
	@LitigationHoldMsg nvarchar(512),
	@Archiving bit,
	@EnableArchiving bit,
	@ArchiveSizeMB int,
	@ArchiveWarningPct int,
	@LitigationHoldDuration int
)
AS
-- The organization's first plan (of plans or of archiving plans) is its default; a new default replaces the old one.
IF NOT EXISTS(SELECT * FROM ExchangeMailboxPlans WHERE ItemID = @ItemID AND ISNULL(Archiving, 0) = ISNULL(@Archiving, 0))
	SET @IsDefault = 1
ELSE IF @IsDefault = 1
	UPDATE ExchangeMailboxPlans SET IsDefault = 0 WHERE ItemID = @ItemID AND ISNULL(Archiving, 0) = ISNULL(@Archiving, 0)

INSERT INTO ExchangeMailboxPlans
(
	ItemID,
	MailboxPlan,
	EnableActiveSync,
	EnableIMAP,
	EnableMAPI,
	EnableOWA,
	EnablePOP,
	IsDefault,
	IssueWarningPct,
	KeepDeletedItemsDays,
	MailboxSizeMB,
	MaxReceiveMessageSizeKB,
	MaxRecipients,
	MaxSendMessageSizeKB,
	ProhibitSendPct,
	ProhibitSendReceivePct,
	HideFromAddressBook,
	MailboxPlanType,
	AllowLitigationHold,
	RecoverableItemsSpace,
	RecoverableItemsWarningPct,
	LitigationHoldUrl,
	LitigationHoldMsg,
	Archiving,
	EnableArchiving,
	ArchiveSizeMB,
	ArchiveWarningPct,
	LitigationHoldDuration
)
VALUES
(
	@ItemID,
	@MailboxPlan,
	@EnableActiveSync,
	@EnableIMAP,
	@EnableMAPI,
	@EnableOWA,
	@EnablePOP,
	@IsDefault,
	@IssueWarningPct,
	@KeepDeletedItemsDays,
	@MailboxSizeMB,
	@MaxReceiveMessageSizeKB,
	@MaxRecipients,
	@MaxSendMessageSizeKB,
	@ProhibitSendPct,
	@ProhibitSendReceivePct,
	@HideFromAddressBook,
	@MailboxPlanType,
	@EnabledLitigationHold,
	@RecoverabelItemsSpace,
	@RecoverabelItemsWarning,
	@LitigationHoldUrl,
	@LitigationHoldMsg,
	@Archiving,
	@EnableArchiving,
	@ArchiveSizeMB,
	@ArchiveWarningPct,
	@LitigationHoldDuration
)

DECLARE @MailboxPlanId int
SET @MailboxPlanId = SCOPE_IDENTITY()

IF @IsDefault = 1 AND ISNULL(@Archiving, 0) = 0
	UPDATE ExchangeOrganizations SET ExchangeMailboxPlanID = @MailboxPlanId WHERE ItemID = @ItemID

RETURN @MailboxPlanId
GO
-- Applies a retention policy tag to a mailbox plan; returns the link's PlanTagID.
CREATE PROCEDURE [dbo].[AddExchangeMailboxPlanRetentionPolicyTag]
(
	@TagID int,
	@MailboxPlanId int
)
AS
BEGIN
	INSERT INTO [dbo].[ExchangeMailboxPlanRetentionPolicyTags] ([TagID], [MailboxPlanId])
	VALUES (@TagID, @MailboxPlanId)

	RETURN SCOPE_IDENTITY()
END
GO
CREATE PROCEDURE [dbo].[AddExchangeMailboxRule]
(
	@MailboxRuleID int = 0,
	@ItemId int = NULL,
	@MailboxRuleName nvarchar(255) = NULL,
	@ValidateOnly bit = NULL,
	@AddToNewMailboxesAutomatically bit = NULL,
	@AlwaysDeleteOutlookRulesBlob bit = NULL,
	@ApplyCategory nvarchar(512) = NULL,
	@ApplySystemCategory nvarchar(512) = NULL,
	@BodyContainsWords nvarchar(512) = NULL,
	@Confirm bit = NULL,
	@CopyToFolder nvarchar(128) = NULL,
	@DeleteMessage bit = NULL,
	@DeleteSystemCategory nvarchar(512) = NULL,
	@DomainController nvarchar(64) = NULL,
	@ExceptIfBodyContainsWords nvarchar(512) = NULL,
	@ExceptIfFlaggedForAction int = NULL,
	@ExceptIfFrom nvarchar(512) = NULL,
	@ExceptIfFromAddressContainsWords nvarchar(512) = NULL,
	@ExceptIfFromSubscription nvarchar(128) = NULL,
	@ExceptIfHasAttachment bit = NULL,
	@ExceptIfHasClassification nvarchar(512) = NULL,
	@ExceptIfHeaderContainsWords nvarchar(512) = NULL,
	@ExceptIfMessageTypeMatches int = NULL,
	@ExceptIfMyNameInCcBox bit = NULL,
	@ExceptIfMyNameInToBox bit = NULL,
	@ExceptIfMyNameInToOrCcBox bit = NULL,
	@ExceptIfMyNameNotInToBox bit = NULL,
	@ExceptIfReceivedAfterDate datetime = NULL,
	@ExceptIfReceivedBeforeDate datetime = NULL,
	@ExceptIfRecipientAddressContainsWords nvarchar(512) = NULL,
	@ExceptIfSentOnlyToMe bit = NULL,
	@ExceptIfSentTo nvarchar(512) = NULL,
	@ExceptIfSubjectContainsWords nvarchar(512) = NULL,
	@ExceptIfSubjectOrBodyContainsWords nvarchar(512) = NULL,
	@ExceptIfWithImportance int = NULL,
	@ExceptIfWithinSizeRangeMaximum int = NULL,
	@ExceptIfWithinSizeRangeMinimum int = NULL,
	@ExceptIfWithSensitivity int = NULL,
	@FlaggedForAction int = NULL,
	@Force bit = NULL,
	@ForwardAsAttachmentTo nvarchar(512) = NULL,
	@ForwardTo nvarchar(512) = NULL,
	@From nvarchar(512) = NULL,
	@FromAddressContainsWords nvarchar(512) = NULL,
	@FromSubscription nvarchar(128) = NULL,
	@HasAttachment bit = NULL,
	@HasClassification nvarchar(512) = NULL,
	@HeaderContainsWords nvarchar(512) = NULL,
	@MarkAsRead bit = NULL,
	@MarkImportance int = NULL,
	@MessageTypeMatches int = NULL,
	@MoveToFolder nvarchar(128) = NULL,
	@MyNameInCcBox bit = NULL,
	@MyNameInToBox bit = NULL,
	@MyNameInToOrCcBox bit = NULL,
	@MyNameNotInToBox bit = NULL,
	@PinMessage bit = NULL,
	@ReceivedAfterDate datetime = NULL,
	@ReceivedBeforeDate datetime = NULL,
	@RecipientAddressContainsWords nvarchar(512) = NULL,
	@RedirectTo nvarchar(512) = NULL,
	@SendTextMessageNotificationTo nvarchar(512) = NULL,
	@SentOnlyToMe bit = NULL,
	@SentTo nvarchar(512) = NULL,
	@StopProcessingRules bit = NULL,
	@SubjectContainsWords nvarchar(512) = NULL,
	@SubjectOrBodyContainsWords nvarchar(512) = NULL,
	@WhatIf bit = NULL,
	@WithImportance int = NULL,
	@WithinSizeRangeMaximum int = NULL,
	@WithinSizeRangeMinimum int = NULL,
	@WithSensitivity int = NULL,
	@Comments nvarchar(512) = NULL,
	@Enabled bit = NULL,
	@IsGlobal bit = NULL
)
AS
-- The rule object's properties are passed (AddObjectParameters); MailboxRuleID and IsGlobal are not stored.
INSERT INTO ExchangeMailboxRules
(
	[ItemID],
	[MailboxRuleName],
	[ValidateOnly],
	[AddToNewMailboxesAutomatically],
	[AlwaysDeleteOutlookRulesBlob],
	[ApplyCategory],
	[ApplySystemCategory],
	[BodyContainsWords],
	[Confirm],
	[CopyToFolder],
	[DeleteMessage],
	[DeleteSystemCategory],
	[DomainController],
	[ExceptIfBodyContainsWords],
	[ExceptIfFlaggedForAction],
	[ExceptIfFrom],
	[ExceptIfFromAddressContainsWords],
	[ExceptIfFromSubscription],
	[ExceptIfHasAttachment],
	[ExceptIfHasClassification],
	[ExceptIfHeaderContainsWords],
	[ExceptIfMessageTypeMatches],
	[ExceptIfMyNameInCcBox],
	[ExceptIfMyNameInToBox],
	[ExceptIfMyNameInToOrCcBox],
	[ExceptIfMyNameNotInToBox],
	[ExceptIfReceivedAfterDate],
	[ExceptIfReceivedBeforeDate],
	[ExceptIfRecipientAddressContainsWords],
	[ExceptIfSentOnlyToMe],
	[ExceptIfSentTo],
	[ExceptIfSubjectContainsWords],
	[ExceptIfSubjectOrBodyContainsWords],
	[ExceptIfWithImportance],
	[ExceptIfWithinSizeRangeMaximum],
	[ExceptIfWithinSizeRangeMinimum],
	[ExceptIfWithSensitivity],
	[FlaggedForAction],
	[Force],
	[ForwardAsAttachmentTo],
	[ForwardTo],
	[From],
	[FromAddressContainsWords],
	[FromSubscription],
	[HasAttachment],
	[HasClassification],
	[HeaderContainsWords],
	[MarkAsRead],
	[MarkImportance],
	[MessageTypeMatches],
	[MoveToFolder],
	[MyNameInCcBox],
	[MyNameInToBox],
	[MyNameInToOrCcBox],
	[MyNameNotInToBox],
	[PinMessage],
	[ReceivedAfterDate],
	[ReceivedBeforeDate],
	[RecipientAddressContainsWords],
	[RedirectTo],
	[SendTextMessageNotificationTo],
	[SentOnlyToMe],
	[SentTo],
	[StopProcessingRules],
	[SubjectContainsWords],
	[SubjectOrBodyContainsWords],
	[WhatIf],
	[WithImportance],
	[WithinSizeRangeMaximum],
	[WithinSizeRangeMinimum],
	[WithSensitivity],
	[Comments],
	[Enabled]
)
VALUES
(
	@ItemId,
	@MailboxRuleName,
	ISNULL(@ValidateOnly, 0),
	ISNULL(@AddToNewMailboxesAutomatically, 0),
	ISNULL(@AlwaysDeleteOutlookRulesBlob, 0),
	@ApplyCategory,
	@ApplySystemCategory,
	@BodyContainsWords,
	ISNULL(@Confirm, 0),
	@CopyToFolder,
	ISNULL(@DeleteMessage, 0),
	@DeleteSystemCategory,
	@DomainController,
	@ExceptIfBodyContainsWords,
	@ExceptIfFlaggedForAction,
	@ExceptIfFrom,
	@ExceptIfFromAddressContainsWords,
	@ExceptIfFromSubscription,
	ISNULL(@ExceptIfHasAttachment, 0),
	@ExceptIfHasClassification,
	@ExceptIfHeaderContainsWords,
	@ExceptIfMessageTypeMatches,
	ISNULL(@ExceptIfMyNameInCcBox, 0),
	ISNULL(@ExceptIfMyNameInToBox, 0),
	ISNULL(@ExceptIfMyNameInToOrCcBox, 0),
	ISNULL(@ExceptIfMyNameNotInToBox, 0),
	@ExceptIfReceivedAfterDate,
	@ExceptIfReceivedBeforeDate,
	@ExceptIfRecipientAddressContainsWords,
	ISNULL(@ExceptIfSentOnlyToMe, 0),
	@ExceptIfSentTo,
	@ExceptIfSubjectContainsWords,
	@ExceptIfSubjectOrBodyContainsWords,
	@ExceptIfWithImportance,
	@ExceptIfWithinSizeRangeMaximum,
	@ExceptIfWithinSizeRangeMinimum,
	@ExceptIfWithSensitivity,
	@FlaggedForAction,
	ISNULL(@Force, 0),
	@ForwardAsAttachmentTo,
	@ForwardTo,
	@From,
	@FromAddressContainsWords,
	@FromSubscription,
	ISNULL(@HasAttachment, 0),
	@HasClassification,
	@HeaderContainsWords,
	ISNULL(@MarkAsRead, 0),
	@MarkImportance,
	@MessageTypeMatches,
	@MoveToFolder,
	ISNULL(@MyNameInCcBox, 0),
	ISNULL(@MyNameInToBox, 0),
	ISNULL(@MyNameInToOrCcBox, 0),
	ISNULL(@MyNameNotInToBox, 0),
	ISNULL(@PinMessage, 0),
	@ReceivedAfterDate,
	@ReceivedBeforeDate,
	@RecipientAddressContainsWords,
	@RedirectTo,
	@SendTextMessageNotificationTo,
	ISNULL(@SentOnlyToMe, 0),
	@SentTo,
	ISNULL(@StopProcessingRules, 0),
	@SubjectContainsWords,
	@SubjectOrBodyContainsWords,
	ISNULL(@WhatIf, 0),
	@WithImportance,
	@WithinSizeRangeMaximum,
	@WithinSizeRangeMinimum,
	@WithSensitivity,
	@Comments,
	ISNULL(@Enabled, 1)
)

RETURN CAST(SCOPE_IDENTITY() AS int)
GO
-- Since migration 4032 the Exchange Online rule templates are rows of ExchangeMailboxRules (global when ItemID is NULL),
-- applied to accounts in ExchangeMailboxAccountRules; ExchangeOnlineMailboxAutomaticRules marks those added to new mailboxes.
CREATE PROCEDURE [dbo].[AddExchangeOnlineMailboxRule]
(
	@MailboxRuleID int = NULL,
	@MailboxRuleName nvarchar(max) = NULL,
	@ItemId int = NULL,
	@IsGlobal bit = 0,
	@IsExchangeGlobalRule bit = 0,
	@AddToNewMailboxesAutomatically bit = 0,
	@ValidateOnly bit = 0,
	@AlwaysDeleteOutlookRulesBlob bit = 0,
	@ApplyCategory nvarchar(max) = NULL,
	@ApplySystemCategory nvarchar(max) = NULL,
	@BodyContainsWords nvarchar(max) = NULL,
	@Confirm bit = 0,
	@CopyToFolder nvarchar(max) = NULL,
	@DeleteMessage bit = 0,
	@DeleteSystemCategory nvarchar(max) = NULL,
	@DomainController nvarchar(max) = NULL,
	@ExceptIfBodyContainsWords nvarchar(max) = NULL,
	@ExceptIfFlaggedForAction int = NULL,
	@ExceptIfFrom nvarchar(max) = NULL,
	@ExceptIfFromAddressContainsWords nvarchar(max) = NULL,
	@ExceptIfFromSubscription nvarchar(max) = NULL,
	@ExceptIfHasAttachment bit = 0,
	@ExceptIfHasClassification nvarchar(max) = NULL,
	@ExceptIfHeaderContainsWords nvarchar(max) = NULL,
	@ExceptIfMessageTypeMatches int = NULL,
	@ExceptIfMyNameInCcBox bit = 0,
	@ExceptIfMyNameInToBox bit = 0,
	@ExceptIfMyNameInToOrCcBox bit = 0,
	@ExceptIfMyNameNotInToBox bit = 0,
	@ExceptIfReceivedAfterDate datetime = NULL,
	@ExceptIfReceivedBeforeDate datetime = NULL,
	@ExceptIfRecipientAddressContainsWords nvarchar(max) = NULL,
	@ExceptIfSentOnlyToMe bit = 0,
	@ExceptIfSentTo nvarchar(max) = NULL,
	@ExceptIfSubjectContainsWords nvarchar(max) = NULL,
	@ExceptIfSubjectOrBodyContainsWords nvarchar(max) = NULL,
	@ExceptIfWithImportance int = NULL,
	@ExceptIfWithinSizeRangeMaximum int = NULL,
	@ExceptIfWithinSizeRangeMinimum int = NULL,
	@ExceptIfWithSensitivity int = NULL,
	@FlaggedForAction int = NULL,
	@Force bit = 0,
	@ForwardAsAttachmentTo nvarchar(max) = NULL,
	@ForwardTo nvarchar(max) = NULL,
	@From nvarchar(max) = NULL,
	@FromAddressContainsWords nvarchar(max) = NULL,
	@FromSubscription nvarchar(max) = NULL,
	@HasAttachment bit = 0,
	@HasClassification nvarchar(max) = NULL,
	@HeaderContainsWords nvarchar(max) = NULL,
	@MarkAsRead bit = 0,
	@MarkImportance int = NULL,
	@MessageTypeMatches int = NULL,
	@MoveToFolder nvarchar(max) = NULL,
	@MyNameInCcBox bit = 0,
	@MyNameInToBox bit = 0,
	@MyNameInToOrCcBox bit = 0,
	@MyNameNotInToBox bit = 0,
	@PinMessage bit = 0,
	@ReceivedAfterDate datetime = NULL,
	@ReceivedBeforeDate datetime = NULL,
	@RecipientAddressContainsWords nvarchar(max) = NULL,
	@RedirectTo nvarchar(max) = NULL,
	@SendTextMessageNotificationTo nvarchar(max) = NULL,
	@SentOnlyToMe bit = 0,
	@SentTo nvarchar(max) = NULL,
	@StopProcessingRules bit = 0,
	@SubjectContainsWords nvarchar(max) = NULL,
	@SubjectOrBodyContainsWords nvarchar(max) = NULL,
	@WhatIf bit = 0,
	@WithImportance int = NULL,
	@WithinSizeRangeMaximum int = NULL,
	@WithinSizeRangeMinimum int = NULL,
	@WithSensitivity int = NULL,
	@Comments nvarchar(max) = NULL,
	@Enabled bit = 0
)
AS
BEGIN
	SET NOCOUNT ON

	INSERT INTO [dbo].[ExchangeMailboxRules]
	(
		[ItemID],
		[MailboxRuleName],
		[ValidateOnly],
		[AddToNewMailboxesAutomatically],
		[AlwaysDeleteOutlookRulesBlob],
		[ApplyCategory],
		[ApplySystemCategory],
		[BodyContainsWords],
		[Confirm],
		[CopyToFolder],
		[DeleteMessage],
		[DeleteSystemCategory],
		[DomainController],
		[ExceptIfBodyContainsWords],
		[ExceptIfFlaggedForAction],
		[ExceptIfFrom],
		[ExceptIfFromAddressContainsWords],
		[ExceptIfFromSubscription],
		[ExceptIfHasAttachment],
		[ExceptIfHasClassification],
		[ExceptIfHeaderContainsWords],
		[ExceptIfMessageTypeMatches],
		[ExceptIfMyNameInCcBox],
		[ExceptIfMyNameInToBox],
		[ExceptIfMyNameInToOrCcBox],
		[ExceptIfMyNameNotInToBox],
		[ExceptIfReceivedAfterDate],
		[ExceptIfReceivedBeforeDate],
		[ExceptIfRecipientAddressContainsWords],
		[ExceptIfSentOnlyToMe],
		[ExceptIfSentTo],
		[ExceptIfSubjectContainsWords],
		[ExceptIfSubjectOrBodyContainsWords],
		[ExceptIfWithImportance],
		[ExceptIfWithinSizeRangeMaximum],
		[ExceptIfWithinSizeRangeMinimum],
		[ExceptIfWithSensitivity],
		[FlaggedForAction],
		[Force],
		[ForwardAsAttachmentTo],
		[ForwardTo],
		[From],
		[FromAddressContainsWords],
		[FromSubscription],
		[HasAttachment],
		[HasClassification],
		[HeaderContainsWords],
		[MarkAsRead],
		[MarkImportance],
		[MessageTypeMatches],
		[MoveToFolder],
		[MyNameInCcBox],
		[MyNameInToBox],
		[MyNameInToOrCcBox],
		[MyNameNotInToBox],
		[PinMessage],
		[ReceivedAfterDate],
		[ReceivedBeforeDate],
		[RecipientAddressContainsWords],
		[RedirectTo],
		[SendTextMessageNotificationTo],
		[SentOnlyToMe],
		[SentTo],
		[StopProcessingRules],
		[SubjectContainsWords],
		[SubjectOrBodyContainsWords],
		[WhatIf],
		[WithImportance],
		[WithinSizeRangeMaximum],
		[WithinSizeRangeMinimum],
		[WithSensitivity],
		[Comments],
		[Enabled]
	)
	VALUES
	(
		@ItemId,
		@MailboxRuleName,
		@ValidateOnly,
		@AddToNewMailboxesAutomatically,
		@AlwaysDeleteOutlookRulesBlob,
		@ApplyCategory,
		@ApplySystemCategory,
		@BodyContainsWords,
		@Confirm,
		@CopyToFolder,
		@DeleteMessage,
		@DeleteSystemCategory,
		@DomainController,
		@ExceptIfBodyContainsWords,
		@ExceptIfFlaggedForAction,
		@ExceptIfFrom,
		@ExceptIfFromAddressContainsWords,
		@ExceptIfFromSubscription,
		@ExceptIfHasAttachment,
		@ExceptIfHasClassification,
		@ExceptIfHeaderContainsWords,
		@ExceptIfMessageTypeMatches,
		@ExceptIfMyNameInCcBox,
		@ExceptIfMyNameInToBox,
		@ExceptIfMyNameInToOrCcBox,
		@ExceptIfMyNameNotInToBox,
		@ExceptIfReceivedAfterDate,
		@ExceptIfReceivedBeforeDate,
		@ExceptIfRecipientAddressContainsWords,
		@ExceptIfSentOnlyToMe,
		@ExceptIfSentTo,
		@ExceptIfSubjectContainsWords,
		@ExceptIfSubjectOrBodyContainsWords,
		@ExceptIfWithImportance,
		@ExceptIfWithinSizeRangeMaximum,
		@ExceptIfWithinSizeRangeMinimum,
		@ExceptIfWithSensitivity,
		@FlaggedForAction,
		@Force,
		@ForwardAsAttachmentTo,
		@ForwardTo,
		@From,
		@FromAddressContainsWords,
		@FromSubscription,
		@HasAttachment,
		@HasClassification,
		@HeaderContainsWords,
		@MarkAsRead,
		@MarkImportance,
		@MessageTypeMatches,
		@MoveToFolder,
		@MyNameInCcBox,
		@MyNameInToBox,
		@MyNameInToOrCcBox,
		@MyNameNotInToBox,
		@PinMessage,
		@ReceivedAfterDate,
		@ReceivedBeforeDate,
		@RecipientAddressContainsWords,
		@RedirectTo,
		@SendTextMessageNotificationTo,
		@SentOnlyToMe,
		@SentTo,
		@StopProcessingRules,
		@SubjectContainsWords,
		@SubjectOrBodyContainsWords,
		@WhatIf,
		@WithImportance,
		@WithinSizeRangeMaximum,
		@WithinSizeRangeMinimum,
		@WithSensitivity,
		@Comments,
		@Enabled
	)

	DECLARE @NewRuleID int = SCOPE_IDENTITY()

	IF @ItemId IS NOT NULL
		INSERT INTO [dbo].[ExchangeOnlineMailboxAutomaticRules] ([MailboxRuleID], [ItemID], [AddToNewMailboxesAutomatically])
		VALUES (@NewRuleID, @ItemId, @AddToNewMailboxesAutomatically)

END
GO
CREATE PROCEDURE [dbo].[AddExchangeOrganization]
(
	@ItemID int,
	@OrganizationId nvarchar(128)
)
AS
IF NOT EXISTS(SELECT * FROM ExchangeOrganizations WHERE ItemID = @ItemID)
BEGIN
	INSERT INTO ExchangeOrganizations (ItemID, OrganizationID)
	VALUES (@ItemID, @OrganizationId)
END
RETURN
GO
CREATE PROCEDURE [dbo].[AddExchangeOrganizationDomain]
(
	@ItemID int,
	@DomainId int,
	@IsHost bit
)
AS
IF NOT EXISTS(SELECT * FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID AND DomainID = @DomainId)
BEGIN
	INSERT INTO ExchangeOrganizationDomains (ItemID, DomainID, IsHost)
	VALUES (@ItemID, @DomainId, @IsHost)
END
RETURN
GO
-- Adds a retention policy tag of an organization (ItemID; 0 a global tag of the hosting plans); returns its TagID.
CREATE PROCEDURE [dbo].[AddExchangeRetentionPolicyTag]
(
	@ItemID int,
	@TagName nvarchar(255),
	@TagType int,
	@AgeLimitForRetention int,
	@RetentionAction int
)
AS
BEGIN
	INSERT INTO [dbo].[ExchangeRetentionPolicyTags] ([ItemID], [TagName], [TagType], [AgeLimitForRetention], [RetentionAction])
	VALUES (@ItemID, @TagName, @TagType, @AgeLimitForRetention, @RetentionAction)

	RETURN SCOPE_IDENTITY()
END
GO
-- Adds the enabled/disabled quota of a Helicon Zoo engine ('HeliconZoo.' + engine name) to the provider's resource group.
CREATE PROCEDURE [dbo].[AddHeliconZooQuota]
(
	@GroupId int,
	@QuotaId int,
	@EngineName nvarchar(100),
	@EngineDescription nvarchar(200),
	@QuotaOrder int
)
AS
IF NOT EXISTS (SELECT QuotaID FROM Quotas WHERE QuotaID = @QuotaId)
	INSERT INTO Quotas (QuotaID, GroupID, QuotaOrder, QuotaName, QuotaDescription, QuotaTypeID, ServiceQuota)
	VALUES (@QuotaId, @GroupId, @QuotaOrder, N'HeliconZoo.' + @EngineName, @EngineDescription, 1, 0)
RETURN
GO
-- Adds a hosting plan or add-on with its resource groups and quotas (<plan><groups><group id enabled calculateDiskSpace
-- calculateBandwidth/></groups><quotas><quota id value/></quotas></plan>); returns its id (-1 when the actor may not).
CREATE PROCEDURE [dbo].[AddHostingPlan]
(
	@ActorId int,
	@UserId int,
	@PackageId int,
	@PlanName nvarchar(200),
	@PlanDescription nvarchar(max),
	@Available bit,
	@ServerId int,
	@SetupPrice money,
	@RecurringPrice money,
	@RecurrenceUnit int,
	@RecurrenceLength int,
	@IsAddon bit,
	@InheritableByReseller bit = 0,
	@ParentPlanID int = 0,
	@QuotasXml ntext
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RETURN -1

IF @PackageId = 0 SET @PackageId = NULL
IF @ServerId = 0 SET @ServerId = NULL
IF @ParentPlanID = 0 SET @ParentPlanID = NULL

-- a plan made from the system space takes the server of the space
IF @ServerId IS NULL AND @PackageId IS NOT NULL
SELECT @ServerId = ServerID FROM Packages WHERE PackageID = @PackageId

DECLARE @PlanID int

BEGIN TRAN

INSERT INTO HostingPlans
(
	UserID,
	PackageID,
	ServerID,
	PlanName,
	PlanDescription,
	Available,
	SetupPrice,
	RecurringPrice,
	RecurrenceUnit,
	RecurrenceLength,
	IsAddon,
	InheritableByReseller,
	ParentPlanID
)
VALUES
(
	@UserId,
	@PackageId,
	@ServerId,
	@PlanName,
	@PlanDescription,
	@Available,
	@SetupPrice,
	@RecurringPrice,
	@RecurrenceUnit,
	@RecurrenceLength,
	@IsAddon,
	@InheritableByReseller,
	@ParentPlanID
)

SET @PlanID = SCOPE_IDENTITY()

DECLARE @idoc int
EXEC sp_xml_preparedocument @idoc OUTPUT, @QuotasXml

INSERT INTO HostingPlanResources (PlanID, GroupID, CalculateDiskSpace, CalculateBandwidth)
SELECT DISTINCT @PlanID, GroupID, CalculateDiskSpace, CalculateBandwidth
FROM OPENXML(@idoc, '/plan/groups/group', 1) WITH
(
	GroupID int '@id',
	[Enabled] int '@enabled',
	CalculateDiskSpace bit '@calculateDiskSpace',
	CalculateBandwidth bit '@calculateBandwidth'
) AS XRG
WHERE [Enabled] = 1 AND GroupID IS NOT NULL

INSERT INTO HostingPlanQuotas (PlanID, QuotaID, QuotaValue)
SELECT @PlanID, QuotaID, MAX(QuotaValue)
FROM OPENXML(@idoc, '/plan/quotas/quota', 1) WITH
(
	QuotaID int '@id',
	QuotaValue int '@value'
) AS XQ
WHERE QuotaID IS NOT NULL AND QuotaValue IS NOT NULL
GROUP BY QuotaID

EXEC sp_xml_removedocument @idoc

COMMIT TRAN

RETURN @PlanID
GO
-- Records an infected file a site's scan found (the code calls it once a file).
CREATE PROCEDURE [dbo].[AddInfectedFilesToHistory]
(
	@SiteId int,
	@ScanId int,
	@FileName nvarchar(max) = NULL,
	@VirusName nvarchar(500) = NULL,
	@AddedTime datetime = NULL
)
AS
INSERT INTO AntivirusInfectedFiles (ScanId, SiteId, FileName, VirusName, AddedTime)
VALUES (@ScanId, @SiteId, @FileName, @VirusName, ISNULL(@AddedTime, GETDATE()))
RETURN
GO
-- Gives the space address to the item (0).
CREATE PROCEDURE [dbo].[AddItemIPAddress]
(
	@ActorId int,
	@ItemID int,
	@PackageAddressId int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

UPDATE PackageIPAddresses SET
	ItemID = @ItemID,
	IsPrimary = 0
WHERE
	PackageAddressID = @PackageAddressId
	AND PackageID = @PackageID

RETURN 0
END
GO
-- Adds a private address to the item; its first one becomes primary. The new address's id.
CREATE PROCEDURE [dbo].[AddItemPrivateIPAddress]
(
	@ActorId int,
	@ItemID int,
	@IpAddress varchar(15)
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

DECLARE @IsPrimary bit
SET @IsPrimary = CASE WHEN EXISTS (SELECT PrivateAddressID FROM PrivateIPAddresses WHERE ItemID = @ItemID) THEN 0 ELSE 1 END

INSERT INTO PrivateIPAddresses (ItemID, IPAddress, IsPrimary)
VALUES (@ItemID, @IpAddress, @IsPrimary)

RETURN CAST(SCOPE_IDENTITY() AS int)
END
GO
-- Makes a collection's account (added when missing) a local administrator, as a change not yet applied (AdminNewRecord).
CREATE PROCEDURE [dbo].[AddLocalAdminToRDSCollection]
(
	@RdsCollectionId int,
	@AccountID int
)
AS
IF EXISTS (SELECT ID FROM RDSCollectionUsers WHERE RDSCollectionId = @RdsCollectionId AND AccountID = @AccountID)
	UPDATE RDSCollectionUsers SET AdminMarkedForDeletion = 0, AdminNewRecord = 1
	WHERE RDSCollectionId = @RdsCollectionId AND AccountID = @AccountID
ELSE
	INSERT INTO RDSCollectionUsers (RDSCollectionId, AccountID, IsLocalAdmin, NewRecord, MarkedForDeletion, AdminNewRecord, AdminMarkedForDeletion)
	VALUES (@RdsCollectionId, @AccountID, 0, 1, 0, 1, 0)
RETURN
GO
CREATE PROCEDURE [dbo].[AddLyncUser]
(
	@AccountID int,
	@LyncUserPlanId int,
	@SipAddress nvarchar(300)
)
AS
INSERT INTO LyncUsers (AccountID, LyncUserPlanID, SipAddress, CreatedDate, ModifiedDate)
VALUES (@AccountID, @LyncUserPlanId, @SipAddress, GETDATE(), GETDATE())
RETURN
GO
CREATE PROCEDURE [dbo].[AddLyncUserPlan]
(
	@ItemID int,
	@LyncUserPlanId int = 0,
	@LyncUserPlanName nvarchar(300),
	@LyncUserPlanType int = 0,
	@IsDefault bit = 0
)
AS
IF (((SELECT COUNT(*) FROM LyncUserPlans WHERE ItemID = @ItemID) = 0) AND (ISNULL(@LyncUserPlanType, 0) = 0))
BEGIN
	SET @IsDefault = 1
END
ELSE
BEGIN
	IF ((@IsDefault = 1) AND (ISNULL(@LyncUserPlanType, 0) = 0))
	BEGIN
		UPDATE LyncUserPlans SET IsDefault = 0 WHERE ItemID = @ItemID
	END
END

INSERT INTO LyncUserPlans (ItemID, LyncUserPlanName, LyncUserPlanType, IsDefault)
VALUES (@ItemID, @LyncUserPlanName, @LyncUserPlanType, ISNULL(@IsDefault, 0))

DECLARE @PlanId int
SET @PlanId = SCOPE_IDENTITY()

IF @IsDefault = 1 AND ISNULL(@LyncUserPlanType, 0) = 0
	UPDATE ExchangeOrganizations SET LyncUserPlanID = @PlanId WHERE ItemID = @ItemID

RETURN @PlanId
GO
-- Adds a note with its tags (@LinkedTypesXml: ArrayOfTagItemModel); returns the new note's id. Migration 4704 alters it
-- to take and store @UseInAIDecisionMaking (the column it adds).
CREATE PROCEDURE [dbo].[AddNote]
(
	@Note nvarchar(max),
	@IsPrivate bit,
	@UserId int,
	@LinkedTypesXml ntext,
	@LinkedItemType int,
	@CreatedDate datetime,
	@UpdatedDate datetime,
	@CreatedBy int,
	@UpdatedBy int
)
AS
BEGIN
	DECLARE @noteid int
	DECLARE @idoc int
	INSERT INTO [dbo].[Notes]
		([UserId], [Note], [CreatedDate], [IsPrivate], [UpdatedDate], [CreatedBy], [UpdatedBy])
	VALUES
		(@UserId, @Note, @CreatedDate, @IsPrivate, @UpdatedDate, @CreatedBy, @UpdatedBy)

	SELECT @noteid = SCOPE_IDENTITY()
	EXEC sp_xml_preparedocument @idoc OUTPUT, @LinkedTypesXml

	INSERT INTO [dbo].[TaggedItems]
		([UserId], [TagType], [TagTypeId], [LinkedItemType], [LinkedItemId], [CreatedDate], [TagTypeName])
	SELECT
		@UserId,
		tim.TagTypeInt,
		tim.TagTypeId,
		@LinkedItemType,
		@noteid,
		@CreatedDate,
		tim.Text
	FROM OPENXML(@idoc, '/ArrayOfTagItemModel/TagItemModel', 1) WITH
	(
		TagTypeInt int,
		Id int 'TagTypeId',
		TagTypeId int,
		Text nvarchar(max)
	) tim
	EXEC sp_xml_removedocument @idoc

	SELECT @noteid
END
GO
-- Writes an entry to a note's log.
CREATE PROCEDURE [dbo].[AddNoteLog]
(
	@UserId int,
	@NoteId int,
	@CreatedDate datetime,
	@Comment nvarchar(max)
)
AS
BEGIN
	INSERT INTO [dbo].[NotesLog] ([NoteId], [UserId], [CreatedDate], [Comment])
	VALUES (@NoteId, @UserId, @CreatedDate, ISNULL(@Comment, ''))
END
GO
-- The caller passes every scalar property of O365Offer (AddObjectParameters); the derived ones (ProductId, SkuId,
-- TermDuration, BillingPlan, DisplayNameExtra..., IsAzure, ValidForPurchase) are not stored.
-- As InsertO365Offer (migration 31) does, the offer gets its seat quota "Mos.O." + OfferId in MicrosoftOnlineServices.
CREATE PROCEDURE [dbo].[AddO365Offer]
(
	@OfferId nvarchar(200),
	@ProductId nvarchar(max) = NULL,
	@SkuId nvarchar(max) = NULL,
	@TermDuration nvarchar(max) = NULL,
	@BillingPlan nvarchar(max) = NULL,
	@OfferIdOrigin nvarchar(max) = NULL,
	@DisplayName nvarchar(300) = NULL,
	@DisplayNameExtra nvarchar(max) = NULL,
	@DisplayNameWithExternalExtra nvarchar(max) = NULL,
	@DisplayNameExtraSuffix nvarchar(max) = NULL,
	@IsExternal bit = 0,
	@IsPerpetual bit = 0,
	@OfferUrl nvarchar(500) = NULL,
	@ProductSkuId nvarchar(max) = NULL,
	@LicenseAgreementType int = 0,
	@IsAddOn bit = 0,
	@UnitType nvarchar(50) = NULL,
	@IsNotAvailableForPurchase bit = 0,
	@AlwaysFullQuota bit = 0,
	@NewCommerceHtmlLabel nvarchar(max) = NULL,
	@NewCommerceTextLabel nvarchar(max) = NULL,
	@IsAzure bit = 0,
	@IsAvailable bit = 0,
	@ValidForPurchase bit = 0
)
AS
BEGIN
	SET NOCOUNT ON

	INSERT INTO [dbo].[O365Offers]
	(
		[OfferId],
		[DisplayName],
		[OfferUrl],
		[LicenseAgreementType],
		[IsAddon],
		[UnitType],
		[IsNotAvailableForPurchase]
	)
	VALUES
	(
		@OfferId,
		@DisplayName,
		@OfferUrl,
		ISNULL(@LicenseAgreementType, 0),
		ISNULL(@IsAddOn, 0),
		@UnitType,
		ISNULL(@IsNotAvailableForPurchase, 0)
	)

	DECLARE @GroupID int
	SELECT @GroupID = [GroupID] FROM [dbo].[ResourceGroups] WHERE [GroupName] = N'MicrosoftOnlineServices'

	IF @GroupID IS NOT NULL
	BEGIN
		DECLARE @QuotaName nvarchar(100) = N'Mos.O.' + @OfferId
		DECLARE @QuotaDescription nvarchar(1000) = ISNULL(@DisplayName, @OfferId) + N', seats'

		IF NOT EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaName] = @QuotaName)
		BEGIN
			DECLARE @QuotaID int = 60000
			WHILE EXISTS (SELECT 1 FROM [dbo].[Quotas] WHERE [QuotaID] = @QuotaID)
				SET @QuotaID = @QuotaID + 1

			DECLARE @QuotaOrder int
			SELECT @QuotaOrder = MAX([QuotaOrder]) FROM [dbo].[Quotas] WHERE [GroupID] = @GroupID

			INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID])
			VALUES (@QuotaID, @GroupID, ISNULL(@QuotaOrder, 0) + 1, @QuotaName, @QuotaDescription, 4, 0, NULL)
		END
	END
END
GO
-- The caller passes O365OfferPrice's properties; Id is new.
CREATE PROCEDURE [dbo].[AddO365OfferPrice]
(
	@Id int = 0,
	@OfferId nvarchar(200),
	@Currency nvarchar(10),
	@ListPrice float = 0,
	@ErpPrice float = 0
)
AS
INSERT INTO [dbo].[O365OfferPrice] ([OfferId], [Currency], [ListPrice], [ErpPrice])
VALUES (@OfferId, @Currency, ISNULL(@ListPrice, 0), ISNULL(@ErpPrice, 0))
GO
-- One offer (OfferId) referenced by another (ParentOfferId). BaseOfferId is the caller's OfferId without its term and
-- billing plan: not stored.
CREATE PROCEDURE [dbo].[AddO365OfferReference]
(
	@OfferId nvarchar(200),
	@ParentOfferId nvarchar(200),
	@BaseOfferId nvarchar(200) = NULL
)
AS
INSERT INTO [dbo].[Office365OfferReferences] ([OfferId], [ParentOfferId])
VALUES (@OfferId, @ParentOfferId)
GO
CREATE PROCEDURE [dbo].[AddO365OfferResourceGroup]
(
	@OfferId nvarchar(200),
	@ResourceGroupId int
)
AS
IF NOT EXISTS (SELECT 1 FROM [dbo].[O365OfferResourceGroups] WHERE [OfferId] = @OfferId AND [ResourceGroupId] = @ResourceGroupId)
	INSERT INTO [dbo].[O365OfferResourceGroups] ([OfferId], [ResourceGroupId])
	VALUES (@OfferId, @ResourceGroupId)
GO
-- The caller passes O365UserLicense's scalar properties; OfferUrl and IsAddon belong to the offer and Id is new.
CREATE PROCEDURE [dbo].[AddO365UserLicense]
(
	@Id int = 0,
	@ItemId int,
	@AccountId int,
	@SkuId uniqueidentifier,
	@OfferId nvarchar(200) = NULL,
	@OfferUrl nvarchar(500) = NULL,
	@Name nvarchar(256) = NULL,
	@IsExternal bit = 0,
	@IsAddon bit = 0
)
AS
INSERT INTO [dbo].[O365UserLicenses] ([AccountID], [ItemID], [OfferId], [SkuId], [Name], [IsExternal])
VALUES (@AccountId, @ItemId, @OfferId, @SkuId, @Name, @IsExternal)
GO
-- Enables an organization account for OCS with its server id. Migration 3122 drops it.
CREATE PROCEDURE [dbo].[AddOCSUser]
(
	@AccountID int,
	@InstanceId nvarchar(50)
)
AS
INSERT INTO OCSUsers (AccountID, InstanceID, CreatedDate, ModifiedDate)
VALUES (@AccountID, @InstanceId, GETDATE(), GETDATE())
RETURN
GO
-- Keeps an account's pending password reset: the caller passes the properties of PasswordResetState (RestoreType as
-- UserPasswordRestoreType's value, stored by name as CreatePasswordResetStates writes it).
CREATE PROCEDURE [dbo].[AddOrUpdateAccountPasswordResetState]
(
	@AccountId int,
	@NotifyAfter datetime,
	@RestoreType int,
	@Address nvarchar(max) = NULL,
	@ResetReason nvarchar(256) = NULL,
	@NumberOfReminders int = 0,
	@LastReminderTime datetime = NULL
)
AS
BEGIN
	DECLARE @RestoreTypeName nvarchar(10) = CASE @RestoreType WHEN 1 THEN N'Sms' WHEN 2 THEN N'OneTimePassword' ELSE N'Email' END

	IF EXISTS (SELECT 1 FROM [dbo].[ExchangeAccountPasswordResetState] WHERE [AccountID] = @AccountId)
		UPDATE [dbo].[ExchangeAccountPasswordResetState]
		SET [NotifyAfter] = @NotifyAfter,
			[RestoreType] = @RestoreTypeName,
			[Address] = @Address,
			[ResetReason] = @ResetReason,
			[NumberOfReminders] = ISNULL(@NumberOfReminders, 0),
			[LastReminderTime] = @LastReminderTime
		WHERE [AccountID] = @AccountId
	ELSE
		INSERT INTO [dbo].[ExchangeAccountPasswordResetState]
			([AccountID], [NotifyAfter], [RestoreType], [Address], [ResetReason], [NumberOfReminders], [LastReminderTime])
		VALUES
			(@AccountId, @NotifyAfter, @RestoreTypeName, @Address, @ResetReason, ISNULL(@NumberOfReminders, 0), @LastReminderTime)
END
GO
-- Adds or rewrites a remote AD user of a device (found by its user principal name); returns its ID. Migration 2181
-- alters it.
CREATE PROCEDURE [dbo].[AddOrUpdateRemoteAdUser]
(
	@DeviceId INT,
	@UserPrincipalName NVARCHAR(500) = NULL,
	@DisplayName NVARCHAR(500) = NULL,
	@Info NVARCHAR(MAX) = NULL
)
AS
BEGIN TRANSACTION
BEGIN TRY
	EXEC OpenCYNEDEXKey

	IF (SELECT COUNT(ID) FROM RemoteAdUsersDecrypted WHERE DeviceId = @DeviceId and UserPrincipalName = @UserPrincipalName) > 1
	BEGIN
		DELETE FROM RemoteAdUsersDecrypted WHERE DeviceId = @DeviceId and UserPrincipalName = @UserPrincipalName
	END

	DECLARE @Id INT = (SELECT ID FROM RemoteAdUsersDecrypted WHERE DeviceId = @DeviceId and UserPrincipalName = @UserPrincipalName)

	IF @Id > 0
		UPDATE RemoteAdUsers
		SET DisplayName = dbo.NewFieldEncrypt(@DisplayName),
			UserPrincipalName = dbo.NewFieldEncrypt(@UserPrincipalName),
			Info = dbo.NewBigFieldEncrypt(@Info)
		WHERE [ID] = @Id
	ELSE
	BEGIN
		INSERT INTO RemoteAdUsers (DeviceId, UserPrincipalName, DisplayName, Info)
		VALUES (@DeviceId, dbo.NewFieldEncrypt(@UserPrincipalName), dbo.NewFieldEncrypt(@DisplayName), dbo.NewBigFieldEncrypt(@Info))
		SET @Id = SCOPE_IDENTITY();
	END
	EXEC CloseCYNEDEXKey
	SELECT @Id;
	COMMIT TRANSACTION
END TRY
BEGIN CATCH
	ROLLBACK TRANSACTION
	EXEC CloseCYNEDEXKey
	DECLARE
		@ErrorMessage NVARCHAR(4000),
		@ErrorSeverity INT,
		@ErrorState INT;
	SELECT
		@ErrorMessage = ERROR_MESSAGE(),
		@ErrorSeverity = ERROR_SEVERITY(),
		@ErrorState = ERROR_STATE();
	RAISERROR (@ErrorMessage, @ErrorSeverity, @ErrorState);
END CATCH
GO
-- Records a certificate installed on a web site (from a PFX or Let's Encrypt) as installed; its hash and details stored
-- encrypted like the other certificates.
CREATE PROCEDURE [dbo].[AddPFX]
(
	@ActorId int,
	@PackageId int,
	@SiteID int,
	@UserID int,
	@Hostname nvarchar(255),
	@FriendlyName nvarchar(255),
	@DistinguishedName nvarchar(500),
	@CsrLength int,
	@SerialNumber nvarchar(250),
	@ValidFrom datetime,
	@ExpiryDate datetime,
	@IsLetsEncryptCertificate bit = 0,
	@SAN nvarchar(max) = NULL,
	@Hash varbinary(max)
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @HashText nvarchar(max)
SELECT @HashText = CAST(N'' AS xml).value('xs:base64Binary(sql:column("HashColumn"))', 'nvarchar(max)')
FROM (SELECT @Hash AS HashColumn) A

EXEC OpenCYNEDEXKey

-- a certificate installed again for the site replaces the earlier record
DELETE FROM SSLCertificates WHERE SiteID = @SiteID AND Installed = 1 AND IsRenewal = 0
	AND dbo.NewFieldDecrypt(SerialNumber) = @SerialNumber

INSERT INTO SSLCertificates
(
	UserID, SiteID, FriendlyName, Hostname, DistinguishedName, CSRLength, SerialNumber, ValidFrom, ExpiryDate,
	Hash, Installed, IsRenewal, IsLetsEncryptCertificate, SAN
)
VALUES
(
	@UserID, @SiteID, @FriendlyName, @Hostname, @DistinguishedName, @CsrLength, dbo.NewFieldEncrypt(@SerialNumber),
	@ValidFrom, @ExpiryDate, dbo.NewFieldEncrypt(@HashText), 1, 0, @IsLetsEncryptCertificate, dbo.NewFieldEncrypt(@SAN)
)

EXEC CloseCYNEDEXKey
RETURN
GO
-- Adds a package (hosting space) from a plan below the plan's package; rolled back, with the quotas it would exceed
-- returned, when its parent has not enough. Migration 2215 alters it.
CREATE PROCEDURE [dbo].[AddPackage]
(
	@ActorID int,
	@PackageID int OUTPUT,
	@UserID int,
	@PackageName nvarchar(300),
	@PackageComments ntext,
	@StatusID int,
	@PlanID int,
	@PurchaseDate datetime
)
AS

DECLARE @ParentPackageID int, @PlanServerID int
SELECT @ParentPackageID = PackageID, @PlanServerID = ServerID FROM HostingPlans
WHERE PlanID = @PlanID

IF @ParentPackageID = 0 OR @ParentPackageID IS NULL
SELECT @ParentPackageID = PackageID FROM Packages
WHERE ParentPackageID IS NULL 


IF dbo.CheckActorPackageRights(@ActorID, @ParentPackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1);
	RETURN;
END

BEGIN TRAN

EXEC OpenCYNEDEXKey


INSERT INTO Packages
(
	ParentPackageID,
	UserID,
	PackageName,
	PackageComments,
	ServerID,
	StatusID,
	PlanID,
	PurchaseDate	
)
VALUES
(
	@ParentPackageID,
	@UserID,
	@PackageName,
	dbo.NewFieldEncrypt(@PackageComments),
	@PlanServerID,
	@StatusID,
	@PlanID,
	@PurchaseDate
)

SET @PackageID = SCOPE_IDENTITY()


INSERT INTO PackagesTreeCache (ParentPackageID, PackageID)
SELECT PackageID, @PackageID FROM dbo.PackageParents(@PackageID)

DECLARE @ExceedingQuotas AS TABLE (QuotaID int, QuotaName nvarchar(120), QuotaValue int)
INSERT INTO @ExceedingQuotas
SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0

SELECT * FROM @ExceedingQuotas

EXEC CloseCYNEDEXKey

IF EXISTS(SELECT * FROM @ExceedingQuotas)
BEGIN
	ROLLBACK TRAN
	RETURN
END

COMMIT TRAN

RETURN
GO
-- Adds an add-on to a package; rolled back, with the quotas it would exceed returned, when the parent has not enough.
-- Migration 4278 alters it (and adds Ticket).
CREATE PROCEDURE [dbo].[AddPackageAddon]
(
	@ActorID int,
	@PackageAddonID int OUTPUT,
	@PackageID int,
	@PlanID int,
	@Quantity int,
	@StatusID int,
	@PurchaseDate datetime,
	@Comments ntext,
	@Ticket nvarchar(max)
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN

DECLARE @ParentPackageID int
SELECT @ParentPackageID = ParentPackageID FROM Packages
WHERE PackageID = @PackageID

-- insert record
INSERT INTO PackageAddons
(
	PackageID,
	PlanID,
	PurchaseDate,
	Quantity,
	StatusID,
	Comments
)
VALUES
(
	@PackageID,
	@PlanID,
	@PurchaseDate,
	@Quantity,
	@StatusID,
	@Comments
)

SET @PackageAddonID = SCOPE_IDENTITY()

DECLARE @ExceedingQuotas AS TABLE (QuotaID int, QuotaName nvarchar(50), QuotaValue int)
INSERT INTO @ExceedingQuotas
SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0

SELECT * FROM @ExceedingQuotas

IF EXISTS(SELECT * FROM @ExceedingQuotas)
BEGIN
	ROLLBACK TRAN
	RETURN
END

COMMIT TRAN
RETURN
GO
-- Writes an entry to a documentation password's log (PasswordsLog, migration 2152).
CREATE PROCEDURE [dbo].[AddPasswordLog]
(
	@UserId int,
	@PasswordId int,
	@CreatedDate datetime,
	@Comment nvarchar(max)
)
AS
BEGIN
	INSERT INTO [dbo].[PasswordsLog] ([PasswordId], [UserId], [CreatedDate], [Comment])
	VALUES (@PasswordId, @UserId, @CreatedDate, ISNULL(@Comment, ''))
END
GO
-- Stores the invitation code sent to a new peer; returns its id.
CREATE PROCEDURE [dbo].[AddPeerInvitation]
(
	@UserId int,
	@InviteCode nvarchar(255),
	@CreatedCode datetime,
	@ExpiredCode datetime
)
AS
INSERT INTO PeerInvitations (UserId, InviteCode, CreatedCode, ExpiredCode)
VALUES (@UserId, @InviteCode, @CreatedCode, @ExpiredCode)

RETURN SCOPE_IDENTITY()
GO
-- Adds a peer role owned by @OwnerUserId; returns its id (-1 when the actor may not).
CREATE PROCEDURE [dbo].[AddPeerRole]
(
	@ActorId int,
	@OwnerUserId int,
	@Name nvarchar(255)
)
AS
IF dbo.CheckActorUserRights(@ActorId, @OwnerUserId) = 0
RETURN -1

INSERT INTO PeerRoles (OwnerUserId, Name) VALUES (@OwnerUserId, @Name)

RETURN SCOPE_IDENTITY()
GO
-- Gives a peer role an access to a page or one of its controls (replacing the one it had).
CREATE PROCEDURE [dbo].[AddPeerRoleModule]
(
	@ActorId int,
	@UserId int,
	@PeerRoleId int,
	@Page nvarchar(255),
	@Control nvarchar(255),
	@AccessType int
)
AS
DECLARE @OwnerUserId int
SELECT @OwnerUserId = OwnerUserId FROM PeerRoles WHERE ID = @PeerRoleId

IF dbo.CheckActorUserRights(@ActorId, @OwnerUserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

DELETE FROM PeerRoleModules WHERE PeerRoleId = @PeerRoleId AND Page = @Page AND Control = ISNULL(@Control, N'')

INSERT INTO PeerRoleModules (PeerRoleId, Page, Control, AccessType)
VALUES (@PeerRoleId, @Page, ISNULL(@Control, N''), @AccessType)
RETURN
GO
-- Adds a remote desktop collection to an organization; returns its id.
CREATE PROCEDURE [dbo].[AddRDSCollection]
(
	@ItemID int,
	@Name nvarchar(255),
	@Description nvarchar(255),
	@DisplayName nvarchar(255)
)
AS
INSERT INTO RDSCollections (ItemID, Name, Description, DisplayName)
VALUES (@ItemID, @Name, @Description, @DisplayName)

RETURN SCOPE_IDENTITY()
GO
-- Gives a collection a value of an RDP setting.
CREATE PROCEDURE [dbo].[AddRDSCollectionCustomSetting]
(
	@RdsCollectionId int,
	@RdpSettingId int,
	@Value nvarchar(max)
)
AS
INSERT INTO RDSCollectionCustomSettings (RdpSettingId, RdsCollectionId, Value)
VALUES (@RdpSettingId, @RdsCollectionId, @Value)
RETURN
GO
-- Adds a collection's session settings row. Migration 4073 alters it.
CREATE PROCEDURE [dbo].[AddRDSCollectionSettings]
(
	@RDSCollectionSettingsID INT OUTPUT,
	@RDSCollectionID INT,
	@DisconnectedSessionLimitMin INT, 
	@ActiveSessionLimitMin INT,
	@IdleSessionLimitMin INT,
	@BrokenConnectionAction NVARCHAR(20),
	@AutomaticReconnectionEnabled BIT,
	@TemporaryFoldersDeletedOnExit BIT,
	@TemporaryFoldersPerSession BIT,
	@ClientDeviceRedirectionOptions NVARCHAR(250),
	@ClientPrinterRedirected BIT,
	@ClientPrinterAsDefault BIT,
	@RDEasyPrintDriverEnabled BIT,
	@MaxRedirectedMonitors INT,
	@SecurityLayer  NVARCHAR(30),
	@EncryptionLevel NVARCHAR(30),
	@AuthenticateUsingNLA BIT
)
AS

INSERT INTO RDSCollectionSettings
(
	RdsCollectionID,
	DisconnectedSessionLimitMin, 
	ActiveSessionLimitMin,
	IdleSessionLimitMin,
	BrokenConnectionAction,
	AutomaticReconnectionEnabled,
	TemporaryFoldersDeletedOnExit,
	TemporaryFoldersPerSession,
	ClientDeviceRedirectionOptions,
	ClientPrinterRedirected,
	ClientPrinterAsDefault,
	RDEasyPrintDriverEnabled,
	MaxRedirectedMonitors,
	SecurityLayer,
	EncryptionLevel,
	AuthenticateUsingNLA
)
VALUES
(
	@RDSCollectionID,
	@DisconnectedSessionLimitMin, 
	@ActiveSessionLimitMin,
	@IdleSessionLimitMin,
	@BrokenConnectionAction,
	@AutomaticReconnectionEnabled,
	@TemporaryFoldersDeletedOnExit,
	@TemporaryFoldersPerSession,
	@ClientDeviceRedirectionOptions,
	@ClientPrinterRedirected,
	@ClientPrinterAsDefault,
	@RDEasyPrintDriverEnabled,
	@MaxRedirectedMonitors,
	@SecurityLayer,
	@EncryptionLevel,
	@AuthenticateUsingNLA
)

SET @RDSCollectionSettingsID = SCOPE_IDENTITY()

RETURN
GO
-- Stores a message sent to a collection's sessions and who sent it; returns its id.
CREATE PROCEDURE [dbo].[AddRDSMessage]
(
	@RdsCollectionId int,
	@MessageText nvarchar(max),
	@Username nvarchar(250)
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO RDSMessages (RDSCollectionId, MessageText, UserName, [Date])
VALUES (@RdsCollectionId, dbo.NewFieldEncrypt(@MessageText), @Username, GETDATE())

DECLARE @Id int = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey

RETURN @Id
GO
-- The new RDS server's id.
CREATE PROCEDURE [dbo].[AddRDSServer]
(
	@Name nvarchar(255),
	@FqdName nvarchar(255),
	@Description nvarchar(255),
	@NetBiosName nvarchar(255),
	@ServerId int = NULL,
	@AzureServiceId int = NULL
)
AS
DECLARE @RDSServerId int

INSERT INTO RDSServers (Name, FqdName, Description, NetBiosName, ServerId, AzureServiceId, ConnectionEnabled)
VALUES (@Name, @FqdName, @Description, @NetBiosName, @ServerId, @AzureServiceId, 1)

SET @RDSServerId = SCOPE_IDENTITY()

RETURN @RDSServerId
GO
CREATE PROCEDURE [dbo].[AddRDSServerToCollection]
(
	@ServerId int,
	@RdsCollectionId int
)
AS
UPDATE RDSServers SET RDSCollectionId = @RdsCollectionId
WHERE ID = @ServerId

RETURN
GO
CREATE PROCEDURE [dbo].[AddRDSServerToOrganization]
(
	@ItemID int,
	@ServerId int
)
AS
UPDATE RDSServers
SET ItemID = @ItemID
WHERE ID = @ServerId
RETURN
GO
-- Adds an account to a collection, as a change not yet applied (NewRecord).
CREATE PROCEDURE [dbo].[AddRDSUserToRDSCollection]
(
	@RdsCollectionId int,
	@AccountID int
)
AS
IF EXISTS (SELECT ID FROM RDSCollectionUsers WHERE RDSCollectionId = @RdsCollectionId AND AccountID = @AccountID)
	UPDATE RDSCollectionUsers SET MarkedForDeletion = 0, NewRecord = 1
	WHERE RDSCollectionId = @RdsCollectionId AND AccountID = @AccountID
ELSE
	INSERT INTO RDSCollectionUsers (RDSCollectionId, AccountID, IsLocalAdmin, NewRecord, MarkedForDeletion, AdminNewRecord, AdminMarkedForDeletion)
	VALUES (@RdsCollectionId, @AccountID, 0, 1, 0, 0, 0)
RETURN
GO
-- Keeps the certificate of an RDS service (the file as base64 text, its password as the bytes passed); returns its id.
CREATE PROCEDURE [dbo].[AddRdsCertificate]
(
	@ServiceId int,
	@Content nvarchar(max),
	@Hash varbinary(max),
	@FileName nvarchar(255),
	@ValidFrom datetime = NULL,
	@ExpiryDate datetime = NULL
)
AS
BEGIN
	INSERT INTO [dbo].[RDSCertificates] ([ServiceId], [Content], [Hash], [FileName], [ValidFrom], [ExpiryDate])
	VALUES (@ServiceId, @Content, @Hash, @FileName, @ValidFrom, @ExpiryDate)

	RETURN SCOPE_IDENTITY()
END
GO
-- Adds a collection's user profile disk; returns its Id. The caller passes every field of its
-- RdsCollectionProfileDisk, Id included (ignored: the table numbers the rows).
CREATE PROCEDURE [dbo].[AddRdsProfileDisk]
(
	@Id INT = NULL,
	@RdsCollectionId INT,
	@StorageFolderId INT,
	@StorageSpaceId INT,
	@DiskPath NVARCHAR(MAX),
	@MaxUserProfileDiskSizeGB INT = NULL,
	@IncludeFilePath NVARCHAR(MAX) = NULL,
	@IncludeFolderPath NVARCHAR(MAX) = NULL,
	@ExcludeFilePath NVARCHAR(MAX) = NULL,
	@ExcludeFolderPath NVARCHAR(MAX) = NULL
)
AS
INSERT INTO RDSCollectionProfileDisks
(
	RdsCollectionId,
	StorageFolderId,
	StorageSpaceId,
	DiskPath,
	MaxUserProfileDiskSizeGB,
	IncludeFilePath,
	IncludeFolderPath,
	ExcludeFilePath,
	ExcludeFolderPath
)
VALUES
(
	@RdsCollectionId,
	@StorageFolderId,
	@StorageSpaceId,
	@DiskPath,
	@MaxUserProfileDiskSizeGB,
	@IncludeFilePath,
	@IncludeFolderPath,
	@ExcludeFilePath,
	@ExcludeFolderPath
)

RETURN SCOPE_IDENTITY()
GO
-- Records a run of a schedule; returns the record's id. Only the schedule's space's rights holders may.
CREATE PROCEDURE [dbo].[AddScheduleHistory]
(
	@ActorId int,
	@ScheduleId int,
	@StartTime datetime,
	@FinishTime datetime,
	@StatusId nvarchar(50),
	@ExecutionLog nvarchar(max)
)
AS
DECLARE @PackageID int
SELECT @PackageID = [PackageID] FROM [dbo].[Schedule] WHERE [ScheduleID] = @ScheduleId

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN 0
END

INSERT INTO [dbo].[ScheduleHistory] ([ScheduleID], [StartTime], [FinishTime], [StatusID], [ExecutionLog])
VALUES (@ScheduleId, @StartTime, @FinishTime, @StatusId, @ExecutionLog)

RETURN SCOPE_IDENTITY()
GO
-- The directory-security columns (ADSslEnabled, ADDomainControllers, ADPrimaryDomainController) come with migrations
-- 2224 and 2230, which alter this procedure to store them; until then they are taken and not kept.
CREATE PROCEDURE [dbo].[AddServer]
(
	@ServerID int OUTPUT,
	@ServerName nvarchar(100),
	@ServerUrl nvarchar(100),
	@Password nvarchar(max),
	@Comments ntext,
	@VirtualServer bit,
	@InstantDomainAlias nvarchar(200),
	@PrimaryGroupID int,
	@ADEnabled bit,
	@ADRootDomain nvarchar(200),
	@ADDomainControllers nvarchar(200) = NULL,
	@ADPrimaryDomainController nvarchar(200) = NULL,
	@ADSslEnabled bit = NULL,
	@ADUsername nvarchar(100),
	@ADPassword nvarchar(max),
	@ADAuthenticationType varchar(50)
)
AS

IF @PrimaryGroupID = 0
SET @PrimaryGroupID = NULL

INSERT INTO Servers
(
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADEnabled,
	ADRootDomain,
	ADUsername,
	ADPassword,
	ADAuthenticationType
)
VALUES
(
	@ServerName,
	@ServerUrl,
	@Password,
	@Comments,
	@VirtualServer,
	@InstantDomainAlias,
	@PrimaryGroupID,
	@ADEnabled,
	@ADRootDomain,
	@ADUsername,
	@ADPassword,
	@ADAuthenticationType
)

SET @ServerID = SCOPE_IDENTITY()

RETURN
GO
-- The new service's id; its provider's default properties become its first settings.
CREATE PROCEDURE [dbo].[AddService]
(
	@ServerId int,
	@ProviderId int,
	@ServiceName nvarchar(100),
	@ServiceQuotaValue int,
	@ClusterId int,
	@Comments ntext
)
AS
BEGIN

DECLARE @ServiceID int

IF @ClusterId = 0
SET @ClusterId = NULL

BEGIN TRAN

INSERT INTO Services
(
	ServerID,
	ProviderID,
	ServiceName,
	ServiceQuotaValue,
	ClusterID,
	Comments
)
VALUES
(
	@ServerId,
	@ProviderId,
	@ServiceName,
	@ServiceQuotaValue,
	@ClusterId,
	@Comments
)

SET @ServiceID = SCOPE_IDENTITY()

INSERT INTO ServiceProperties (ServiceID, PropertyName, PropertyValue)
SELECT @ServiceID, PropertyName, PropertyValue
FROM ServiceDefaultProperties
WHERE ProviderID = @ProviderId

COMMIT TRAN

RETURN @ServiceID
END
GO
-- Stores the item (its type by name, of the service's group where types share a name) with the properties of
-- /properties/property (@name, @value); the new item's id.
CREATE PROCEDURE [dbo].[AddServiceItem]
(
	@ActorId int,
	@ServiceId int,
	@PackageId int,
	@ItemName nvarchar(500),
	@ItemTypeName nvarchar(200),
	@XmlProperties ntext
)
AS
BEGIN

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

IF @ServiceId = 0
SET @ServiceId = NULL

IF @PackageId = 0
SET @PackageId = NULL

DECLARE @GroupID int
SELECT @GroupID = P.GroupID FROM Services AS S
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
WHERE S.ServiceID = @ServiceId

DECLARE @ItemTypeID int
SELECT TOP 1 @ItemTypeID = ItemTypeID FROM ServiceItemTypes
WHERE TypeName = @ItemTypeName
ORDER BY CASE WHEN GroupID = @GroupID THEN 0 ELSE 1 END, ItemTypeID

DECLARE @ItemID int

BEGIN TRAN

INSERT INTO ServiceItems
(
	PackageID,
	ServiceID,
	ItemName,
	ItemTypeID,
	CreatedDate
)
VALUES
(
	@PackageId,
	@ServiceId,
	@ItemName,
	@ItemTypeID,
	GETDATE()
)

SET @ItemID = SCOPE_IDENTITY()

DECLARE @idoc int
EXEC sp_xml_preparedocument @idoc OUTPUT, @XmlProperties

INSERT INTO ServiceItemProperties (ItemID, PropertyName, PropertyValue)
SELECT @ItemID, XP.PropertyName, XP.PropertyValue
FROM OPENXML(@idoc, '/properties/property', 1) WITH
(
	PropertyName nvarchar(50) '@name',
	PropertyValue nvarchar(max) '@value'
) AS XP

EXEC sp_xml_removedocument @idoc

COMMIT TRAN

RETURN @ItemID
END
GO
-- The caller passes SkypeOnlineUserPlan's scalar properties (AddObjectParameters); the policy names are derived and the
-- obsolete Lync-era flags are not stored. Migration 4285 drops this procedure with the Skype Online tables.
-- Returns the new plan's id; the organization's first plan becomes its default.
CREATE PROCEDURE [dbo].[AddSkypeOnlineUserPlan]
(
	@ItemID int,
	@PlanId int = 0,
	@PlanName nvarchar(300) = NULL,
	@PlanType int = 0,
	@IsDefault bit = 0,
	@IM bit = 0,
	@EnterpriseVoiceEnabled bit = 0,
	@TelephonyVoicePolicy nvarchar(300) = NULL,
	@TelephonyDialPlanPolicy nvarchar(300) = NULL,
	@EnableOutsideVoice bit = 0,
	@EnableMobility bit = 0,
	@MobilityPolicyName nvarchar(max) = NULL,
	@AllowIPVideo bit = 0,
	@ConferencingPolicyName nvarchar(max) = NULL,
	@EnableFederationAccess bit = 0,
	@EnableOutsideAccess bit = 0,
	@ExternalAccessPolicyName nvarchar(max) = NULL,
	@Federation bit = 0,
	@Conferencing bit = 0,
	@EnterpriseVoice bit = 0,
	@Mobility bit = 0,
	@MobilityEnableOutsideVoice bit = 0,
	@VoicePolicy int = 0,
	@RemoteUserAccess bit = 0,
	@PublicIMConnectivity bit = 0,
	@AllowOrganizeMeetingsWithExternalAnonymous bit = 0,
	@Telephony int = 0,
	@ServerURI nvarchar(max) = NULL,
	@ArchivePolicy nvarchar(max) = NULL
)
AS
BEGIN
	SET NOCOUNT ON

	IF NOT EXISTS (SELECT 1 FROM [dbo].[SkypeOnlineUserPlans] WHERE [ItemID] = @ItemID)
		SET @IsDefault = 1
	ELSE IF @IsDefault = 1
		UPDATE [dbo].[SkypeOnlineUserPlans] SET [IsDefault] = 0 WHERE [ItemID] = @ItemID

	INSERT INTO [dbo].[SkypeOnlineUserPlans]
	(
		[ItemID],
		[PlanName],
		[PlanType],
		[IsDefault],
		[IM],
		[EnterpriseVoiceEnabled],
		[TelephonyVoicePolicy],
		[TelephonyDialPlanPolicy],
		[EnableOutsideVoice],
		[EnableMobility],
		[AllowIPVideo],
		[EnableFederationAccess],
		[EnableOutsideAccess]
	)
	VALUES
	(
		@ItemID,
		@PlanName,
		ISNULL(@PlanType, 0),
		ISNULL(@IsDefault, 0),
		ISNULL(@IM, 0),
		ISNULL(@EnterpriseVoiceEnabled, 0),
		@TelephonyVoicePolicy,
		@TelephonyDialPlanPolicy,
		ISNULL(@EnableOutsideVoice, 0),
		ISNULL(@EnableMobility, 0),
		ISNULL(@AllowIPVideo, 0),
		ISNULL(@EnableFederationAccess, 0),
		ISNULL(@EnableOutsideAccess, 0)
	)

	DECLARE @PlanIdNew int = SCOPE_IDENTITY()

	IF @IsDefault = 1
		UPDATE [dbo].[ExchangeOrganizations] SET [SkypeOnlineUserPlanID] = @PlanIdNew WHERE [ItemID] = @ItemID

	RETURN @PlanIdNew
END
GO
CREATE PROCEDURE [dbo].[AddStorageSpaceLevelResourceGroup]
(
	@LevelId INT,
	@GroupId INT
)
AS
IF NOT EXISTS (SELECT 1 FROM StorageSpaceLevelResourceGroups WHERE LevelId = @LevelId AND GroupId = @GroupId)
	INSERT INTO StorageSpaceLevelResourceGroups (LevelId, GroupId) VALUES (@LevelId, @GroupId)
RETURN
GO
-- The new level's id. The level's quota (ServiceLevel.<name>, users of the level) joins the "Service Levels" group.
CREATE PROCEDURE [dbo].[AddSupportServiceLevel]
(
	@LevelName nvarchar(100),
	@LevelDescription nvarchar(1000),
	@Color nvarchar(6) = N'FFFFFF'
)
AS
BEGIN

	DECLARE @LevelID int, @GroupID int, @QuotaID int, @QuotaOrder int, @QuotaName nvarchar(100)

	SET @QuotaName = N'ServiceLevel.' + @LevelName

	BEGIN TRAN

	INSERT INTO SupportServiceLevels (LevelName, LevelDescription, Color)
	VALUES (@LevelName, @LevelDescription, ISNULL(@Color, N'FFFFFF'))

	SET @LevelID = SCOPE_IDENTITY()

	SELECT @GroupID = GroupID FROM ResourceGroups WHERE GroupName = 'Service Levels'

	IF @GroupID IS NOT NULL AND NOT EXISTS (SELECT QuotaID FROM Quotas WHERE QuotaName = @QuotaName)
	BEGIN
		SELECT @QuotaID = ISNULL(MAX(QuotaID), 0) + 1 FROM Quotas WITH (UPDLOCK, HOLDLOCK)
		SELECT @QuotaOrder = ISNULL(MAX(QuotaOrder), 0) + 1 FROM Quotas WHERE GroupID = @GroupID

		INSERT INTO Quotas (QuotaID, GroupID, QuotaOrder, QuotaName, QuotaDescription, QuotaTypeID, ServiceQuota)
		VALUES (@QuotaID, @GroupID, @QuotaOrder, @QuotaName, @LevelName + ', users', 2, 0)
	END

	COMMIT TRAN

	RETURN @LevelID
END
GO
-- Tags a documentation item (LinkedItemType, LinkedItemId) with a customer, organization, device ... (TagType, TagTypeId).
CREATE PROCEDURE [dbo].[AddTaggedItem]
(
	@UserId int,
	@TagType int,
	@TagTypeId int,
	@LinkedItemType int,
	@LinkedItemId int,
	@CreatedDate datetime,
	@TagTypeName nvarchar(max) = NULL
)
AS
BEGIN
	INSERT INTO [dbo].[TaggedItems] ([UserId], [TagType], [TagTypeId], [LinkedItemType], [LinkedItemId], [CreatedDate], [TagTypeName])
	VALUES (@UserId, @TagType, @TagTypeId, @LinkedItemType, @LinkedItemId, @CreatedDate, @TagTypeName)
END
GO
-- Tags a documentation item unless it already carries the tag; the caller reads the rows affected (0: already there).
CREATE PROCEDURE [dbo].[AddTaggedItemIfNotExists]
(
	@UserId int,
	@TagType int,
	@TagTypeId int,
	@LinkedItemType int,
	@LinkedItemId int,
	@CreatedDate datetime,
	@TagTypeName nvarchar(max) = NULL
)
AS
BEGIN
	IF NOT EXISTS (SELECT 1 FROM [dbo].[TaggedItems]
		WHERE [TagType] = @TagType AND [TagTypeId] = @TagTypeId AND [LinkedItemType] = @LinkedItemType AND [LinkedItemId] = @LinkedItemId)
		INSERT INTO [dbo].[TaggedItems] ([UserId], [TagType], [TagTypeId], [LinkedItemType], [LinkedItemId], [CreatedDate], [TagTypeName])
		VALUES (@UserId, @TagType, @TagTypeId, @LinkedItemType, @LinkedItemId, @CreatedDate, @TagTypeName)
END
GO
-- The caller passes every scalar property of O365Offer (AddObjectParameters); the derived ones (ProductId, SkuId,
-- TermDuration, BillingPlan, DisplayNameExtra..., IsAzure, ValidForPurchase) are not stored.
-- Returns the offer's prerequisite offers (O365OffersHierarchy: the add-on is ChildOfferId, its prerequisite OfferId).
CREATE PROCEDURE [dbo].[AddToO365OfferPrerequisiteOffers]
(
	@OfferId nvarchar(200),
	@ProductId nvarchar(max) = NULL,
	@SkuId nvarchar(max) = NULL,
	@TermDuration nvarchar(max) = NULL,
	@BillingPlan nvarchar(max) = NULL,
	@OfferIdOrigin nvarchar(max) = NULL,
	@DisplayName nvarchar(300) = NULL,
	@DisplayNameExtra nvarchar(max) = NULL,
	@DisplayNameWithExternalExtra nvarchar(max) = NULL,
	@DisplayNameExtraSuffix nvarchar(max) = NULL,
	@IsExternal bit = 0,
	@IsPerpetual bit = 0,
	@OfferUrl nvarchar(500) = NULL,
	@ProductSkuId nvarchar(max) = NULL,
	@LicenseAgreementType int = 0,
	@IsAddOn bit = 0,
	@UnitType nvarchar(50) = NULL,
	@IsNotAvailableForPurchase bit = 0,
	@AlwaysFullQuota bit = 0,
	@NewCommerceHtmlLabel nvarchar(max) = NULL,
	@NewCommerceTextLabel nvarchar(max) = NULL,
	@IsAzure bit = 0,
	@IsAvailable bit = 0,
	@ValidForPurchase bit = 0
)
AS
SELECT
	O.[OfferId],
	O.[DisplayName],
	O.[OfferUrl],
	O.[LicenseAgreementType],
	O.[IsAddon],
	O.[UnitType],
	O.[IsNotAvailableForPurchase]
FROM [dbo].[O365OffersHierarchy] AS H
INNER JOIN [dbo].[O365Offers] AS O ON O.[OfferId] = H.[OfferId]
WHERE H.[ChildOfferId] = @OfferId
ORDER BY O.[DisplayName]
GO
-- Adds an account (@UserID -1: the name exists, -2: the actor may not create it under @OwnerID). Migration 2014 alters it.
CREATE PROCEDURE [dbo].[AddUser]
(
    @ActorID int,
    @UserID int OUTPUT,
    @OwnerID int,
    @RoleID int,
    @StatusID int,
    @SubscriberNumber nvarchar(32),
    @LoginStatusID int,
    @IsPeer bit,
    @PeerRoleID int,
    @Comments ntext,
    @Username nvarchar(101),
    @Password nvarchar(MAX),
    @Salt nvarchar(100),
    @FirstName nvarchar(50),
    @LastName nvarchar(50),
    @Email nvarchar(255),
    @SecondaryEmail nvarchar(255),
    @Address nvarchar(200),
    @City nvarchar(50),
    @State nvarchar(50),
    @Country nvarchar(50),
    @Zip varchar(20),
    @PrimaryPhone varchar(30),
    @SecondaryPhone varchar(30),
    @Fax varchar(30),
    @HtmlMail bit,
    @CompanyName nvarchar(100),
    @EcommerceEnabled bit,
    @TwoFactorToken NVARCHAR(255),
    @TwoFactorProvider NVARCHAR(255),
	@ScreenConnectUserName NVARCHAR(255),
	@ScreenConnectPassword NVARCHAR(255),
	@PhotoFileId int,
	@ThumbnailFileId int
)
AS

-- check if the user already exists
IF EXISTS(SELECT UserID FROM Users WHERE Username = @Username)
BEGIN
    SET @UserID = -1
    RETURN
END

-- check actor rights
IF dbo.CanCreateUser(@ActorID, @OwnerID) = 0
BEGIN
    SET @UserID = -2
    RETURN
END

INSERT INTO Users
(
    OwnerID,
    RoleID,
    StatusID,
    SubscriberNumber,
    LoginStatusID,
    Created,
    Changed,
    IsPeer,
    PeerRoleId,
    Comments,
    Username,
    Password,
    Salt,
    FirstName,
    LastName,
    Email,
    SecondaryEmail,
    Address,
    City,
    State,
    Country,
    Zip,
    PrimaryPhone,
    SecondaryPhone,
    Fax,
    HtmlMail,
    CompanyName,
    EcommerceEnabled,
    TwoFactorToken,
    TwoFactorProvider,
	ScreenConnectUserName,
	ScreenConnectPassword,
	PhotoFileId,
	ThumbnailFileId
)
VALUES
(
    @OwnerID,
    @RoleID,
    @StatusID,
    @SubscriberNumber,
    @LoginStatusID,
    GetDate(),
    GetDate(),
    @IsPeer,
    @PeerRoleID,
    @Comments,
    @Username,
    @Password,
    @Salt,
    dbo.NewFieldEncrypt(@FirstName),
    dbo.NewFieldEncrypt(@LastName),
    dbo.NewFieldEncrypt(@Email),
    dbo.NewFieldEncrypt(@SecondaryEmail),
    dbo.NewFieldEncrypt(@Address),
    dbo.NewFieldEncrypt(@City),
    dbo.NewFieldEncrypt(@State),
    dbo.NewFieldEncrypt(@Country),
    dbo.NewFieldEncrypt(@Zip),
    dbo.NewFieldEncrypt(@PrimaryPhone),
    dbo.NewFieldEncrypt(@SecondaryPhone),
    dbo.NewFieldEncrypt(@Fax),
    @HtmlMail,
    dbo.NewFieldEncrypt(@CompanyName),
    @EcommerceEnabled,
    dbo.NewFieldEncrypt(@TwoFactorToken),
	@TwoFactorProvider,
	@ScreenConnectUserName,
	@ScreenConnectPassword,
	@PhotoFileId,
	@ThumbnailFileId
)

SET @UserID = SCOPE_IDENTITY()

RETURN
GO
-- Keeps the account's password in its history, which holds at most @PasswordCount passwords (the oldest go).
CREATE PROCEDURE [dbo].[AddUserPasswordToHistory]
(
	@ActorId int,
	@UserId int,
	@PasswordCount int,
	@Password nvarchar(max),
	@Salt nvarchar(100)
)
AS
IF dbo.CanUpdateUserDetails(@ActorId, @UserId) = 0
RETURN

INSERT INTO UserPasswords (UserId, PasswordDate, Password, Salt)
VALUES (@UserId, GETDATE(), @Password, @Salt)

DELETE FROM UserPasswords
WHERE UserId = @UserId AND Id NOT IN
(
	SELECT TOP (CASE WHEN @PasswordCount > 0 THEN @PasswordCount ELSE 0 END) Id
	FROM UserPasswords WHERE UserId = @UserId
	ORDER BY PasswordDate DESC, Id DESC
)
RETURN
GO
-- Adds the services of /items/item/@id to the virtual server (each once).
CREATE PROCEDURE [dbo].[AddVirtualServices]
(
	@ServerId int,
	@Xml ntext
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

	INSERT INTO VirtualServices (ServerID, ServiceID)
	SELECT DISTINCT @ServerId, XS.ServiceID
	FROM OPENXML(@idoc, '/items/item', 1) WITH
	(
		ServiceID int '@id'
	) AS XS
	INNER JOIN Services AS S ON XS.ServiceID = S.ServiceID
	WHERE NOT EXISTS (SELECT VirtualServiceID FROM VirtualServices WHERE ServerID = @ServerId AND ServiceID = XS.ServiceID)

	EXEC sp_xml_removedocument @idoc
END
GO
-- Stores an access token to one file of the cloud folders; returns its Id. The caller passes every field of its
-- WebDavAccessToken, Id included (ignored: the table numbers the rows).
CREATE PROCEDURE [dbo].[AddWebDavAccessToken]
(
	@Id INT = NULL,
	@FilePath NVARCHAR(MAX),
	@AccessToken UNIQUEIDENTIFIER,
	@ExpirationDate DATETIME,
	@AccountId INT,
	@ItemId INT
)
AS
INSERT INTO WebDavAccessTokens (FilePath, AccessToken, ExpirationDate, AccountId, ItemId)
VALUES (@FilePath, @AccessToken, @ExpirationDate, @AccountId, @ItemId)

RETURN SCOPE_IDENTITY()
GO
-- Stores an account's cloud folders portal settings; returns the row's Id.
CREATE PROCEDURE [dbo].[AddWebDavPortalUsersSettings]
(
	@AccountID INT,
	@Settings NVARCHAR(MAX)
)
AS
INSERT INTO WebDavPortalUsersSettings (AccountId, Settings)
VALUES (@AccountID, @Settings)

RETURN SCOPE_IDENTITY()
GO
-- 1 when the account signs in with any external identity.
CREATE PROCEDURE [dbo].[AnyExternalLoginIdentity]
(
	@UserId int
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT UserId FROM UsersExternalLogins WHERE UserId = @UserId) THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- 1 when the space has a schedule of the task of the given type (@TypeId: ScheduleType's value, the schedules keep
-- its name in ScheduleTypeID).
CREATE PROCEDURE [dbo].[AnySchedule]
(
	@PackageId int,
	@TaskId nvarchar(100),
	@TypeId int
)
AS
BEGIN
	SELECT CAST(CASE WHEN EXISTS (
		SELECT 1 FROM [dbo].[Schedule]
		WHERE [PackageID] = @PackageId AND [TaskID] = @TaskId
			AND [ScheduleTypeID] IN (
				SELECT N FROM (VALUES
					(0, N'OneTime'), (0, N'Once'), (1, N'Interval'), (2, N'Daily'), (2, N'Day'),
					(3, N'Weekly'), (4, N'Monthly'), (5, N'BiWeekly')) AS T (V, N)
				WHERE T.V = @TypeId))
		THEN 1 ELSE 0 END AS bit)
END
GO
-- 1 when a storage space holds at least one folder.
CREATE PROCEDURE [dbo].[AnyStorageSpaceFolderBySpaceId]
(
	@Id INT
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT 1 FROM StorageSpaceFolders WHERE StorageSpaceId = @Id) THEN 1 ELSE 0 END AS BIT)
GO
-- 1 when the install script has run (its tables exist), for the first-install check.
CREATE PROCEDURE [dbo].[AreTablesCreated]
AS
SELECT CAST(CASE WHEN OBJECT_ID(N'[dbo].[SystemSettings]', N'U') IS NOT NULL
	AND OBJECT_ID(N'[dbo].[Users]', N'U') IS NOT NULL
	AND OBJECT_ID(N'[dbo].[ServiceItems]', N'U') IS NOT NULL THEN 1 ELSE 0 END AS bit)
RETURN
GO
CREATE PROCEDURE [dbo].[AssociateExchangeAccountExternalLogin]
(
	@Type int,
	@AccountId int,
	@Identity nvarchar(256)
)
AS
IF EXISTS (SELECT * FROM ExchangeAccountsExternalLogins WHERE AccountId = @AccountId AND [Type] = @Type)
	UPDATE ExchangeAccountsExternalLogins
	SET [Identity] = @Identity
	WHERE AccountId = @AccountId AND [Type] = @Type
ELSE
	INSERT INTO ExchangeAccountsExternalLogins (AccountId, [Type], [Identity])
	VALUES (@AccountId, @Type, @Identity)
RETURN
GO
CREATE PROCEDURE [dbo].[AssociateExchangeMailboxRule]
(
	@AccountID int,
	@RuleId int
)
AS
IF NOT EXISTS (SELECT * FROM ExchangeMailboxAccountRules WHERE AccountID = @AccountID AND MailboxRuleID = @RuleId)
	INSERT INTO ExchangeMailboxAccountRules (MailboxRuleID, AccountID)
	VALUES (@RuleId, @AccountID)
RETURN
GO
CREATE PROCEDURE [dbo].[AssociateExchangeOnlineMailboxRule]
(
	@AccountID int,
	@RuleId int,
	@Identity nvarchar(128)
)
AS
BEGIN
	SET NOCOUNT ON

	IF EXISTS (SELECT 1 FROM [dbo].[ExchangeMailboxAccountRules] WHERE [AccountID] = @AccountID AND [MailboxRuleID] = @RuleId)
		UPDATE [dbo].[ExchangeMailboxAccountRules]
		SET [RuleIdentity] = @Identity
		WHERE [AccountID] = @AccountID AND [MailboxRuleID] = @RuleId
	ELSE
		INSERT INTO [dbo].[ExchangeMailboxAccountRules] ([MailboxRuleID], [AccountID], [RuleIdentity])
		VALUES (@RuleId, @AccountID, @Identity)
END
GO
-- Binds the account to an external identity of that type (replacing the one it had).
CREATE PROCEDURE [dbo].[AssociateUserExternalLogin]
(
	@Type int,
	@UserId int,
	@Identity nvarchar(256)
)
AS
IF EXISTS (SELECT UserId FROM UsersExternalLogins WHERE UserId = @UserId AND [Type] = @Type)
	UPDATE UsersExternalLogins SET [Identity] = @Identity WHERE UserId = @UserId AND [Type] = @Type
ELSE
	INSERT INTO UsersExternalLogins (UserId, [Type], [Identity]) VALUES (@UserId, @Type, @Identity)
RETURN
GO
-- Writes the database master key to a file on the SQL Server, encrypted with the password given.
CREATE PROCEDURE [dbo].[BackupMasterKey]
(
	@FileName NVARCHAR(MAX),
	@Password NVARCHAR(MAX)
)
AS
	DECLARE @sql NVARCHAR(MAX) = N'BACKUP MASTER KEY TO FILE = ''' + REPLACE(@FileName, '''', '''''') + N''' ENCRYPTION BY PASSWORD = ''' + REPLACE(@Password, '''', '''''') + N''''

	EXEC sp_executesql @sql
GO
-- The text CYNEDEXEncrypt encrypted (NULL when it does not decrypt).
CREATE PROCEDURE [dbo].[CYNEDEXDecrypt]
(
	@Result NVARCHAR(MAX) OUTPUT,
	@ByteArray VARBINARY(MAX)
)
AS
	EXEC OpenCYNEDEXKey
	SET @Result = CASE WHEN DATALENGTH(@ByteArray) <= 8000 THEN CONVERT(NVARCHAR(MAX), DECRYPTBYKEY(@ByteArray)) END
	EXEC CloseCYNEDEXKey
GO
-- The text CYNEDEXEncryptBig encrypted (NULL when it does not decrypt).
CREATE PROCEDURE [dbo].[CYNEDEXDecryptBig]
(
	@Result NVARCHAR(MAX) OUTPUT,
	@ByteArray NVARCHAR(MAX)
)
AS
	EXEC OpenCYNEDEXKey
	SET @Result = dbo.CYNEDEXDecryptBigString(@ByteArray)
	EXEC CloseCYNEDEXKey
GO
-- The text encrypted with the data encryption key (NULL when there is no key).
CREATE PROCEDURE [dbo].[CYNEDEXEncrypt]
(
	@Result VARBINARY(MAX) OUTPUT,
	@Str NVARCHAR(MAX)
)
AS
	EXEC OpenCYNEDEXKey
	SET @Result = ENCRYPTBYKEY(KEY_GUID('CYNEDEXSymmetricKey'), @Str)
	EXEC CloseCYNEDEXKey
GO
-- Text of any length encrypted with the data encryption key, as base64 text (NULL when there is no key).
CREATE PROCEDURE [dbo].[CYNEDEXEncryptBig]
(
	@Result NVARCHAR(MAX) OUTPUT,
	@Str NVARCHAR(MAX)
)
AS
	EXEC OpenCYNEDEXKey
	SET @Result = dbo.CYNEDEXEncryptBigString(@Str)
	EXEC CloseCYNEDEXKey
GO
CREATE PROCEDURE [dbo].[ChangeExchangeAcceptedDomainType]
(
	@ItemID int,
	@DomainId int,
	@DomainTypeId int
)
AS
UPDATE ExchangeOrganizationDomains
SET DomainTypeID = @DomainTypeId
WHERE ItemID = @ItemID AND DomainID = @DomainId
RETURN
GO
-- Stores an account's new password (hash and salt), when the actor may change the account; a locked account is unlocked.
CREATE PROCEDURE [dbo].[ChangeUserPassword]
(
	@ActorId int,
	@UserId int,
	@Password nvarchar(max),
	@Salt nvarchar(100)
)
AS
IF dbo.CanUpdateUserDetails(@ActorId, @UserId) = 0
RETURN

UPDATE Users SET
	Password = @Password,
	Salt = @Salt,
	PasswordChanged = GETDATE(),
	Changed = GETDATE(),
	FailedLogins = 0,
	FailedLoginUtc = NULL,
	LoginLockedUtc = NULL,
	LoginStatusID = CASE WHEN LoginStatusID = 2 THEN 0 ELSE LoginStatusID END
WHERE UserID = @UserId

RETURN
GO
CREATE PROCEDURE [dbo].[CheckBlackBerryUserExists]
(
	@AccountID int
)
AS
SELECT CAST(CASE WHEN EXISTS(SELECT * FROM BlackBerryUsers WHERE AccountId = @AccountID) THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- 1 when the package is recorded as installed on the RDS server.
CREATE PROCEDURE [dbo].[CheckChocoPackageOnServer]
(
	@PackageId INT,
	@ServerId INT
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT 1 FROM RDSServerChocoPackages WHERE RdsServerId = @ServerId AND PackageId = @PackageId)
	THEN 1 ELSE 0 END AS BIT)
GO
-- 0 when the name may be added: a domain (not a pointer) whose name no space holds yet, or a pointer whose name the
-- space does not hold yet; -1 otherwise. @PackageId -10 checks a name outside any space.
CREATE PROCEDURE [dbo].[CheckDomain]
(
	@PackageId int,
	@DomainName nvarchar(200),
	@IsDomainPointer bit = 0
)
AS

IF @IsDomainPointer = 1
BEGIN
	IF EXISTS (SELECT DomainID FROM Domains WHERE DomainName = @DomainName AND PackageID = @PackageId)
	BEGIN
		SELECT -1
		RETURN
	END
END
ELSE IF EXISTS (SELECT DomainID FROM Domains WHERE DomainName = @DomainName AND IsDomainPointer = 0)
BEGIN
	SELECT -1
	RETURN
END

SELECT 0
RETURN
GO
CREATE PROCEDURE [dbo].[CheckDomainUsedByHostedOrganization]
(
	@DomainName nvarchar(100)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @pattern nvarchar(110)
SET @pattern = N'%@' + @DomainName

SELECT COUNT(*)
FROM ExchangeAccountsDecrypted AS E
WHERE E.PrimaryEmailAddress LIKE @pattern
	OR E.UserPrincipalName LIKE @pattern
	OR E.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses AS EAEA WHERE EAEA.EmailAddress LIKE @pattern)

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[CheckLyncUserExists]
(
	@AccountID int
)
AS
SELECT CAST(CASE WHEN EXISTS(SELECT * FROM LyncUsers WHERE AccountID = @AccountID) THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- 1 when the account is enabled for OCS. Migration 3122 drops it.
CREATE PROCEDURE [dbo].[CheckOCSUserExists]
(
	@AccountID int
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT OCSUserID FROM OCSUsers WHERE AccountID = @AccountID) THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- 1 when the account is in any collection.
CREATE PROCEDURE [dbo].[CheckRDSUserExists]
(
	@AccountID int
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT ID FROM RDSCollectionUsers WHERE AccountID = @AccountID) THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- How many certificates of the site wait for installing: a new request (@Renewal = 0) or a renewal (@Renewal = 1).
CREATE PROCEDURE [dbo].[CheckSSL]
(
	@SiteID int,
	@Renewal bit = 0
)
AS
SELECT COUNT(ID) FROM SSLCertificates
WHERE SiteID = @SiteID AND ISNULL(Installed, 0) = 0 AND ISNULL(IsRenewal, 0) = @Renewal
RETURN
GO
-- 1 when a certificate is installed on the site.
CREATE PROCEDURE [dbo].[CheckSSLExistsForWebsite]
(
	@SiteId int
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT [ID] FROM [dbo].[SSLCertificates]
	WHERE [SiteID] = @SiteId AND [Installed] = 1) THEN 1 ELSE 0 END AS bit)

RETURN
GO
-- 1 when an item of that name and type exists: on the service (@ServiceId given) or in the group (@GroupName given),
-- else anywhere.
CREATE PROCEDURE [dbo].[CheckServiceItemExists]
(
	@ServiceId int = 0,
	@ItemName nvarchar(500),
	@GroupName nvarchar(100) = NULL,
	@ItemTypeName nvarchar(200)
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT SI.ItemID
	FROM ServiceItems AS SI
	INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
	LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
	WHERE
		SI.ItemName = @ItemName
		AND IT.TypeName = @ItemTypeName
		AND (@ServiceId IS NULL OR @ServiceId = 0 OR SI.ServiceID = @ServiceId)
		AND (@GroupName IS NULL OR RG.GroupName = @GroupName)) THEN 1 ELSE 0 END AS bit)

RETURN
GO
-- 1 while an account (not deleted) has the level.
CREATE PROCEDURE [dbo].[CheckServiceLevelUsage]
(
	@LevelID int
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT EA.AccountID
	FROM ExchangeAccounts AS EA
	LEFT OUTER JOIN ExchangeDeletedAccounts AS EDA ON EDA.AccountID = EA.AccountID
	WHERE EA.LevelID = @LevelID AND EDA.AccountID IS NULL) THEN 1 ELSE 0 END AS bit)

RETURN
GO
-- 1 when an account of that name exists.
CREATE PROCEDURE [dbo].[CheckUserExists]
(
	@Username nvarchar(101)
)
AS
SELECT CAST(CASE WHEN EXISTS (SELECT UserID FROM Users WHERE Username = @Username) THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- Removes every page and control of a peer role.
CREATE PROCEDURE [dbo].[ClearPeerRoleModules]
(
	@ActorId int,
	@UserId int,
	@PeerRoleId int
)
AS
DECLARE @OwnerUserId int
SELECT @OwnerUserId = OwnerUserId FROM PeerRoles WHERE ID = @PeerRoleId

IF dbo.CheckActorUserRights(@ActorId, @OwnerUserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

DELETE FROM PeerRoleModules WHERE PeerRoleId = @PeerRoleId
RETURN
GO
-- Closes the data encryption key when the session has it open.
CREATE PROCEDURE [dbo].[CloseCYNEDEXKey]
AS
	IF EXISTS (SELECT * FROM sys.openkeys WHERE database_id = DB_ID() AND key_name = 'CYNEDEXSymmetricKey')
		EXEC ('CLOSE SYMMETRIC KEY CYNEDEXSymmetricKey');
GO
-- Replaces each value GetAllEncrypteds listed (Original) by its SQL-encrypted form (NewPass) wherever it is stored.
CREATE PROCEDURE [dbo].[ConvertEncrypteds]
(
	@Dictionary [dbo].[ConvertEncryptedsType] READONLY
)
AS
BEGIN
	SET NOCOUNT ON

	BEGIN TRAN

	UPDATE SP SET [PropertyValue] = D.[NewPass]
	FROM [dbo].[ServiceProperties] AS SP
	INNER JOIN @Dictionary AS D ON CAST(SP.[PropertyValue] AS nvarchar(max)) COLLATE Latin1_General_CI_AS = D.[Original] COLLATE Latin1_General_CI_AS
	WHERE SP.[PropertyName] LIKE '%password%'

	UPDATE SIP SET [PropertyValue] = D.[NewPass]
	FROM [dbo].[ServiceItemProperties] AS SIP
	INNER JOIN @Dictionary AS D ON CAST(SIP.[PropertyValue] AS nvarchar(max)) COLLATE Latin1_General_CI_AS = D.[Original] COLLATE Latin1_General_CI_AS
	WHERE SIP.[PropertyName] LIKE '%password%'

	UPDATE SS SET [PropertyValue] = D.[NewPass]
	FROM [dbo].[SystemSettings] AS SS
	INNER JOIN @Dictionary AS D ON CAST(SS.[PropertyValue] AS nvarchar(max)) COLLATE Latin1_General_CI_AS = D.[Original] COLLATE Latin1_General_CI_AS
	WHERE SS.[PropertyName] LIKE '%password%'

	UPDATE S SET [Password] = D.[NewPass]
	FROM [dbo].[Servers] AS S
	INNER JOIN @Dictionary AS D ON S.[Password] COLLATE Latin1_General_CI_AS = D.[Original] COLLATE Latin1_General_CI_AS

	UPDATE S SET [ADPassword] = D.[NewPass]
	FROM [dbo].[Servers] AS S
	INNER JOIN @Dictionary AS D ON S.[ADPassword] COLLATE Latin1_General_CI_AS = D.[Original] COLLATE Latin1_General_CI_AS

	UPDATE U SET [Password] = D.[NewPass]
	FROM [dbo].[Users] AS U
	INNER JOIN @Dictionary AS D ON U.[Password] COLLATE Latin1_General_CI_AS = D.[Original] COLLATE Latin1_General_CI_AS
	WHERE U.[Salt] IS NULL AND U.[Password] <> N''

	COMMIT TRAN
END
GO
-- Copies a hosting plan (or add-on) with its resource groups and quotas to another owner and space; returns the copy's id.
CREATE PROCEDURE [dbo].[CopyHostingPlan]
(
	@PlanId int,
	@UserId int,
	@PackageId int
)
AS
IF NOT EXISTS (SELECT PlanID FROM HostingPlans WHERE PlanID = @PlanId)
RETURN -1

IF @PackageId = 0 SET @PackageId = NULL

DECLARE @NewPlanID int

BEGIN TRAN

INSERT INTO HostingPlans
(
	UserID, PackageID, ServerID, PlanName, PlanDescription, Available, SetupPrice, RecurringPrice, RecurrenceUnit,
	RecurrenceLength, IsAddon, InheritableByReseller, ParentPlanID
)
SELECT
	@UserId, @PackageId, ISNULL((SELECT ServerID FROM Packages WHERE PackageID = @PackageId), ServerID), PlanName,
	PlanDescription, Available, SetupPrice, RecurringPrice, RecurrenceUnit, RecurrenceLength, IsAddon, 0, PlanID
FROM HostingPlans
WHERE PlanID = @PlanId

SET @NewPlanID = SCOPE_IDENTITY()

INSERT INTO HostingPlanResources (PlanID, GroupID, CalculateDiskSpace, CalculateBandwidth)
SELECT @NewPlanID, GroupID, CalculateDiskSpace, CalculateBandwidth
FROM HostingPlanResources WHERE PlanID = @PlanId

INSERT INTO HostingPlanQuotas (PlanID, QuotaID, QuotaValue)
SELECT @NewPlanID, QuotaID, QuotaValue
FROM HostingPlanQuotas WHERE PlanID = @PlanId

COMMIT TRAN

RETURN @NewPlanID
GO
-- Gives the space the addresses of the XML list (<items><item id="AddressID"/></items>) for the organization, moving
-- them from where they were allocated. Migration 2199 drops it and creates it again with the location.
CREATE PROCEDURE [dbo].[AllocatePackageIPAddresses]
(
	@PackageID int,
	@OrgID int,
	@Xml ntext
)
AS
BEGIN
	SET NOCOUNT ON;

	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

	DELETE FROM PackageIPAddresses
	FROM PackageIPAddresses AS PIP
	INNER JOIN OPENXML(@idoc, '/items/item', 1) WITH (AddressID int '@id') AS PV ON PIP.AddressID = PV.AddressID

	INSERT INTO dbo.PackageIPAddresses (PackageID, OrgID, AddressID)
	SELECT @PackageID, @OrgID, AddressID
	FROM OPENXML(@idoc, '/items/item', 1) WITH (AddressID int '@id')

	EXEC sp_xml_removedocument @idoc
END
GO
-- Gives the organizations' Office 365 accounts whose password is not synchronized and that have no pending reset a
-- reset state (by e-mail to the primary address). Migration 4938 alters it to take account type 21 as 7.
CREATE PROCEDURE [dbo].[CreatePasswordResetStates]
AS
EXEC OpenCYNEDEXKey

INSERT INTO ExchangeAccountPasswordResetState (AccountID, NotifyAfter, RestoreType, [Address], ResetReason)
SELECT AccountID, GETDATE() as NotifyAfter, 'Email' AS RestoreType, PrimaryEmailAddress as [Address], 'New Office 365 User' as ResetReason
FROM ExchangeAccountsDecrypted
WHERE AccountType IN (1, 7)
	AND IsO365PasswordSynced = 0
	AND IsO365Account = 1
	AND AccountID NOT IN (SELECT AccountId from ExchangeAccountPasswordResetState)

EXEC CloseCYNEDEXKey
RETURN
GO
-- Gives an organization account (@ItemID holds the account id) a CRM user, its business unit and license type.
-- Migration 3122 drops it.
CREATE PROCEDURE [dbo].[CreateCRMUser]
(
	@ItemID int,
	@CrmId uniqueidentifier,
	@BusinessUnitId uniqueidentifier,
	@CALType int
)
AS
INSERT INTO CRMUsers (AccountID, CRMUserGUID, BusinessUnitID, CALType, CreatedDate, ChangedDate)
VALUES (@ItemID, @CrmId, @BusinessUnitId, @CALType, GETDATE(), GETDATE())
RETURN
GO
-- Adds a folder on a storage space; returns its ID.
CREATE PROCEDURE [dbo].[CreateStorageSpaceFolder]
(
	@Name NVARCHAR(300),
	@StorageSpaceId INT,
	@Path NVARCHAR(MAX),
	@UncPath NVARCHAR(MAX),
	@QuotaType INT,
	@FsrmQuotaSizeBytes BIGINT,
	@Domain NVARCHAR(255),
	@ItemId INT,
	@AccountId INT = NULL,
	@FolderType INT
)
AS
EXEC OpenCYNEDEXKey

INSERT INTO StorageSpaceFolders
(
	Name,
	StorageSpaceId,
	Path,
	UncPath,
	FsrmQuotaType,
	FsrmQuotaSizeBytes,
	Domain,
	ItemID,
	AccountID,
	FolderType
)
VALUES
(
	@Name,
	@StorageSpaceId,
	dbo.NewFieldEncrypt(@Path),
	dbo.NewFieldEncrypt(@UncPath),
	@QuotaType,
	@FsrmQuotaSizeBytes,
	@Domain,
	@ItemId,
	@AccountId,
	@FolderType
)

DECLARE @ID INT
SET @ID = SCOPE_IDENTITY()

EXEC CloseCYNEDEXKey

RETURN @ID
GO
-- Takes a location's address (@Id: PackageIPAddresses.PackageAddressID, whose row holds the location) back from the
-- space; with @Remove the address leaves the pool as well.
CREATE PROCEDURE [dbo].[DeallocateLocationPackageIPAddresses]
(
	@Id INT,
	@Remove BIT = 0
)
AS
DECLARE @AddressID INT
SELECT @AddressID = AddressID FROM PackageIPAddresses WHERE PackageAddressID = @Id
IF @AddressID IS NULL
	RETURN

BEGIN TRAN
DELETE FROM PackageIPAddresses WHERE PackageAddressID = @Id

IF @Remove = 1 AND NOT EXISTS (SELECT 1 FROM PackageIPAddresses WHERE AddressID = @AddressID)
BEGIN
	DELETE FROM IPAddresses WHERE AddressID = @AddressID
END
COMMIT TRAN
RETURN
GO
-- Takes the space's address (its package address id) back into the pool: from the space and the spaces below it.
CREATE PROCEDURE [dbo].[DeallocatePackageIPAddress]
(
	@Id int
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @PackageID int, @AddressID int
	SELECT @PackageID = PackageID, @AddressID = AddressID
	FROM PackageIPAddresses
	WHERE PackageAddressID = @Id

	IF @PackageID IS NULL
	RETURN

	DELETE FROM PackageIPAddresses
	WHERE AddressID = @AddressID
	AND dbo.CheckPackageParent(@PackageID, PackageID) = 1
END
GO
-- Deletes one access row of a documentation item.
CREATE PROCEDURE [dbo].[DeleteAccessItem]
(
	@Id int
)
AS
BEGIN
	DELETE FROM [dbo].[AccessItems]
	WHERE [ID] = @Id
END
GO
-- Deletes every access row of a documentation item.
CREATE PROCEDURE [dbo].[DeleteAccessItemsByLinkedItemIdAndLinkedItemType]
(
	@LinkedItemId int,
	@LinkedItemTypeInt int
)
AS
BEGIN
	DELETE FROM [dbo].[AccessItems]
	WHERE [LinkedItemId] = @LinkedItemId AND [LinkedItemType] = @LinkedItemTypeInt
END
GO
-- Deletes an access token of that type.
CREATE PROCEDURE [dbo].[DeleteAccessToken]
(
	@AccessToken uniqueidentifier,
	@Type int
)
AS
DELETE FROM AccessTokens WHERE AccessTokenGuid = @AccessToken AND TokenType = @Type
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteAdditionalGroup]
(
	@GroupId int
)
AS
DELETE FROM AdditionalGroups
WHERE ID = @GroupId
RETURN
GO
-- Removes every Outlook on the web edit right of an enterprise folder.
CREATE PROCEDURE [dbo].[DeleteAllEnterpriseFolderOwaUsers]
(
	@FolderId INT
)
AS
DELETE FROM EnterpriseFoldersOwaPermissions WHERE FolderID = @FolderId
RETURN
GO
-- Empties the audit log, in batches as migration 3254's DeleteAuditLogRecords deletes.
CREATE PROCEDURE [dbo].[DeleteAuditLogRecordsComplete]
AS
BEGIN
	DECLARE @Deleted int = 1
	WHILE @Deleted > 0
	BEGIN
		DELETE TOP (10000) FROM [dbo].[AuditLog]
		SET @Deleted = @@ROWCOUNT
	END
END
GO
-- Deletes a background task (by id) with its stack entry, log and parameters.
CREATE PROCEDURE [dbo].[DeleteBackgroundTask]
(
	@TaskId int
)
AS
BEGIN
	DELETE FROM [dbo].[BackgroundTaskStack] WHERE [TaskID] = @TaskId
	DELETE FROM [dbo].[BackgroundTaskLogs] WHERE [TaskID] = @TaskId
	DELETE FROM [dbo].[BackgroundTaskParameters] WHERE [TaskID] = @TaskId
	DELETE FROM [dbo].[BackgroundTasks] WHERE [ID] = @TaskId
END
GO
-- Deletes the parameters of a background task.
CREATE PROCEDURE [dbo].[DeleteBackgroundTaskParams]
(
	@TaskId int
)
AS
BEGIN
	DELETE FROM [dbo].[BackgroundTaskParameters] WHERE [TaskID] = @TaskId
END
GO
CREATE PROCEDURE [dbo].[DeleteBlackBerryUser]
(
	@AccountID int
)
AS
DELETE FROM BlackBerryUsers
WHERE AccountId = @AccountID
RETURN
GO
-- The cluster's services stay, out of any cluster.
CREATE PROCEDURE [dbo].[DeleteCluster]
(
	@ClusterId int
)
AS
BEGIN TRAN

UPDATE Services SET ClusterID = NULL
WHERE ClusterID = @ClusterId

DELETE FROM Clusters
WHERE ClusterID = @ClusterId

COMMIT TRAN

RETURN
GO
-- Deletes a comment the actor (or an account above its author) may change.
CREATE PROCEDURE [dbo].[DeleteComment]
(
	@ActorId int,
	@CommentId int
)
AS
DECLARE @UserID int
SELECT @UserID = UserID FROM Comments WHERE CommentID = @CommentId

IF dbo.CheckActorUserRights(@ActorId, @UserID) = 0
BEGIN
	RAISERROR('You are not allowed to delete this comment', 16, 1)
	RETURN
END

DELETE FROM Comments WHERE CommentID = @CommentId
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteCrmOrganization]
(
	@OrganizationId int
)
AS
DELETE FROM CRMUsers
WHERE AccountID IN (SELECT AccountID FROM ExchangeAccounts WHERE ItemID = @OrganizationId)
RETURN
GO
-- Removes a device with its backup data. Migration 3188 alters it.
CREATE PROCEDURE [dbo].[DeleteDevice]
(
	@Id int
)
AS
BEGIN TRANSACTION

DELETE FROM DeviceBackupReportObjectCopyRestorePoint WHERE DeviceId=@Id
DELETE FROM DeviceBackupReportObjectCopy WHERE DeviceId=@Id

DELETE FROM DeviceBackupRestorePoint WHERE DeviceId=@Id
DELETE FROM DeviceBackupStorage WHERE DeviceId=@Id
DELETE FROM DeviceBackupJobSession WHERE DeviceId=@Id
DELETE FROM DeviceBackupJob WHERE DeviceId=@Id

DELETE FROM DeviceBackupObjectHistory WHERE DeviceId=@Id
DELETE FROM DeviceBackupReportObject WHERE DeviceId=@Id
DELETE FROM DeviceBackupObject WHERE DeviceId=@Id

DELETE FROM RemoteAdUsers WHERE DeviceId=@Id
DELETE FROM DeviceUsers WHERE DeviceId=@Id
DELETE FROM DeviceInfo WHERE Id=@Id

DELETE FROM Device
WHERE ID = @Id

COMMIT TRANSACTION
GO
-- Migration 3131 drops it with DeviceCommands.
CREATE PROCEDURE [dbo].[DeleteDeviceCommand]
(
	@Id INT
)
AS
DELETE FROM DeviceCommands WHERE Id = @Id
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteDnsRecord]
(
	@ActorId int,
	@RecordId int
)
AS

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM GlobalDnsRecords
WHERE RecordID = @RecordId

IF (@PackageID IS NULL AND dbo.CheckIsUserAdmin(@ActorId) = 0)
	OR (@PackageID IS NOT NULL AND dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0)
BEGIN
	RAISERROR('You are not allowed to perform this operation', 16, 1)
	RETURN
END

DELETE FROM GlobalDnsRecords
WHERE RecordID = @RecordId

RETURN
GO
-- The domain goes with its routing, found records and access links (the registrar's row is unlinked by its key).
CREATE PROCEDURE [dbo].[DeleteDomain]
(
	@ActorId int,
	@DomainId int
)
AS

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM Domains
WHERE DomainID = @DomainId

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN

DELETE FROM SenderBasedRoutingDomains
WHERE DomainId = @DomainId

DELETE FROM DomainDnsRecords
WHERE DomainID = @DomainId

DELETE FROM DomainsAccessTokens
WHERE DomainID = @DomainId

DELETE FROM Domains
WHERE DomainID = @DomainId

COMMIT TRAN

RETURN
GO
CREATE PROCEDURE [dbo].[DeleteDomainAccessToken]
(
	@Id int
)
AS
DELETE FROM [dbo].[DomainsAccessTokens]
WHERE [ID] = @Id

RETURN
GO
CREATE PROCEDURE [dbo].[DeleteDomainDnsRecord]
(
	@Id int
)
AS
DELETE FROM [dbo].[DomainDnsRecords]
WHERE [ID] = @Id

RETURN
GO
CREATE PROCEDURE [dbo].[DeleteEmailSecurityRoute]
(
	@ID int
)
AS
DELETE FROM EmailSecurityRoute
WHERE ID = @ID
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteEmailSignature]
(
	@SignatureId int
)
AS
UPDATE ExchangeAccounts SET EmailSignatureId = NULL WHERE EmailSignatureId = @SignatureId
UPDATE ExchangeAccounts SET EmailReplySignatureId = NULL WHERE EmailReplySignatureId = @SignatureId

DELETE FROM EmailSignatures
WHERE [ID] = @SignatureId
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteExchangeAccount]
(
	@ItemID int,
	@AccountID int
)
AS
IF NOT EXISTS(SELECT * FROM ExchangeAccounts WHERE AccountID = @AccountID AND ItemID = @ItemID)
	RETURN

BEGIN TRAN

DELETE FROM ExchangeAccountEmailAddresses WHERE AccountID = @AccountID
DELETE FROM ExchangeMailboxAccountRules WHERE AccountID = @AccountID

DELETE FROM ExchangeAccounts
WHERE ItemID = @ItemID AND AccountID = @AccountID

IF (@@ERROR <> 0)
BEGIN
	ROLLBACK TRAN
	RETURN -1
END
COMMIT TRAN
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteExchangeAccountEmailAddress]
(
	@AccountID int,
	@EmailAddress nvarchar(300)
)
AS
DELETE FROM ExchangeAccountEmailAddresses
WHERE AccountID = @AccountID AND EmailAddress = @EmailAddress
RETURN
GO
-- Removes the queued password change of an organization account.
CREATE PROCEDURE [dbo].[DeleteExchangeAccountsPasswordChangeRequest]
(
	@ItemID int,
	@AccountID int
)
AS
BEGIN
	DELETE FROM [dbo].[ExchangeAccountsPasswordChangeRequests]
	WHERE [ItemId] = @ItemID AND [AccountId] = @AccountID
END
GO
CREATE PROCEDURE [dbo].[DeleteExchangeDisclaimer]
(
	@ExchangeDisclaimerId int
)
AS
UPDATE ExchangeAccounts SET ExchangeDisclaimerId = NULL WHERE ExchangeDisclaimerId = @ExchangeDisclaimerId

DELETE FROM ExchangeDisclaimers
WHERE ExchangeDisclaimerId = @ExchangeDisclaimerId
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteExchangeMailboxPlan]
(
	@MailboxPlanId int
)
AS
UPDATE ExchangeOrganizations SET ExchangeMailboxPlanID = NULL WHERE ExchangeMailboxPlanID = @MailboxPlanId

DELETE FROM ExchangeMailboxPlans
WHERE MailboxPlanId = @MailboxPlanId
RETURN
GO
-- Removes a retention policy tag from a mailbox plan (by the link's PlanTagID).
CREATE PROCEDURE [dbo].[DeleteExchangeMailboxPlanRetentionPolicyTag]
(
	@PlanTagID int
)
AS
BEGIN
	DELETE FROM [dbo].[ExchangeMailboxPlanRetentionPolicyTags]
	WHERE [PlanTagID] = @PlanTagID
END
GO
CREATE PROCEDURE [dbo].[DeleteExchangeMailboxRule]
(
	@MailboxRuleID int
)
AS
DELETE FROM ExchangeMailboxAccountRules WHERE MailboxRuleID = @MailboxRuleID
DELETE FROM ExchangeMailboxAutomaticRules WHERE MailboxRuleID = @MailboxRuleID
DELETE FROM ExchangeMailboxRules WHERE MailboxRuleID = @MailboxRuleID
RETURN
GO
-- Removes a rule template with its account links and its automatic-rule marks.
CREATE PROCEDURE [dbo].[DeleteExchangeOnlineMailboxRule]
(
	@MailboxRuleID int
)
AS
BEGIN
	SET NOCOUNT ON

	DELETE FROM [dbo].[ExchangeMailboxAccountRules] WHERE [MailboxRuleID] = @MailboxRuleID
	DELETE FROM [dbo].[ExchangeOnlineMailboxAutomaticRules] WHERE [MailboxRuleID] = @MailboxRuleID
	DELETE FROM [dbo].[ExchangeMailboxRules] WHERE [MailboxRuleID] = @MailboxRuleID
END
GO
CREATE PROCEDURE [dbo].[DeleteExchangeOrganization]
(
	@ItemID int
)
AS
BEGIN TRAN

DELETE FROM ExchangeAccountEmailAddresses
WHERE AccountID IN (SELECT AccountID FROM ExchangeAccounts WHERE ItemID = @ItemID)

DELETE FROM ExchangeMailboxAccountRules
WHERE AccountID IN (SELECT AccountID FROM ExchangeAccounts WHERE ItemID = @ItemID)

DELETE FROM ExchangeAccounts WHERE ItemID = @ItemID
DELETE FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID
DELETE FROM ExchangeMailboxPlans WHERE ItemID = @ItemID
DELETE FROM ExchangeDisclaimers WHERE ItemID = @ItemID
DELETE FROM ExchangeDynamicDistributionGroup WHERE ItemID = @ItemID
DELETE FROM ExchangeMailboxAutomaticRules WHERE ItemID = @ItemID
DELETE FROM ExchangeMailboxRules WHERE ItemID = @ItemID
DELETE FROM ExchangeOrganizationSettings WHERE ItemID = @ItemID
DELETE FROM EmailSignatures WHERE ItemID = @ItemID
DELETE FROM ExchangeOrganizations WHERE ItemID = @ItemID

IF (@@ERROR <> 0)
BEGIN
	ROLLBACK TRAN
	RETURN -1
END
COMMIT TRAN
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteExchangeOrganizationDomain]
(
	@ItemID int,
	@DomainId int
)
AS
DELETE FROM ExchangeOrganizationDomains
WHERE ItemID = @ItemID AND DomainID = @DomainId
RETURN
GO
-- Deletes a retention policy tag and its use by mailbox plans.
CREATE PROCEDURE [dbo].[DeleteExchangeRetentionPolicyTag]
(
	@TagID int
)
AS
BEGIN
	DELETE FROM [dbo].[ExchangeMailboxPlanRetentionPolicyTags]
	WHERE [TagID] = @TagID

	DELETE FROM [dbo].[ExchangeRetentionPolicyTags]
	WHERE [TagID] = @TagID
END
GO
-- Deletes the access tokens whose time is over (GetAccessTokenByAccessToken runs it first).
CREATE PROCEDURE [dbo].[DeleteExpiredAccessTokenTokens]
AS
DELETE FROM AccessTokens
WHERE ExpirationDate < GETDATE()
RETURN
GO
-- Deletes the access tokens whose time is over.
CREATE PROCEDURE [dbo].[DeleteExpiredAccessTokens]
AS
DELETE FROM AccessTokens
WHERE ExpirationDate < GETDATE()
RETURN
GO
-- Removes the cloud folder access tokens whose time has passed.
CREATE PROCEDURE [dbo].[DeleteExpiredWebDavAccessTokens]
AS
DELETE FROM WebDavAccessTokens WHERE ExpirationDate < GETDATE()
RETURN
GO
-- -1 while a space holds the address; else it goes (0).
CREATE PROCEDURE [dbo].[DeleteIPAddress]
(
	@IpAddressId int
)
AS

IF EXISTS (SELECT PackageAddressID FROM PackageIPAddresses WHERE AddressID = @IpAddressId)
RETURN -1

DELETE FROM IPAddresses
WHERE AddressID = @IpAddressId

RETURN 0
GO
-- Takes the address back from the item; it stays the space's (0).
CREATE PROCEDURE [dbo].[DeleteItemIPAddress]
(
	@ActorId int,
	@ItemID int,
	@PackageAddressId int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

UPDATE PackageIPAddresses SET
	ItemID = NULL,
	IsPrimary = 0
WHERE
	PackageAddressID = @PackageAddressId
	AND ItemID = @ItemID

RETURN 0
END
GO
-- Takes every address back from the item; they stay the space's (0). DeleteServiceItem runs it by position
-- (@ActorId, @ItemID).
CREATE PROCEDURE [dbo].[DeleteItemIPAddresses]
(
	@ActorId int,
	@ItemID int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

UPDATE PackageIPAddresses SET
	ItemID = NULL,
	IsPrimary = 0
WHERE ItemID = @ItemID

RETURN 0
END
GO
-- Removes the item's private address (0).
CREATE PROCEDURE [dbo].[DeleteItemPrivateIPAddress]
(
	@ActorId int,
	@ItemID int,
	@PrivateAddressId int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

DELETE FROM PrivateIPAddresses
WHERE PrivateAddressID = @PrivateAddressId
AND ItemID = @ItemID

RETURN 0
END
GO
-- Removes all of the item's private addresses (0).
CREATE PROCEDURE [dbo].[DeleteItemPrivateIPAddresses]
(
	@ActorId int,
	@ItemID int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

DELETE FROM PrivateIPAddresses
WHERE ItemID = @ItemID

RETURN 0
END
GO
CREATE PROCEDURE [dbo].[DeleteLyncUser]
(
	@AccountID int
)
AS
DELETE FROM LyncUsers
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteLyncUserPlan]
(
	@LyncUserPlanId int
)
AS
UPDATE ExchangeOrganizations SET LyncUserPlanID = NULL WHERE LyncUserPlanID = @LyncUserPlanId

DELETE FROM LyncUserPlans
WHERE LyncUserPlanID = @LyncUserPlanId
RETURN
GO
-- Deletes a note with its tags, access rows and log.
CREATE PROCEDURE [dbo].[DeleteNote]
(
	@Id int
)
AS
BEGIN
	DELETE FROM [dbo].[TaggedItems]
	WHERE [LinkedItemId] = @Id AND [LinkedItemType] = 1

	DELETE FROM [dbo].[AccessItems]
	WHERE [LinkedItemId] = @Id AND [LinkedItemType] = 1

	DELETE FROM [dbo].[NotesLog]
	WHERE [NoteId] = @Id

	DELETE FROM [dbo].[Notes]
	WHERE [ID] = @Id
END
GO
-- Removes the offer with what hangs on it, in the order migration 4218 removes offers: its seat quota ("Mos.O." +
-- OfferId) from the packages and plans first, then the hierarchy, references, resource groups and prices.
CREATE PROCEDURE [dbo].[DeleteO365Offer]
(
	@OfferId nvarchar(200)
)
AS
BEGIN
	SET NOCOUNT ON

	DECLARE @QuotaName nvarchar(300) = N'Mos.O.' + @OfferId

	BEGIN TRAN

	DELETE FROM [dbo].[PackageQuotas] WHERE [QuotaID] IN (SELECT [QuotaID] FROM [dbo].[Quotas] WHERE [QuotaName] = @QuotaName)
	DELETE FROM [dbo].[HostingPlanQuotas] WHERE [QuotaID] IN (SELECT [QuotaID] FROM [dbo].[Quotas] WHERE [QuotaName] = @QuotaName)
	DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = @QuotaName

	DELETE FROM [dbo].[O365OffersHierarchy] WHERE [OfferId] = @OfferId OR [ChildOfferId] = @OfferId
	DELETE FROM [dbo].[Office365OfferReferences] WHERE [OfferId] = @OfferId OR [ParentOfferId] = @OfferId
	DELETE FROM [dbo].[O365OfferResourceGroups] WHERE [OfferId] = @OfferId
	DELETE FROM [dbo].[O365OfferPrice] WHERE [OfferId] = @OfferId
	DELETE FROM [dbo].[O365Offers] WHERE [OfferId] = @OfferId

	COMMIT TRAN
END
GO
CREATE PROCEDURE [dbo].[DeleteO365OfferPrices]
(
	@OfferId nvarchar(200)
)
AS
DELETE FROM [dbo].[O365OfferPrice]
WHERE [OfferId] = @OfferId
GO
CREATE PROCEDURE [dbo].[DeleteO365OfferReferences]
(
	@ParentOfferId nvarchar(200)
)
AS
DELETE FROM [dbo].[Office365OfferReferences]
WHERE [ParentOfferId] = @ParentOfferId
GO
CREATE PROCEDURE [dbo].[DeleteO365UserLicense]
(
	@LicenseId int
)
AS
DELETE FROM [dbo].[O365UserLicenses]
WHERE [ID] = @LicenseId
GO
CREATE PROCEDURE [dbo].[DeleteO365UserRoles]
(
	@AccountID int
)
AS
DELETE FROM [dbo].[O365UserRoles]
WHERE [AccountID] = @AccountID
GO
-- Removes the OCS user of that server id. Migration 3122 drops it.
CREATE PROCEDURE [dbo].[DeleteOCSUser]
(
	@InstanceId nvarchar(50)
)
AS
DELETE FROM OCSUsers WHERE InstanceID = @InstanceId
RETURN
GO
-- Keeps each site's latest @IScanHistoryLimit scans and their infected files, deleting the older ones.
CREATE PROCEDURE [dbo].[DeleteOldRec]
(
	@IScanHistoryLimit int
)
AS
DECLARE @Old TABLE (ScanId int PRIMARY KEY)

INSERT INTO @Old (ScanId)
SELECT ScanId FROM
(
	SELECT ScanId, ROW_NUMBER() OVER (PARTITION BY SiteID ORDER BY [Start] DESC, ScanId DESC) AS RowNumber
	FROM AntivirusScanHistory
) AS S
WHERE S.RowNumber > CASE WHEN @IScanHistoryLimit > 0 THEN @IScanHistoryLimit ELSE 0 END

DELETE FROM AntivirusInfectedFiles WHERE ScanId IN (SELECT ScanId FROM @Old)
DELETE FROM AntivirusScanHistory WHERE ScanId IN (SELECT ScanId FROM @Old)
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteOrganizationDeletedUser]
(
	@Id int
)
AS
DELETE FROM ExchangeDeletedAccounts
WHERE AccountID = @Id
RETURN
GO
-- Removes an organization location; its devices lose their location. Migration 2054 alters it.
CREATE PROCEDURE [dbo].[DeleteOrganizationLocation]
(
	@ID int
)
AS
UPDATE Device SET OrganizationLocationId = NULL WHERE OrganizationLocationId=@ID;
UPDATE ExchangeAccounts SET OrganizationLocationId = NULL WHERE OrganizationLocationId=@ID;
DELETE FROM PeerUserLocations WHERE LocationId = @ID;
DELETE FROM OrganizationLocations WHERE ID = @ID;

RETURN
GO
CREATE PROCEDURE [dbo].[DeleteOrganizationUser]
(
	@ItemID int
)
AS
BEGIN TRAN

DELETE FROM ExchangeAccountEmailAddresses
WHERE AccountID IN (SELECT AccountID FROM ExchangeAccounts WHERE ItemID = @ItemID AND AccountType = 7)

DELETE FROM ExchangeAccounts
WHERE ItemID = @ItemID AND AccountType = 7

IF (@@ERROR <> 0)
BEGIN
	ROLLBACK TRAN
	RETURN -1
END
COMMIT TRAN
RETURN
GO
-- Deletes the peer's invitations; returns how many.
CREATE PROCEDURE [dbo].[DeletePeerInvitation]
(
	@UserId int
)
AS
DELETE FROM PeerInvitations WHERE UserId = @UserId

RETURN @@ROWCOUNT
GO
-- Deletes a peer role and its modules; its peers go back to no role.
CREATE PROCEDURE [dbo].[DeletePeerRole]
(
	@ActorId int,
	@UserId int,
	@Id int
)
AS
DECLARE @OwnerUserId int
SELECT @OwnerUserId = OwnerUserId FROM PeerRoles WHERE ID = @Id

IF dbo.CheckActorUserRights(@ActorId, @OwnerUserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

BEGIN TRAN
UPDATE Users SET PeerRoleId = 0 WHERE PeerRoleId = @Id
DELETE FROM PeerRoleModules WHERE PeerRoleId = @Id
DELETE FROM PeerRoles WHERE ID = @Id
COMMIT TRAN
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteProfileDiskByCollectionId]
(
	@CollectionId INT
)
AS
DELETE FROM RDSCollectionProfileDisks WHERE RdsCollectionId = @CollectionId
RETURN
GO
-- Deletes a collection with its users, settings, custom settings and messages; its servers are released.
CREATE PROCEDURE [dbo].[DeleteRDSCollection]
(
	@Id int
)
AS
BEGIN TRAN
UPDATE RDSServers SET RDSCollectionId = NULL WHERE RDSCollectionId = @Id
DELETE FROM RDSCollectionUsers WHERE RDSCollectionId = @Id
DELETE FROM RDSCollectionSettings WHERE RdsCollectionID = @Id
DELETE FROM RDSCollectionCustomSettings WHERE RdsCollectionId = @Id
DELETE FROM RDSMessages WHERE RDSCollectionId = @Id
DELETE FROM RDSCollections WHERE ID = @Id
COMMIT TRAN
RETURN
GO
-- Deletes a collection's session settings row.
CREATE PROCEDURE [dbo].[DeleteRDSCollectionSettings]
(
	@Id int
)
AS
DELETE FROM RDSCollectionSettings WHERE ID = @Id
RETURN
GO
CREATE PROCEDURE [dbo].[DeleteRDSCollectonUsersByAccount]
(
	@Id int
)
AS
DELETE FROM RDSCollectionUsers
WHERE AccountID = @Id
RETURN
GO
-- The server goes with its settings.
CREATE PROCEDURE [dbo].[DeleteRDSServer]
(
	@Id int
)
AS
BEGIN TRAN

DELETE FROM RDSServerSettings
WHERE RdsServerId = @Id

DELETE FROM RDSServers
WHERE ID = @Id

COMMIT TRAN

RETURN
GO
CREATE PROCEDURE [dbo].[DeleteRDSServerSettings]
(
	@ServerId int
)
AS
DELETE FROM RDSServerSettings
WHERE RdsServerId = @ServerId

RETURN
GO
CREATE PROCEDURE [dbo].[DeleteRemoteAdUser]
(
	@ID INT
)
AS
DELETE FROM RemoteAdUsers WHERE ID = @ID
RETURN
GO
-- Deletes a schedule with its parameters and run history, when the actor may access its space.
CREATE PROCEDURE [dbo].[DeleteSchedule]
(
	@ActorId int,
	@ScheduleId int
)
AS
DECLARE @PackageID int
SELECT @PackageID = [PackageID] FROM [dbo].[Schedule] WHERE [ScheduleID] = @ScheduleId

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN
DELETE FROM [dbo].[ScheduleParameters] WHERE [ScheduleID] = @ScheduleId
DELETE FROM [dbo].[ScheduleHistory] WHERE [ScheduleID] = @ScheduleId
DELETE FROM [dbo].[Schedule] WHERE [ScheduleID] = @ScheduleId
COMMIT TRAN
RETURN
GO
-- Deletes the run records of a schedule.
CREATE PROCEDURE [dbo].[DeleteScheduleHistories]
(
	@ActorId int,
	@ScheduleId int
)
AS
DECLARE @PackageID int
SELECT @PackageID = [PackageID] FROM [dbo].[Schedule] WHERE [ScheduleID] = @ScheduleId

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DELETE FROM [dbo].[ScheduleHistory] WHERE [ScheduleID] = @ScheduleId
RETURN
GO
-- Deletes every schedule of a task type (with their parameters and run history) in the spaces the actor may access.
CREATE PROCEDURE [dbo].[DeleteSchedules]
(
	@ActorId int,
	@TaskId nvarchar(100)
)
AS
BEGIN
	DECLARE @Schedules TABLE (ScheduleID int PRIMARY KEY)

	INSERT INTO @Schedules (ScheduleID)
	SELECT [ScheduleID] FROM [dbo].[Schedule]
	WHERE [TaskID] = @TaskId AND dbo.CheckActorPackageRights(@ActorId, [PackageID]) = 1

	BEGIN TRAN
	DELETE FROM [dbo].[ScheduleParameters] WHERE [ScheduleID] IN (SELECT ScheduleID FROM @Schedules)
	DELETE FROM [dbo].[ScheduleHistory] WHERE [ScheduleID] IN (SELECT ScheduleID FROM @Schedules)
	DELETE FROM [dbo].[Schedule] WHERE [ScheduleID] IN (SELECT ScheduleID FROM @Schedules)
	COMMIT TRAN
END
GO
-- -1 while the server still has services, -2 while spaces are on it; else the server goes with its addresses,
-- virtual groups and virtual services.
CREATE PROCEDURE [dbo].[DeleteServer]
(
	@ServerId int
)
AS

IF EXISTS (SELECT ServiceID FROM Services WHERE ServerID = @ServerId)
RETURN -1

IF EXISTS (SELECT PackageID FROM Packages WHERE ServerID = @ServerId)
RETURN -2

BEGIN TRAN

-- addresses of the server that no space holds
DELETE FROM IPAddresses
WHERE ServerID = @ServerId
AND AddressID NOT IN (SELECT AddressID FROM PackageIPAddresses)

UPDATE IPAddresses SET ServerID = NULL
WHERE ServerID = @ServerId

DELETE FROM VirtualGroups
WHERE ServerID = @ServerId

DELETE FROM VirtualServices
WHERE ServerID = @ServerId

DELETE FROM Servers
WHERE ServerID = @ServerId

COMMIT TRAN

RETURN 0
GO
-- -1 while the service holds items, -2 while a space or a virtual server uses it; else the service goes with its
-- properties.
CREATE PROCEDURE [dbo].[DeleteService]
(
	@ServiceId int
)
AS

IF EXISTS (SELECT ItemID FROM ServiceItems WHERE ServiceID = @ServiceId)
RETURN -1

IF EXISTS (SELECT PackageID FROM PackageServices WHERE ServiceID = @ServiceId)
	OR EXISTS (SELECT VirtualServiceID FROM VirtualServices WHERE ServiceID = @ServiceId)
RETURN -2

BEGIN TRAN

DELETE FROM ServiceProperties
WHERE ServiceID = @ServiceId

DELETE FROM Services
WHERE ServiceID = @ServiceId

COMMIT TRAN

RETURN 0
GO
CREATE PROCEDURE [dbo].[DeleteServiceItem]
(
	@ActorID int,
	@ItemID int
)
AS

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN

UPDATE Domains
SET ZoneItemID = NULL
WHERE ZoneItemID = @ItemID

DELETE FROM Domains
WHERE WebSiteID = @ItemID AND IsDomainPointer = 1

UPDATE Domains
SET WebSiteID = NULL
WHERE WebSiteID = @ItemID

UPDATE Domains
SET MailDomainID = NULL
WHERE MailDomainID = @ItemID

-- delete item comments
DELETE FROM Comments
WHERE ItemID = @ItemID AND ItemTypeID = 'SERVICE_ITEM'

-- delete item properties
DELETE FROM ServiceItemProperties
WHERE ItemID = @ItemID

-- delete external IP addresses
EXEC dbo.DeleteItemIPAddresses @ActorID, @ItemID

-- delete private IP addresses
DELETE FROM PrivateIPAddresses
WHERE ItemID = @ItemID

-- delete item
DELETE FROM ServiceItems
WHERE ItemID = @ItemID

COMMIT TRAN

RETURN
GO
-- A plan still assigned to users is kept. Migration 4285 drops this procedure with the Skype Online tables.
CREATE PROCEDURE [dbo].[DeleteSkypeOnlineUserPlan]
(
	@PlanId int
)
AS
BEGIN
	SET NOCOUNT ON

	IF EXISTS (SELECT 1 FROM [dbo].[SkypeOnlineUsers] WHERE [SkypeOnlineUserPlanId] = @PlanId)
	BEGIN
		RAISERROR('The plan is assigned to users', 16, 1)
		RETURN
	END

	UPDATE [dbo].[ExchangeOrganizations] SET [SkypeOnlineUserPlanID] = NULL WHERE [SkypeOnlineUserPlanID] = @PlanId
	DELETE FROM [dbo].[SkypeOnlineUserPlans] WHERE [SkypeOnlineUserPlanId] = @PlanId
END
GO
-- Removes the folder @Id of the storage space @StorageSpaceId (nothing when the folder is on another space).
CREATE PROCEDURE [dbo].[DeleteStorageSpaceFolderBySpaceId]
(
	@StorageSpaceId INT,
	@Id INT
)
AS
IF NOT EXISTS (SELECT 1 FROM StorageSpaceFolders WHERE ID = @Id AND StorageSpaceId = @StorageSpaceId)
	RETURN

DELETE FROM EnterpriseFoldersOwaPermissions WHERE FolderID = @Id
DELETE FROM StorageSpaceFolders WHERE ID = @Id AND StorageSpaceId = @StorageSpaceId
RETURN
GO
-- The level goes with its quota (and the plans' and spaces' values of it); accounts of the level are left without one.
CREATE PROCEDURE [dbo].[DeleteSupportServiceLevel]
(
	@LevelID int
)
AS
BEGIN

	DECLARE @QuotaID int

	SELECT @QuotaID = Q.QuotaID
	FROM SupportServiceLevels AS SL
	INNER JOIN Quotas AS Q ON Q.QuotaName = N'ServiceLevel.' + SL.LevelName
	WHERE SL.LevelID = @LevelID

	BEGIN TRAN

	IF @QuotaID IS NOT NULL
	BEGIN
		DELETE FROM HostingPlanQuotas WHERE QuotaID = @QuotaID
		DELETE FROM PackageQuotas WHERE QuotaID = @QuotaID
		DELETE FROM Quotas WHERE QuotaID = @QuotaID
	END

	UPDATE ExchangeAccounts SET LevelID = NULL
	WHERE LevelID = @LevelID

	DELETE FROM SupportServiceLevels
	WHERE LevelID = @LevelID

	COMMIT TRAN
END

RETURN
GO
-- Removes a tag from a documentation item; returns the removed tag's name (no row when nothing was removed).
CREATE PROCEDURE [dbo].[DeleteTaggedItems]
(
	@TagType int,
	@TagTypeId int,
	@LinkedItemType int,
	@LinkedItemId int
)
AS
BEGIN
	DELETE FROM [dbo].[TaggedItems]
	OUTPUT DELETED.[TagTypeName]
	WHERE [TagType] = @TagType AND [TagTypeId] = @TagTypeId AND [LinkedItemType] = @LinkedItemType AND [LinkedItemId] = @LinkedItemId
END
GO
-- Removes every tag of a documentation item.
CREATE PROCEDURE [dbo].[DeleteTaggedItemsByLinkedItemIdAndLinkedItemType]
(
	@LinkedItemId int,
	@LinkedItemType int
)
AS
BEGIN
	DELETE FROM [dbo].[TaggedItems]
	WHERE [LinkedItemId] = @LinkedItemId AND [LinkedItemType] = @LinkedItemType
END
GO
CREATE PROCEDURE [dbo].[DeleteUserEmailAddresses]
(
	@AccountID int,
	@PrimaryAddress nvarchar(300)
)
AS
DELETE FROM ExchangeAccountEmailAddresses
WHERE AccountID = @AccountID
	AND (@PrimaryAddress IS NULL OR EmailAddress <> @PrimaryAddress)
RETURN
GO
-- Removes the services of /items/item/@id from the virtual server.
CREATE PROCEDURE [dbo].[DeleteVirtualServices]
(
	@ServerId int,
	@Xml ntext
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

	DELETE FROM VirtualServices
	FROM VirtualServices AS VS
	INNER JOIN OPENXML(@idoc, '/items/item', 1) WITH
	(
		ServiceID int '@id'
	) AS XS ON VS.ServiceID = XS.ServiceID
	WHERE VS.ServerID = @ServerId

	EXEC sp_xml_removedocument @idoc
END
GO
CREATE PROCEDURE [dbo].[DissociateExchangeAccountExternalLogin]
(
	@Type int,
	@AccountId int
)
AS
DELETE FROM ExchangeAccountsExternalLogins
WHERE AccountId = @AccountId AND [Type] = @Type
RETURN
GO
CREATE PROCEDURE [dbo].[DissociateExchangeMailboxRule]
(
	@AccountID int,
	@RuleId int
)
AS
DELETE FROM ExchangeMailboxAccountRules
WHERE AccountID = @AccountID AND MailboxRuleID = @RuleId
RETURN
GO
CREATE PROCEDURE [dbo].[DissociateExchangeOnlineMailboxRule]
(
	@AccountID int,
	@RuleId int
)
AS
DELETE FROM [dbo].[ExchangeMailboxAccountRules]
WHERE [AccountID] = @AccountID AND [MailboxRuleID] = @RuleId
GO
-- Removes the account's external identity of that type.
CREATE PROCEDURE [dbo].[DissociateUserExternalLogin]
(
	@Type int,
	@UserId int
)
AS
DELETE FROM UsersExternalLogins WHERE UserId = @UserId AND [Type] = @Type
RETURN
GO
-- Drops the default constraint of a table's column, whatever its name (migrations use it before binding a new default).
CREATE PROCEDURE [dbo].[DropDefaultConstraint]
(
	@table sysname,
	@column sysname
)
AS
BEGIN
	SET NOCOUNT ON

	DECLARE @name sysname, @sql nvarchar(max)

	SELECT @name = DC.name
	FROM sys.default_constraints AS DC
	INNER JOIN sys.columns AS C ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id
	WHERE DC.parent_object_id = OBJECT_ID(N'[dbo].' + QUOTENAME(@table)) AND C.name = @column

	IF @name IS NOT NULL
	BEGIN
		SET @sql = N'ALTER TABLE [dbo].' + QUOTENAME(@table) + N' DROP CONSTRAINT ' + QUOTENAME(@name)
		EXEC sp_executesql @sql
	END
END
GO
-- Drops the foreign keys of a table's column, whatever their names (migrations use it before changing a key).
CREATE PROCEDURE [dbo].[DropFk]
(
	@table sysname,
	@column sysname
)
AS
BEGIN
	SET NOCOUNT ON

	DECLARE @name sysname, @sql nvarchar(max)

	DECLARE fk_cursor CURSOR LOCAL FAST_FORWARD FOR
		SELECT DISTINCT FK.name
		FROM sys.foreign_keys AS FK
		INNER JOIN sys.foreign_key_columns AS FKC ON FKC.constraint_object_id = FK.object_id
		INNER JOIN sys.columns AS C ON C.object_id = FKC.parent_object_id AND C.column_id = FKC.parent_column_id
		WHERE FK.parent_object_id = OBJECT_ID(N'[dbo].' + QUOTENAME(@table)) AND C.name = @column

	OPEN fk_cursor
	FETCH NEXT FROM fk_cursor INTO @name
	WHILE @@FETCH_STATUS = 0
	BEGIN
		SET @sql = N'ALTER TABLE [dbo].' + QUOTENAME(@table) + N' DROP CONSTRAINT ' + QUOTENAME(@name)
		EXEC sp_executesql @sql
		FETCH NEXT FROM fk_cursor INTO @name
	END
	CLOSE fk_cursor
	DEALLOCATE fk_cursor
END
GO
-- The texts of the comments stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptComments]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Comments]
	SET [CommentText] = dbo.CYNEDEXEncryptString([CommentText])
	WHERE [CommentText] IS NOT NULL AND dbo.CYNEDEXDecryptString([CommentText]) IS NULL AND dbo.CYNEDEXEncryptString([CommentText]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The devices' agent data and API keys stored encrypted. Migration 4484 alters it. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptDevice]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[DeviceInfo]
	SET [Info] = dbo.CYNEDEXEncryptBigString([Info])
	WHERE [Info] IS NOT NULL AND dbo.CYNEDEXDecryptBigString([Info]) IS NULL AND dbo.CYNEDEXEncryptBigString([Info]) IS NOT NULL

	UPDATE [dbo].[Device]
	SET [ApiKey] = dbo.CYNEDEXEncryptString([ApiKey])
	WHERE [ApiKey] IS NOT NULL AND dbo.CYNEDEXDecryptString([ApiKey]) IS NULL AND dbo.CYNEDEXEncryptString([ApiKey]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The credentials of the e-mail security routes stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptEmailSecurityRoute]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[EmailSecurityRoute]
	SET [AuthUsername] = dbo.CYNEDEXEncryptString([AuthUsername])
	WHERE [AuthUsername] IS NOT NULL AND dbo.CYNEDEXDecryptString([AuthUsername]) IS NULL AND dbo.CYNEDEXEncryptString([AuthUsername]) IS NOT NULL

	UPDATE [dbo].[EmailSecurityRoute]
	SET [AuthPassword] = dbo.CYNEDEXEncryptString([AuthPassword])
	WHERE [AuthPassword] IS NOT NULL AND dbo.CYNEDEXDecryptString([AuthPassword]) IS NULL AND dbo.CYNEDEXEncryptString([AuthPassword]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The names and addresses of the organization accounts stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptExchangeAccounts]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[ExchangeAccounts]
	SET [AccountName] = dbo.CYNEDEXEncryptString([AccountName])
	WHERE [AccountName] IS NOT NULL AND dbo.CYNEDEXDecryptString([AccountName]) IS NULL AND dbo.CYNEDEXEncryptString([AccountName]) IS NOT NULL

	UPDATE [dbo].[ExchangeAccounts]
	SET [DisplayName] = dbo.CYNEDEXEncryptString([DisplayName])
	WHERE [DisplayName] IS NOT NULL AND dbo.CYNEDEXDecryptString([DisplayName]) IS NULL AND dbo.CYNEDEXEncryptString([DisplayName]) IS NOT NULL

	UPDATE [dbo].[ExchangeAccounts]
	SET [PrimaryEmailAddress] = dbo.CYNEDEXEncryptString([PrimaryEmailAddress])
	WHERE [PrimaryEmailAddress] IS NOT NULL AND dbo.CYNEDEXDecryptString([PrimaryEmailAddress]) IS NULL AND dbo.CYNEDEXEncryptString([PrimaryEmailAddress]) IS NOT NULL

	UPDATE [dbo].[ExchangeAccounts]
	SET [SamAccountName] = dbo.CYNEDEXEncryptString([SamAccountName])
	WHERE [SamAccountName] IS NOT NULL AND dbo.CYNEDEXDecryptString([SamAccountName]) IS NULL AND dbo.CYNEDEXEncryptString([SamAccountName]) IS NOT NULL

	UPDATE [dbo].[ExchangeAccounts]
	SET [SubscriberNumber] = dbo.CYNEDEXEncryptString([SubscriberNumber])
	WHERE [SubscriberNumber] IS NOT NULL AND dbo.CYNEDEXDecryptString([SubscriberNumber]) IS NULL AND dbo.CYNEDEXEncryptString([SubscriberNumber]) IS NOT NULL

	UPDATE [dbo].[ExchangeAccounts]
	SET [UserPrincipalName] = dbo.CYNEDEXEncryptString([UserPrincipalName])
	WHERE [UserPrincipalName] IS NOT NULL AND dbo.CYNEDEXDecryptString([UserPrincipalName]) IS NULL AND dbo.CYNEDEXEncryptString([UserPrincipalName]) IS NOT NULL

	UPDATE [dbo].[ExchangeAccounts]
	SET [AlternateEmailAddress] = dbo.CYNEDEXEncryptString([AlternateEmailAddress])
	WHERE [AlternateEmailAddress] IS NOT NULL AND dbo.CYNEDEXDecryptString([AlternateEmailAddress]) IS NULL AND dbo.CYNEDEXEncryptString([AlternateEmailAddress]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The archive paths of the organization accounts stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptExchangeAccountsArchives]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[ExchangeAccountsArchives]
	SET [ArchivePath] = dbo.CYNEDEXEncryptString([ArchivePath])
	WHERE [ArchivePath] IS NOT NULL AND dbo.CYNEDEXDecryptString([ArchivePath]) IS NULL AND dbo.CYNEDEXEncryptString([ArchivePath]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The organizations' settings stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptExchangeOrganizationSettings]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[ExchangeOrganizationSettings]
	SET [Xml] = dbo.CYNEDEXEncryptBigString([Xml])
	WHERE [Xml] IS NOT NULL AND dbo.CYNEDEXDecryptBigString([Xml]) IS NULL AND dbo.CYNEDEXEncryptBigString([Xml]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The texts of the notes stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptNotes]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Notes]
	SET [Note] = dbo.CYNEDEXEncryptString([Note])
	WHERE [Note] IS NOT NULL AND dbo.CYNEDEXDecryptString([Note]) IS NULL AND dbo.CYNEDEXEncryptString([Note]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The texts of the remote desktop messages stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptRDSMessages]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[RDSMessages]
	SET [MessageText] = dbo.CYNEDEXEncryptString([MessageText])
	WHERE [MessageText] IS NOT NULL AND dbo.CYNEDEXDecryptString([MessageText]) IS NULL AND dbo.CYNEDEXEncryptString([MessageText]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The names and agent data of the remote AD users stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptRemoteAdUsers]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[RemoteAdUsers]
	SET [DisplayName] = dbo.CYNEDEXEncryptString([DisplayName])
	WHERE [DisplayName] IS NOT NULL AND dbo.CYNEDEXDecryptString([DisplayName]) IS NULL AND dbo.CYNEDEXEncryptString([DisplayName]) IS NOT NULL

	UPDATE [dbo].[RemoteAdUsers]
	SET [UserPrincipalName] = dbo.CYNEDEXEncryptString([UserPrincipalName])
	WHERE [UserPrincipalName] IS NOT NULL AND dbo.CYNEDEXDecryptString([UserPrincipalName]) IS NULL AND dbo.CYNEDEXEncryptString([UserPrincipalName]) IS NOT NULL

	UPDATE [dbo].[RemoteAdUsers]
	SET [Info] = dbo.CYNEDEXEncryptBigString([Info])
	WHERE [Info] IS NOT NULL AND dbo.CYNEDEXDecryptBigString([Info]) IS NULL AND dbo.CYNEDEXEncryptBigString([Info]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The requests, certificates and their details of the SSL certificates stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptSSLCertificates]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[SSLCertificates]
	SET [CSR] = dbo.CYNEDEXEncryptString([CSR])
	WHERE [CSR] IS NOT NULL AND dbo.CYNEDEXDecryptString([CSR]) IS NULL AND dbo.CYNEDEXEncryptString([CSR]) IS NOT NULL

	UPDATE [dbo].[SSLCertificates]
	SET [Certificate] = dbo.CYNEDEXEncryptString([Certificate])
	WHERE [Certificate] IS NOT NULL AND dbo.CYNEDEXDecryptString([Certificate]) IS NULL AND dbo.CYNEDEXEncryptString([Certificate]) IS NOT NULL

	UPDATE [dbo].[SSLCertificates]
	SET [Hash] = dbo.CYNEDEXEncryptString([Hash])
	WHERE [Hash] IS NOT NULL AND dbo.CYNEDEXDecryptString([Hash]) IS NULL AND dbo.CYNEDEXEncryptString([Hash]) IS NOT NULL

	UPDATE [dbo].[SSLCertificates]
	SET [SerialNumber] = dbo.CYNEDEXEncryptString([SerialNumber])
	WHERE [SerialNumber] IS NOT NULL AND dbo.CYNEDEXDecryptString([SerialNumber]) IS NULL AND dbo.CYNEDEXEncryptString([SerialNumber]) IS NOT NULL

	UPDATE [dbo].[SSLCertificates]
	SET [SAN] = dbo.CYNEDEXEncryptString([SAN])
	WHERE [SAN] IS NOT NULL AND dbo.CYNEDEXDecryptString([SAN]) IS NULL AND dbo.CYNEDEXEncryptString([SAN]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The paths of the storage space folders stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptStorageSpaceFolders]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[StorageSpaceFolders]
	SET [Path] = dbo.CYNEDEXEncryptString([Path])
	WHERE [Path] IS NOT NULL AND dbo.CYNEDEXDecryptString([Path]) IS NULL AND dbo.CYNEDEXEncryptString([Path]) IS NOT NULL

	UPDATE [dbo].[StorageSpaceFolders]
	SET [UncPath] = dbo.CYNEDEXEncryptString([UncPath])
	WHERE [UncPath] IS NOT NULL AND dbo.CYNEDEXDecryptString([UncPath]) IS NULL AND dbo.CYNEDEXEncryptString([UncPath]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The paths of the storage spaces stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptStorageSpaces]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[StorageSpaces]
	SET [Path] = dbo.CYNEDEXEncryptString([Path])
	WHERE [Path] IS NOT NULL AND dbo.CYNEDEXDecryptString([Path]) IS NULL AND dbo.CYNEDEXEncryptString([Path]) IS NOT NULL

	UPDATE [dbo].[StorageSpaces]
	SET [UncPath] = dbo.CYNEDEXEncryptString([UncPath])
	WHERE [UncPath] IS NOT NULL AND dbo.CYNEDEXDecryptString([UncPath]) IS NULL AND dbo.CYNEDEXEncryptString([UncPath]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The secret system settings (the properties GetSystemSettings decrypts) stored encrypted. A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptSystemSettings]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[SystemSettings]
	SET [PropertyValue] = dbo.CYNEDEXEncryptString([PropertyValue])
	WHERE [SettingsName] IN (N'TwilioSettings', N'RecaptchaSettings')
		AND [PropertyName] IN (N'RechaptchaPrivateKey', N'RechaptchaPublicKey', N'TwilioAccountSid', N'TwilioAuthToken')
		AND [PropertyValue] IS NOT NULL AND dbo.CYNEDEXDecryptString([PropertyValue]) IS NULL
		AND dbo.CYNEDEXEncryptString([PropertyValue]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
-- The accounts' personal fields stored encrypted (run by migrations 2014, 2021 and 2049 after they change the user
-- procedures; 3135 re-creates it). A value already encrypted, or one that does not encrypt
-- (no key), is left as it is.
CREATE PROCEDURE [dbo].[EncryptUsers]
AS
BEGIN
	SET NOCOUNT ON

	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Users]
	SET [FirstName] = dbo.CYNEDEXEncryptString([FirstName])
	WHERE [FirstName] IS NOT NULL AND dbo.CYNEDEXDecryptString([FirstName]) IS NULL AND dbo.CYNEDEXEncryptString([FirstName]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [LastName] = dbo.CYNEDEXEncryptString([LastName])
	WHERE [LastName] IS NOT NULL AND dbo.CYNEDEXDecryptString([LastName]) IS NULL AND dbo.CYNEDEXEncryptString([LastName]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [Email] = dbo.CYNEDEXEncryptString([Email])
	WHERE [Email] IS NOT NULL AND dbo.CYNEDEXDecryptString([Email]) IS NULL AND dbo.CYNEDEXEncryptString([Email]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [SecondaryEmail] = dbo.CYNEDEXEncryptString([SecondaryEmail])
	WHERE [SecondaryEmail] IS NOT NULL AND dbo.CYNEDEXDecryptString([SecondaryEmail]) IS NULL AND dbo.CYNEDEXEncryptString([SecondaryEmail]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [Address] = dbo.CYNEDEXEncryptString([Address])
	WHERE [Address] IS NOT NULL AND dbo.CYNEDEXDecryptString([Address]) IS NULL AND dbo.CYNEDEXEncryptString([Address]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [City] = dbo.CYNEDEXEncryptString([City])
	WHERE [City] IS NOT NULL AND dbo.CYNEDEXDecryptString([City]) IS NULL AND dbo.CYNEDEXEncryptString([City]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [State] = dbo.CYNEDEXEncryptString([State])
	WHERE [State] IS NOT NULL AND dbo.CYNEDEXDecryptString([State]) IS NULL AND dbo.CYNEDEXEncryptString([State]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [Country] = dbo.CYNEDEXEncryptString([Country])
	WHERE [Country] IS NOT NULL AND dbo.CYNEDEXDecryptString([Country]) IS NULL AND dbo.CYNEDEXEncryptString([Country]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [Zip] = dbo.CYNEDEXEncryptString([Zip])
	WHERE [Zip] IS NOT NULL AND dbo.CYNEDEXDecryptString([Zip]) IS NULL AND dbo.CYNEDEXEncryptString([Zip]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [PrimaryPhone] = dbo.CYNEDEXEncryptString([PrimaryPhone])
	WHERE [PrimaryPhone] IS NOT NULL AND dbo.CYNEDEXDecryptString([PrimaryPhone]) IS NULL AND dbo.CYNEDEXEncryptString([PrimaryPhone]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [SecondaryPhone] = dbo.CYNEDEXEncryptString([SecondaryPhone])
	WHERE [SecondaryPhone] IS NOT NULL AND dbo.CYNEDEXDecryptString([SecondaryPhone]) IS NULL AND dbo.CYNEDEXEncryptString([SecondaryPhone]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [Fax] = dbo.CYNEDEXEncryptString([Fax])
	WHERE [Fax] IS NOT NULL AND dbo.CYNEDEXDecryptString([Fax]) IS NULL AND dbo.CYNEDEXEncryptString([Fax]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [CompanyName] = dbo.CYNEDEXEncryptString([CompanyName])
	WHERE [CompanyName] IS NOT NULL AND dbo.CYNEDEXDecryptString([CompanyName]) IS NULL AND dbo.CYNEDEXEncryptString([CompanyName]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [TwoFactorToken] = dbo.CYNEDEXEncryptString([TwoFactorToken])
	WHERE [TwoFactorToken] IS NOT NULL AND dbo.CYNEDEXDecryptString([TwoFactorToken]) IS NULL AND dbo.CYNEDEXEncryptString([TwoFactorToken]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [PAMIdentity] = dbo.CYNEDEXEncryptString([PAMIdentity])
	WHERE [PAMIdentity] IS NOT NULL AND dbo.CYNEDEXDecryptString([PAMIdentity]) IS NULL AND dbo.CYNEDEXEncryptString([PAMIdentity]) IS NOT NULL

	UPDATE [dbo].[Users]
	SET [ConnectWiseCompanyId] = dbo.CYNEDEXEncryptString([ConnectWiseCompanyId])
	WHERE [ConnectWiseCompanyId] IS NOT NULL AND dbo.CYNEDEXDecryptString([ConnectWiseCompanyId]) IS NULL AND dbo.CYNEDEXEncryptString([ConnectWiseCompanyId]) IS NOT NULL

	EXEC CloseCYNEDEXKey
END
GO
CREATE PROCEDURE [dbo].[ExchangeAccountEmailAddressExists]
(
	@EmailAddress nvarchar(300)
)
AS
DECLARE @hash varbinary(64)
SET @hash = dbo.CYNEDEXHash(LOWER(@EmailAddress))

SELECT CAST(CASE WHEN EXISTS(SELECT * FROM ExchangeAccountEmailAddresses WHERE EmailAddress = @EmailAddress)
	OR EXISTS(SELECT * FROM ExchangeAccounts WHERE PrimaryEmailAddressHash = @hash)
	THEN 1 ELSE 0 END AS bit)
RETURN
GO
CREATE PROCEDURE [dbo].[ExchangeAccountExists]
(
	@AccountName nvarchar(300)
)
AS
SELECT CAST(CASE WHEN EXISTS(SELECT * FROM ExchangeAccounts WHERE AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)))
	THEN 1 ELSE 0 END AS bit)
RETURN
GO
CREATE PROCEDURE [dbo].[ExchangeOrganizationDomainExists]
(
	@DomainId int
)
AS
SELECT CAST(CASE WHEN EXISTS(SELECT * FROM ExchangeOrganizationDomains WHERE DomainID = @DomainId)
	THEN 1 ELSE 0 END AS bit)
RETURN
GO
CREATE PROCEDURE [dbo].[ExchangeOrganizationExists]
(
	@OrganizationId nvarchar(128)
)
AS
SELECT CAST(CASE WHEN EXISTS(SELECT * FROM ExchangeOrganizations WHERE OrganizationID = @OrganizationId)
	THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- One access row of a documentation item with the user's name, as AccessItem maps it (the form of migration 3173's
-- GetAccessItemsByLinkedItemIdAndLinkedItemType).
CREATE PROCEDURE [dbo].[GetAccessItemById]
(
	@Id int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
		A.[ID],
		A.[LinkedItemType],
		A.[LinkedItemId],
		A.[CreatedDate],
		A.[AccessStatus],
		A.[AccessUserId],
		A.[Comment],
		A.[UpdatedBy],
		A.[UpdatedDate],
		A.[SettedAccessAvailable],
		A.[ViewAvaialbleHours],
		U.[Username] AS AccessUserName,
		U.[FirstName] + ' ' + U.[LastName] + ' (' + U.[Email] + ') ' AS AccessUserFullName,
		A.[IPAddress],
		A.[ExpirationDate],
		A.[RequestReviewedResult]
	FROM [dbo].[AccessItems] AS A
	LEFT OUTER JOIN [dbo].[UsersDecrypted] AS U ON U.[UserID] = A.[AccessUserId]
	WHERE A.[ID] = @Id

	EXEC CloseCYNEDEXKey
END
GO
-- The access token of that type, while it is valid (expired tokens are deleted first). Migration 33 alters it.
CREATE PROCEDURE [dbo].[GetAccessTokenByAccessToken]
(
	@AccessToken UNIQUEIDENTIFIER,
	@TokenType INT
)
AS

EXEC OpenCYNEDEXKey

EXEC DeleteExpiredAccessTokenTokens

SELECT 
	ID ,
	AccessTokenGuid,
	ExpirationDate,
	AccountID,
	ItemID,
	TokenType,
	SmsResponse = dbo.NewFieldDecrypt(SmsResponse),
	SendTo
	FROM AccessTokens 
	Where AccessTokenGuid = @AccessToken AND ExpirationDate > getdate() AND TokenType = @TokenType
	
EXEC CloseCYNEDEXKey
GO
CREATE PROCEDURE [dbo].[GetAccountNameByAccountId]
(
	@AccountId int
)
AS
EXEC OpenCYNEDEXKey

SELECT dbo.NewFieldDecrypt(AccountName)
FROM ExchangeAccounts
WHERE AccountID = @AccountId

EXEC CloseCYNEDEXKey
RETURN
GO
-- An account's pending password reset, as PasswordResetState maps it (RestoreType as UserPasswordRestoreType's value).
CREATE PROCEDURE [dbo].[GetAccountPasswordResetState]
(
	@AccountId int
)
AS
BEGIN
	SELECT
		S.[AccountID] AS [AccountId],
		S.[NotifyAfter],
		ISNULL(TRY_CAST(S.[RestoreType] AS int),
			CASE S.[RestoreType] WHEN N'Sms' THEN 1 WHEN N'OneTimePassword' THEN 2 WHEN N'AuthenticatorOtp' THEN 2 ELSE 0 END) AS [RestoreType],
		S.[Address],
		S.[ResetReason],
		S.[NumberOfReminders],
		S.[LastReminderTime]
	FROM [dbo].[ExchangeAccountPasswordResetState] AS S
	WHERE S.[AccountID] = @AccountId
END
GO
CREATE PROCEDURE [dbo].[GetAccountsNotLoggedMoreThen90Days]
AS
SELECT
	U.UserID,
	U.OwnerID,
	U.RoleID,
	U.IsPeer,
	U.Username,
	U.Created,
	U.LastLoginDate
FROM Users AS U
WHERE ISNULL(U.LastLoginDate, U.Created) < DATEADD(day, -90, GETDATE())
ORDER BY U.Username
RETURN
GO
-- The pending password resets of all organization accounts with the account and its organization, as
-- PasswordResetStateExtended maps them (the form of migration 2114's GetExchangeAccountsWithPasswordResetStates).
CREATE PROCEDURE [dbo].[GetAccountsPasswordResetStates]
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
		E.[ItemID] AS [OrganizationItemId],
		SI.[ItemName] AS [OrganizationName],
		E.[AccountID] AS [AccountId],
		E.[AccountName],
		E.[DisplayName],
		E.[PrimaryEmailAddress],
		E.[UserPrincipalName],
		E.[IsO365Account],
		S.[NotifyAfter],
		ISNULL(TRY_CAST(S.[RestoreType] AS int),
			CASE S.[RestoreType] WHEN N'Sms' THEN 1 WHEN N'OneTimePassword' THEN 2 WHEN N'AuthenticatorOtp' THEN 2 ELSE 0 END) AS [RestoreType],
		S.[Address],
		S.[ResetReason],
		S.[NumberOfReminders],
		S.[LastReminderTime]
	FROM [dbo].[ExchangeAccountPasswordResetState] AS S
	INNER JOIN [dbo].[ExchangeAccountsDecrypted] AS E ON E.[AccountID] = S.[AccountID]
	INNER JOIN [dbo].[ServiceItems] AS SI ON SI.[ItemID] = E.[ItemID]
	WHERE E.[AccountType] <> 11

	EXEC CloseCYNEDEXKey
END
GO
CREATE PROCEDURE [dbo].[GetAdditionalGroups]
(
	@UserId int
)
AS
SELECT
	ID,
	UserID,
	GroupName
FROM AdditionalGroups
WHERE UserID = @UserId
ORDER BY GroupName
RETURN
GO
-- Every country, by name.
CREATE PROCEDURE [dbo].[GetAllCountries]
AS
SELECT Id, Name, Code, IsStateRequired, IsPostalCodeRequired, PostalCodePattern
FROM Countries
ORDER BY Name
RETURN
GO
-- The values stored with the old application-side encryption (passwords of services, items, system settings, servers and
-- unsalted accounts) that ConvertEncrypteds rewrites. Migration 2198 alters it.
CREATE PROCEDURE [dbo].[GetAllEncrypteds]
AS
	SELECT DISTINCT([Pass])
	FROM (
		SELECT [Pass] = CAST([PropertyValue] AS nvarchar(max)) COLLATE Latin1_General_CI_AS
		FROM [dbo].[ServiceProperties]
		WHERE [PropertyName] LIKE '%password%' AND CAST([PropertyValue] AS nvarchar(max)) <> N''

		UNION

		SELECT [Pass] = CAST([PropertyValue] AS nvarchar(max))
		FROM [dbo].[ServiceItemProperties]
		WHERE [PropertyName] LIKE '%password%' AND CAST([PropertyValue] AS nvarchar(max)) <> N''

		UNION

		SELECT [Pass] = CAST([PropertyValue] AS nvarchar(max))
		FROM [dbo].[SystemSettings]
		WHERE [PropertyName] LIKE '%password%' AND CAST([PropertyValue] AS nvarchar(max)) <> N''

		UNION

		SELECT [Pass] = [Password]
		FROM [dbo].[Servers]

		UNION

		SELECT [Pass] = [ADPassword]
		FROM [dbo].[Servers]

		UNION

		SELECT [Pass] = [Password]
		FROM [dbo].[Users]
		WHERE Salt IS NULL AND [Password] <> N''
	) p WHERE Pass IS NOT NULL
GO
CREATE PROCEDURE [dbo].[GetAllExchangeOrganizations]
AS
DECLARE @typeId AS INT
SELECT @typeId = ItemTypeID FROM ServiceItemTypes WHERE DisplayName = 'Organization'

SELECT
	E.ItemID,
	E.ExchangeMailboxPlanID,
	E.LyncUserPlanID,
	E.OrganizationID,
	S.ItemName AS OrganizationName
FROM ExchangeOrganizations E
INNER JOIN ServiceItems S ON E.ItemID = S.ItemID
WHERE S.ItemTypeID = @typeId
RETURN
GO
-- Every resource group; SELECT * returns DependOfId and ParentId too once migration 4595 has added them.
CREATE PROCEDURE [dbo].[GetAllO365ResourceGroups]
AS
SELECT *
FROM [dbo].[O365ResourceGroups]
ORDER BY [Name]
GO
CREATE PROCEDURE [dbo].[GetAllOrganizationSettings]
(
	@SettingsName nvarchar(100)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	ItemID,
	SettingsName,
	dbo.NewBigFieldDecrypt([Xml]) AS [Xml]
FROM ExchangeOrganizationSettings
WHERE SettingsName = @SettingsName

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetAllOrganizations]
AS
DECLARE @Items TABLE (ItemID int PRIMARY KEY)

INSERT INTO @Items (ItemID)
SELECT EO.ItemID FROM ExchangeOrganizations AS EO
INNER JOIN ServiceItems AS SI ON SI.ItemID = EO.ItemID

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	SIT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	SI.CreatedDate,
	EO.OrganizationID
FROM ExchangeOrganizations AS EO
INNER JOIN ServiceItems AS SI ON SI.ItemID = EO.ItemID
INNER JOIN ServiceItemTypes AS SIT ON SIT.ItemTypeID = SI.ItemTypeID
ORDER BY SI.ItemName

SELECT
	SIP.ItemID,
	SIP.PropertyName,
	SIP.PropertyValue
FROM ServiceItemProperties AS SIP
INNER JOIN @Items AS I ON I.ItemID = SIP.ItemID
RETURN
GO
CREATE PROCEDURE [dbo].[GetAllOrganizationsByUserId]
(
	@UserId int
)
AS
DECLARE @Items TABLE (ItemID int PRIMARY KEY)

INSERT INTO @Items (ItemID)
SELECT EO.ItemID FROM ExchangeOrganizations AS EO
INNER JOIN ServiceItems AS SI ON SI.ItemID = EO.ItemID
INNER JOIN Packages AS P ON P.PackageID = SI.PackageID
WHERE P.UserID = @UserId

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	SIT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	SI.CreatedDate,
	EO.OrganizationID
FROM ExchangeOrganizations AS EO
INNER JOIN ServiceItems AS SI ON SI.ItemID = EO.ItemID
INNER JOIN ServiceItemTypes AS SIT ON SIT.ItemTypeID = SI.ItemTypeID
INNER JOIN @Items AS I ON I.ItemID = SI.ItemID
ORDER BY SI.ItemName

SELECT
	SIP.ItemID,
	SIP.PropertyName,
	SIP.PropertyValue
FROM ServiceItemProperties AS SIP
INNER JOIN @Items AS I ON I.ItemID = SIP.ItemID
RETURN
GO
-- Every package (for the server's tasks).
CREATE PROCEDURE [dbo].[GetAllPackages]
AS
EXEC OpenCYNEDEXKey

SELECT
	P.PackageID,
	P.ParentPackageID,
	P.UserID,
	P.PackageName,
	dbo.NewFieldDecrypt(P.PackageComments) AS PackageComments,
	P.ServerID,
	P.StatusID,
	P.PlanID,
	P.PurchaseDate,
	P.OverrideQuotas,
	P.DefaultTopPackage
FROM Packages AS P
ORDER BY P.PackageID

EXEC CloseCYNEDEXKey
RETURN
GO
-- Every RDS collection of every organization.
CREATE PROCEDURE [dbo].[GetAllRdsCollections]
AS
SELECT ID, ItemID, Name, Description, DisplayName
FROM RDSCollections
ORDER BY ItemID, Name
GO
-- Every server, real and virtual, with the number of its services (administrators only; no passwords).
CREATE PROCEDURE [dbo].[GetAllServers]
(
	@ActorId int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	S.ServerID,
	S.ServerName,
	S.ServerUrl,
	(SELECT COUNT(SRV.ServiceID) FROM Services AS SRV WHERE S.ServerID = SRV.ServerID) AS ServicesNumber,
	S.Comments,
	S.VirtualServer,
	S.InstantDomainAlias,
	S.PrimaryGroupID,
	S.ADEnabled,
	S.ADRootDomain,
	S.ADUsername,
	S.ADAuthenticationType
FROM Servers AS S
WHERE @IsAdmin = 1
ORDER BY S.VirtualServer, S.ServerName

RETURN
GO
-- The antivirus scans of a site, newest first.
CREATE PROCEDURE [dbo].[GetAntiVirusScanHistory]
(
	@SiteId int
)
AS
SELECT ScanId, SiteName AS siteName, Result, RawResult, [Start], [End]
FROM AntivirusScanHistory
WHERE SiteID = @SiteId
ORDER BY [Start] DESC, ScanId DESC
RETURN
GO
-- The organizations (ExchangeOrganizations' service items) the audit log can be filtered by: every organization for
-- the administrator, else those in the packages of the user and the users below it (as GetAuditLogCustomers lists them).
CREATE PROCEDURE [dbo].[GetAuditLogCustomerOrganizations]
(
	@UserID int
)
AS
DECLARE @IsAdminUser bit = 0
IF EXISTS (SELECT 1 FROM [dbo].[Users] WHERE [UserID] = @UserID AND [RoleID] = 1 AND [IsPeer] = 0)
	AND @UserID = (SELECT TOP 1 [UserID] FROM [dbo].[Users] WHERE [RoleID] = 1 AND [IsPeer] = 0 ORDER BY [UserID])
	SET @IsAdminUser = 1

SELECT
	SI.[ItemID],
	SI.[ItemName]
FROM [dbo].[ExchangeOrganizations] AS EO
INNER JOIN [dbo].[ServiceItems] AS SI ON SI.[ItemID] = EO.[ItemID]
INNER JOIN [dbo].[Packages] AS P ON P.[PackageID] = SI.[PackageID]
WHERE @IsAdminUser = 1
	OR P.[UserID] IN (SELECT [UserId] FROM dbo.UsersTree(@UserID, 1))
ORDER BY SI.[ItemName]
GO
-- The item names the audit log holds records of, of one source and task or (empty values) of all.
CREATE PROCEDURE [dbo].[GetAuditLogItems]
(
	@SourceName varchar(100),
	@TaskName varchar(100)
)
AS
BEGIN
	SELECT DISTINCT [ItemName]
	FROM [dbo].[AuditLog]
	WHERE [ItemName] IS NOT NULL AND [ItemName] <> ''
		AND (ISNULL(@SourceName, '') = '' OR [SourceName] = @SourceName)
		AND (ISNULL(@TaskName, '') = '' OR [TaskName] = @TaskName)
	ORDER BY [ItemName]
END
GO
-- An audit log record with its execution log and user (the form migration 4581 gives GetAuditLogArchiveRecord when it
-- renames this table AuditLogArchive and drops this procedure).
CREATE PROCEDURE [dbo].[GetAuditLogRecord]
(
	@RecordId varchar(32)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	L.RecordID,
	L.SeverityID,
	L.StartDate,
	L.FinishDate,
	L.ItemID,
	L.SourceName,
	L.TaskName,
	L.ItemName,
	ExecutionLog = dbo.NewBigFieldDecrypt(L.ExecutionLog),
	ISNULL(L.UserID, 0) AS UserID,
	L.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	ISNULL(U.RoleID, 0) AS RoleID,
	U.Email
FROM AuditLog AS L
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID
WHERE L.RecordID = @RecordId

EXEC CloseCYNEDEXKey
RETURN
GO
-- The sources (SourceName) the audit log holds records of.
CREATE PROCEDURE [dbo].[GetAuditLogSources]
AS
BEGIN
	SELECT DISTINCT [SourceName]
	FROM [dbo].[AuditLog]
	WHERE [SourceName] IS NOT NULL
	ORDER BY [SourceName]
END
GO
-- The tasks (SourceName, TaskName) the audit log holds records of, of one source or (empty @SourceName) of all.
CREATE PROCEDURE [dbo].[GetAuditLogTasks]
(
	@SourceName varchar(100)
)
AS
BEGIN
	SELECT DISTINCT [SourceName], [TaskName]
	FROM [dbo].[AuditLog]
	WHERE [TaskName] IS NOT NULL AND (ISNULL(@SourceName, '') = '' OR [SourceName] = @SourceName)
	ORDER BY [SourceName], [TaskName]
END
GO
-- The real servers (first table) and their services that the virtual server does not hold yet (second table).
CREATE PROCEDURE [dbo].[GetAvailableVirtualServices]
(
	@ActorId int,
	@ServerId int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	S.ServerID,
	S.ServerName,
	S.Comments
FROM Servers AS S
WHERE
	S.VirtualServer = 0
	AND @IsAdmin = 1
ORDER BY S.ServerName

SELECT
	S.ServiceID,
	S.ServerID,
	S.ProviderID,
	S.ServiceName,
	S.Comments,
	P.GroupID,
	P.ProviderName,
	P.DisplayName
FROM Services AS S
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
INNER JOIN ResourceGroups AS RG ON P.GroupID = RG.GroupID
WHERE
	SRV.VirtualServer = 0
	AND S.ServiceID NOT IN (SELECT ServiceID FROM VirtualServices WHERE ServerID = @ServerId)
	AND @IsAdmin = 1
ORDER BY RG.GroupOrder, S.ServiceName

RETURN
GO
CREATE PROCEDURE [dbo].[GetAzureEcInvoice]
(
	@Id int
)
AS
SELECT
	[Id],
	[UserId],
	[OrganizationItemId],
	[Amount],
	[Currency],
	[TransactionId],
	[Comment],
	[EcInvoiceId],
	[AddingTime]
FROM [dbo].[AzureEcInvoices]
WHERE [Id] = @Id
GO
-- The Azure invoice items of the invoices that cover the organization's utilization records of a billing period,
-- summed per resource. Migration 2191 alters it (adding @MinUsageStartTimeUtc), 2207 and 4208 re-create it.
CREATE PROCEDURE [dbo].[GetAzureInvoicesTotalItemsForPeriod]
(
	@OrganizationItemId int,
	@BillingPeriodStartDate datetime,
	@BillingPeriodEndDate datetime,
	@BillingPeriodStartTimeUtc datetime,
	@BillingPeriodEndTimeUtc datetime
)
AS
	SELECT
		G.EcInvoiceId as InvoiceId
		,aeii.ResourceId
		,aeii.ResourceUri
		,MIN(aeii.ResourceCategory) as ResourceCategory
		,MIN(aeii.ResourceSubcategory) as ResourceSubcategory
		,MIN(aeii.ResourceName) as ResourceName
		,MIN(aeii.Unit) as Unit
		,MIN(aeii.Currency) as Currency
		,SUM(aeii.ConsumedBillable) as ConsumedBillable
		,SUM(aeii.CostRounded) as CostRounded
		,MIN(aeii.StartDateTime) as StartDateTime
		,MAX(aeii.EndDateTime) as EndDateTime
	FROM (
		SELECT DISTINCT
			aurad.EcInvoiceId
		FROM AzureUtilizationRecordAccountsData aurad
			JOIN AzureUtilizationRecords aur on aurad.UtilizationRecordId = aur.Id
		WHERE aurad.EcInvoiceId IS NOT NULL
		    AND aur.Id in (SELECT Id from GetAzureUtilizationRecordsIdsForPeriod(
			@OrganizationItemId, @BillingPeriodStartDate, @BillingPeriodEndDate, @BillingPeriodStartTimeUtc, @BillingPeriodEndTimeUtc))
		) G
		JOIN AzureEcInvoiceItems aeii on G.EcInvoiceId = aeii.InvoiceId
	GROUP BY
		G.EcInvoiceId
		,aeii.ResourceId
		,aeii.ResourceUri
GO
CREATE PROCEDURE [dbo].[GetAzureOffer]
(
	@OfferId nvarchar(200)
)
AS
SELECT
	[OfferId],
	[DisplayName],
	[OfferUrl]
FROM [dbo].[AzureOffers]
WHERE [OfferId] = @OfferId
GO
CREATE PROCEDURE [dbo].[GetAzureOffers]
AS
SELECT
	[OfferId],
	[DisplayName],
	[OfferUrl]
FROM [dbo].[AzureOffers]
ORDER BY [DisplayName]
GO
-- A meter's price tiers: each from its MinimumValue up to the next tier's (MaximumValue NULL for the last).
CREATE PROCEDURE [dbo].[GetAzureRateCardMeterRates]
(
	@MeterId bigint
)
AS
SELECT
	R.[MeterId],
	R.[MinimumValue],
	(SELECT MIN(N.[MinimumValue]) FROM [dbo].[AzureRateCardMeterRates] AS N
		WHERE N.[MeterId] = R.[MeterId] AND N.[MinimumValue] > R.[MinimumValue]) AS [MaximumValue],
	R.[Price]
FROM [dbo].[AzureRateCardMeterRates] AS R
WHERE R.[MeterId] = @MeterId
ORDER BY R.[MinimumValue]
GO
CREATE PROCEDURE [dbo].[GetAzureRateCards]
AS
SELECT
	[Id],
	[Locale],
	[Currency],
	[IsTaxIncluded],
	[Region]
FROM [dbo].[AzureRateCards]
ORDER BY [Currency], [Region]
GO
-- The organization's utilization records no EC invoice holds yet, with the account statement's period when one holds
-- them. Migration 2191 alters it (adding @MinUsageStartTimeUtc), 2207 and 2218 re-create it.
CREATE PROCEDURE [dbo].[GetAzureUtilizationRecordsNotInvoiced]
(
	@OrganizationItemId int = 13
)
AS
	SELECT aur.[Id]
		,aur.[OrganizationItemId]
		,aur.[UsageStartTimeUtc]
		,aur.[UsageEndTimeUtc]
		,aur.[OriginTimeOffset]
		,aur.[ResourceId]
		,aur.[ResourceName]
		,aur.[ResourceCategory]
		,aur.[ResourceSubcategory]
		,aur.[Quantity]
		,aur.[Unit]
		,aur.[ResourceUri]
		,aur.[Location]
		,aur.[PartNumber]
		,aur.[OrderNumber]
		,aur.[AttributesObjectType]
		,aas.BillingPeriodStartDate
		,aas.BillingPeriodEndDate
	FROM AzureUtilizationRecords aur
		LEFT OUTER JOIN AzureUtilizationRecordAccountsData aurad on aur.Id=aurad.UtilizationRecordId
		LEFT OUTER JOIN AzureAccountStatements aas on aurad.AccountStatementId = aas.Id
	WHERE aur.OrganizationItemId = @OrganizationItemId
		AND (aurad.EcInvoiceId IS NULL)
	ORDER BY aur.[UsageStartTimeUtc]
GO
-- The log records of a background task written since @StartLogTime, in order (the columns of migration 2231's
-- GetBackgroundTaskLogsNext).
CREATE PROCEDURE [dbo].[GetBackgroundTaskLogs]
(
	@TaskId int,
	@StartLogTime datetime
)
AS
BEGIN
	SELECT
		L.[LogID],
		L.[TaskID],
		L.[Date],
		L.[ExceptionStackTrace],
		L.[InnerTaskStart],
		L.[Severity],
		L.[Text],
		L.[TextIdent],
		L.[XmlParameters]
	FROM [dbo].[BackgroundTaskLogs] AS L WITH (NOLOCK)
	WHERE L.[TaskID] = @TaskId AND L.[Date] >= @StartLogTime
	ORDER BY L.[LogID]
END
GO
-- The parameters of a background task.
CREATE PROCEDURE [dbo].[GetBackgroundTaskParams]
(
	@TaskId int
)
AS
BEGIN
	SELECT [ParameterID], [TaskID], [Name], [SerializerValue], [TypeName]
	FROM [dbo].[BackgroundTaskParameters] WITH (NOLOCK)
	WHERE [TaskID] = @TaskId
	ORDER BY [ParameterID]
END
GO
-- The actor's background tasks on the stack, the first task of each thread of work (Guid). Migration 2108 alters it to
-- take the tasks of the users below the actor too.
CREATE PROCEDURE [dbo].[GetBackgroundTasks]
(
	@ActorID INT
)
AS
SELECT
	T.ID,
	T.Guid,
	T.TaskID,
	T.ScheduleID,
	T.PackageID,
	T.UserID,
	T.EffectiveUserID,
	T.TaskName,
	T.ItemID,
	T.ItemName,
	T.StartDate,
	T.FinishDate,
	T.IndicatorCurrent,
	T.IndicatorMaximum,
	T.MaximumExecutionTime,
	T.Source,
	T.Severity,
	T.Completed,
	T.NotifyOnComplete,
	T.Status,
	T.MinimumRecordSeverityForSave
FROM BackgroundTasks AS T WITH (NOLOCK)
INNER JOIN (SELECT T.Guid, MIN(T.StartDate) AS Date
			FROM BackgroundTasks AS T WITH (NOLOCK)
			INNER JOIN BackgroundTaskStack AS TS WITH (NOLOCK) ON TS.TaskID = T.ID
			WHERE T.EffectiveUserID = @ActorID
			GROUP BY T.Guid) AS TT ON TT.Guid = T.Guid AND TT.Date = T.StartDate
GO
CREATE PROCEDURE [dbo].[GetBlackBerryUsers]
(
	@ItemID int,
	@SortColumn nvarchar(40),
	@SortDirection nvarchar(20),
	@Name nvarchar(400) = N'',
	@Email nvarchar(400) = N'',
	@StartRow int,
	@Count int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @SortDesc bit = CASE WHEN UPPER(LTRIM(RTRIM(ISNULL(@SortDirection, N'')))) = N'DESC' THEN 1 ELSE 0 END

SELECT
	AccountID, ItemID, AccountName, DisplayName, PrimaryEmailAddress, SamAccountName
FROM
(
	SELECT
		ROW_NUMBER() OVER (ORDER BY
			CASE WHEN @SortDesc = 0 THEN CASE @SortColumn WHEN N'PrimaryEmailAddress' THEN EA.PrimaryEmailAddress
				WHEN N'AccountName' THEN EA.AccountName ELSE EA.DisplayName END END ASC,
			CASE WHEN @SortDesc = 1 THEN CASE @SortColumn WHEN N'PrimaryEmailAddress' THEN EA.PrimaryEmailAddress
				WHEN N'AccountName' THEN EA.AccountName ELSE EA.DisplayName END END DESC,
			EA.AccountID) AS RowNumber,
		EA.AccountID, EA.ItemID, EA.AccountName, EA.DisplayName, EA.PrimaryEmailAddress, EA.SamAccountName
	FROM BlackBerryUsers AS B
	INNER JOIN ExchangeAccountsDecrypted AS EA ON B.AccountId = EA.AccountID
	WHERE EA.ItemID = @ItemID
		AND (ISNULL(@Name, N'') = N'' OR EA.DisplayName LIKE @Name)
		AND (ISNULL(@Email, N'') = N'' OR EA.PrimaryEmailAddress LIKE @Email)
) AS R
WHERE R.RowNumber > @StartRow AND (@Count <= 0 OR R.RowNumber <= @StartRow + @Count)
ORDER BY R.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetBlackBerryUsersCount]
(
	@ItemID int,
	@Name nvarchar(400) = N'',
	@Email nvarchar(400) = N''
)
AS
EXEC OpenCYNEDEXKey

SELECT COUNT(B.AccountId)
FROM BlackBerryUsers AS B
INNER JOIN ExchangeAccountsDecrypted AS EA ON B.AccountId = EA.AccountID
WHERE EA.ItemID = @ItemID
	AND (ISNULL(@Name, N'') = N'' OR EA.DisplayName LIKE @Name)
	AND (ISNULL(@Email, N'') = N'' OR EA.PrimaryEmailAddress LIKE @Email)

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetCRMOrganizationUsers]
(
	@ItemID int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountName,
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.SamAccountName
FROM CRMUsers AS C
INNER JOIN ExchangeAccountsDecrypted AS EA ON C.AccountID = EA.AccountID
WHERE EA.ItemID = @ItemID
ORDER BY EA.DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
-- How many accounts of an organization have a CRM user, of that name and e-mail (LIKE patterns) and license type (when
-- not 0). Migration 3122 drops it.
CREATE PROCEDURE [dbo].[GetCRMUsersCount]
(
	@ItemID int,
	@Name nvarchar(400) = N'',
	@Email nvarchar(400) = N'',
	@CALType int = 0
)
AS
EXEC OpenCYNEDEXKey

SELECT COUNT(C.CRMUserID)
FROM CRMUsers AS C
INNER JOIN ExchangeAccountsDecrypted AS EA ON C.AccountID = EA.AccountID
WHERE EA.ItemID = @ItemID
	AND (ISNULL(@Name, N'') = N'' OR EA.DisplayName LIKE @Name)
	AND (ISNULL(@Email, N'') = N'' OR EA.PrimaryEmailAddress LIKE @Email)
	AND (ISNULL(@CALType, 0) = 0 OR C.CALType = @CALType)

EXEC CloseCYNEDEXKey
RETURN
GO
-- The vault version of a documentation certificate, decrypted.
CREATE PROCEDURE [dbo].[GetCertificateVersion]
(
	@Id int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT ISNULL(dbo.CYNEDEXDecryptString([Version]), [Version]) AS [Version]
	FROM [dbo].[Certificates]
	WHERE [ID] = @Id

	EXEC CloseCYNEDEXKey
END
GO
-- The earlier versions of a documentation certificate (CertificatesHistory, written by UpdateCertificate), newest first, as
-- CertificateHistory maps them.
CREATE PROCEDURE [dbo].[GetCertificatesHistory]
(
	@Id int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
		ISNULL(dbo.CYNEDEXDecryptString(H.[Version]), H.[Version]) AS [Version],
		CAST(1 AS bit) AS [Enabled],
		H.[HistoryCreatedDate] AS [Created],
		H.[UpdatedDate] AS [Updated]
	FROM [dbo].[CertificatesHistory] AS H
	WHERE H.[CertificateId] = @Id
	ORDER BY H.[HistoryCreatedDate] DESC

	EXEC CloseCYNEDEXKey
END
GO
-- The documentation certificates (not deleted) that expire within @Days days, as Certificate maps them
-- (ExpiringCertificatesNotificationTask mails them to their owners).
CREATE PROCEDURE [dbo].[GetCertificatesToRenew]
(
	@Days int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
		C.[ID] AS [Id],
		C.[UserId],
		U.[Username] AS [UserName],
		ISNULL(dbo.CYNEDEXDecryptString(C.[Description]), C.[Description]) AS [Description],
		C.[CreatedDate],
		C.[UpdatedDate],
		C.[IsPrivate],
		C.[CreatedBy],
		C.[UpdatedBy],
		ISNULL(dbo.CYNEDEXDecryptString(C.[Version]), C.[Version]) AS [Version],
		ISNULL(dbo.CYNEDEXDecryptString(C.[ObjectName]), C.[ObjectName]) AS [ObjectName],
		ISNULL(dbo.CYNEDEXDecryptString(C.[PasswordName]), C.[PasswordName]) AS [PasswordName],
		C.[DeletedAt],
		C.[Expires],
		C.[Subject],
		C.[SubjectAlternativeNames]
	FROM [dbo].[Certificates] AS C
	LEFT OUTER JOIN [dbo].[UsersDecrypted] AS U ON U.[UserID] = C.[UserId]
	WHERE C.[DeletedAt] IS NULL
		AND C.[Expires] IS NOT NULL
		AND C.[Expires] >= GETDATE()
		AND C.[Expires] <= DATEADD(DAY, @Days, GETDATE())
	ORDER BY C.[UserId], C.[Expires]

	EXEC CloseCYNEDEXKey
END
GO
CREATE PROCEDURE [dbo].[GetChocoPackage]
(
	@Id INT
)
AS
SELECT
	CP.ID AS Id,
	CP.SourceID AS SourceId,
	CP.Name,
	CP.Title,
	CP.Version,
	CP.PublishedDate,
	CP.Description,
	CP.Status
FROM ChocoSourcePackages AS CP
WHERE CP.ID = @Id
GO
-- The packages of a Chocolatey feed.
CREATE PROCEDURE [dbo].[GetChocoPackages]
(
	@SourceId INT
)
AS
SELECT
	CP.ID AS Id,
	CP.SourceID AS SourceId,
	CP.Name,
	CP.Title,
	CP.Version,
	CP.PublishedDate,
	CP.Description,
	CP.Status
FROM ChocoSourcePackages AS CP
WHERE CP.SourceID = @SourceId
ORDER BY CP.Name
GO
CREATE PROCEDURE [dbo].[GetChocoSource]
(
	@Id INT
)
AS
SELECT Id, Name, Url, Status FROM ChocoSources WHERE Id = @Id
GO
CREATE PROCEDURE [dbo].[GetChocoSources]
AS
SELECT Id, Name, Url, Status FROM ChocoSources ORDER BY Name
GO
-- A page of the Chocolatey feeds: first the number of feeds, then rows @StartRow + 1 .. @StartRow + @MaximumRows.
-- @Status: only the feeds of that status. Filter and sort columns come from a fixed list (Name, Url); the feeds are
-- global, @ItemId (the caller's organization) does not narrow them.
CREATE PROCEDURE [dbo].[GetChocoSourcesPaged]
(
	@ItemId INT,
	@FilterColumn NVARCHAR(50) = '',
	@FilterValue NVARCHAR(50) = '',
	@SortColumn NVARCHAR(50),
	@StartRow INT,
	@MaximumRows INT,
	@Status INT = NULL
)
AS
DECLARE @FilterName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@FilterColumn, '')))
DECLARE @SortName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
DECLARE @SortDesc BIT = 0
IF UPPER(RIGHT(@SortName, 5)) = ' DESC'
BEGIN
	SET @SortDesc = 1
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
END
ELSE IF UPPER(RIGHT(@SortName, 4)) = ' ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))

DECLARE @Sources TABLE
(
	ItemPosition INT IDENTITY(1,1),
	Id INT
)

INSERT INTO @Sources (Id)
SELECT CS.Id
FROM ChocoSources AS CS
WHERE (@Status IS NULL OR CS.Status = @Status)
	AND (ISNULL(@FilterValue, '') = ''
		OR (@FilterName IN ('', 'Name') AND CS.Name LIKE @FilterValue)
		OR (@FilterName = 'Url' AND CS.Url LIKE @FilterValue))
ORDER BY
	CASE WHEN @SortDesc = 0 THEN CASE WHEN @SortName = 'Url' THEN CS.Url ELSE CS.Name END END ASC,
	CASE WHEN @SortDesc = 1 THEN CASE WHEN @SortName = 'Url' THEN CS.Url ELSE CS.Name END END DESC,
	CS.Id

SELECT COUNT(Id) FROM @Sources

SELECT CS.Id, CS.Name, CS.Url, CS.Status
FROM @Sources AS S
INNER JOIN ChocoSources AS CS ON CS.Id = S.Id
WHERE S.ItemPosition BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY S.ItemPosition
GO
-- The storage services that hold folders of a domain (an organization's cloud folders).
CREATE PROCEDURE [dbo].[GetCloudFolderServiceIds]
(
	@Domain NVARCHAR(255)
)
AS
SELECT DISTINCT SS.ServiceId
FROM StorageSpaceFolders AS SSF
INNER JOIN StorageSpaces AS SS ON SS.ID = SSF.StorageSpaceId
WHERE SSF.Domain = @Domain
GO
-- The ids of the services of the cluster the given service belongs to (the service itself included); none when it
-- is in no cluster.
CREATE PROCEDURE [dbo].[GetClusterServicesBySiblingServiceId]
(
	@ServiceId int
)
AS
SELECT S.ServiceID
FROM Services AS S
INNER JOIN Services AS SIB ON S.ClusterID = SIB.ClusterID
WHERE
	SIB.ServiceID = @ServiceId
	AND SIB.ClusterID IS NOT NULL
ORDER BY S.ServiceID

RETURN
GO
CREATE PROCEDURE [dbo].[GetClusters]
(
	@ActorId int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	ClusterID,
	ClusterName
FROM Clusters
WHERE @IsAdmin = 1
ORDER BY ClusterName

RETURN
GO
-- The comments on an item written by the account or the accounts below it, newest first, with their author.
CREATE PROCEDURE [dbo].[GetComments]
(
	@ActorId int,
	@UserId int,
	@ItemTypeId varchar(50),
	@ItemID int
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

EXEC OpenCYNEDEXKey

SELECT
	C.CommentID,
	C.ItemTypeID,
	C.ItemID,
	C.UserID,
	C.CreatedDate,
	dbo.NewFieldDecrypt(C.CommentText) AS CommentText,
	C.SeverityID,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email
FROM Comments AS C
INNER JOIN UsersDecrypted AS U ON C.UserID = U.UserID
WHERE C.ItemTypeID = @ItemTypeId AND C.ItemID = @ItemID
	AND dbo.CheckUserParent(@UserId, C.UserID) = 1
ORDER BY C.CreatedDate DESC

EXEC CloseCYNEDEXKey
RETURN
GO
-- The ConnectWise tickets recorded for an organization's Defender recommendations; @WindowsDefenderRecommendationIds (a
-- comma-separated list) narrows them to those recommendations, NULL returns all of the organization's.
CREATE PROCEDURE [dbo].[GetConnectWiseSecurityRecommendations]
(
	@ItemId int,
	@WindowsDefenderRecommendationIds nvarchar(max) = NULL
)
AS
BEGIN
	SELECT
		R.[Id],
		R.[ItemId],
		R.[TicketId],
		R.[WindowsDefenderRecommendationId],
		R.[CreatedDate]
	FROM [dbo].[ConnectWiseSecurityRecommendations] AS R
	WHERE R.[ItemId] = @ItemId
		AND (@WindowsDefenderRecommendationIds IS NULL
			OR R.[WindowsDefenderRecommendationId] IN (SELECT LTRIM(RTRIM(value)) FROM STRING_SPLIT(@WindowsDefenderRecommendationIds, ',')))
	ORDER BY R.[CreatedDate] DESC
END
GO
CREATE PROCEDURE [dbo].[GetCrmUser]
(
	@ItemID int
)
AS
SELECT
	CRMUserGUID AS CRMUserID,
	BusinessUnitID,
	CALType
FROM CRMUsers
WHERE AccountID = @ItemID
RETURN
GO
CREATE PROCEDURE [dbo].[GetCrmUserCount]
(
	@ItemID int
)
AS
SELECT COUNT(C.CRMUserID)
FROM CRMUsers AS C
INNER JOIN ExchangeAccounts AS EA ON C.AccountID = EA.AccountID
WHERE EA.ItemID = @ItemID
RETURN
GO
CREATE PROCEDURE [dbo].[GetCrmUsers]
(
	@ItemID int,
	@SortColumn nvarchar(40),
	@SortDirection nvarchar(20),
	@Name nvarchar(400) = N'',
	@Email nvarchar(400) = N'',
	@StartRow int,
	@Count int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @SortDesc bit = CASE WHEN UPPER(LTRIM(RTRIM(ISNULL(@SortDirection, N'')))) = N'DESC' THEN 1 ELSE 0 END

SELECT
	AccountID, ItemID, AccountName, DisplayName, PrimaryEmailAddress, SamAccountName, CRMUserGUID, BusinessUnitID, CALType
FROM
(
	SELECT
		ROW_NUMBER() OVER (ORDER BY
			CASE WHEN @SortDesc = 0 THEN CASE @SortColumn WHEN N'PrimaryEmailAddress' THEN EA.PrimaryEmailAddress
				WHEN N'AccountName' THEN EA.AccountName ELSE EA.DisplayName END END ASC,
			CASE WHEN @SortDesc = 1 THEN CASE @SortColumn WHEN N'PrimaryEmailAddress' THEN EA.PrimaryEmailAddress
				WHEN N'AccountName' THEN EA.AccountName ELSE EA.DisplayName END END DESC,
			EA.AccountID) AS RowNumber,
		EA.AccountID, EA.ItemID, EA.AccountName, EA.DisplayName, EA.PrimaryEmailAddress, EA.SamAccountName,
		C.CRMUserGUID, C.BusinessUnitID, C.CALType
	FROM CRMUsers AS C
	INNER JOIN ExchangeAccountsDecrypted AS EA ON C.AccountID = EA.AccountID
	WHERE EA.ItemID = @ItemID
		AND (ISNULL(@Name, N'') = N'' OR EA.DisplayName LIKE @Name)
		AND (ISNULL(@Email, N'') = N'' OR EA.PrimaryEmailAddress LIKE @Email)
) AS R
WHERE R.RowNumber > @StartRow AND (@Count <= 0 OR R.RowNumber <= @StartRow + @Count)
ORDER BY R.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
-- The highest migration version applied (Versions, which the migration runner keeps); 0 before any.
CREATE PROCEDURE [dbo].[GetDatabaseVersion]
AS
SELECT ISNULL(MAX([Version]), 0) FROM [dbo].[Versions]
RETURN
GO
-- The default location of an organization (Id 0): the address of the customer that owns it.
CREATE PROCEDURE [dbo].[GetDefaultLocation]
(
	@ItemId INT
)
AS
EXEC OpenCYNEDEXKey

SELECT TOP 1
	CAST(0 AS int) AS Id,
	LocationName = ISNULL(NULLIF(U.CompanyName, N''), U.Username),
	CAST(NULL AS nvarchar(300)) AS LocationId,
	CAST(0 AS int) AS ManagerAccountId,
	CAST(0 AS bit) AS ExcludeFromManagerRequirement,
	CAST(0 AS bit) AS UpdateAddressOfAllAssociatedLocationUsers,
	U.Address,
	U.City,
	U.State,
	U.Zip,
	U.Country,
	PhoneNumber = U.PrimaryPhone,
	U.Fax,
	SI.ItemID AS ItemId,
	SI.ItemName
FROM ServiceItems AS SI
INNER JOIN Packages AS P ON P.PackageID = SI.PackageID
INNER JOIN UsersDecrypted AS U ON U.UserID = P.UserID
WHERE SI.ItemID = @ItemId

EXEC CloseCYNEDEXKey
GO
-- The default location (Id 0) of a customer: its own address.
CREATE PROCEDURE [dbo].[GetDefaultLocationByUserId]
(
	@UserId INT
)
AS
EXEC OpenCYNEDEXKey

SELECT TOP 1
	CAST(0 AS int) AS Id,
	LocationName = ISNULL(NULLIF(U.CompanyName, N''), U.Username),
	CAST(NULL AS nvarchar(300)) AS LocationId,
	CAST(0 AS int) AS ManagerAccountId,
	CAST(0 AS bit) AS ExcludeFromManagerRequirement,
	CAST(0 AS bit) AS UpdateAddressOfAllAssociatedLocationUsers,
	U.Address,
	U.City,
	U.State,
	U.Zip,
	U.Country,
	PhoneNumber = U.PrimaryPhone,
	U.Fax,
	CAST(0 AS int) AS ItemId
FROM UsersDecrypted AS U
WHERE U.UserID = @UserId

EXEC CloseCYNEDEXKey
GO
-- Migration 3131 drops it with DeviceCommands.
CREATE PROCEDURE [dbo].[GetDeviceCommandById]
(
	@Id INT
)
AS
SELECT Id, DeviceId, CreateDate, CommandType, SerializedContent, DeviceUserId
FROM DeviceCommands
WHERE Id = @Id
GO
-- The queued commands, oldest first: first their number, then rows @StartRow + 1 .. @StartRow + @MaximumRows. Migration 3131 drops
-- it with DeviceCommands.
CREATE PROCEDURE [dbo].[GetDeviceCommandsPaged]
(
	@StartRow INT,
	@MaximumRows INT
)
AS
SELECT COUNT(Id) FROM DeviceCommands WHERE 1 = 1

SELECT Id, DeviceId, CreateDate, CommandType, SerializedContent, DeviceUserId
FROM DeviceCommands
WHERE 1 = 1
ORDER BY CreateDate, Id
OFFSET @StartRow ROWS FETCH NEXT @MaximumRows ROWS ONLY
GO
-- A device's queued commands, oldest first: first their number, then rows @StartRow + 1 .. @StartRow + @MaximumRows. Migration 3131 drops
-- it with DeviceCommands.
CREATE PROCEDURE [dbo].[GetDeviceCommandsPagedByDeviceId]
(
	@DeviceId INT,
	@StartRow INT,
	@MaximumRows INT
)
AS
SELECT COUNT(Id) FROM DeviceCommands WHERE DeviceId = @DeviceId

SELECT Id, DeviceId, CreateDate, CommandType, SerializedContent, DeviceUserId
FROM DeviceCommands
WHERE DeviceId = @DeviceId
ORDER BY CreateDate, Id
OFFSET @StartRow ROWS FETCH NEXT @MaximumRows ROWS ONLY
GO
-- A device user by its Guid, with its account's organization (ItemID, ItemName, PackageID).
CREATE PROCEDURE [dbo].[GetDeviceUser]
(
	@Guid UNIQUEIDENTIFIER
)
AS
BEGIN
EXEC OpenCYNEDEXKey
SELECT TOP 1
	DU.ID,
	DU.Guid,
	DU.AccountID,
	DU.Name,
	DU.LastHeartbeat,
	DU.DeviceId,
	EA.ItemID,
	EA.AccountType,
	AccountDisplayName = dbo.NewFieldDecrypt(EA.DisplayName),
	UserPrincipalName = dbo.NewFieldDecrypt(EA.UserPrincipalName),
	IsAzureAd = CAST(CASE WHEN DU.Name LIKE N'AzureAD\%' OR DU.Name LIKE N'MicrosoftAccount\%' THEN 1 ELSE 0 END AS bit),
	SI.ItemName,
	SI.PackageID
FROM DeviceUsers DU
	LEFT JOIN ExchangeAccounts EA on EA.AccountID = DU.AccountID
	LEFT JOIN ServiceItems SI ON SI.ItemID = EA.ItemID
WHERE DU.Guid = @Guid
ORDER BY DU.LastHeartbeat DESC
EXEC CloseCYNEDEXKey
END
GO
-- The Windows users of a device that are accounts of an organization (@ItemId 0: of any). Migration 3356 alters it.
CREATE PROCEDURE [dbo].[GetDeviceUsers]
(
	@DeviceId INT,
	@ItemId INT
)
AS
BEGIN
EXEC OpenCYNEDEXKey
SELECT
	DU.ID,
	DU.Guid,
	DU.AccountID,
	DU.Name,
	DU.LastHeartbeat,
	DU.DeviceId,
	EA.ItemID,
	EA.AccountType,
	AccountDisplayName = dbo.NewFieldDecrypt(EA.DisplayName),
	UserPrincipalName = dbo.NewFieldDecrypt(EA.UserPrincipalName),
	IsAzureAd = CAST(CASE WHEN DU.Name LIKE N'AzureAD\%' OR DU.Name LIKE N'MicrosoftAccount\%' THEN 1 ELSE 0 END AS bit)
FROM DeviceUsers DU
	JOIN ExchangeAccounts EA on EA.AccountID = DU.AccountID
WHERE DU.DeviceId = @DeviceId AND (isnull(@ItemId, 0) = 0 OR EA.ItemID = @ItemId)
EXEC CloseCYNEDEXKey
END
GO
CREATE PROCEDURE [dbo].[GetDnsRecord]
(
	@ActorId int,
	@RecordId int
)
AS

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM GlobalDnsRecords
WHERE RecordID = @RecordId

IF ISNULL(@PackageID, 0) > 1 AND dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	NR.RecordID,
	NR.ServiceID,
	NR.ServerID,
	NR.PackageID,
	NR.RecordType,
	NR.RecordName,
	CASE
		WHEN NR.RecordType = 'A' AND NR.RecordData = '' THEN dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP)
		WHEN NR.RecordType = 'MX' THEN CONVERT(varchar(3), NR.MXPriority) + ', ' + NR.RecordData
		WHEN NR.RecordType = 'SRV' THEN CONVERT(varchar(3), NR.SrvPort) + ', ' + NR.RecordData
		ELSE NR.RecordData
	END AS FullRecordData,
	NR.RecordData,
	NR.MXPriority,
	NR.SrvPriority,
	NR.SrvWeight,
	NR.SrvPort,
	NR.IPAddressID,
	dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP) AS IPAddress,
	IP.ExternalIP,
	IP.InternalIP
FROM GlobalDnsRecords AS NR
LEFT OUTER JOIN IPAddresses AS IP ON NR.IPAddressID = IP.AddressID
WHERE NR.RecordID = @RecordId

RETURN
GO
CREATE PROCEDURE [dbo].[GetDnsRecordsByGroup]
(
	@GroupId int
)
AS
SELECT
	RGR.RecordID,
	RGR.RecordOrder,
	RGR.GroupID,
	RGR.RecordType,
	RGR.RecordName,
	RGR.RecordData,
	RGR.MXPriority
FROM ResourceGroupDnsRecords AS RGR
WHERE RGR.GroupID = @GroupId
ORDER BY RGR.RecordOrder
RETURN
GO
-- The space's own DNS record templates.
CREATE PROCEDURE [dbo].[GetDnsRecordsByPackage]
(
	@ActorId int,
	@PackageId int
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	NR.RecordID,
	NR.ServiceID,
	NR.ServerID,
	NR.PackageID,
	NR.RecordType,
	NR.RecordName,
	CASE
		WHEN NR.RecordType = 'A' AND NR.RecordData = '' THEN dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP)
		WHEN NR.RecordType = 'MX' THEN CONVERT(varchar(3), NR.MXPriority) + ', ' + NR.RecordData
		WHEN NR.RecordType = 'SRV' THEN CONVERT(varchar(3), NR.SrvPort) + ', ' + NR.RecordData
		ELSE NR.RecordData
	END AS FullRecordData,
	NR.RecordData,
	NR.MXPriority,
	NR.SrvPriority,
	NR.SrvWeight,
	NR.SrvPort,
	NR.IPAddressID,
	dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP) AS IPAddress,
	IP.ExternalIP,
	IP.InternalIP
FROM GlobalDnsRecords AS NR
LEFT OUTER JOIN IPAddresses AS IP ON NR.IPAddressID = IP.AddressID
WHERE NR.PackageID = @PackageId

RETURN
GO
-- The DNS record templates that apply to the space: its own and its parent spaces', those of its server and those of
-- the services it has; a record of a nearer level replaces one of the same type and name of a farther level.
CREATE PROCEDURE [dbo].[GetDnsRecordsTotal]
(
	@ActorId int,
	@PackageId int
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @ServerID int
SELECT @ServerID = ServerID FROM Packages
WHERE PackageID = @PackageId

DECLARE @Records TABLE
(
	RecordID int,
	Priority int
)

-- services of the space
INSERT INTO @Records (RecordID, Priority)
SELECT NR.RecordID, 3
FROM GlobalDnsRecords AS NR
INNER JOIN PackageServices AS PS ON NR.ServiceID = PS.ServiceID
WHERE PS.PackageID = @PackageId

-- the space's server
INSERT INTO @Records (RecordID, Priority)
SELECT NR.RecordID, 2
FROM GlobalDnsRecords AS NR
WHERE NR.ServerID = @ServerID

-- the space and the spaces above it
INSERT INTO @Records (RecordID, Priority)
SELECT NR.RecordID, 1
FROM GlobalDnsRecords AS NR
WHERE NR.PackageID IS NOT NULL AND dbo.CheckPackageParent(NR.PackageID, @PackageId) = 1

SELECT
	NR.RecordID,
	NR.ServiceID,
	NR.ServerID,
	NR.PackageID,
	NR.RecordType,
	NR.RecordName,
	CASE
		WHEN NR.RecordType = 'A' AND NR.RecordData = '' THEN dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP)
		WHEN NR.RecordType = 'MX' THEN CONVERT(varchar(3), NR.MXPriority) + ', ' + NR.RecordData
		WHEN NR.RecordType = 'SRV' THEN CONVERT(varchar(3), NR.SrvPort) + ', ' + NR.RecordData
		ELSE NR.RecordData
	END AS FullRecordData,
	NR.RecordData,
	NR.MXPriority,
	NR.SrvPriority,
	NR.SrvWeight,
	NR.SrvPort,
	NR.IPAddressID,
	dbo.GetFullIPAddress(IP.ExternalIP, IP.InternalIP) AS IPAddress,
	IP.ExternalIP,
	IP.InternalIP
FROM @Records AS TR
INNER JOIN GlobalDnsRecords AS NR ON TR.RecordID = NR.RecordID
LEFT OUTER JOIN IPAddresses AS IP ON NR.IPAddressID = IP.AddressID
WHERE NOT EXISTS (SELECT TR2.RecordID FROM @Records AS TR2
	INNER JOIN GlobalDnsRecords AS NR2 ON TR2.RecordID = NR2.RecordID
	WHERE NR2.RecordType = NR.RecordType AND ISNULL(NR2.RecordName, '') = ISNULL(NR.RecordName, '')
	AND TR2.Priority < TR.Priority)
ORDER BY NR.RecordType, NR.RecordName

RETURN
GO
-- The count of the space's (with @Recursive, also its sub-spaces') matching domains (of the server's DNS zones when
-- @ServerId is given), then one page of them. The filter and sort columns are taken as column names (optionally
-- table-qualified) and quoted; the values are parameters.
CREATE PROCEDURE [dbo].[GetDomainsPaged]
(
	@ActorId int,
	@PackageId int,
	@ServerId int,
	@Recursive bit,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @condition nvarchar(700)
SET @condition = '
((@Recursive = 0 AND D.PackageID = @PackageId)
	OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageId, D.PackageID) = 1))
AND (@ServerId = 0 OR S.ServerID = @ServerId)
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + ' AND (D.DomainName LIKE @FilterValue OR U.Username LIKE @FilterValue OR P.PackageName LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'D.DomainName ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @SortExpression IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @sql nvarchar(max)

SET @sql = '
SELECT COUNT(D.DomainID)
FROM Domains AS D
INNER JOIN Packages AS P ON D.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
WHERE ' + @condition + ';

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		D.DomainID
	FROM Domains AS D
	INNER JOIN Packages AS P ON D.PackageID = P.PackageID
	INNER JOIN Users AS U ON P.UserID = U.UserID
	LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
	LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
	WHERE ' + @condition + '
)
SELECT
	D.DomainID,
	D.PackageID,
	D.ZoneItemID,
	D.DomainItemID,
	D.DomainName,
	D.HostingAllowed,
	ISNULL(WS.ItemID, 0) AS WebSiteID,
	WS.ItemName AS WebSiteName,
	ISNULL(MD.ItemID, 0) AS MailDomainID,
	MD.ItemName AS MailDomainName,
	Z.ItemName AS ZoneName,
	D.IsSubDomain,
	D.IsInstantAlias,
	D.IsDomainPointer,
	D.CreationDate,
	D.ExpirationDate,
	D.LastUpdateDate,
	D.RegistrarName,
	D.IsDisableExpirationNotifications,
	D.WhoisLastRefreshedDate,
	D.IsUseForInstanceAliasHostnames,
	D.InstantAliasId,
	D.AllowHypervHostnames,
	D.AllowHypervForAllCustomers,
	D.Status,
	SBR.RouteId AS EmailSecurityRouteId,
	ISNULL(SRV.ServerID, 0) AS ServerID,
	ISNULL(SRV.ServerName, '''') AS ServerName,
	P.PackageName,
	P.UserID,
	U.Username
FROM TempItems AS TI
INNER JOIN Domains AS D ON TI.DomainID = D.DomainID
INNER JOIN Packages AS P ON D.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN SenderBasedRoutingDomains AS SBR ON SBR.DomainId = D.DomainID
LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
WHERE TI.Row BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY TI.Row'

EXEC sp_executesql @sql, N'@PackageId int, @ServerId int, @Recursive bit, @FilterValue nvarchar(50), @StartRow int, @MaximumRows int',
	@PackageId, @ServerId, @Recursive, @FilterValue, @StartRow, @MaximumRows

END
GO
-- The Helicon Zoo engine quotas enabled for a package.
CREATE PROCEDURE [dbo].[GetEnabledHeliconZooQuotasForPackage]
(
	@PackageId int
)
AS
SELECT
	Q.QuotaID,
	Q.GroupID,
	Q.QuotaName,
	Q.QuotaDescription,
	Q.QuotaOrder,
	Q.QuotaTypeID
FROM Quotas AS Q
WHERE Q.QuotaName LIKE N'HeliconZoo.%'
	AND dbo.GetPackageAllocatedQuota(@PackageId, Q.QuotaID) <> 0
ORDER BY Q.QuotaOrder
RETURN
GO
-- An organization's folder by name (a shared folder before a personal one of the same name).
CREATE PROCEDURE [dbo].[GetEnterpriseFolder]
(
	@ItemID INT,
	@FolderName NVARCHAR(300)
)
AS
EXEC OpenCYNEDEXKey

SELECT TOP 1
	SSF.ID,
	SSF.StorageSpaceId,
	SSF.Name,
	[Path] = dbo.NewFieldDecrypt(SSF.Path),
	UncPath = dbo.NewFieldDecrypt(SSF.UncPath),
	SSF.FsrmQuotaType,
	SSF.FsrmQuotaSizeBytes,
	SSF.AdministratorEmail,
	SSF.LimitPercent,
	SSF.Domain,
	SSF.ItemID,
	SSF.AccountID,
	SSF.FolderType
FROM StorageSpaceFolders AS SSF
WHERE SSF.ItemID = @ItemID AND SSF.Name = @FolderName
ORDER BY CASE WHEN SSF.AccountID IS NULL THEN 0 ELSE 1 END, SSF.ID

EXEC CloseCYNEDEXKey
GO
-- The accounts that may edit an enterprise folder's files from Outlook on the web.
CREATE PROCEDURE [dbo].[GetEnterpriseFolderOwaUsers]
(
	@FolderId INT
)
AS
EXEC OpenCYNEDEXKey

SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountType,
	AccountName = dbo.NewFieldDecrypt(EA.AccountName),
	DisplayName = dbo.NewFieldDecrypt(EA.DisplayName),
	PrimaryEmailAddress = dbo.NewFieldDecrypt(EA.PrimaryEmailAddress),
	UserPrincipalName = dbo.NewFieldDecrypt(EA.UserPrincipalName),
	SamAccountName = dbo.NewFieldDecrypt(EA.SamAccountName),
	SubscriberNumber = dbo.NewFieldDecrypt(EA.SubscriberNumber),
	EA.IsVIP,
	EA.IsO365Account,
	EA.AccountStatus,
	EA.LevelID AS LevelId
FROM EnterpriseFoldersOwaPermissions AS EFOP
INNER JOIN ExchangeAccounts AS EA ON EA.AccountID = EFOP.AccountID
WHERE EFOP.FolderID = @FolderId

EXEC CloseCYNEDEXKey
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountArchives]
(
	@AccountID int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	ID AS Id,
	AccountId,
	Name,
	dbo.CYNEDEXDecryptString(ArchivePath) AS ArchivePath,
	[Date],
	[Type],
	ISNULL(Size, 0) AS Size
FROM ExchangeAccountsArchives
WHERE AccountId = @AccountID
ORDER BY [Date] DESC

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByAccountName]
(
	@ItemID int,
	@AccountName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AzureObjectId
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.ItemID = @ItemID AND
	E.AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName))

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByAccountNameWithoutItemId]
(
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.UserPrincipalNameHash = @upnHash OR E.PrimaryEmailAddressHash = @upnHash

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByAccountNameWoId]
(
	@AccountName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.IsO365Account
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName))

EXEC CloseCYNEDEXKey
RETURN
GO
-- Migration 2269 alters it (same parameter) and later ones re-create it with more columns.
CREATE PROCEDURE [dbo].[GetExchangeAccountByAzureObjectId]
(
	@AzureObjectId nvarchar(max)
)
AS
SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving,
	E.AzureObjectId
FROM
	ExchangeAccountsDecrypted AS E
	LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
	LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	E.AzureObjectId = @AzureObjectId
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByEmail]
(
	@ItemId int,
	@Email nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @hash varbinary(64)
SET @hash = dbo.CYNEDEXHash(LOWER(@Email))

SELECT TOP 1
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	E.ArchivingMailboxPlan,
	E.EnableArchiving,
	E.AllowLitigationHold,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.OrganizationLocationId,
	E.OrganizationLocationName,
	E.AccountStatus,
	E.MailboxDeleted,
	E.ExcludedFromIUReport,
	E.AlternateEmailAddress,
	E.AzureObjectId,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
	E.DeviceProfileOverride,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement,
	E.ExcludeFromBlockLegacyAuthentication,
	E.IgnoreOversizedMailboxCondition,
	E.IsBotAdmin,
	E.IsBotDebugEnabled,
	E.PeerId
FROM ExchangeAccountsDecryptedFull AS E
WHERE
	(@ItemId = 0 OR E.ItemID = @ItemId)
	AND (E.PrimaryEmailAddressHash = @hash
		OR E.UserPrincipalNameHash = @hash
		OR E.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses AS EAEA WHERE EAEA.EmailAddress = @Email))
ORDER BY
	CASE WHEN E.PrimaryEmailAddressHash = @hash THEN 0 WHEN E.UserPrincipalNameHash = @hash THEN 1 ELSE 2 END,
	E.AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountByUserPrincipalName]
(
	@UserPrincipalName nvarchar(300),
	@ItemId int = 0
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.IsO365Account,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	AP.MailboxPlan as 'ArchivingMailboxPlan',
	E.EnableArchiving
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
LEFT OUTER JOIN ExchangeMailboxPlans AS AP ON E.ArchivingMailboxPlanID = AP.MailboxPlanId
WHERE
	(@ItemId = 0 OR E.ItemID = @ItemId) AND
	E.UserPrincipalNameHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountDeleted]
(
	@ItemID int,
	@AccountName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	E.ArchivingMailboxPlan,
	E.EnableArchiving,
	E.AllowLitigationHold,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.OrganizationLocationId,
	E.OrganizationLocationName,
	E.AccountStatus,
	E.MailboxDeleted,
	E.ExcludedFromIUReport,
	E.AlternateEmailAddress,
	E.AzureObjectId,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
	E.DeviceProfileOverride,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement,
	E.ExcludeFromBlockLegacyAuthentication,
	E.IgnoreOversizedMailboxCondition,
	E.IsBotAdmin,
	E.IsBotDebugEnabled,
	E.PeerId,
	D.OriginAT,
	D.DeletedOn,
	D.DeletedBy
FROM ExchangeAccountsDecryptedFull AS E
LEFT OUTER JOIN ExchangeDeletedAccounts AS D ON D.AccountID = E.AccountID
WHERE
	E.ItemID = @ItemID
	AND E.AccountType = 11
	AND E.AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName))

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountDisclaimerId]
(
	@AccountID int
)
AS
SELECT ISNULL(ExchangeDisclaimerId, 0)
FROM ExchangeAccounts
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountEmailAddresses]
(
	@AccountID int
)
AS
SELECT
	EAEA.AddressID,
	EAEA.AccountID,
	EAEA.EmailAddress,
	EAEA.EmailAddress AS [Identity],
	CAST(CASE WHEN EA.PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(EAEA.EmailAddress)) THEN 1 ELSE 0 END AS bit) AS IsPrimary,
	CAST(CASE WHEN EA.UserPrincipalNameHash = dbo.CYNEDEXHash(LOWER(EAEA.EmailAddress)) THEN 1 ELSE 0 END AS bit) AS IsUserPrincipalName
FROM ExchangeAccountEmailAddresses AS EAEA
INNER JOIN ExchangeAccounts AS EA ON EA.AccountID = EAEA.AccountID
WHERE EAEA.AccountID = @AccountID
ORDER BY EAEA.EmailAddress
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountEmailSignatureId]
(
	@AccountId int
)
AS
SELECT ISNULL(EmailSignatureId, 0)
FROM ExchangeAccounts
WHERE AccountID = @AccountId
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountExternalLoginIdentity]
(
	@Type int,
	@AccountId int
)
AS
SELECT [Identity]
FROM ExchangeAccountsExternalLogins
WHERE AccountId = @AccountId AND [Type] = @Type
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountIdByByExternalIdentity]
(
	@Type int,
	@Identity nvarchar(256)
)
AS
SELECT TOP 1 AccountId
FROM ExchangeAccountsExternalLogins
WHERE [Type] = @Type AND [Identity] = @Identity
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountJournalingRuleId]
(
	@AccountID int
)
AS
SELECT ISNULL(JournalingRuleId, 0)
FROM ExchangeAccounts
WHERE AccountID = @AccountID
RETURN
GO
-- The organization location of an account (0: none).
CREATE PROCEDURE [dbo].[GetExchangeAccountLocationId]
(
	@AccountID INT
)
AS
SELECT ISNULL((SELECT OrganizationLocationId FROM ExchangeAccounts WHERE AccountID = @AccountID), 0)
GO
CREATE PROCEDURE [dbo].[GetExchangeAccounts]
(
	@ActorID int,
	@ItemID int,
	@AccountType int
)
AS
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxPlanId,
	P.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.SamAccountName,
	E.IsO365Account,
	E.OrganizationLocationId,
	E.AccountStatus,
	E.AzureObjectId
FROM
	ExchangeAccountsDecrypted AS E
LEFT OUTER JOIN ExchangeMailboxPlans AS P ON E.MailboxPlanId = P.MailboxPlanId
WHERE
	E.ItemID = @ItemID AND
	(E.AccountType = @AccountType OR @AccountType IS NULL)
ORDER BY DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountsPaged]
(
	@ActorID int,
	@ItemID int,
	@AccountTypes nvarchar(30),
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Archiving bit,
	@OrganizationLocationId int,
	@UserStatus int = 0
)
AS
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

IF @AccountTypes IS NULL OR @AccountTypes = '' OR @AccountTypes LIKE '%[^0-9, ]%'
BEGIN
	RAISERROR('Invalid account types', 16, 1)
	RETURN
END

IF @FilterColumn IS NULL SET @FilterColumn = ''
IF @FilterValue IS NULL SET @FilterValue = ''

DECLARE @condition nvarchar(1500)
SET @condition = '
EA.AccountType IN (' + @AccountTypes + ')
AND EA.ItemID = @ItemID
'

IF EXISTS (SELECT * FROM Users WHERE UserID = @ActorID AND IsPeer = 1 AND ISNULL(PeerAllLocations, CAST(1 AS bit)) = 0)
	SET @condition = @condition + ' AND (ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11, 3, 8) OR ISNULL(EA.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId = @ActorID)) '

IF @FilterColumn <> '' AND @FilterValue <> ''
BEGIN
	IF @FilterColumn = 'PrimaryEmailAddress' AND @AccountTypes <> '2'
	BEGIN
		SET @condition = @condition + ' AND EA.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses EAEA WHERE EAEA.EmailAddress LIKE @FilterValue)'
	END
	ELSE
	BEGIN
		IF PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
	END
END

IF @Archiving = 1
	SET @condition = @condition + ' AND (EA.ArchivingMailboxPlanId > 0) '

IF @OrganizationLocationId = 0
	SET @condition = @condition + ' AND (EA.OrganizationLocationId IS NULL OR EA.OrganizationLocationId = 0) '
ELSE IF @OrganizationLocationId > 0
	SET @condition = @condition + ' AND (EA.OrganizationLocationId = @OrganizationLocationId) '

IF @UserStatus = 3
	SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 1'
ELSE IF @UserStatus = 4
	SET @condition = @condition + ' AND ISNULL(EA.IsO365Account, 0) = 0'
ELSE IF @UserStatus = 5
	SET @condition = @condition + ' AND ISNULL(EA.IsRDSUser, 0) = 1'
ELSE IF @UserStatus = 6
	SET @condition = @condition + ' AND ISNULL(EA.LevelID, 0) = 0'
ELSE IF @UserStatus = 10
	SET @condition = @condition + ' AND ISNULL(EA.IsRDSUser, 0) = 0'
ELSE IF @UserStatus = 707
	SET @condition = @condition + ' AND ISNULL(EA.LevelID, 0) > 0'

IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'EA.DisplayName ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF RIGHT(@SortColumn, 5) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF RIGHT(@SortColumn, 4) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

IF PARSENAME(@SortColumn, 1) IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @OrderBy nvarchar(300)
SET @OrderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @sql nvarchar(4000)
SET @sql = '
SELECT COUNT(EA.AccountID) FROM ExchangeAccountsDecryptedFull AS EA
WHERE ' + @condition + ';

WITH Accounts AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @OrderBy + ') as Row,
		EA.AccountID,
		EA.ItemID,
		EA.AccountType,
		EA.AccountName,
		EA.DisplayName,
		EA.PrimaryEmailAddress,
		EA.MailEnabledPublicFolder,
		EA.MailboxManagerActions,
		EA.SamAccountName,
		EA.MailboxPlanId,
		EA.MailboxPlan,
		EA.AllowLitigationHold,
		EA.SubscriberNumber,
		EA.UserPrincipalName,
		EA.ArchivingMailboxPlanID,
		EA.ArchivingMailboxPlan,
		EA.EnableArchiving,
		EA.IsO365Account,
		EA.IsO365PasswordSynced,
		EA.LevelID,
		EA.O365WrongAccount,
		EA.IsVIP,
		EA.MailboxDeleted,
		EA.OrganizationLocationId,
		EA.AccountStatus,
		EA.ExcludedFromIUReport,
		EA.AlternateEmailAddress,
		EA.AzureObjectId,
		EA.CrmUserId,
		EA.IsOCSUser,
		EA.IsLyncUser,
		EA.IsBlackBerryUser,
		EA.IsRDSUser,
		EA.IsPendingPassword,
		EA.OrganizationLocationName,
		isnull(SSL.Color, ''FFFFFF'') AS Color
	FROM ExchangeAccountsDecryptedFull AS EA
	LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
	WHERE ' + @condition + '
)

SELECT * FROM Accounts
WHERE Row BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
'

EXEC OpenCYNEDEXKey

EXEC sp_executesql @sql, N'@ItemID int, @ActorID int, @OrganizationLocationId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
	@ItemID, @ActorID, @OrganizationLocationId, @StartRow, @MaximumRows, @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO
-- The queued password changes of all organization accounts, the passwords decrypted.
CREATE PROCEDURE [dbo].[GetExchangeAccountsPasswordChangeRequests]
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
		[Id],
		[ItemId],
		[AccountId],
		dbo.NewFieldDecrypt([Password]) AS [Password]
	FROM [dbo].[ExchangeAccountsPasswordChangeRequests]
	ORDER BY [Id]

	EXEC CloseCYNEDEXKey
END
GO
CREATE PROCEDURE [dbo].[GetExchangeAccountsWithJournalingRule]
(
	@ItemID int,
	@JournalAccountId int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	E.ArchivingMailboxPlan,
	E.EnableArchiving,
	E.AllowLitigationHold,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.OrganizationLocationId,
	E.OrganizationLocationName,
	E.AccountStatus,
	E.MailboxDeleted,
	E.ExcludedFromIUReport,
	E.AlternateEmailAddress,
	E.AzureObjectId,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
	E.DeviceProfileOverride,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement,
	E.ExcludeFromBlockLegacyAuthentication,
	E.IgnoreOversizedMailboxCondition,
	E.IsBotAdmin,
	E.IsBotDebugEnabled,
	E.PeerId
FROM ExchangeAccountsDecryptedFull AS E
WHERE
	E.ItemID = @ItemID
	AND E.JournalingRuleId = @JournalAccountId
ORDER BY E.DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeDisclaimer]
(
	@ExchangeDisclaimerId int
)
AS
SELECT
	ExchangeDisclaimerId,
	ItemID,
	DisclaimerName,
	DisclaimerText
FROM ExchangeDisclaimers
WHERE ExchangeDisclaimerId = @ExchangeDisclaimerId
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeDisclaimers]
(
	@ItemID int
)
AS
SELECT
	ExchangeDisclaimerId,
	ItemID,
	DisclaimerName,
	DisclaimerText
FROM ExchangeDisclaimers
WHERE ItemID = @ItemID
ORDER BY DisclaimerName
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeDynamicDistributionGroup]
(
	@ItemId int
)
AS
SELECT
	DynamicDistributionGroupId,
	ItemID,
	IdentityGuid
FROM ExchangeDynamicDistributionGroup
WHERE ItemID = @ItemId
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeDynamicDistributionGroupCount]
(
	@ItemId int = NULL
)
AS
SELECT COUNT(*)
FROM ExchangeDynamicDistributionGroup
WHERE @ItemId IS NULL OR ItemID = @ItemId
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxAccountIdByRuleId]
(
	@RuleId int
)
AS
SELECT
	AccountID,
	RuleIdentity
FROM ExchangeMailboxAccountRules
WHERE MailboxRuleID = @RuleId
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxGlobalRulesCount]
AS
SELECT COUNT(*)
FROM ExchangeMailboxRules
WHERE ItemID IS NULL
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxIdentityByRuleId]
(
	@AccountID int,
	@RuleId int
)
AS
SELECT RuleIdentity
FROM ExchangeMailboxAccountRules
WHERE AccountID = @AccountID AND MailboxRuleID = @RuleId
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxOrgRulesCount]
(
	@ItemID int = NULL
)
AS
SELECT COUNT(*)
FROM ExchangeMailboxRules
WHERE (@ItemID IS NULL AND ItemID IS NOT NULL) OR ItemID = @ItemID
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxPlan]
(
	@MailboxPlanId int
)
AS
SELECT
	MailboxPlanId,
	ItemID,
	MailboxPlan,
	MailboxPlanType,
	IsDefault,
	EnableActiveSync,
	EnableIMAP,
	EnableMAPI,
	EnableOWA,
	EnablePOP,
	IssueWarningPct,
	KeepDeletedItemsDays,
	MailboxSizeMB,
	MaxReceiveMessageSizeKB,
	MaxRecipients,
	MaxSendMessageSizeKB,
	ProhibitSendPct,
	ProhibitSendReceivePct,
	HideFromAddressBook,
	AllowLitigationHold,
	RecoverableItemsSpace,
	RecoverableItemsWarningPct,
	LitigationHoldUrl,
	LitigationHoldMsg,
	LitigationHoldDuration,
	Archiving,
	EnableArchiving,
	ArchiveSizeMB,
	ArchiveWarningPct
FROM ExchangeMailboxPlans
WHERE MailboxPlanId = @MailboxPlanId
RETURN
GO
-- The retention policy tags a mailbox plan applies.
CREATE PROCEDURE [dbo].[GetExchangeMailboxPlanRetentionPolicyTags]
(
	@MailboxPlanId int
)
AS
BEGIN
	SELECT
		P.[PlanTagID],
		P.[TagID],
		P.[MailboxPlanId],
		T.[TagName],
		T.[TagType],
		T.[AgeLimitForRetention],
		T.[RetentionAction]
	FROM [dbo].[ExchangeMailboxPlanRetentionPolicyTags] AS P
	INNER JOIN [dbo].[ExchangeRetentionPolicyTags] AS T ON T.[TagID] = P.[TagID]
	WHERE P.[MailboxPlanId] = @MailboxPlanId
END
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxPlans]
(
	@ItemID int,
	@Archiving bit
)
AS
SELECT
	MailboxPlanId,
	ItemID,
	MailboxPlan,
	MailboxPlanType,
	IsDefault,
	EnableActiveSync,
	EnableIMAP,
	EnableMAPI,
	EnableOWA,
	EnablePOP,
	IssueWarningPct,
	KeepDeletedItemsDays,
	MailboxSizeMB,
	MaxReceiveMessageSizeKB,
	MaxRecipients,
	MaxSendMessageSizeKB,
	ProhibitSendPct,
	ProhibitSendReceivePct,
	HideFromAddressBook,
	AllowLitigationHold,
	RecoverableItemsSpace,
	RecoverableItemsWarningPct,
	LitigationHoldUrl,
	LitigationHoldMsg,
	LitigationHoldDuration,
	Archiving,
	EnableArchiving,
	ArchiveSizeMB,
	ArchiveWarningPct
FROM ExchangeMailboxPlans
WHERE ItemID = @ItemID AND ISNULL(Archiving, 0) = ISNULL(@Archiving, 0)
ORDER BY MailboxPlan
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxRule]
(
	@MailboxRuleID int
)
AS
SELECT
	R.[MailboxRuleID],
	R.[ItemID],
	R.[MailboxRuleName],
	R.[ValidateOnly],
	R.[AlwaysDeleteOutlookRulesBlob],
	R.[ApplyCategory],
	R.[ApplySystemCategory],
	R.[BodyContainsWords],
	R.[Confirm],
	R.[CopyToFolder],
	R.[DeleteMessage],
	R.[DeleteSystemCategory],
	R.[DomainController],
	R.[ExceptIfBodyContainsWords],
	R.[ExceptIfFlaggedForAction],
	R.[ExceptIfFrom],
	R.[ExceptIfFromAddressContainsWords],
	R.[ExceptIfFromSubscription],
	R.[ExceptIfHasAttachment],
	R.[ExceptIfHasClassification],
	R.[ExceptIfHeaderContainsWords],
	R.[ExceptIfMessageTypeMatches],
	R.[ExceptIfMyNameInCcBox],
	R.[ExceptIfMyNameInToBox],
	R.[ExceptIfMyNameInToOrCcBox],
	R.[ExceptIfMyNameNotInToBox],
	R.[ExceptIfReceivedAfterDate],
	R.[ExceptIfReceivedBeforeDate],
	R.[ExceptIfRecipientAddressContainsWords],
	R.[ExceptIfSentOnlyToMe],
	R.[ExceptIfSentTo],
	R.[ExceptIfSubjectContainsWords],
	R.[ExceptIfSubjectOrBodyContainsWords],
	R.[ExceptIfWithImportance],
	R.[ExceptIfWithinSizeRangeMaximum],
	R.[ExceptIfWithinSizeRangeMinimum],
	R.[ExceptIfWithSensitivity],
	R.[FlaggedForAction],
	R.[Force],
	R.[ForwardAsAttachmentTo],
	R.[ForwardTo],
	R.[From],
	R.[FromAddressContainsWords],
	R.[FromSubscription],
	R.[HasAttachment],
	R.[HasClassification],
	R.[HeaderContainsWords],
	R.[MarkAsRead],
	R.[MarkImportance],
	R.[MessageTypeMatches],
	R.[MoveToFolder],
	R.[MyNameInCcBox],
	R.[MyNameInToBox],
	R.[MyNameInToOrCcBox],
	R.[MyNameNotInToBox],
	R.[PinMessage],
	R.[ReceivedAfterDate],
	R.[ReceivedBeforeDate],
	R.[RecipientAddressContainsWords],
	R.[RedirectTo],
	R.[SendTextMessageNotificationTo],
	R.[SentOnlyToMe],
	R.[SentTo],
	R.[StopProcessingRules],
	R.[SubjectContainsWords],
	R.[SubjectOrBodyContainsWords],
	R.[WhatIf],
	R.[WithImportance],
	R.[WithinSizeRangeMaximum],
	R.[WithinSizeRangeMinimum],
	R.[WithSensitivity],
	R.[Comments],
	R.[Enabled],
	R.[AddToNewMailboxesAutomatically]
FROM ExchangeMailboxRules AS R
WHERE R.MailboxRuleID = @MailboxRuleID
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxRuleIdByIdentity]
(
	@AccountID int,
	@Identity nvarchar(128)
)
AS
SELECT TOP 1 MailboxRuleID
FROM ExchangeMailboxAccountRules
WHERE AccountID = @AccountID AND RuleIdentity = @Identity
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxRules]
(
	@ItemID int = NULL
)
AS
-- Without an organization the global rules; for one, the global rules and its own, with whether the organization applies
-- each to new mailboxes.
SELECT
	R.[MailboxRuleID],
	R.[ItemID],
	R.[MailboxRuleName],
	R.[ValidateOnly],
	R.[AlwaysDeleteOutlookRulesBlob],
	R.[ApplyCategory],
	R.[ApplySystemCategory],
	R.[BodyContainsWords],
	R.[Confirm],
	R.[CopyToFolder],
	R.[DeleteMessage],
	R.[DeleteSystemCategory],
	R.[DomainController],
	R.[ExceptIfBodyContainsWords],
	R.[ExceptIfFlaggedForAction],
	R.[ExceptIfFrom],
	R.[ExceptIfFromAddressContainsWords],
	R.[ExceptIfFromSubscription],
	R.[ExceptIfHasAttachment],
	R.[ExceptIfHasClassification],
	R.[ExceptIfHeaderContainsWords],
	R.[ExceptIfMessageTypeMatches],
	R.[ExceptIfMyNameInCcBox],
	R.[ExceptIfMyNameInToBox],
	R.[ExceptIfMyNameInToOrCcBox],
	R.[ExceptIfMyNameNotInToBox],
	R.[ExceptIfReceivedAfterDate],
	R.[ExceptIfReceivedBeforeDate],
	R.[ExceptIfRecipientAddressContainsWords],
	R.[ExceptIfSentOnlyToMe],
	R.[ExceptIfSentTo],
	R.[ExceptIfSubjectContainsWords],
	R.[ExceptIfSubjectOrBodyContainsWords],
	R.[ExceptIfWithImportance],
	R.[ExceptIfWithinSizeRangeMaximum],
	R.[ExceptIfWithinSizeRangeMinimum],
	R.[ExceptIfWithSensitivity],
	R.[FlaggedForAction],
	R.[Force],
	R.[ForwardAsAttachmentTo],
	R.[ForwardTo],
	R.[From],
	R.[FromAddressContainsWords],
	R.[FromSubscription],
	R.[HasAttachment],
	R.[HasClassification],
	R.[HeaderContainsWords],
	R.[MarkAsRead],
	R.[MarkImportance],
	R.[MessageTypeMatches],
	R.[MoveToFolder],
	R.[MyNameInCcBox],
	R.[MyNameInToBox],
	R.[MyNameInToOrCcBox],
	R.[MyNameNotInToBox],
	R.[PinMessage],
	R.[ReceivedAfterDate],
	R.[ReceivedBeforeDate],
	R.[RecipientAddressContainsWords],
	R.[RedirectTo],
	R.[SendTextMessageNotificationTo],
	R.[SentOnlyToMe],
	R.[SentTo],
	R.[StopProcessingRules],
	R.[SubjectContainsWords],
	R.[SubjectOrBodyContainsWords],
	R.[WhatIf],
	R.[WithImportance],
	R.[WithinSizeRangeMaximum],
	R.[WithinSizeRangeMinimum],
	R.[WithSensitivity],
	R.[Comments],
	R.[Enabled],
	CAST(ISNULL(AR.AddToNewMailboxesAutomatically, R.AddToNewMailboxesAutomatically) AS bit) AS AddToNewMailboxesAutomatically
FROM ExchangeMailboxRules AS R
LEFT OUTER JOIN ExchangeMailboxAutomaticRules AS AR ON AR.MailboxRuleID = R.MailboxRuleID AND AR.ItemID = @ItemID
WHERE R.ItemID IS NULL OR R.ItemID = @ItemID
ORDER BY R.MailboxRuleName
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxes]
(
	@ItemID int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.MailboxPlan,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	E.ArchivingMailboxPlan,
	E.EnableArchiving,
	E.AllowLitigationHold,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.OrganizationLocationId,
	E.OrganizationLocationName,
	E.AccountStatus,
	E.MailboxDeleted,
	E.ExcludedFromIUReport,
	E.AlternateEmailAddress,
	E.AzureObjectId,
	E.IsRDSUser,
	E.IsPendingPassword,
	E.TwoFactorProvider,
	E.ExcludeFromMailchimpSync,
	E.DeviceProfileOverride,
	E.AutoRenewPassword,
	E.SavePasswordToVault,
	E.ExcludeFromUsersWithoutManagerReport,
	E.ExcludeFromMFACompliance,
	E.ExclusionReasonMFACompliance,
	E.ExclusionReasonMFAComplianceUpdatedBy,
	E.ExclusionReasonMFAComplianceUpdatedOn,
	E.ExcludeFromMFAEnforcement,
	E.ExcludeFromBlockLegacyAuthentication,
	E.IgnoreOversizedMailboxCondition,
	E.IsBotAdmin,
	E.IsBotDebugEnabled,
	E.PeerId
FROM ExchangeAccountsDecryptedFull AS E
WHERE
	E.ItemID = @ItemID
	AND E.AccountType IN (1, 5, 6, 10)
ORDER BY E.DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
-- The accounts a rule template is applied to, each with the identity of its inbox rule (read as column 0 and 1).
CREATE PROCEDURE [dbo].[GetExchangeOnlineMailboxAccountIdByRuleId]
(
	@RuleId int
)
AS
SELECT
	[AccountID],
	[RuleIdentity]
FROM [dbo].[ExchangeMailboxAccountRules]
WHERE [MailboxRuleID] = @RuleId
GO
-- The identity of the inbox rule the template made in the account's mailbox.
CREATE PROCEDURE [dbo].[GetExchangeOnlineMailboxIdentityByRuleId]
(
	@AccountID int,
	@RuleId int
)
AS
SELECT TOP 1 [RuleIdentity]
FROM [dbo].[ExchangeMailboxAccountRules]
WHERE [AccountID] = @AccountID AND [MailboxRuleID] = @RuleId
GO
-- The organization's own rule templates (ExchangeMailboxRules since migration 4032); @ItemID NULL counts the global ones.
CREATE PROCEDURE [dbo].[GetExchangeOnlineMailboxOrgRulesCount]
(
	@ItemID int = NULL
)
AS
SELECT COUNT(*)
FROM [dbo].[ExchangeMailboxRules]
WHERE (@ItemID IS NULL AND [ItemID] IS NULL) OR [ItemID] = @ItemID
GO
-- Since migration 4032 the Exchange Online rule templates are rows of ExchangeMailboxRules (global when ItemID is NULL),
-- applied to accounts in ExchangeMailboxAccountRules; ExchangeOnlineMailboxAutomaticRules marks those added to new mailboxes.
CREATE PROCEDURE [dbo].[GetExchangeOnlineMailboxRule]
(
	@MailboxRuleID int
)
AS
SELECT
	R.[MailboxRuleID],
	R.[ItemID] AS [ItemId],
	CAST(CASE WHEN R.[ItemID] IS NULL THEN 1 ELSE 0 END AS bit) AS [IsExchangeGlobalRule],
	R.[MailboxRuleName],
	R.[ValidateOnly],
	ISNULL(A.[AddToNewMailboxesAutomatically], R.[AddToNewMailboxesAutomatically]) AS [AddToNewMailboxesAutomatically],
	R.[AlwaysDeleteOutlookRulesBlob],
	R.[ApplyCategory],
	R.[ApplySystemCategory],
	R.[BodyContainsWords],
	R.[Confirm],
	R.[CopyToFolder],
	R.[DeleteMessage],
	R.[DeleteSystemCategory],
	R.[DomainController],
	R.[ExceptIfBodyContainsWords],
	R.[ExceptIfFlaggedForAction],
	R.[ExceptIfFrom],
	R.[ExceptIfFromAddressContainsWords],
	R.[ExceptIfFromSubscription],
	R.[ExceptIfHasAttachment],
	R.[ExceptIfHasClassification],
	R.[ExceptIfHeaderContainsWords],
	R.[ExceptIfMessageTypeMatches],
	R.[ExceptIfMyNameInCcBox],
	R.[ExceptIfMyNameInToBox],
	R.[ExceptIfMyNameInToOrCcBox],
	R.[ExceptIfMyNameNotInToBox],
	R.[ExceptIfReceivedAfterDate],
	R.[ExceptIfReceivedBeforeDate],
	R.[ExceptIfRecipientAddressContainsWords],
	R.[ExceptIfSentOnlyToMe],
	R.[ExceptIfSentTo],
	R.[ExceptIfSubjectContainsWords],
	R.[ExceptIfSubjectOrBodyContainsWords],
	R.[ExceptIfWithImportance],
	R.[ExceptIfWithinSizeRangeMaximum],
	R.[ExceptIfWithinSizeRangeMinimum],
	R.[ExceptIfWithSensitivity],
	R.[FlaggedForAction],
	R.[Force],
	R.[ForwardAsAttachmentTo],
	R.[ForwardTo],
	R.[From],
	R.[FromAddressContainsWords],
	R.[FromSubscription],
	R.[HasAttachment],
	R.[HasClassification],
	R.[HeaderContainsWords],
	R.[MarkAsRead],
	R.[MarkImportance],
	R.[MessageTypeMatches],
	R.[MoveToFolder],
	R.[MyNameInCcBox],
	R.[MyNameInToBox],
	R.[MyNameInToOrCcBox],
	R.[MyNameNotInToBox],
	R.[PinMessage],
	R.[ReceivedAfterDate],
	R.[ReceivedBeforeDate],
	R.[RecipientAddressContainsWords],
	R.[RedirectTo],
	R.[SendTextMessageNotificationTo],
	R.[SentOnlyToMe],
	R.[SentTo],
	R.[StopProcessingRules],
	R.[SubjectContainsWords],
	R.[SubjectOrBodyContainsWords],
	R.[WhatIf],
	R.[WithImportance],
	R.[WithinSizeRangeMaximum],
	R.[WithinSizeRangeMinimum],
	R.[WithSensitivity],
	R.[Comments],
	R.[Enabled]
FROM [dbo].[ExchangeMailboxRules] AS R
LEFT OUTER JOIN [dbo].[ExchangeOnlineMailboxAutomaticRules] AS A ON A.[MailboxRuleID] = R.[MailboxRuleID] AND A.[ItemID] = R.[ItemID]
WHERE R.[MailboxRuleID] = @MailboxRuleID
ORDER BY R.[MailboxRuleName]
GO
-- The template (MailboxRuleID) an inbox rule of the account was made from; NULL when none.
CREATE PROCEDURE [dbo].[GetExchangeOnlineMailboxRuleIdByIdentity]
(
	@AccountID int,
	@Identity nvarchar(128)
)
AS
SELECT TOP 1 [MailboxRuleID]
FROM [dbo].[ExchangeMailboxAccountRules]
WHERE [AccountID] = @AccountID AND [RuleIdentity] = @Identity
GO
-- Since migration 4032 the Exchange Online rule templates are rows of ExchangeMailboxRules (global when ItemID is NULL),
-- applied to accounts in ExchangeMailboxAccountRules; ExchangeOnlineMailboxAutomaticRules marks those added to new mailboxes.
-- @ItemID NULL: the global templates; otherwise the organization's own templates.
CREATE PROCEDURE [dbo].[GetExchangeOnlineMailboxRules]
(
	@ItemID int = NULL
)
AS
SELECT
	R.[MailboxRuleID],
	R.[ItemID] AS [ItemId],
	CAST(CASE WHEN R.[ItemID] IS NULL THEN 1 ELSE 0 END AS bit) AS [IsExchangeGlobalRule],
	R.[MailboxRuleName],
	R.[ValidateOnly],
	ISNULL(A.[AddToNewMailboxesAutomatically], R.[AddToNewMailboxesAutomatically]) AS [AddToNewMailboxesAutomatically],
	R.[AlwaysDeleteOutlookRulesBlob],
	R.[ApplyCategory],
	R.[ApplySystemCategory],
	R.[BodyContainsWords],
	R.[Confirm],
	R.[CopyToFolder],
	R.[DeleteMessage],
	R.[DeleteSystemCategory],
	R.[DomainController],
	R.[ExceptIfBodyContainsWords],
	R.[ExceptIfFlaggedForAction],
	R.[ExceptIfFrom],
	R.[ExceptIfFromAddressContainsWords],
	R.[ExceptIfFromSubscription],
	R.[ExceptIfHasAttachment],
	R.[ExceptIfHasClassification],
	R.[ExceptIfHeaderContainsWords],
	R.[ExceptIfMessageTypeMatches],
	R.[ExceptIfMyNameInCcBox],
	R.[ExceptIfMyNameInToBox],
	R.[ExceptIfMyNameInToOrCcBox],
	R.[ExceptIfMyNameNotInToBox],
	R.[ExceptIfReceivedAfterDate],
	R.[ExceptIfReceivedBeforeDate],
	R.[ExceptIfRecipientAddressContainsWords],
	R.[ExceptIfSentOnlyToMe],
	R.[ExceptIfSentTo],
	R.[ExceptIfSubjectContainsWords],
	R.[ExceptIfSubjectOrBodyContainsWords],
	R.[ExceptIfWithImportance],
	R.[ExceptIfWithinSizeRangeMaximum],
	R.[ExceptIfWithinSizeRangeMinimum],
	R.[ExceptIfWithSensitivity],
	R.[FlaggedForAction],
	R.[Force],
	R.[ForwardAsAttachmentTo],
	R.[ForwardTo],
	R.[From],
	R.[FromAddressContainsWords],
	R.[FromSubscription],
	R.[HasAttachment],
	R.[HasClassification],
	R.[HeaderContainsWords],
	R.[MarkAsRead],
	R.[MarkImportance],
	R.[MessageTypeMatches],
	R.[MoveToFolder],
	R.[MyNameInCcBox],
	R.[MyNameInToBox],
	R.[MyNameInToOrCcBox],
	R.[MyNameNotInToBox],
	R.[PinMessage],
	R.[ReceivedAfterDate],
	R.[ReceivedBeforeDate],
	R.[RecipientAddressContainsWords],
	R.[RedirectTo],
	R.[SendTextMessageNotificationTo],
	R.[SentOnlyToMe],
	R.[SentTo],
	R.[StopProcessingRules],
	R.[SubjectContainsWords],
	R.[SubjectOrBodyContainsWords],
	R.[WhatIf],
	R.[WithImportance],
	R.[WithinSizeRangeMaximum],
	R.[WithinSizeRangeMinimum],
	R.[WithSensitivity],
	R.[Comments],
	R.[Enabled]
FROM [dbo].[ExchangeMailboxRules] AS R
LEFT OUTER JOIN [dbo].[ExchangeOnlineMailboxAutomaticRules] AS A ON A.[MailboxRuleID] = R.[MailboxRuleID] AND A.[ItemID] = R.[ItemID]
WHERE (@ItemID IS NULL AND R.[ItemID] IS NULL) OR R.[ItemID] = @ItemID
ORDER BY R.[MailboxRuleName]
GO
CREATE PROCEDURE [dbo].[GetExchangeOrganization]
(
	@ItemID int
)
AS
SELECT
	ItemID,
	OrganizationID,
	ExchangeMailboxPlanID,
	LyncUserPlanID,
	SkypeOnlineUserPlanID,
	TeamsUserPlanId
FROM
	ExchangeOrganizations
WHERE
	ItemID = @ItemID
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeOrganizationDomainByDomain]
(
	@DomainName nvarchar(100)
)
AS
SELECT TOP 1
	ED.DomainID AS DomainId,
	ED.ItemID AS ItemId,
	D.DomainName,
	ED.IsHost AS IsDefault,
	ISNULL(D.ZoneItemID, 0) AS ZoneItemID,
	ED.DomainTypeID AS DomainType,
	ISNULL(SBR.RouteId, 0) AS RouteId,
	ED.MosDomainType,
	ED.MosIsVerified,
	D.CwDisableTicketCreationDkimSignatureNotConfigured
FROM ExchangeOrganizationDomains AS ED
INNER JOIN Domains AS D ON ED.DomainID = D.DomainID
OUTER APPLY (SELECT TOP 1 S.RouteId FROM SenderBasedRoutingDomains AS S WHERE S.DomainId = ED.DomainID) AS SBR
WHERE D.DomainName = @DomainName
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeOrganizationDomains]
(
	@ItemID int
)
AS
SELECT
	ED.DomainID AS DomainId,
	ED.ItemID AS ItemId,
	D.DomainName,
	ED.IsHost AS IsDefault,
	ISNULL(D.ZoneItemID, 0) AS ZoneItemID,
	ED.DomainTypeID AS DomainType,
	ISNULL(SBR.RouteId, 0) AS RouteId,
	ED.MosDomainType,
	ED.MosIsVerified,
	D.CwDisableTicketCreationDkimSignatureNotConfigured
FROM ExchangeOrganizationDomains AS ED
INNER JOIN Domains AS D ON ED.DomainID = D.DomainID
OUTER APPLY (SELECT TOP 1 S.RouteId FROM SenderBasedRoutingDomains AS S WHERE S.DomainId = ED.DomainID) AS SBR
WHERE ED.ItemID = @ItemID
ORDER BY D.DomainName
RETURN
GO
CREATE PROCEDURE [dbo].[GetExchangeOrganizationStatistics]
(
	@ItemID int
)
AS
SELECT
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 1 OR AccountType = 5 OR AccountType = 6) AND ItemID = @ItemID AND AccountStatus != 7) AS CreatedMailboxes,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 1 OR AccountType = 5 OR AccountType = 6) AND EnableArchiving = 1 AND ItemID = @ItemID) AS CreatedArchivingMailboxes,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 10 AND ItemID = @ItemID) AS CreatedSharedMailboxes,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 5 OR AccountType = 6) AND ItemID = @ItemID) AS CreatedResourceMailboxes,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 2 AND ItemID = @ItemID) AS CreatedContacts,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 3 AND ItemID = @ItemID) AS CreatedDistributionLists,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE JournalingRuleId IS NOT NULL AND ItemID = @ItemID) AS CreatedJournalingRules,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 4 AND ItemID = @ItemID) AS CreatedPublicFolders,
	(SELECT COUNT(*) FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID) AS CreatedDomains,
	(SELECT SUM(B.MailboxSizeMB) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID = @ItemID AND A.AccountType IN (1, 5, 6, 10)) AS UsedDiskSpace,
	(SELECT SUM(B.RecoverableItemsSpace) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID = @ItemID AND A.AccountType IN (1, 5, 6, 10) AND B.AllowLitigationHold = 1) AS UsedLitigationHoldSpace,
	(SELECT SUM(B.ArchiveSizeMB) FROM ExchangeAccounts AS A INNER JOIN ExchangeMailboxPlans AS B ON A.MailboxPlanId = B.MailboxPlanId WHERE A.ItemID = @ItemID AND A.AccountType IN (1, 5, 6, 10) AND ISNULL(A.EnableArchiving, 0) = 1) AS UsedArchingStorage
RETURN
GO
-- A retention policy tag by its id.
CREATE PROCEDURE [dbo].[GetExchangeRetentionPolicyTag]
(
	@TagID int
)
AS
BEGIN
	SELECT
		[TagID],
		[ItemID],
		[TagName],
		[TagType],
		[AgeLimitForRetention],
		[RetentionAction]
	FROM [dbo].[ExchangeRetentionPolicyTags]
	WHERE [TagID] = @TagID
END
GO
-- The retention policy tags of an organization (ItemID; 0 the global tags of the hosting plans).
CREATE PROCEDURE [dbo].[GetExchangeRetentionPolicyTags]
(
	@ItemID int
)
AS
BEGIN
	SELECT
		[TagID],
		[ItemID],
		[TagName],
		[TagType],
		[AgeLimitForRetention],
		[RetentionAction]
	FROM [dbo].[ExchangeRetentionPolicyTags]
	WHERE [ItemID] = @ItemID
	ORDER BY [TagName]
END
GO
-- The id of the first service of the resource group of that name (NULL when there is none).
CREATE PROCEDURE [dbo].[GetFirstServiceId]
(
	@Name nvarchar(100)
)
AS
SELECT TOP 1 S.ServiceID
FROM Services AS S
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
INNER JOIN ResourceGroups AS RG ON P.GroupID = RG.GroupID
WHERE RG.GroupName = @Name
ORDER BY S.ServiceID

RETURN
GO
CREATE PROCEDURE [dbo].[GetFullExchangeAccountsByAccountName]
(
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @upnHash varbinary(64)
SET @upnHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	E.EnableArchiving,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.AccountStatus,
	E.TwoFactorProvider,
	E.DeviceProfileOverride
FROM ExchangeAccountsDecrypted AS E
WHERE
	E.UserPrincipalNameHash = @upnHash OR E.PrimaryEmailAddressHash = @upnHash

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetFullExchangeAccountsById]
(
	@Id int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.MailboxPlanId,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	E.EnableArchiving,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.IsO365PasswordSynced,
	E.O365WrongAccount,
	E.AccountStatus,
	E.TwoFactorProvider,
	E.DeviceProfileOverride
FROM ExchangeAccountsDecrypted AS E
WHERE
	E.AccountID = @Id

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetGroupProviders]
(
	@GroupID int
)
AS
SELECT
	PROV.ProviderID,
	PROV.GroupID,
	PROV.ProviderName,
	PROV.DisplayName,
	PROV.ProviderType,
	PROV.EditorControl
FROM Providers AS PROV
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE RG.GroupID = @GroupID
ORDER BY RG.GroupOrder, PROV.DisplayName
RETURN
GO
CREATE PROCEDURE [dbo].[GetHeliconZooProviderAndGroup]
(
	@ProviderName nvarchar(100),
	@ProviderId int OUTPUT,
	@GroupId int OUTPUT
)
AS
SELECT TOP 1
	@ProviderId = ProviderID,
	@GroupId = GroupID
FROM Providers
WHERE ProviderName = @ProviderName
RETURN
GO
-- The Helicon Zoo engine quotas of the provider's resource group.
CREATE PROCEDURE [dbo].[GetHeliconZooQuotas]
(
	@ProviderId int
)
AS
SELECT
	Q.QuotaID,
	Q.GroupID,
	Q.QuotaName,
	Q.QuotaDescription,
	Q.QuotaOrder,
	Q.QuotaTypeID
FROM Quotas AS Q
INNER JOIN Providers AS P ON Q.GroupID = P.GroupID
WHERE P.ProviderID = @ProviderId AND Q.QuotaName LIKE N'HeliconZoo.%'
ORDER BY Q.QuotaOrder
RETURN
GO
-- The account's hosting add-ons, with @ImportAll also the inheritable ones of the accounts above it;
-- @InheritableByReseller (when given) keeps only plans with that flag.
CREATE PROCEDURE [dbo].[GetHostingAddons]
(
	@ActorId int,
	@UserId int,
	@InheritableByReseller bit = NULL,
	@ImportAll bit = 0
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

SELECT
	HP.PlanID,
	HP.UserID,
	HP.PackageID,
	HP.ServerID,
	HP.PlanName,
	HP.PlanDescription,
	HP.Available,
	HP.IsAddon,
	HP.SetupPrice,
	HP.RecurringPrice,
	HP.RecurrenceUnit,
	HP.RecurrenceLength,
	HP.InheritableByReseller,
	HP.ParentPlanID,
	P.PackageName,
	S.ServerName,
	S.Comments AS ServerComments,
	S.VirtualServer,
	(SELECT COUNT(PA.PackageAddonID) FROM PackageAddons AS PA WHERE PA.PlanID = HP.PlanID) AS PackagesNumber
FROM HostingPlans AS HP
LEFT OUTER JOIN Packages AS P ON HP.PackageID = P.PackageID
LEFT OUTER JOIN Servers AS S ON HP.ServerID = S.ServerID
WHERE HP.IsAddon = 1
	AND (HP.UserID = @UserId
		OR (@ImportAll = 1 AND ISNULL(HP.InheritableByReseller, 0) = 1 AND HP.UserID <> @UserId AND dbo.CheckUserParent(HP.UserID, @UserId) = 1))
	AND (@InheritableByReseller IS NULL OR ISNULL(HP.InheritableByReseller, 0) = @InheritableByReseller)
ORDER BY HP.PlanName
RETURN
GO
-- A hosting plan or add-on.
CREATE PROCEDURE [dbo].[GetHostingPlan]
(
	@ActorId int,
	@PlanId int
)
AS
DECLARE @UserID int
SELECT @UserID = UserID FROM HostingPlans WHERE PlanID = @PlanId

-- a plan is read by its owner's accounts and by the accounts below the owner, who buy it
IF @UserID IS NOT NULL AND @ActorId <> -1 AND dbo.CheckActorUserRights(@ActorId, @UserID) = 0 AND dbo.CheckUserParent(@UserID, @ActorId) = 0
RAISERROR('You are not allowed to access this hosting plan', 16, 1)

SELECT
	HP.PlanID,
	HP.UserID,
	HP.PackageID,
	HP.ServerID,
	HP.PlanName,
	HP.PlanDescription,
	HP.Available,
	HP.IsAddon,
	HP.SetupPrice,
	HP.RecurringPrice,
	HP.RecurrenceUnit,
	HP.RecurrenceLength,
	HP.InheritableByReseller,
	HP.ParentPlanID
FROM HostingPlans AS HP
WHERE HP.PlanID = @PlanId
RETURN
GO
-- The quota values of a hosting plan.
CREATE PROCEDURE [dbo].[GetHostingPlanQuotasInfo]
(
	@PlanId int
)
AS
SELECT
	HPQ.PlanID,
	HPQ.QuotaID,
	HPQ.QuotaValue,
	Q.QuotaName,
	Q.GroupID,
	Q.QuotaTypeID
FROM HostingPlanQuotas AS HPQ
INNER JOIN Quotas AS Q ON HPQ.QuotaID = Q.QuotaID
WHERE HPQ.PlanID = @PlanId
ORDER BY Q.QuotaOrder
RETURN
GO
-- The account's hosting plans (not add-ons), with @ImportAll also the inheritable ones of the accounts above it;
-- @InheritableByReseller (when given) keeps only plans with that flag.
CREATE PROCEDURE [dbo].[GetHostingPlans]
(
	@ActorId int,
	@UserId int,
	@InheritableByReseller bit = NULL,
	@ImportAll bit = 0
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

SELECT
	HP.PlanID,
	HP.UserID,
	HP.PackageID,
	HP.ServerID,
	HP.PlanName,
	HP.PlanDescription,
	HP.Available,
	HP.IsAddon,
	HP.SetupPrice,
	HP.RecurringPrice,
	HP.RecurrenceUnit,
	HP.RecurrenceLength,
	HP.InheritableByReseller,
	HP.ParentPlanID,
	P.PackageName,
	S.ServerName,
	S.Comments AS ServerComments,
	S.VirtualServer,
	(SELECT COUNT(PP.PackageID) FROM Packages AS PP WHERE PP.PlanID = HP.PlanID) AS PackagesNumber
FROM HostingPlans AS HP
LEFT OUTER JOIN Packages AS P ON HP.PackageID = P.PackageID
LEFT OUTER JOIN Servers AS S ON HP.ServerID = S.ServerID
WHERE HP.IsAddon = 0
	AND (HP.UserID = @UserId
		OR (@ImportAll = 1 AND ISNULL(HP.InheritableByReseller, 0) = 1 AND HP.UserID <> @UserId AND dbo.CheckUserParent(HP.UserID, @UserId) = 1))
	AND (@InheritableByReseller IS NULL OR ISNULL(HP.InheritableByReseller, 0) = @InheritableByReseller)
ORDER BY HP.PlanName
RETURN
GO
-- The addresses of the pool (0: every pool) and server (0: every server), with the space and item holding each
-- (administrators only).
CREATE PROCEDURE [dbo].[GetIPAddresses]
(
	@ActorId int,
	@PoolId int,
	@ServerId int
)
AS
BEGIN

DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	IP.AddressID,
	IP.PoolID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	IP.Comments,
	IP.ServerID,
	S.ServerName,
	PA.ItemID,
	SI.ItemName,
	PA.PackageID,
	P.PackageName,
	P.UserID,
	U.Username
FROM dbo.IPAddresses AS IP
LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
LEFT JOIN ServiceItems AS SI ON PA.ItemID = SI.ItemID
LEFT JOIN dbo.Packages AS P ON PA.PackageID = P.PackageID
LEFT JOIN dbo.Users AS U ON P.UserID = U.UserID
WHERE
	@IsAdmin = 1
	AND (@PoolId = 0 OR @PoolId <> 0 AND IP.PoolID = @PoolId)
	AND (@ServerId = 0 OR @ServerId <> 0 AND IP.ServerID = @ServerId)
ORDER BY IP.ServerID, IP.DefaultGateway, IP.ExternalIP

END
GO
-- The count of the matching addresses, then one page of them. The filter and sort columns are taken as column names
-- (optionally table-qualified) and quoted; the filter value is a parameter.
CREATE PROCEDURE [dbo].[GetIPAddressesPaged]
(
	@ActorID int,
	@PoolID int,
	@ServerID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN

DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

DECLARE @condition nvarchar(700)
SET @condition = '
@IsAdmin = 1
AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
AND (@ServerID = 0 OR @ServerID <> 0 AND IP.ServerID = @ServerID)
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + '
			AND (IP.ExternalIP LIKE @FilterValue
			OR IP.InternalIP LIKE @FilterValue
			OR IP.DefaultGateway LIKE @FilterValue
			OR S.ServerName LIKE @FilterValue
			OR SI.ItemName LIKE @FilterValue
			OR U.Username LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'IP.ExternalIP ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @SortExpression IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @sql nvarchar(3500)

SET @sql = '
SELECT COUNT(IP.AddressID)
FROM dbo.IPAddresses AS IP
LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
LEFT JOIN dbo.Packages P ON PA.PackageID = P.PackageID
LEFT JOIN dbo.Users U ON P.UserID = U.UserID
WHERE ' + @condition + '

DECLARE @Addresses AS TABLE
(
	AddressID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		IP.AddressID
	FROM dbo.IPAddresses AS IP
	LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
	LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
	LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
	LEFT JOIN dbo.Packages P ON PA.PackageID = P.PackageID
	LEFT JOIN dbo.Users U ON U.UserID = P.UserID
	WHERE ' + @condition + '
)

INSERT INTO @Addresses
SELECT AddressID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	IP.AddressID,
	IP.PoolID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	IP.Comments,

	IP.ServerID,
	S.ServerName,

	PA.ItemID,
	SI.ItemName,

	PA.PackageID,
	P.PackageName,

	P.UserID,
	U.Username
FROM @Addresses AS TA
INNER JOIN dbo.IPAddresses AS IP ON TA.AddressID = IP.AddressID
LEFT JOIN Servers AS S ON IP.ServerID = S.ServerID
LEFT JOIN PackageIPAddresses AS PA ON IP.AddressID = PA.AddressID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
LEFT JOIN dbo.Packages P ON PA.PackageID = P.PackageID
LEFT JOIN dbo.Users U ON U.UserID = P.UserID
'

EXEC sp_executesql @sql, N'@IsAdmin bit, @PoolID int, @ServerID int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
	@IsAdmin, @PoolID, @ServerID, @StartRow, @MaximumRows, @FilterValue

END
GO
-- The infected files a scan of the site found.
CREATE PROCEDURE [dbo].[GetInfectedFilesFromHistory]
(
	@SiteID int,
	@ScanId int
)
AS
SELECT FileName, VirusName, AddedTime
FROM AntivirusInfectedFiles
WHERE SiteId = @SiteID AND ScanId = @ScanId
ORDER BY AddedTime, Id
RETURN
GO
-- Whether the organization adds the rule template to its new mailboxes: its mark, else the template's own setting.
CREATE PROCEDURE [dbo].[GetIsExchangeOnlineMailboxRuleAutomatic]
(
	@ItemID int,
	@MailboxRuleID int
)
AS
SELECT ISNULL(
	(SELECT TOP 1 [AddToNewMailboxesAutomatically] FROM [dbo].[ExchangeOnlineMailboxAutomaticRules]
		WHERE [ItemID] = @ItemID AND [MailboxRuleID] = @MailboxRuleID),
	ISNULL((SELECT TOP 1 [AddToNewMailboxesAutomatically] FROM [dbo].[ExchangeMailboxRules] WHERE [MailboxRuleID] = @MailboxRuleID), 0))
GO
CREATE PROCEDURE [dbo].[GetIsMailboxRuleAutomatic]
(
	@ItemID int,
	@MailboxRuleID int
)
AS
SELECT CAST(ISNULL(
	(SELECT AddToNewMailboxesAutomatically FROM ExchangeMailboxAutomaticRules WHERE ItemID = @ItemID AND MailboxRuleID = @MailboxRuleID),
	(SELECT AddToNewMailboxesAutomatically FROM ExchangeMailboxRules WHERE MailboxRuleID = @MailboxRuleID)) AS bit)
RETURN
GO
-- The space addresses the item holds, of the pool (0: every pool), the primary one first.
CREATE PROCEDURE [dbo].[GetItemIPAddresses]
(
	@ActorId int,
	@ItemID int,
	@PoolId int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	PA.PackageAddressID,
	PA.AddressID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	IP.Comments,
	PA.ItemID,
	SI.ItemName,
	PA.PackageID,
	ISNULL(PA.IsPrimary, 0) AS IsPrimary
FROM PackageIPAddresses AS PA
INNER JOIN IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN ServiceItems AS SI ON PA.ItemID = SI.ItemID
WHERE
	PA.ItemID = @ItemID
	AND (@PoolId = 0 OR @PoolId <> 0 AND IP.PoolID = @PoolId)
ORDER BY PA.IsPrimary DESC, IP.ExternalIP

END
GO
CREATE PROCEDURE [dbo].[GetItemIdByAccountId]
(
	@AccountID int
)
AS
SELECT ItemID
FROM ExchangeAccounts
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[GetItemIdByOrganizationId]
(
	@Id nvarchar(128)
)
AS
SELECT ItemID
FROM ExchangeOrganizations
WHERE OrganizationID = @Id
RETURN
GO
-- The item's private addresses, the primary one first.
CREATE PROCEDURE [dbo].[GetItemPrivateIPAddresses]
(
	@ActorId int,
	@ItemID int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	PIP.PrivateAddressID,
	PIP.IPAddress,
	PIP.ItemID,
	SI.ItemName,
	PIP.IsPrimary
FROM PrivateIPAddresses AS PIP
INNER JOIN ServiceItems AS SI ON PIP.ItemID = SI.ItemID
WHERE PIP.ItemID = @ItemID
ORDER BY PIP.IsPrimary DESC, PIP.PrivateAddressID

END
GO
-- When the latest migration was applied to the database, as text.
CREATE PROCEDURE [dbo].[GetLastBuildDate]
AS
SELECT TOP 1 CONVERT(nvarchar(50), BuildDate, 120)
FROM Versions
ORDER BY BuildDate DESC
RETURN
GO
-- A quota (by name) as the top of the package tree (the packages no package holds) has it: the value allocated there and
-- the usage under it, in QuotaValueInfo's columns; no row when the quota does not exist.
CREATE PROCEDURE [dbo].[GetLicenseQuota]
(
	@QuotaName nvarchar(100)
)
AS
DECLARE @PackageID int
SELECT TOP 1 @PackageID = [PackageID] FROM [dbo].[Packages] WHERE [ParentPackageID] IS NULL ORDER BY [PackageID]

SELECT
	Q.[QuotaID] AS [QuotaId],
	Q.[GroupID] AS [GroupId],
	Q.[QuotaName],
	Q.[QuotaDescription],
	Q.[QuotaTypeID] AS [QuotaTypeId],
	ISNULL(dbo.GetPackageAllocatedQuota(@PackageID, Q.[QuotaID]), 0) AS [QuotaAllocatedValue],
	ISNULL(dbo.CalculateQuotaUsage(@PackageID, Q.[QuotaID]), 0) AS [QuotaUsedValue]
FROM [dbo].[Quotas] AS Q
WHERE Q.[QuotaName] = @QuotaName
GO
CREATE PROCEDURE [dbo].[GetLyncUserPlan]
(
	@LyncUserPlanId int
)
AS
SELECT
	LP.LyncUserPlanID AS LyncUserPlanId,
	LP.ItemID,
	LP.LyncUserPlanName,
	LP.LyncUserPlanType,
	LP.IM,
	LP.Mobility,
	LP.MobilityEnableOutsideVoice,
	LP.Federation,
	LP.Conferencing,
	LP.EnterpriseVoice,
	LP.VoicePolicy,
	LP.IsDefault,
	LP.RemoteUserAccess,
	LP.PublicIMConnectivity,
	LP.AllowOrganizeMeetingsWithExternalAnonymous,
	LP.Telephony,
	LP.ServerURI,
	LP.ArchivePolicy,
	LP.TelephonyDialPlanPolicy,
	LP.TelephonyVoicePolicy
FROM LyncUserPlans AS LP
WHERE LP.LyncUserPlanID = @LyncUserPlanId
RETURN
GO
CREATE PROCEDURE [dbo].[GetLyncUserPlanByAccountId]
(
	@AccountID int
)
AS
SELECT
	LP.LyncUserPlanID AS LyncUserPlanId,
	LP.ItemID,
	LP.LyncUserPlanName,
	LP.LyncUserPlanType,
	LP.IM,
	LP.Mobility,
	LP.MobilityEnableOutsideVoice,
	LP.Federation,
	LP.Conferencing,
	LP.EnterpriseVoice,
	LP.VoicePolicy,
	LP.IsDefault,
	LP.RemoteUserAccess,
	LP.PublicIMConnectivity,
	LP.AllowOrganizeMeetingsWithExternalAnonymous,
	LP.Telephony,
	LP.ServerURI,
	LP.ArchivePolicy,
	LP.TelephonyDialPlanPolicy,
	LP.TelephonyVoicePolicy
FROM LyncUserPlans AS LP
INNER JOIN LyncUsers AS LU ON LU.LyncUserPlanID = LP.LyncUserPlanID
WHERE LU.AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[GetLyncUserPlans]
(
	@ItemID int
)
AS
SELECT
	LP.LyncUserPlanID AS LyncUserPlanId,
	LP.ItemID,
	LP.LyncUserPlanName,
	LP.LyncUserPlanType,
	LP.IM,
	LP.Mobility,
	LP.MobilityEnableOutsideVoice,
	LP.Federation,
	LP.Conferencing,
	LP.EnterpriseVoice,
	LP.VoicePolicy,
	LP.IsDefault,
	LP.RemoteUserAccess,
	LP.PublicIMConnectivity,
	LP.AllowOrganizeMeetingsWithExternalAnonymous,
	LP.Telephony,
	LP.ServerURI,
	LP.ArchivePolicy,
	LP.TelephonyDialPlanPolicy,
	LP.TelephonyVoicePolicy
FROM LyncUserPlans AS LP
WHERE LP.ItemID = @ItemID
ORDER BY LP.LyncUserPlanName
RETURN
GO
CREATE PROCEDURE [dbo].[GetLyncUsers]
(
	@Actorid int,
	@ItemId int,
	@SortColumn nvarchar(40),
	@SortDirection nvarchar(20),
	@StartRow int,
	@Count int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @SortDesc bit = CASE WHEN UPPER(LTRIM(RTRIM(ISNULL(@SortDirection, N'')))) = N'DESC' THEN 1 ELSE 0 END

SELECT
	AccountID, ItemID, AccountName, DisplayName, UserPrincipalName, SipAddress, SamAccountName,
	LyncUserPlanId, LyncUserPlanName, OrganizationLocationId
FROM
(
	SELECT
		ROW_NUMBER() OVER (ORDER BY
			CASE WHEN @SortDesc = 0 THEN CASE @SortColumn WHEN N'UserPrincipalName' THEN EA.UserPrincipalName
				WHEN N'SipAddress' THEN LU.SipAddress WHEN N'LyncUserPlanName' THEN LP.LyncUserPlanName
				ELSE EA.DisplayName END END ASC,
			CASE WHEN @SortDesc = 1 THEN CASE @SortColumn WHEN N'UserPrincipalName' THEN EA.UserPrincipalName
				WHEN N'SipAddress' THEN LU.SipAddress WHEN N'LyncUserPlanName' THEN LP.LyncUserPlanName
				ELSE EA.DisplayName END END DESC,
			EA.AccountID) AS RowNumber,
		EA.AccountID, EA.ItemID, EA.AccountName, EA.DisplayName, EA.UserPrincipalName, LU.SipAddress, EA.SamAccountName,
		LU.LyncUserPlanID AS LyncUserPlanId, LP.LyncUserPlanName, EA.OrganizationLocationId
	FROM ExchangeAccountsDecrypted AS EA
	INNER JOIN LyncUsers AS LU ON EA.AccountID = LU.AccountID
	INNER JOIN LyncUserPlans AS LP ON LU.LyncUserPlanID = LP.LyncUserPlanID
	LEFT JOIN Users ON Users.UserID = @Actorid AND Users.IsPeer = 1 AND ISNULL(Users.PeerAllLocations, CAST(1 AS bit)) = 0
	LEFT JOIN PeerUserLocations ON PeerUserLocations.LocationId = EA.OrganizationLocationId AND PeerUserLocations.UserId = @Actorid
	WHERE EA.ItemID = @ItemId
		AND (Users.UserID IS NULL OR ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11) OR PeerUserLocations.LocationId IS NOT NULL)
) AS R
WHERE R.RowNumber > @StartRow AND (@Count <= 0 OR R.RowNumber <= @StartRow + @Count)
ORDER BY R.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetLyncUsersByPlanId]
(
	@ItemID int,
	@PlanId int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountName,
	EA.DisplayName,
	EA.UserPrincipalName,
	EA.SamAccountName,
	LU.LyncUserPlanID,
	LP.LyncUserPlanName
FROM ExchangeAccountsDecrypted AS EA
INNER JOIN LyncUsers AS LU ON EA.AccountID = LU.AccountID
INNER JOIN LyncUserPlans AS LP ON LU.LyncUserPlanID = LP.LyncUserPlanID
WHERE EA.ItemID = @ItemID
	AND LU.LyncUserPlanID = @PlanId

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetLyncUsersCount]
(
	@Actorid int,
	@ItemId int
)
AS
SELECT COUNT(EA.AccountID)
FROM ExchangeAccounts AS EA
INNER JOIN LyncUsers AS LU ON EA.AccountID = LU.AccountID
LEFT JOIN Users ON Users.UserID = @Actorid AND Users.IsPeer = 1 AND ISNULL(Users.PeerAllLocations, CAST(1 AS bit)) = 0
LEFT JOIN PeerUserLocations ON PeerUserLocations.LocationId = EA.OrganizationLocationId AND PeerUserLocations.UserId = @Actorid
WHERE EA.ItemID = @ItemId
	AND (Users.UserID IS NULL OR ISNULL(EA.AccountType, -1) NOT IN (1, 7, 11) OR PeerUserLocations.LocationId IS NOT NULL)
RETURN
GO
-- The account's own packages (hosting spaces), without the ones of the accounts below it, with their plan, server and
-- comments.
CREATE PROCEDURE [dbo].[GetMyPackages]
(
	@ActorId int,
	@UserId int
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

EXEC OpenCYNEDEXKey

SELECT
	P.PackageID,
	P.ParentPackageID,
	P.UserID,
	P.PackageName,
	dbo.NewFieldDecrypt(P.PackageComments) AS PackageComments,
	P.ServerID,
	S.ServerName,
	S.Comments AS ServerComments,
	S.VirtualServer,
	P.StatusID,
	P.PlanID,
	HP.PlanName,
	P.PurchaseDate,
	P.OverrideQuotas,
	P.DefaultTopPackage,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email,
	CAST(CASE WHEN EXISTS (SELECT * FROM EcSubscriptions AS ES WHERE ES.PackageId = P.PackageID) THEN 1 ELSE 0 END AS bit) AS IsEcommerceManaged,
	dbo.GetItemComments(P.PackageID, 'PACKAGE', @ActorId) AS Comments
FROM Packages AS P
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Servers AS S ON P.ServerID = S.ServerID
LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
WHERE P.UserID = @UserId
ORDER BY P.PackageName

EXEC CloseCYNEDEXKey
RETURN
GO
-- A page of the packages directly below a package, of a status, plan and server when given (not 0), filtered and sorted
-- as GetPackagesPaged; the count first.
CREATE PROCEDURE [dbo].[GetNestedPackagesPaged]
(
	@ActorId int,
	@PackageId int,
	@FilterColumn nvarchar(50) = N'',
	@FilterValue nvarchar(50) = N'',
	@StatusId int = 0,
	@PlanId int = 0,
	@ServerId int = 0,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

EXEC OpenCYNEDEXKey

DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, N'')))
DECLARE @SortDesc bit = CASE WHEN @SortName LIKE N'% DESC' THEN 1 ELSE 0 END
SET @SortName = LTRIM(RTRIM(REPLACE(REPLACE(@SortName, N' DESC', N''), N' ASC', N'')))
IF CHARINDEX(N'.', @SortName) > 0 SET @SortName = SUBSTRING(@SortName, CHARINDEX(N'.', @SortName) + 1, 50)

DECLARE @Packages TABLE (RowNumber int, PackageID int)

INSERT INTO @Packages (RowNumber, PackageID)
SELECT
	ROW_NUMBER() OVER (ORDER BY
		CASE WHEN @SortDesc = 0 THEN CASE @SortName
			WHEN N'PackageName' THEN P.PackageName WHEN N'Username' THEN U.Username WHEN N'FullName' THEN U.FullName
			WHEN N'Email' THEN U.Email WHEN N'CompanyName' THEN U.CompanyName WHEN N'PlanName' THEN HP.PlanName
			WHEN N'ServerName' THEN S.ServerName END END ASC,
		CASE WHEN @SortDesc = 1 THEN CASE @SortName
			WHEN N'PackageName' THEN P.PackageName WHEN N'Username' THEN U.Username WHEN N'FullName' THEN U.FullName
			WHEN N'Email' THEN U.Email WHEN N'CompanyName' THEN U.CompanyName WHEN N'PlanName' THEN HP.PlanName
			WHEN N'ServerName' THEN S.ServerName END END DESC,
		CASE WHEN @SortDesc = 0 AND @SortName = N'PurchaseDate' THEN P.PurchaseDate END ASC,
		CASE WHEN @SortDesc = 1 AND @SortName = N'PurchaseDate' THEN P.PurchaseDate END DESC,
		CASE WHEN @SortDesc = 0 AND @SortName = N'StatusID' THEN P.StatusID END ASC,
		CASE WHEN @SortDesc = 1 AND @SortName = N'StatusID' THEN P.StatusID END DESC,
		P.PackageName, P.PackageID),
	P.PackageID
FROM Packages AS P
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Servers AS S ON P.ServerID = S.ServerID
LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
WHERE P.ParentPackageID = @PackageId AND P.PackageID <> @PackageId
	AND (@StatusId = 0 OR P.StatusID = @StatusId)
	AND (@PlanId = 0 OR P.PlanID = @PlanId)
	AND (@ServerId = 0 OR P.ServerID = @ServerId)
	AND (@FilterValue IS NULL OR @FilterValue = N''
		OR (@FilterColumn = N'PackageName' AND P.PackageName LIKE @FilterValue)
		OR (@FilterColumn = N'Username' AND U.Username LIKE @FilterValue)
		OR (@FilterColumn = N'FullName' AND U.FullName LIKE @FilterValue)
		OR (@FilterColumn = N'Email' AND U.Email LIKE @FilterValue)
		OR (@FilterColumn = N'CompanyName' AND U.CompanyName LIKE @FilterValue)
		OR (@FilterColumn = N'PlanName' AND HP.PlanName LIKE @FilterValue)
		OR (@FilterColumn = N'ServerName' AND S.ServerName LIKE @FilterValue)
		OR (ISNULL(@FilterColumn, N'') = N'' AND (P.PackageName LIKE @FilterValue OR U.Username LIKE @FilterValue
			OR U.FullName LIKE @FilterValue OR U.Email LIKE @FilterValue OR U.CompanyName LIKE @FilterValue)))

SELECT COUNT(PackageID) FROM @Packages

SELECT
	P.PackageID,
	P.ParentPackageID,
	P.PackageName,
	P.StatusID,
	P.PlanID,
	HP.PlanName,
	P.ServerID,
	S.ServerName,
	P.PurchaseDate,
	P.DefaultTopPackage,
	P.UserID,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email,
	U.CompanyName,
	dbo.GetItemComments(P.PackageID, 'PACKAGE', @ActorId) AS Comments,
	dbo.GetItemComments(P.UserID, 'USER', @ActorId) AS UserComments
FROM @Packages AS TP
INNER JOIN Packages AS P ON TP.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Servers AS S ON P.ServerID = S.ServerID
LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
WHERE TP.RowNumber > @StartRow AND (@MaximumRows <= 0 OR TP.RowNumber <= @StartRow + @MaximumRows)
ORDER BY TP.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
-- The number of packages directly below a package (all, then by status).
CREATE PROCEDURE [dbo].[GetNestedPackagesSummary]
(
	@ActorId int,
	@PackageId int
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

SELECT COUNT(PackageID) AS PackagesNumber FROM Packages
WHERE ParentPackageID = @PackageId

SELECT StatusID, COUNT(PackageID) AS PackagesNumber FROM Packages
WHERE ParentPackageID = @PackageId
GROUP BY StatusID
ORDER BY StatusID
RETURN
GO
-- A note with its tags (one row a tag), when the actor's tree holds the note's user. Migrations 3043, 3076 and 3077
-- alter it; 3296, 3297 and 4704 re-create it with the documentation access check.
CREATE PROCEDURE [dbo].[GetNoteById]
(
	@ActorId int,
	@Id int
)
AS
BEGIN
	SELECT
		n.ID,
		n.CreatedDate,
		n.IsPrivate,
		n.Note,
		n.UserId,
		n.UpdatedDate,
		ti.ID AS 'TaggedItemId',
		ti.LinkedItemId,
		ti.LinkedItemType AS 'LinkedItemTypeInt',
		ti.TagType AS 'TagTypeInt',
		ti.TagTypeId,
		ti.TagTypeName,
		U.Username,
		n.CreatedBy,
		n.UpdatedBy
	FROM [dbo].[Notes] n
	LEFT OUTER JOIN [dbo].[TaggedItems] ti ON n.ID = ti.LinkedItemId AND ti.LinkedItemType = 1
	INNER JOIN UsersDecrypted U ON U.UserID = n.UserId
	INNER JOIN dbo.UsersTree(@ActorId, 1) AS UT ON n.UserId = UT.UserID
	WHERE n.ID = @Id
END
GO
CREATE PROCEDURE [dbo].[GetO365Offer]
(
	@OfferId nvarchar(200)
)
AS
SELECT
	[OfferId],
	[DisplayName],
	[OfferUrl],
	[LicenseAgreementType],
	[IsAddon],
	[UnitType],
	[IsNotAvailableForPurchase]
FROM [dbo].[O365Offers]
WHERE [OfferId] = @OfferId
GO
-- The add-on offers that have @OfferId as a prerequisite (O365OffersHierarchy: OfferId the prerequisite, ChildOfferId
-- the add-on).
CREATE PROCEDURE [dbo].[GetO365OfferAddons]
(
	@OfferId nvarchar(200)
)
AS
SELECT
	O.[OfferId],
	O.[DisplayName],
	O.[OfferUrl],
	O.[LicenseAgreementType],
	O.[IsAddon],
	O.[UnitType],
	O.[IsNotAvailableForPurchase]
FROM [dbo].[O365OffersHierarchy] AS H
INNER JOIN [dbo].[O365Offers] AS O ON O.[OfferId] = H.[ChildOfferId]
WHERE H.[OfferId] = @OfferId
ORDER BY O.[DisplayName]
GO
CREATE PROCEDURE [dbo].[GetO365OfferPrices]
(
	@OfferId nvarchar(200)
)
AS
SELECT
	[ID] AS [Id],
	[OfferId],
	[Currency],
	[ListPrice],
	[ErpPrice]
FROM [dbo].[O365OfferPrice]
WHERE [OfferId] = @OfferId
ORDER BY [Currency]
GO
-- @ParentOfferId NULL: every reference.
CREATE PROCEDURE [dbo].[GetO365OfferReferences]
(
	@ParentOfferId nvarchar(200) = NULL
)
AS
SELECT
	[OfferId],
	[ParentOfferId]
FROM [dbo].[Office365OfferReferences]
WHERE @ParentOfferId IS NULL OR [ParentOfferId] = @ParentOfferId
ORDER BY [ParentOfferId], [OfferId]
GO
-- The resource groups of an offer; RG.* returns DependOfId and ParentId too once migration 4595 has added them.
CREATE PROCEDURE [dbo].[GetO365OfferResourceGroups]
(
	@OfferId nvarchar(200)
)
AS
SELECT RG.*
FROM [dbo].[O365OfferResourceGroups] AS ORG
INNER JOIN [dbo].[O365ResourceGroups] AS RG ON RG.[ID] = ORG.[ResourceGroupId]
WHERE ORG.[OfferId] = @OfferId
ORDER BY RG.[Name]
GO
-- The licence rows with their offer's URL and add-on flag (O365UserLicense).
CREATE PROCEDURE [dbo].[GetO365OrganizationLicenses]
(
	@ItemId int
)
AS
SELECT
	L.[ID] AS [Id],
	L.[ItemID] AS [ItemId],
	L.[AccountID] AS [AccountId],
	L.[SkuId],
	L.[OfferId],
	O.[OfferUrl],
	L.[Name],
	ISNULL(L.[IsExternal], 0) AS [IsExternal],
	ISNULL(O.[IsAddon], 0) AS [IsAddon]
FROM [dbo].[O365UserLicenses] AS L
LEFT OUTER JOIN [dbo].[O365Offers] AS O ON O.[OfferId] = L.[OfferId]
WHERE L.[ItemID] = @ItemId
ORDER BY L.[ID]
GO
-- The licence rows with their offer's URL and add-on flag (O365UserLicense).
CREATE PROCEDURE [dbo].[GetO365UserLicenseById]
(
	@LicenseId int
)
AS
SELECT
	L.[ID] AS [Id],
	L.[ItemID] AS [ItemId],
	L.[AccountID] AS [AccountId],
	L.[SkuId],
	L.[OfferId],
	O.[OfferUrl],
	L.[Name],
	ISNULL(L.[IsExternal], 0) AS [IsExternal],
	ISNULL(O.[IsAddon], 0) AS [IsAddon]
FROM [dbo].[O365UserLicenses] AS L
LEFT OUTER JOIN [dbo].[O365Offers] AS O ON O.[OfferId] = L.[OfferId]
WHERE L.[ID] = @LicenseId
ORDER BY L.[ID]
GO
-- @AccountID 0: every licence. Migration 2173 alters it (same parameter).
CREATE PROCEDURE [dbo].[GetO365UserLicenses]
(
	@AccountID int
)
AS
IF @AccountID = 0
BEGIN
	SELECT
		ID,
		OfferId,
		ItemID,
		AccountID,
		SkuId,
		Name,
		IsExternal
	FROM O365UserLicenses
END
ELSE
BEGIN
	SELECT
		ID,
		OfferId,
		ItemID,
		AccountID,
		SkuId,
		Name,
		IsExternal
	FROM O365UserLicenses
	WHERE AccountID = @AccountID
END
GO
CREATE PROCEDURE [dbo].[GetO365UserRoles]
(
	@AccountID int
)
AS
SELECT
	[ID],
	[ItemID],
	[AccountID],
	[O365UserRole]
FROM [dbo].[O365UserRoles]
WHERE [AccountID] = @AccountID
GO
-- The OCS server id of the account. Migration 3122 drops it.
CREATE PROCEDURE [dbo].[GetOCSUserInstanceID]
(
	@AccountID int
)
AS
SELECT TOP 1 InstanceID FROM OCSUsers WHERE AccountID = @AccountID
RETURN
GO
-- A page of an organization's accounts enabled for OCS (@StartRow, @Count), of that name and e-mail (LIKE patterns) when
-- given, sorted by DisplayName, PrimaryEmailAddress or AccountName (@SortDirection ASC or DESC). Migration 3122 drops it.
CREATE PROCEDURE [dbo].[GetOCSUsers]
(
	@ItemID int,
	@SortColumn nvarchar(40),
	@SortDirection nvarchar(20),
	@Name nvarchar(400) = N'',
	@Email nvarchar(400) = N'',
	@StartRow int,
	@Count int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @SortDesc bit = CASE WHEN UPPER(LTRIM(RTRIM(ISNULL(@SortDirection, N'')))) = N'DESC' THEN 1 ELSE 0 END

SELECT
	AccountID, ItemID, AccountName, DisplayName, PrimaryEmailAddress, SamAccountName, InstanceID
FROM
(
	SELECT
		ROW_NUMBER() OVER (ORDER BY
			CASE WHEN @SortDesc = 0 THEN CASE @SortColumn WHEN N'PrimaryEmailAddress' THEN EA.PrimaryEmailAddress
				WHEN N'AccountName' THEN EA.AccountName ELSE EA.DisplayName END END ASC,
			CASE WHEN @SortDesc = 1 THEN CASE @SortColumn WHEN N'PrimaryEmailAddress' THEN EA.PrimaryEmailAddress
				WHEN N'AccountName' THEN EA.AccountName ELSE EA.DisplayName END END DESC,
			EA.AccountID) AS RowNumber,
		EA.AccountID, EA.ItemID, EA.AccountName, EA.DisplayName, EA.PrimaryEmailAddress, EA.SamAccountName, O.InstanceID
	FROM OCSUsers AS O
	INNER JOIN ExchangeAccountsDecrypted AS EA ON O.AccountID = EA.AccountID
	WHERE EA.ItemID = @ItemID
		AND (ISNULL(@Name, N'') = N'' OR EA.DisplayName LIKE @Name)
		AND (ISNULL(@Email, N'') = N'' OR EA.PrimaryEmailAddress LIKE @Email)
) AS R
WHERE R.RowNumber > @StartRow AND (@Count <= 0 OR R.RowNumber <= @StartRow + @Count)
ORDER BY R.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
-- How many accounts of an organization are enabled for OCS, of that name and e-mail (LIKE patterns) when given.
-- Migration 3122 drops it.
CREATE PROCEDURE [dbo].[GetOCSUsersCount]
(
	@ItemID int,
	@Name nvarchar(400) = N'',
	@Email nvarchar(400) = N''
)
AS
EXEC OpenCYNEDEXKey

SELECT COUNT(O.OCSUserID)
FROM OCSUsers AS O
INNER JOIN ExchangeAccountsDecrypted AS EA ON O.AccountID = EA.AccountID
WHERE EA.ItemID = @ItemID
	AND (ISNULL(@Name, N'') = N'' OR EA.DisplayName LIKE @Name)
	AND (ISNULL(@Email, N'') = N'' OR EA.PrimaryEmailAddress LIKE @Email)

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetOrgUserRemoteUsers]
(
	@OrgUserId int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	RU.ID AS Id,
	RU.DeviceId,
	RU.DisplayName,
	RU.UserPrincipalName,
	RU.MappedAccountId,
	E.DisplayName AS MappedAccount,
	CAST(ISNULL(RU.IsImported, 0) AS int) AS IsImported,
	RU.Info
FROM RemoteAdUsersDecrypted AS RU
LEFT OUTER JOIN ExchangeAccountsDecrypted AS E ON E.AccountID = RU.MappedAccountId
WHERE RU.MappedAccountId = @OrgUserId
ORDER BY RU.DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetOrganizationEmailSignatures]
(
	@ItemID int
)
AS
SELECT
	[ID],
	[ItemID],
	[Name],
	[Html],
	[Text],
	[QrCodeFields],
	[QrCodeSize],
	[QrCodeColor],
	[QrCodeSecondaryColor],
	[QrCodeTransparent],
	[AccountId],
	[UsersEnabled]
FROM EmailSignatures
WHERE [ItemID] = @ItemID
ORDER BY [Name]
RETURN
GO
CREATE PROCEDURE [dbo].[GetOrganizationGroupsByDisplayName]
(
	@ItemID int,
	@DisplayName nvarchar(500)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.UserPrincipalName
FROM ExchangeAccountsDecrypted AS E
WHERE
	E.ItemID = @ItemID
	AND E.AccountType IN (3, 8, 9)
	AND E.DisplayName = @DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
-- The organization's domains registered in Microsoft 365 (MosDomainType > 0, as CalculateQuotaUsage counts them).
CREATE PROCEDURE [dbo].[GetOrganizationO365DomainsCount]
(
	@ItemID int
)
AS
SELECT COUNT(*)
FROM [dbo].[ExchangeOrganizationDomains]
WHERE [ItemID] = @ItemID AND [MosDomainType] > 0
GO
CREATE PROCEDURE [dbo].[GetOrganizationO365GroupsCount]
(
	@ItemID int
)
AS
SELECT COUNT([AccountID])
FROM [dbo].[ExchangeAccounts]
WHERE [ItemID] = @ItemID AND [IsO365Account] = 1 AND [AccountType] IN (8, 9)
GO
-- Migration 3016 alters it (same parameters).
CREATE PROCEDURE [dbo].[GetOrganizationO365UsersCount]
(
	@ItemID int,
	@TotalNumber int OUTPUT
)
AS
SELECT
	@TotalNumber = COUNT([AccountID])
FROM [dbo].[ExchangeAccounts]
WHERE [ItemID] = @ItemID AND [IsO365Account] = 1 AND [AccountType] NOT IN (8, 9, 11)
RETURN
GO
CREATE PROCEDURE [dbo].[GetOrganizationObjectsByDomain]
(
	@ItemID int,
	@DomainName nvarchar(100)
)
AS
EXEC OpenCYNEDEXKey

DECLARE @pattern nvarchar(110)
SET @pattern = N'%@' + @DomainName

SELECT
	E.AccountName AS ObjectName,
	E.AccountID AS ObjectID,
	E.AccountType AS ObjectType,
	E.DisplayName,
	E.ItemID AS OwnerID
FROM ExchangeAccountsDecrypted AS E
WHERE
	E.ItemID = @ItemID
	AND (E.PrimaryEmailAddress LIKE @pattern
		OR E.UserPrincipalName LIKE @pattern
		OR E.AccountID IN (SELECT EAEA.AccountID FROM ExchangeAccountEmailAddresses AS EAEA WHERE EAEA.EmailAddress LIKE @pattern))
ORDER BY E.DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetOrganizationRdsCollectionsCount]
(
	@ItemID INT
)
AS
SELECT COUNT(ID) FROM RDSCollections WHERE ItemID = @ItemID
GO
CREATE PROCEDURE [dbo].[GetOrganizationRdsServersCount]
(
	@ItemID INT
)
AS
SELECT COUNT(ID) FROM RDSServers WHERE ItemID = @ItemID
GO
-- The number of accounts of an organization that are users of its RDS collections.
CREATE PROCEDURE [dbo].[GetOrganizationRdsUsersCount]
(
	@ItemID INT
)
AS
SELECT COUNT(DISTINCT RCU.AccountID)
FROM RDSCollectionUsers AS RCU
INNER JOIN RDSCollections AS RC ON RC.ID = RCU.RDSCollectionId
WHERE RC.ItemID = @ItemID
GO
CREATE PROCEDURE [dbo].[GetOrganizationSettings]
(
	@ItemID int,
	@SettingsName nvarchar(100)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	ItemID,
	SettingsName,
	dbo.NewBigFieldDecrypt([Xml]) AS [Xml]
FROM ExchangeOrganizationSettings
WHERE ItemID = @ItemID AND SettingsName = @SettingsName

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetOrganizationStatistics]
(
	@ItemID int
)
AS
SELECT
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType IN (7, 1, 6, 5, 10) AND ItemID = @ItemID) AS CreatedUsers,
	(SELECT COUNT(*) FROM ExchangeOrganizationDomains WHERE ItemID = @ItemID) AS CreatedDomains,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE (AccountType = 8 OR AccountType = 9) AND ItemID = @ItemID) AS CreatedGroups,
	(SELECT COUNT(*) FROM ExchangeAccounts WHERE AccountType = 11 AND ItemID = @ItemID) AS DeletedUsers,
	(SELECT COUNT(*) FROM Device AS D WITH (NOLOCK) WHERE D.Deleted = 0 AND D.ItemID = @ItemID) AS CreatedDevices,
	(SELECT COUNT(RU.ID) FROM RemoteAdUsers AS RU
		INNER JOIN Device AS D WITH (NOLOCK) ON D.ID = RU.DeviceId AND D.ItemID = @ItemID
		WHERE ISNULL(RU.MappedAccountId, 0) > 0) AS CreatedAdSyncUsers,
	(SELECT COUNT(SBR.ID) FROM SenderBasedRoutingDomains AS SBR
		INNER JOIN ExchangeOrganizationDomains AS ED ON ED.DomainID = SBR.DomainId AND ED.ItemID = @ItemID) AS CreatedSbrDomains
RETURN
GO
-- A package (hosting space), when the actor may access it.
CREATE PROCEDURE [dbo].[GetPackage]
(
	@ActorId int,
	@PackageId int
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

SELECT
	P.PackageID,
	P.ParentPackageID,
	P.UserID,
	P.PackageName,
	dbo.NewFieldDecrypt(P.PackageComments) AS PackageComments,
	P.ServerID,
	P.StatusID,
	P.PlanID,
	P.PurchaseDate,
	P.OverrideQuotas,
	P.DefaultTopPackage
FROM Packages AS P
WHERE P.PackageID = @PackageId

EXEC CloseCYNEDEXKey
RETURN
GO
-- The add-ons of a package with their plan's name.
CREATE PROCEDURE [dbo].[GetPackageAddons]
(
	@ActorId int,
	@PackageId int
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

SELECT
	PA.PackageAddonID,
	PA.PackageID,
	PA.PlanID,
	PA.Quantity,
	PA.PurchaseDate,
	PA.StatusID,
	PA.Comments,
	PA.ModifiedByUserId,
	HP.PlanName,
	HP.PlanDescription,
	CAST(CASE WHEN EXISTS (SELECT * FROM EcSubscriptions AS ES WHERE ES.PackageAddonId = PA.PackageAddonID) THEN 1 ELSE 0 END AS bit) AS IsEcommerceManaged
FROM PackageAddons AS PA
INNER JOIN HostingPlans AS HP ON PA.PlanID = HP.PlanID
WHERE PA.PackageID = @PackageId
ORDER BY HP.PlanName
RETURN
GO
-- A package's traffic over a period (it and the packages below it) per resource group, in MB.
CREATE PROCEDURE [dbo].[GetPackageBandwidth]
(
	@ActorId int,
	@PackageId int,
	@StartDate datetime,
	@EndDate datetime
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

SELECT
	RG.GroupID,
	RG.GroupName,
	ROUND(CAST(SUM(ISNULL(PB.BytesSent, 0)) AS float) / 1048576, 0) AS MegaBytesSent,
	ROUND(CAST(SUM(ISNULL(PB.BytesReceived, 0)) AS float) / 1048576, 0) AS MegaBytesReceived,
	ROUND(CAST(SUM(ISNULL(PB.BytesSent, 0) + ISNULL(PB.BytesReceived, 0)) AS float) / 1048576, 0) AS MegaBytesTotal,
	SUM(ISNULL(PB.BytesSent, 0)) AS BytesSent,
	SUM(ISNULL(PB.BytesReceived, 0)) AS BytesReceived,
	SUM(ISNULL(PB.BytesSent, 0) + ISNULL(PB.BytesReceived, 0)) AS BytesTotal
FROM PackagesBandwidth AS PB
INNER JOIN PackagesTreeCache AS PT ON PB.PackageID = PT.PackageID
INNER JOIN ResourceGroups AS RG ON PB.GroupID = RG.GroupID
WHERE PT.ParentPackageID = @PackageId
	AND PB.LogDate >= @StartDate AND PB.LogDate <= @EndDate
GROUP BY RG.GroupID, RG.GroupName, RG.GroupOrder
ORDER BY RG.GroupOrder
RETURN
GO
-- When the package's traffic was last collected.
CREATE PROCEDURE [dbo].[GetPackageBandwidthUpdate]
(
	@PackageId int
)
AS
SELECT BandwidthUpdated FROM Packages WHERE PackageID = @PackageId
RETURN
GO
-- The count of the space's (with @Recursive, also its sub-spaces') matching addresses, then one page of them.
-- @LocationID is taken; the location column and its filter come with migration 2199, which alters this procedure.
CREATE PROCEDURE [dbo].[GetPackageIPAddresses]
(
	@PackageID int,
	@OrgID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@PoolID int = 0,
	@LocationID int = 0,
	@Recursive bit = 0
)
AS
BEGIN

DECLARE @condition nvarchar(700)
SET @condition = '
((@Recursive = 0 AND PA.PackageID = @PackageID)
OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, PA.PackageID) = 1))
AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
AND (@OrgID = 0 OR @OrgID <> 0 AND PA.OrgID = @OrgID)
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + '
			AND (IP.ExternalIP LIKE @FilterValue
			OR IP.InternalIP LIKE @FilterValue
			OR IP.DefaultGateway LIKE @FilterValue
			OR SI.ItemName LIKE @FilterValue
			OR U.Username LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'IP.ExternalIP ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @SortExpression IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @sql nvarchar(3500)

SET @sql = '
SELECT COUNT(PA.PackageAddressID)
FROM dbo.PackageIPAddresses PA
INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
WHERE ' + @condition + '

DECLARE @Addresses AS TABLE
(
	PackageAddressID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		PA.PackageAddressID
	FROM dbo.PackageIPAddresses PA
	INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
	INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
	INNER JOIN dbo.Users U ON U.UserID = P.UserID
	LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
	WHERE ' + @condition + '
)

INSERT INTO @Addresses
SELECT PackageAddressID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	PA.PackageAddressID,
	PA.AddressID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	IP.Comments,
	PA.ItemID,
	SI.ItemName,
	PA.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	PA.IsPrimary
FROM @Addresses AS TA
INNER JOIN dbo.PackageIPAddresses AS PA ON TA.PackageAddressID = PA.PackageAddressID
INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
INNER JOIN dbo.Packages P ON PA.PackageID = P.PackageID
INNER JOIN dbo.Users U ON U.UserID = P.UserID
LEFT JOIN ServiceItems SI ON PA.ItemID = SI.ItemID
'

EXEC sp_executesql @sql, N'@PackageID int, @OrgID int, @StartRow int, @MaximumRows int, @Recursive bit, @PoolID int, @FilterValue nvarchar(50)',
	@PackageID, @OrgID, @StartRow, @MaximumRows, @Recursive, @PoolID, @FilterValue

END
GO
-- @LocationID is taken; the location filter comes with migration 2199, which alters this procedure.
CREATE PROCEDURE [dbo].[GetPackageIPAddressesCount]
(
	@PackageID int,
	@OrgID int,
	@PoolID int = 0,
	@LocationID int = 0
)
AS
BEGIN

SELECT
	COUNT(PA.PackageAddressID)
FROM
	dbo.PackageIPAddresses PA
INNER JOIN
	dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
WHERE
	PA.PackageID = @PackageID
	AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
	AND (@OrgID = 0 OR @OrgID <> 0 AND PA.OrgID = @OrgID)

END
GO
-- The id of the package of that name.
CREATE PROCEDURE [dbo].[GetPackageIdByName]
(
	@Name nvarchar(300)
)
AS
SELECT TOP 1 PackageID FROM Packages WHERE PackageName = @Name ORDER BY PackageID
RETURN
GO
-- The packages below a package: directly, or at every level when @Recursive = 1.
CREATE PROCEDURE [dbo].[GetPackagePackages]
(
	@ActorId int,
	@PackageId int,
	@Recursive bit
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

EXEC OpenCYNEDEXKey

SELECT
	P.PackageID,
	P.ParentPackageID,
	P.UserID,
	P.PackageName,
	dbo.NewFieldDecrypt(P.PackageComments) AS PackageComments,
	P.ServerID,
	S.ServerName,
	P.StatusID,
	P.PlanID,
	HP.PlanName,
	P.PurchaseDate,
	P.OverrideQuotas,
	P.DefaultTopPackage,
	U.Username,
	U.FullName,
	U.RoleID
FROM Packages AS P
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Servers AS S ON P.ServerID = S.ServerID
LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
WHERE P.PackageID <> @PackageId
	AND ((@Recursive = 0 AND P.ParentPackageID = @PackageId)
		OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageId, P.PackageID) = 1))
ORDER BY P.PackageName

EXEC CloseCYNEDEXKey
RETURN
GO
-- The private addresses of the space's items.
CREATE PROCEDURE [dbo].[GetPackagePrivateIPAddresses]
(
	@PackageId int
)
AS
SELECT
	PIP.PrivateAddressID,
	PIP.IPAddress,
	PIP.ItemID,
	SI.ItemName,
	PIP.IsPrimary
FROM PrivateIPAddresses AS PIP
INNER JOIN ServiceItems AS SI ON PIP.ItemID = SI.ItemID
WHERE SI.PackageID = @PackageId
ORDER BY SI.ItemName, PIP.IsPrimary DESC, PIP.IPAddress

RETURN
GO
-- The count of the space's matching private addresses, then one page of them. The filter and sort columns are taken
-- as column names (optionally table-qualified) and quoted; the filter value is a parameter.
CREATE PROCEDURE [dbo].[GetPackagePrivateIPAddressesPaged]
(
	@PackageId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN

DECLARE @condition nvarchar(700)
SET @condition = 'SI.PackageID = @PackageId'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + ' AND (PA.IPAddress LIKE @FilterValue OR SI.ItemName LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'PA.IPAddress ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @SortExpression IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @sql nvarchar(3500)

SET @sql = '
SELECT COUNT(PA.PrivateAddressID)
FROM dbo.PrivateIPAddresses AS PA
INNER JOIN dbo.ServiceItems AS SI ON PA.ItemID = SI.ItemID
WHERE ' + @condition + '

DECLARE @Addresses AS TABLE
(
	PrivateAddressID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		PA.PrivateAddressID
	FROM dbo.PrivateIPAddresses AS PA
	INNER JOIN dbo.ServiceItems AS SI ON PA.ItemID = SI.ItemID
	WHERE ' + @condition + '
)

INSERT INTO @Addresses
SELECT PrivateAddressID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	PA.PrivateAddressID,
	PA.IPAddress,
	PA.ItemID,
	SI.ItemName,
	PA.IsPrimary
FROM @Addresses AS TA
INNER JOIN dbo.PrivateIPAddresses AS PA ON TA.PrivateAddressID = PA.PrivateAddressID
INNER JOIN dbo.ServiceItems AS SI ON PA.ItemID = SI.ItemID
'

EXEC sp_executesql @sql, N'@PackageId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
	@PackageId, @StartRow, @MaximumRows, @FilterValue

END
GO
-- One quota of a package by name: its allocated value, its usage and whether it is used up.
CREATE PROCEDURE [dbo].[GetPackageQuota]
(
	@ActorId int,
	@PackageId int,
	@QuotaName nvarchar(120)
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @QuotaID int, @QuotaTypeID int
SELECT @QuotaID = QuotaID, @QuotaTypeID = QuotaTypeID FROM Quotas WHERE QuotaName = @QuotaName

DECLARE @Allocated int = dbo.GetPackageAllocatedQuota(@PackageId, @QuotaID)
DECLARE @Used int = ISNULL(dbo.CalculateQuotaUsage(@PackageId, @QuotaID), 0)

SELECT
	Q.QuotaID,
	Q.GroupID,
	Q.QuotaName,
	Q.QuotaDescription,
	Q.QuotaTypeID,
	@Allocated AS QuotaAllocatedValue,
	@Used AS QuotaUsedValue,
	CAST(CASE
		WHEN Q.QuotaTypeID = 1 THEN CASE WHEN @Allocated = 0 THEN 1 ELSE 0 END
		WHEN @Allocated = -1 THEN 0
		WHEN @Used >= @Allocated THEN 1
		ELSE 0 END AS bit) AS QuotaExhausted
FROM Quotas AS Q
WHERE Q.QuotaID = @QuotaID
RETURN
GO
-- How much of a quota the package and the packages below it use.
CREATE PROCEDURE [dbo].[GetPackageQuotaUsage]
(
	@PackageId int,
	@QuotaId int
)
AS
SELECT ISNULL(dbo.CalculateQuotaUsage(@PackageId, @QuotaId), 0)
RETURN
GO
-- The resource groups and quotas of a package with their allocated values, the parent's and the usage. Migration 2053
-- alters it.
CREATE PROCEDURE [dbo].[GetPackageQuotas]
(
	@ActorID int,
	@PackageID int
)
AS


IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @PlanID int, @ParentPackageID int
SELECT @PlanID = PlanID, @ParentPackageID = ParentPackageID FROM Packages
WHERE PackageID = @PackageID


SELECT
	RG.GroupID,
	RG.GroupName,
	ISNULL(HPR.CalculateDiskSpace, 0) AS CalculateDiskSpace,
	ISNULL(HPR.CalculateBandwidth, 0) AS CalculateBandwidth,
	
	CASE
		WHEN RG.GroupName = 'Service Levels' THEN dbo.GetPackageServiceLevelResource(@ParentPackageID, RG.GroupID, 0)
		ELSE dbo.GetPackageAllocatedResource(@ParentPackageID, RG.GroupID, 0)
	END AS ParentEnabled
FROM ResourceGroups AS RG
LEFT OUTER JOIN HostingPlanResources AS HPR ON RG.GroupID = HPR.GroupID AND HPR.PlanID = @PlanID

WHERE (dbo.GetPackageAllocatedResource(@PackageID, RG.GroupID, 0) = 1 AND RG.GroupName <> 'Service Levels') OR
	  (dbo.GetPackageServiceLevelResource(@PackageID, RG.GroupID, 0) = 1 AND RG.GroupName = 'Service Levels')
ORDER BY RG.GroupOrder

EXEC MakeCacheAllocatedQuotas @PackageId = @PackageID
EXEC MakeCacheAllocatedQuotas @PackageId = @ParentPackageID

SELECT
	CASE WHEN Q.QuotaID < 60000 or Q.QuotaID > 69999 THEN str(Q.QuotaOrder) ELSE Q.QuotaDescription END,
	Q.QuotaID,
	Q.GroupID,
	RG.GroupName,
	Q.QuotaName,
	Q.QuotaDescription,
	Q.QuotaTypeID,
	QuotaValue = dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID),
	ParentQuotaValue = dbo.GetPackageAllocatedQuota(@ParentPackageID, Q.QuotaID),
	
	
	ISNULL(dbo.CalculateQuotaUsage(@PackageID, Q.QuotaID), 0) AS QuotaUsedValue
FROM Quotas AS Q
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID


WHERE (Q.HideQuota IS NULL OR Q.HideQuota = 0)
	AND	(
		Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID = 2 and (dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID) <> 0)
		OR
		Q.QuotaID between 60000 and 69999 and Q.QuotaTypeID <> 2
		OR
		NOT Q.QuotaID between 60000 and 69999
	)
ORDER BY 1

RETURN
GO
-- A package's resource groups and quotas as its own values (when it overrides its plan) or its plan's, with the parent's
-- allocated values, for the package's quota editor.
CREATE PROCEDURE [dbo].[GetPackageQuotasForEdit]
(
	@ActorId int,
	@PackageId int
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @PlanID int, @ParentPackageID int, @ServerID int, @OverrideQuotas bit
SELECT @PlanID = PlanID, @ParentPackageID = ParentPackageID, @ServerID = ServerID, @OverrideQuotas = OverrideQuotas
FROM Packages WHERE PackageID = @PackageId

SELECT
	RG.GroupID,
	RG.GroupName,
	CAST(CASE
		WHEN @OverrideQuotas = 1 AND PR.GroupID IS NOT NULL THEN 1
		WHEN ISNULL(@OverrideQuotas, 0) = 0 AND HPR.GroupID IS NOT NULL THEN 1
		ELSE 0 END AS bit) AS Enabled,
	dbo.GetPackageAllocatedResource(@ParentPackageID, RG.GroupID, @ServerID) AS ParentEnabled,
	CASE WHEN @OverrideQuotas = 1 THEN ISNULL(PR.CalculateDiskSpace, 1) ELSE ISNULL(HPR.CalculateDiskSpace, 1) END AS CalculateDiskSpace,
	CASE WHEN @OverrideQuotas = 1 THEN ISNULL(PR.CalculateBandwidth, 1) ELSE ISNULL(HPR.CalculateBandwidth, 1) END AS CalculateBandwidth
FROM ResourceGroups AS RG
LEFT OUTER JOIN PackageResources AS PR ON RG.GroupID = PR.GroupID AND PR.PackageID = @PackageId
LEFT OUTER JOIN HostingPlanResources AS HPR ON RG.GroupID = HPR.GroupID AND HPR.PlanID = @PlanID
WHERE RG.ShowGroup = 1
ORDER BY RG.GroupOrder

SELECT
	Q.QuotaID,
	Q.GroupID,
	Q.QuotaName,
	Q.QuotaDescription,
	Q.QuotaTypeID,
	CASE WHEN @OverrideQuotas = 1 THEN ISNULL(PQ.QuotaValue, 0) ELSE ISNULL(HPQ.QuotaValue, 0) END AS QuotaValue,
	dbo.GetPackageAllocatedQuota(@ParentPackageID, Q.QuotaID) AS ParentQuotaValue,
	Q.Editor
FROM Quotas AS Q
LEFT OUTER JOIN PackageQuotas AS PQ ON Q.QuotaID = PQ.QuotaID AND PQ.PackageID = @PackageId
LEFT OUTER JOIN HostingPlanQuotas AS HPQ ON Q.QuotaID = HPQ.QuotaID AND HPQ.PlanID = @PlanID
WHERE Q.HideQuota IS NULL OR Q.HideQuota = 0
ORDER BY Q.QuotaOrder
RETURN
GO
-- The ids of the space's services.
CREATE PROCEDURE [dbo].[GetPackageServices]
(
	@PackageId int
)
AS
SELECT PS.ServiceID
FROM PackageServices AS PS
WHERE PS.PackageID = @PackageId
ORDER BY PS.ServiceID

RETURN
GO
-- The settings group of the package, or of the nearest package above it that has it.
CREATE PROCEDURE [dbo].[GetPackageSettings]
(
	@ActorId int,
	@PackageId int,
	@SettingsName nvarchar(50)
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @ParentPackageID int, @TmpPackageID int
SET @TmpPackageID = @PackageId

WHILE 10 = 10
BEGIN
	IF EXISTS (SELECT PropertyName FROM PackageSettings WHERE SettingsName = @SettingsName AND PackageID = @TmpPackageID)
	BEGIN
		SELECT
			PackageID,
			PropertyName,
			PropertyValue
		FROM PackageSettings
		WHERE PackageID = @TmpPackageID AND SettingsName = @SettingsName

		BREAK
	END

	SET @ParentPackageID = NULL

	SELECT @ParentPackageID = ParentPackageID FROM Packages
	WHERE PackageID = @TmpPackageID

	IF @ParentPackageID IS NULL OR @ParentPackageID = @TmpPackageID -- the last parent
	BEGIN
		SELECT PackageID, PropertyName, PropertyValue FROM PackageSettings WHERE 1 = 0
		BREAK
	END

	SET @TmpPackageID = @ParentPackageID
END

RETURN
GO
-- The space's addresses of the pool (0: every pool) that no item holds yet.
CREATE PROCEDURE [dbo].[GetPackageUnassignedIPAddresses]
(
	@ActorId int,
	@PackageId int,
	@OrgId int = 0,
	@PoolId int = 0
)
AS
BEGIN

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	PA.PackageAddressID,
	PA.AddressID,
	IP.ExternalIP,
	IP.InternalIP,
	IP.SubnetMask,
	IP.DefaultGateway,
	IP.Comments,
	PA.ItemID,
	PA.PackageID,
	PA.IsPrimary
FROM PackageIPAddresses AS PA
INNER JOIN IPAddresses AS IP ON PA.AddressID = IP.AddressID
WHERE
	PA.ItemID IS NULL
	AND PA.PackageID = @PackageId
	AND (@PoolId = 0 OR @PoolId <> 0 AND IP.PoolID = @PoolId)
	AND (@OrgId = 0 OR @OrgId <> 0 AND PA.OrgID = @OrgId)
ORDER BY IP.DefaultGateway, IP.ExternalIP

END
GO
-- The packages of the account and of every account below it, with their plan, server and owner.
CREATE PROCEDURE [dbo].[GetPackages]
(
	@ActorId int,
	@UserId int
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

EXEC OpenCYNEDEXKey

SELECT
	P.PackageID,
	P.ParentPackageID,
	P.UserID,
	P.PackageName,
	dbo.NewFieldDecrypt(P.PackageComments) AS PackageComments,
	P.ServerID,
	S.ServerName,
	P.StatusID,
	P.PlanID,
	HP.PlanName,
	P.PurchaseDate,
	P.OverrideQuotas,
	P.DefaultTopPackage,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email
FROM Packages AS P
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Servers AS S ON P.ServerID = S.ServerID
LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
WHERE dbo.CheckUserParent(@UserId, P.UserID) = 1
ORDER BY P.PackageName

EXEC CloseCYNEDEXKey
RETURN
GO
-- A page of the packages of the account (its own, or the ones directly below @PackageId when it is given) with their
-- traffic over a period in MB against their bandwidth quota (51), sorted by PackageName, Username, Bandwidth,
-- UsagePercentage or QuotaValue; the count first.
CREATE PROCEDURE [dbo].[GetPackagesBandwidthPaged]
(
	@ActorId int,
	@UserId int,
	@PackageId int,
	@StartDate datetime,
	@EndDate datetime,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

EXEC OpenCYNEDEXKey

DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, N'')))
DECLARE @SortDesc bit = CASE WHEN @SortName LIKE N'% DESC' THEN 1 ELSE 0 END
SET @SortName = LTRIM(RTRIM(REPLACE(REPLACE(@SortName, N' DESC', N''), N' ASC', N'')))
IF CHARINDEX(N'.', @SortName) > 0 SET @SortName = SUBSTRING(@SortName, CHARINDEX(N'.', @SortName) + 1, 50)

DECLARE @Report TABLE
(
	PackageID int,
	QuotaValue int,
	Bandwidth int,
	UsagePercentage int,
	PackagesNumber int
)

INSERT INTO @Report (PackageID, QuotaValue, Bandwidth, PackagesNumber)
SELECT
	P.PackageID,
	dbo.GetPackageAllocatedQuota(P.PackageID, 51),
	CAST(ROUND(ISNULL((SELECT SUM(CAST(PB.BytesSent AS float) + PB.BytesReceived) FROM PackagesBandwidth AS PB
		INNER JOIN PackagesTreeCache AS PT ON PB.PackageID = PT.PackageID
		WHERE PT.ParentPackageID = P.PackageID AND PB.LogDate >= @StartDate AND PB.LogDate <= @EndDate), 0) / 1048576, 0) AS int),
	(SELECT COUNT(NP.PackageID) FROM Packages AS NP WHERE NP.ParentPackageID = P.PackageID)
FROM Packages AS P
WHERE (@PackageId <= 0 AND P.UserID = @UserId)
	OR (@PackageId > 0 AND P.ParentPackageID = @PackageId)

UPDATE @Report SET UsagePercentage = CASE WHEN QuotaValue > 0 THEN Bandwidth * 100 / QuotaValue ELSE 0 END

DECLARE @Rows TABLE (RowNumber int, PackageID int)
INSERT INTO @Rows (RowNumber, PackageID)
SELECT
	ROW_NUMBER() OVER (ORDER BY
		CASE WHEN @SortDesc = 0 THEN CASE @SortName WHEN N'PackageName' THEN P.PackageName WHEN N'Username' THEN U.Username END END ASC,
		CASE WHEN @SortDesc = 1 THEN CASE @SortName WHEN N'PackageName' THEN P.PackageName WHEN N'Username' THEN U.Username END END DESC,
		CASE WHEN @SortDesc = 0 THEN CASE @SortName WHEN N'Bandwidth' THEN R.Bandwidth WHEN N'UsagePercentage' THEN R.UsagePercentage WHEN N'QuotaValue' THEN R.QuotaValue END END ASC,
		CASE WHEN @SortDesc = 1 THEN CASE @SortName WHEN N'Bandwidth' THEN R.Bandwidth WHEN N'UsagePercentage' THEN R.UsagePercentage WHEN N'QuotaValue' THEN R.QuotaValue END END DESC,
		P.PackageName, P.PackageID),
	R.PackageID
FROM @Report AS R
INNER JOIN Packages AS P ON R.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID

SELECT COUNT(PackageID) FROM @Rows

SELECT
	P.PackageID,
	P.PackageName,
	P.StatusID,
	P.UserID,
	U.Username,
	R.QuotaValue,
	R.Bandwidth,
	R.UsagePercentage,
	R.PackagesNumber,
	dbo.GetItemComments(P.UserID, 'USER', @ActorId) AS UserComments
FROM @Rows AS TR
INNER JOIN @Report AS R ON TR.PackageID = R.PackageID
INNER JOIN Packages AS P ON R.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE TR.RowNumber > @StartRow AND (@MaximumRows <= 0 OR TR.RowNumber <= @StartRow + @MaximumRows)
ORDER BY TR.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
-- A page of the packages of the accounts below the account (at every level), filtered by a fixed set of columns
-- (PackageName, Username, FullName, Email, CompanyName, PlanName, ServerName) and sorted by one of them (or PurchaseDate,
-- StatusID); the count first.
CREATE PROCEDURE [dbo].[GetPackagesPaged]
(
	@ActorId int,
	@UserId int,
	@FilterColumn nvarchar(50) = N'',
	@FilterValue nvarchar(50) = N'',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

EXEC OpenCYNEDEXKey

DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, N'')))
DECLARE @SortDesc bit = CASE WHEN @SortName LIKE N'% DESC' THEN 1 ELSE 0 END
SET @SortName = LTRIM(RTRIM(REPLACE(REPLACE(@SortName, N' DESC', N''), N' ASC', N'')))
IF CHARINDEX(N'.', @SortName) > 0 SET @SortName = SUBSTRING(@SortName, CHARINDEX(N'.', @SortName) + 1, 50)

DECLARE @Packages TABLE (RowNumber int, PackageID int)

INSERT INTO @Packages (RowNumber, PackageID)
SELECT
	ROW_NUMBER() OVER (ORDER BY
		CASE WHEN @SortDesc = 0 THEN CASE @SortName
			WHEN N'PackageName' THEN P.PackageName WHEN N'Username' THEN U.Username WHEN N'FullName' THEN U.FullName
			WHEN N'Email' THEN U.Email WHEN N'CompanyName' THEN U.CompanyName WHEN N'PlanName' THEN HP.PlanName
			WHEN N'ServerName' THEN S.ServerName END END ASC,
		CASE WHEN @SortDesc = 1 THEN CASE @SortName
			WHEN N'PackageName' THEN P.PackageName WHEN N'Username' THEN U.Username WHEN N'FullName' THEN U.FullName
			WHEN N'Email' THEN U.Email WHEN N'CompanyName' THEN U.CompanyName WHEN N'PlanName' THEN HP.PlanName
			WHEN N'ServerName' THEN S.ServerName END END DESC,
		CASE WHEN @SortDesc = 0 AND @SortName = N'PurchaseDate' THEN P.PurchaseDate END ASC,
		CASE WHEN @SortDesc = 1 AND @SortName = N'PurchaseDate' THEN P.PurchaseDate END DESC,
		CASE WHEN @SortDesc = 0 AND @SortName = N'StatusID' THEN P.StatusID END ASC,
		CASE WHEN @SortDesc = 1 AND @SortName = N'StatusID' THEN P.StatusID END DESC,
		P.PackageName, P.PackageID),
	P.PackageID
FROM Packages AS P
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Servers AS S ON P.ServerID = S.ServerID
LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
WHERE P.UserID <> @UserId AND dbo.CheckUserParent(@UserId, P.UserID) = 1
	AND (@FilterValue IS NULL OR @FilterValue = N''
		OR (@FilterColumn = N'PackageName' AND P.PackageName LIKE @FilterValue)
		OR (@FilterColumn = N'Username' AND U.Username LIKE @FilterValue)
		OR (@FilterColumn = N'FullName' AND U.FullName LIKE @FilterValue)
		OR (@FilterColumn = N'Email' AND U.Email LIKE @FilterValue)
		OR (@FilterColumn = N'CompanyName' AND U.CompanyName LIKE @FilterValue)
		OR (@FilterColumn = N'PlanName' AND HP.PlanName LIKE @FilterValue)
		OR (@FilterColumn = N'ServerName' AND S.ServerName LIKE @FilterValue)
		OR (ISNULL(@FilterColumn, N'') = N'' AND (P.PackageName LIKE @FilterValue OR U.Username LIKE @FilterValue
			OR U.FullName LIKE @FilterValue OR U.Email LIKE @FilterValue OR U.CompanyName LIKE @FilterValue)))

SELECT COUNT(PackageID) FROM @Packages

SELECT
	P.PackageID,
	P.ParentPackageID,
	P.PackageName,
	P.StatusID,
	P.PlanID,
	HP.PlanName,
	P.ServerID,
	S.ServerName,
	P.PurchaseDate,
	P.DefaultTopPackage,
	P.UserID,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email,
	U.CompanyName,
	dbo.GetItemComments(P.PackageID, 'PACKAGE', @ActorId) AS Comments,
	dbo.GetItemComments(P.UserID, 'USER', @ActorId) AS UserComments
FROM @Packages AS TP
INNER JOIN Packages AS P ON TP.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Servers AS S ON P.ServerID = S.ServerID
LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
WHERE TP.RowNumber > @StartRow AND (@MaximumRows <= 0 OR TP.RowNumber <= @StartRow + @MaximumRows)
ORDER BY TP.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
-- The vault version of a documentation password, decrypted.
CREATE PROCEDURE [dbo].[GetPasswordVersion]
(
	@Id int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT ISNULL(dbo.CYNEDEXDecryptString([Version]), [Version]) AS [Version]
	FROM [dbo].[Passwords]
	WHERE [ID] = @Id

	EXEC CloseCYNEDEXKey
END
GO
-- The earlier versions of a documentation password (PasswordsHistory, written by UpdatePassword), newest first, as
-- PasswordHistory maps them.
CREATE PROCEDURE [dbo].[GetPasswordsHistory]
(
	@Id int
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT
		ISNULL(dbo.CYNEDEXDecryptString(H.[Version]), H.[Version]) AS [Version],
		CAST(1 AS bit) AS [Enabled],
		H.[HistoryCreatedDate] AS [Created],
		H.[UpdatedDate] AS [Updated]
	FROM [dbo].[PasswordsHistory] AS H
	WHERE H.[PasswordId] = @Id
	ORDER BY H.[HistoryCreatedDate] DESC

	EXEC CloseCYNEDEXKey
END
GO
-- The locations of the organizations of a peer's owner (and its sub-users) that the peer may see: all of them, or
-- the ones of PeerUserLocations when the peer's PeerAllLocations is 0.
CREATE PROCEDURE [dbo].[GetPeerAvailableOrganizationLocations]
(
	@PeerUserId INT
)
AS
DECLARE @OwnerID INT, @AllLocations BIT
SELECT @OwnerID = CASE WHEN IsPeer = 1 THEN OwnerID ELSE UserID END,
	@AllLocations = CASE WHEN IsPeer = 1 THEN ISNULL(PeerAllLocations, 1) ELSE 1 END
FROM Users WHERE UserID = @PeerUserId

SELECT
	OL.ID AS Id,
	OL.ItemID AS ItemId,
	SI.ItemName,
	OL.LocationName,
	OL.LocationId,
	OL.ManagerAccountId,
	OL.UpdateAddressOfAllAssociatedLocationUsers
FROM OrganizationLocations AS OL
INNER JOIN ServiceItems AS SI ON SI.ItemID = OL.ItemID
INNER JOIN Packages AS P ON P.PackageID = SI.PackageID
WHERE @OwnerID IS NOT NULL
	AND dbo.CheckUserParent(@OwnerID, P.UserID) = 1
	AND (@AllLocations = 1 OR OL.ID IN (SELECT LocationId FROM PeerUserLocations WHERE UserId = @PeerUserId))
ORDER BY SI.ItemName, OL.LocationName
GO
-- The peer's latest invitation with the peer's name and address and its owner (the customer) name.
CREATE PROCEDURE [dbo].[GetPeerInvitationByUserId]
(
	@UserId int
)
AS
EXEC OpenCYNEDEXKey

SELECT TOP 1
	PI.ID AS Id,
	PI.UserId,
	U.Username AS UserName,
	PI.InviteCode,
	PI.CreatedCode,
	PI.ExpiredCode,
	U.Email,
	U.PrimaryPhone,
	CASE WHEN ISNULL(U.OwnerFullName, N'') = N'' THEN U.OwnerUsername ELSE U.OwnerFullName END AS CustomerName
FROM PeerInvitations AS PI
INNER JOIN UsersDecrypted AS U ON U.UserID = PI.UserId
WHERE PI.UserId = @UserId
ORDER BY PI.CreatedCode DESC

EXEC CloseCYNEDEXKey
RETURN
GO
-- A peer role.
CREATE PROCEDURE [dbo].[GetPeerRole]
(
	@Id int
)
AS
SELECT ID AS Id, OwnerUserId, Name, Inheritable, SystemRole
FROM PeerRoles
WHERE ID = @Id
RETURN
GO
-- A peer role's access to a portal page or one of its controls (RoleAccessType: 0 denied, 1 view, 2 edit, 22 add, 50
-- delete) in @AccessType; a page the role does not list gives 0. Called by the code (not from another procedure) it is also the result's single value.
CREATE PROCEDURE [dbo].[GetPeerRoleAccess]
(
	@PeerRoleId int,
	@Page nvarchar(255),
	@Control nvarchar(255) = N'',
	@AccessType int = NULL OUTPUT
)
AS
BEGIN
	SET NOCOUNT ON

	SET @AccessType = 0

	SELECT TOP 1 @AccessType = AccessType
	FROM PeerRoleModules
	WHERE PeerRoleId = @PeerRoleId AND Page = @Page AND Control = ISNULL(@Control, N'')
	ORDER BY AccessType DESC

	IF @@NESTLEVEL = 1
		SELECT @AccessType
END
GO
-- The pages and controls of a peer role with its access to each.
CREATE PROCEDURE [dbo].[GetPeerRoleModules]
(
	@PeerRoleId int
)
AS
SELECT Id, PeerRoleId, Page, Control, AccessType
FROM PeerRoleModules
WHERE PeerRoleId = @PeerRoleId
ORDER BY Page, Control
RETURN
GO
-- How many peers have the peer role (the role cannot be deleted while any has it).
CREATE PROCEDURE [dbo].[GetPeerRoleUsers]
(
	@UserId int,
	@PeerRoleId int
)
AS
SELECT COUNT(UserID) FROM Users
WHERE PeerRoleId = @PeerRoleId AND IsPeer = 1
RETURN
GO
-- The certificate requests of a web site (@Id, a site of the space @PackageId or, with @Recursive, of its sub-spaces)
-- not installed yet, as SSLCertificate maps them (the checks of migration 4970's GetPendingSSLForWebsite).
CREATE PROCEDURE [dbo].[GetPendingCertificates]
(
	@ActorId int,
	@PackageId int,
	@Id int,
	@Recursive bit = 0
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

SELECT
	C.[ID], C.[UserID], C.[SiteID], C.[FriendlyName], C.[Hostname], C.[DistinguishedName],
	[CSR] = dbo.NewFieldDecrypt(C.[CSR]), C.[CSRLength], [Certificate] = dbo.NewFieldDecrypt(C.[Certificate]),
	[Hash] = dbo.NewFieldDecrypt(C.[Hash]), C.[Installed], C.[IsRenewal], C.[ValidFrom], C.[ExpiryDate],
	[SerialNumber] = dbo.NewFieldDecrypt(C.[SerialNumber]), C.[PreviousId], C.[IsLetsEncryptCertificate],
	[SAN] = dbo.NewFieldDecrypt(C.[SAN])
FROM [dbo].[SSLCertificates] AS C
INNER JOIN [dbo].[ServiceItems] AS SI ON SI.[ItemID] = C.[SiteID]
INNER JOIN dbo.PackagesTree(@PackageId, @Recursive) AS PT ON PT.[PackageID] = SI.[PackageID]
WHERE C.[SiteID] = @Id AND C.[Installed] = 0

EXEC CloseCYNEDEXKey
RETURN
GO
-- The user profile disk of a collection.
CREATE PROCEDURE [dbo].[GetProfileDiskByCollectionId]
(
	@CollectionId INT
)
AS
SELECT TOP 1 Id, RdsCollectionId, StorageFolderId, StorageSpaceId, DiskPath, MaxUserProfileDiskSizeGB, IncludeFilePath, IncludeFolderPath,
	ExcludeFilePath, ExcludeFolderPath
FROM RDSCollectionProfileDisks
WHERE RdsCollectionId = @CollectionId
GO
CREATE PROCEDURE [dbo].[GetProvider]
(
	@ProviderID int
)
AS
SELECT
	ProviderID,
	GroupID,
	ProviderName,
	EditorControl,
	DisplayName,
	ProviderType
FROM Providers
WHERE
	ProviderID = @ProviderID

RETURN
GO
CREATE PROCEDURE [dbo].[GetProviderByServiceID]
(
	@ServiceID int
)
AS
SELECT
	P.ProviderID,
	P.GroupID,
	P.DisplayName,
	P.EditorControl,
	P.ProviderType,
	P.ProviderName
FROM Services AS S
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
WHERE
	S.ServiceID = @ServiceID

RETURN
GO
-- The service quota (ServiceQuota = 1) of the provider's resource group.
CREATE PROCEDURE [dbo].[GetProviderServiceQuota]
(
	@ProviderId int
)
AS
SELECT TOP 1
	Q.QuotaID,
	Q.GroupID,
	Q.QuotaName,
	Q.QuotaDescription,
	Q.QuotaTypeID,
	Q.ServiceQuota,
	RG.GroupName
FROM Providers AS P
INNER JOIN Quotas AS Q ON P.GroupID = Q.GroupID
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID
WHERE
	P.ProviderID = @ProviderId
	AND Q.ServiceQuota = 1
ORDER BY Q.QuotaOrder

RETURN
GO
-- Every provider with its group, in group order.
CREATE PROCEDURE [dbo].[GetProviders]
AS
SELECT
	PROV.ProviderID,
	PROV.GroupID,
	PROV.ProviderName,
	PROV.EditorControl,
	PROV.DisplayName,
	PROV.ProviderType,
	RG.GroupName,
	PROV.DisableAutoDiscovery
FROM Providers AS PROV
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
ORDER BY RG.GroupOrder, PROV.DisplayName

RETURN
GO
-- Every quota of the resource groups shown, in the groups' and the quotas' order. Migration 4074 alters it.
CREATE PROCEDURE [dbo].[GetQuotas]
AS
SELECT
	Q.GroupID,
	Q.QuotaID,
	Q.QuotaName,
	RG.GroupName,
	Q.QuotaDescription,
	Q.QuotaTypeID
FROM Quotas AS Q
INNER JOIN ResourceGroups AS RG ON Q.GroupID = RG.GroupID
WHERE RG.ShowGroup = 1
ORDER BY RG.GroupOrder, Q.QuotaOrder
RETURN
GO
-- The RDP settings collections may set.
CREATE PROCEDURE [dbo].[GetRDPSettings]
AS
SELECT Id AS ID, Code, Type, Name, DefaultValue, Description, HideSetting
FROM RDPSettings
ORDER BY Name
RETURN
GO
-- A collection with its organization's name and package.
CREATE PROCEDURE [dbo].[GetRDSCollectionById]
(
	@Id int
)
AS
SELECT TOP 1
	C.ID AS Id,
	C.ItemID AS ItemId,
	C.Name,
	C.Description,
	C.DisplayName,
	SI.ItemName,
	SI.PackageID
FROM RDSCollections AS C
LEFT OUTER JOIN ServiceItems AS SI ON C.ItemID = SI.ItemID
WHERE C.ID = @Id
RETURN
GO
-- The collection of that name.
CREATE PROCEDURE [dbo].[GetRDSCollectionByName]
(
	@Name nvarchar(255)
)
AS
SELECT TOP 1
	ID AS Id,
	Name,
	ItemID AS ItemId,
	Description,
	DisplayName
FROM RDSCollections
WHERE Name = @Name OR DisplayName = @Name
ORDER BY CASE WHEN Name = @Name THEN 0 ELSE 1 END, ID
RETURN
GO
-- The Chocolatey packages of the servers of an RDS collection for one kind of operation (Install: missing on one of its servers at least; Update/Uninstall: on one of them at least).
-- @OperationType (ChocoOperationType): 0 Install: the active packages of the active feeds not yet installed there;
-- 1 Update: the installed packages whose feed version differs from the installed one; 2 Uninstall or NULL: the
-- installed packages. First result: the number of packages; second: rows @StartRow + 1 .. @StartRow + @MaximumRows.
-- Filter and sort columns come from a fixed list (Name, Title, Version, Description).
CREATE PROCEDURE [dbo].[GetRDSCollectionChocoApplicationsPaged]
(
	@CollectionId INT,
	@FilterColumn NVARCHAR(50) = '',
	@FilterValue NVARCHAR(50) = '',
	@SortColumn NVARCHAR(50),
	@StartRow INT,
	@MaximumRows INT,
	@OperationType INT = NULL
)
AS
DECLARE @FilterName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@FilterColumn, '')))
DECLARE @SortName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
DECLARE @SortDesc BIT = 0
IF UPPER(RIGHT(@SortName, 5)) = ' DESC'
BEGIN
	SET @SortDesc = 1
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
END
ELSE IF UPPER(RIGHT(@SortName, 4)) = ' ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))

DECLARE @Packages TABLE
(
	ItemPosition INT IDENTITY(1,1),
	ID INT
)

INSERT INTO @Packages (ID)
SELECT CP.ID
FROM ChocoSourcePackages AS CP
INNER JOIN ChocoSources AS CS ON CS.Id = CP.SourceID
WHERE
	((@OperationType = 0 AND CP.Status = 1 AND CS.Status = 1
		AND EXISTS (SELECT 1 FROM RDSServers AS RS WHERE RS.RDSCollectionId = @CollectionId
			AND NOT EXISTS (SELECT 1 FROM RDSServerChocoPackages AS SP WHERE SP.RdsServerId = RS.ID AND SP.PackageId = CP.ID)))
	OR (@OperationType = 1 AND EXISTS (SELECT 1 FROM RDSServerChocoPackages AS SP INNER JOIN RDSServers AS RS ON RS.ID = SP.RdsServerId
		WHERE RS.RDSCollectionId = @CollectionId AND SP.PackageId = CP.ID AND ISNULL(SP.Version, '') <> ISNULL(CP.Version, '')))
	OR ((@OperationType IS NULL OR @OperationType NOT IN (0, 1)) AND EXISTS (SELECT 1 FROM RDSServerChocoPackages AS SP INNER JOIN RDSServers AS RS ON RS.ID = SP.RdsServerId
		WHERE RS.RDSCollectionId = @CollectionId AND SP.PackageId = CP.ID)))
	AND (ISNULL(@FilterValue, '') = ''
		OR (@FilterName IN ('', 'Name') AND CP.Name LIKE @FilterValue)
		OR (@FilterName = 'Title' AND CP.Title LIKE @FilterValue)
		OR (@FilterName = 'Version' AND CP.Version LIKE @FilterValue)
		OR (@FilterName = 'Description' AND CP.Description LIKE @FilterValue))
ORDER BY
	CASE WHEN @SortDesc = 0 THEN
		CASE @SortName WHEN 'Title' THEN CP.Title WHEN 'Version' THEN CP.Version ELSE CP.Name END
	END ASC,
	CASE WHEN @SortDesc = 1 THEN
		CASE @SortName WHEN 'Title' THEN CP.Title WHEN 'Version' THEN CP.Version ELSE CP.Name END
	END DESC,
	CP.ID

SELECT COUNT(ID) FROM @Packages

SELECT
	CP.ID AS Id,
	CP.SourceID AS SourceId,
	CP.Name,
	CP.Title,
	CP.Version,
	CP.PublishedDate,
	CP.Description,
	CP.Status
FROM @Packages AS P
INNER JOIN ChocoSourcePackages AS CP ON CP.ID = P.ID
WHERE P.ItemPosition BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY P.ItemPosition
GO
CREATE PROCEDURE [dbo].[GetRDSCollectionIdsByAccountId]
(
	@AccountID int
)
AS
SELECT DISTINCT RDSCollectionId
FROM RDSCollectionUsers
WHERE AccountID = @AccountID
RETURN
GO
-- The session settings of a collection. Migration 4063 alters it.
CREATE PROCEDURE [dbo].[GetRDSCollectionSettingsByCollectionId]
(
	@RDSCollectionID INT
)
AS

SELECT TOP 1
	ID,
	RdsCollectionID,
	DisconnectedSessionLimitMin, 
	ActiveSessionLimitMin,
	IdleSessionLimitMin,
	BrokenConnectionAction,
	AutomaticReconnectionEnabled,
	TemporaryFoldersDeletedOnExit,
	TemporaryFoldersPerSession,
	ClientDeviceRedirectionOptions,
	ClientPrinterRedirected,
	ClientPrinterAsDefault,
	RDEasyPrintDriverEnabled,
	MaxRedirectedMonitors,
	EncryptionLevel,
	SecurityLayer,
	AuthenticateUsingNLA
	FROM RDSCollectionSettings
	WHERE RdsCollectionID = @RDSCollectionID
GO
-- The organization accounts of a collection.
CREATE PROCEDURE [dbo].[GetRDSCollectionUsersByRDSCollectionId]
(
	@Id int
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.CreatedDate,
	E.MailboxPlanId,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.ArchivingMailboxPlanID,
	E.EnableArchiving,
	E.LevelID,
	E.IsVIP,
	RCU.IsLocalAdmin
FROM RDSCollectionUsers AS RCU
INNER JOIN ExchangeAccountsDecrypted AS E ON RCU.AccountID = E.AccountID
WHERE RCU.RDSCollectionId = @Id
ORDER BY E.DisplayName

EXEC CloseCYNEDEXKey
RETURN
GO
-- The collections of an organization.
CREATE PROCEDURE [dbo].[GetRDSCollectionsByItemId]
(
	@ItemID int
)
AS
SELECT
	ID AS Id,
	ItemID AS ItemId,
	Name,
	Description,
	DisplayName
FROM RDSCollections
WHERE ItemID = @ItemID
ORDER BY DisplayName
RETURN
GO
-- A page of an organization's collections, filtered by Name, DisplayName or Description and sorted by one of them; the
-- count first.
CREATE PROCEDURE [dbo].[GetRDSCollectionsPaged]
(
	@ItemID int,
	@FilterColumn nvarchar(50) = N'',
	@FilterValue nvarchar(50) = N'',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, N'')))
DECLARE @SortDesc bit = CASE WHEN @SortName LIKE N'% DESC' THEN 1 ELSE 0 END
SET @SortName = LTRIM(RTRIM(REPLACE(REPLACE(@SortName, N' DESC', N''), N' ASC', N'')))
IF CHARINDEX(N'.', @SortName) > 0 SET @SortName = SUBSTRING(@SortName, CHARINDEX(N'.', @SortName) + 1, 50)

DECLARE @Collections TABLE (RowNumber int, ID int)

INSERT INTO @Collections (RowNumber, ID)
SELECT
	ROW_NUMBER() OVER (ORDER BY
		CASE WHEN @SortDesc = 0 THEN CASE @SortName WHEN N'Name' THEN C.Name WHEN N'Description' THEN C.Description ELSE C.DisplayName END END ASC,
		CASE WHEN @SortDesc = 1 THEN CASE @SortName WHEN N'Name' THEN C.Name WHEN N'Description' THEN C.Description ELSE C.DisplayName END END DESC,
		C.ID),
	C.ID
FROM RDSCollections AS C
WHERE C.ItemID = @ItemID
	AND (@FilterValue IS NULL OR @FilterValue = N''
		OR (@FilterColumn = N'Name' AND C.Name LIKE @FilterValue)
		OR (@FilterColumn = N'Description' AND C.Description LIKE @FilterValue)
		OR (@FilterColumn = N'DisplayName' AND C.DisplayName LIKE @FilterValue)
		OR (ISNULL(@FilterColumn, N'') = N'' AND (C.Name LIKE @FilterValue OR C.DisplayName LIKE @FilterValue)))

SELECT COUNT(ID) FROM @Collections

SELECT
	C.ID AS Id,
	C.ItemID AS ItemId,
	C.Name,
	C.Description,
	C.DisplayName
FROM @Collections AS TC
INNER JOIN RDSCollections AS C ON TC.ID = C.ID
WHERE TC.RowNumber > @StartRow AND (@MaximumRows <= 0 OR TC.RowNumber <= @StartRow + @MaximumRows)
ORDER BY TC.RowNumber
RETURN
GO
-- Every message sent to collections, newest first.
CREATE PROCEDURE [dbo].[GetRDSMessages]
AS
EXEC OpenCYNEDEXKey

SELECT Id, RDSCollectionId AS RdsCollectionId, dbo.NewFieldDecrypt(MessageText) AS MessageText, UserName AS Username, [Date]
FROM RDSMessages
ORDER BY [Date] DESC

EXEC CloseCYNEDEXKey
RETURN
GO
-- The messages sent to a collection, newest first.
CREATE PROCEDURE [dbo].[GetRDSMessagesByCollectionId]
(
	@RdsCollectionId int
)
AS
EXEC OpenCYNEDEXKey

SELECT Id, RDSCollectionId AS RdsCollectionId, dbo.NewFieldDecrypt(MessageText) AS MessageText, UserName AS Username, [Date]
FROM RDSMessages
WHERE RDSCollectionId = @RdsCollectionId
ORDER BY [Date] DESC

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetRDSServerById]
(
	@Id int
)
AS
SELECT
	RS.ID AS Id,
	RS.ItemID AS ItemId,
	RS.Name,
	RS.FqdName,
	RS.Description,
	RS.RDSCollectionId AS RdsCollectionId,
	RS.NetBiosName,
	RS.ServerId,
	SI.ItemName,
	RS.ConnectionEnabled,
	RS.AzureServiceId
FROM RDSServers AS RS
LEFT OUTER JOIN ServiceItems AS SI ON RS.ItemID = SI.ItemID
WHERE RS.ID = @Id

RETURN
GO
-- The Chocolatey packages of an RDS server (RDSServers.ID) for one kind of operation.
-- @OperationType (ChocoOperationType): 0 Install: the active packages of the active feeds not yet installed there;
-- 1 Update: the installed packages whose feed version differs from the installed one; 2 Uninstall or NULL: the
-- installed packages. First result: the number of packages; second: rows @StartRow + 1 .. @StartRow + @MaximumRows.
-- Filter and sort columns come from a fixed list (Name, Title, Version, Description).
CREATE PROCEDURE [dbo].[GetRDSServerChocoApplicationsPaged]
(
	@ServerId INT,
	@FilterColumn NVARCHAR(50) = '',
	@FilterValue NVARCHAR(50) = '',
	@SortColumn NVARCHAR(50),
	@StartRow INT,
	@MaximumRows INT,
	@OperationType INT = NULL
)
AS
DECLARE @FilterName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@FilterColumn, '')))
DECLARE @SortName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
DECLARE @SortDesc BIT = 0
IF UPPER(RIGHT(@SortName, 5)) = ' DESC'
BEGIN
	SET @SortDesc = 1
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
END
ELSE IF UPPER(RIGHT(@SortName, 4)) = ' ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))

DECLARE @Packages TABLE
(
	ItemPosition INT IDENTITY(1,1),
	ID INT
)

INSERT INTO @Packages (ID)
SELECT CP.ID
FROM ChocoSourcePackages AS CP
INNER JOIN ChocoSources AS CS ON CS.Id = CP.SourceID
WHERE
	((@OperationType = 0 AND CP.Status = 1 AND CS.Status = 1
		AND NOT EXISTS (SELECT 1 FROM RDSServerChocoPackages AS SP WHERE SP.RdsServerId = @ServerId AND SP.PackageId = CP.ID))
	OR (@OperationType = 1 AND EXISTS (SELECT 1 FROM RDSServerChocoPackages AS SP WHERE SP.RdsServerId = @ServerId AND SP.PackageId = CP.ID
		AND ISNULL(SP.Version, '') <> ISNULL(CP.Version, '')))
	OR ((@OperationType IS NULL OR @OperationType NOT IN (0, 1)) AND EXISTS (SELECT 1 FROM RDSServerChocoPackages AS SP WHERE SP.RdsServerId = @ServerId AND SP.PackageId = CP.ID)))
	AND (ISNULL(@FilterValue, '') = ''
		OR (@FilterName IN ('', 'Name') AND CP.Name LIKE @FilterValue)
		OR (@FilterName = 'Title' AND CP.Title LIKE @FilterValue)
		OR (@FilterName = 'Version' AND CP.Version LIKE @FilterValue)
		OR (@FilterName = 'Description' AND CP.Description LIKE @FilterValue))
ORDER BY
	CASE WHEN @SortDesc = 0 THEN
		CASE @SortName WHEN 'Title' THEN CP.Title WHEN 'Version' THEN CP.Version ELSE CP.Name END
	END ASC,
	CASE WHEN @SortDesc = 1 THEN
		CASE @SortName WHEN 'Title' THEN CP.Title WHEN 'Version' THEN CP.Version ELSE CP.Name END
	END DESC,
	CP.ID

SELECT COUNT(ID) FROM @Packages

SELECT
	CP.ID AS Id,
	CP.SourceID AS SourceId,
	CP.Name,
	CP.Title,
	CP.Version,
	CP.PublishedDate,
	CP.Description,
	CP.Status
FROM @Packages AS P
INNER JOIN ChocoSourcePackages AS CP ON CP.ID = P.ID
WHERE P.ItemPosition BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY P.ItemPosition
GO
CREATE PROCEDURE [dbo].[GetRDSServersByCollectionId]
(
	@CollectionId int
)
AS
SELECT
	RS.ID AS Id,
	RS.ItemID AS ItemId,
	RS.Name,
	RS.FqdName,
	RS.Description,
	RS.RDSCollectionId AS RdsCollectionId,
	RS.NetBiosName,
	RS.ServerId,
	SI.ItemName,
	RS.ConnectionEnabled,
	RS.AzureServiceId
FROM RDSServers AS RS
LEFT OUTER JOIN ServiceItems AS SI ON RS.ItemID = SI.ItemID
WHERE RS.RDSCollectionId = @CollectionId
ORDER BY RS.Name

RETURN
GO
-- The organization's (item's) RDS servers.
CREATE PROCEDURE [dbo].[GetRDSServersByItemId]
(
	@ItemID int
)
AS
SELECT
	RS.ID AS Id,
	RS.ItemID AS ItemId,
	RS.Name,
	RS.FqdName,
	RS.Description,
	RS.RDSCollectionId AS RdsCollectionId,
	RS.NetBiosName,
	RS.ServerId,
	SI.ItemName,
	RS.ConnectionEnabled,
	RS.AzureServiceId
FROM RDSServers AS RS
LEFT OUTER JOIN ServiceItems AS SI ON RS.ItemID = SI.ItemID
WHERE RS.ItemID = @ItemID
ORDER BY RS.Name

RETURN
GO
-- The organization's (item's) RDS servers kept on that server (ServerId).
CREATE PROCEDURE [dbo].[GetRDSServersByServerId]
(
	@ItemID int,
	@ServerId int
)
AS
SELECT
	RS.ID AS Id,
	RS.ItemID AS ItemId,
	RS.Name,
	RS.FqdName,
	RS.Description,
	RS.RDSCollectionId AS RdsCollectionId,
	RS.NetBiosName,
	RS.ServerId,
	SI.ItemName,
	RS.ConnectionEnabled,
	RS.AzureServiceId
FROM RDSServers AS RS
LEFT OUTER JOIN ServiceItems AS SI ON RS.ItemID = SI.ItemID
WHERE RS.ItemID = @ItemID AND RS.ServerId = @ServerId
ORDER BY RS.Name

RETURN
GO
-- The count of the matching RDS servers, then one page of them. Unless ignored, the organization (@ItemID; NULL: of
-- no organization) and the collection (@CollectionId; NULL: in no collection) restrict them. The filter and sort
-- columns are taken as column names (optionally table-qualified) and quoted; the values are parameters.
CREATE PROCEDURE [dbo].[GetRDSServersPaged]
(
	@ItemID int = NULL,
	@CollectionId int = NULL,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@IgnoreItemId bit = 0,
	@IgnoreRdsCollectionId bit = 0
)
AS
BEGIN

DECLARE @condition nvarchar(700)
SET @condition = '
(@IgnoreItemId = 1 OR (@ItemID IS NULL AND RS.ItemID IS NULL) OR RS.ItemID = @ItemID)
AND (@IgnoreRdsCollectionId = 1 OR (@CollectionId IS NULL AND RS.RDSCollectionId IS NULL) OR RS.RDSCollectionId = @CollectionId)
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + ' AND (RS.Name LIKE @FilterValue OR RS.FqdName LIKE @FilterValue OR RS.Description LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'RS.Name ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @SortExpression IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @sql nvarchar(3500)

SET @sql = '
SELECT COUNT(RS.ID)
FROM RDSServers AS RS
LEFT OUTER JOIN ServiceItems AS SI ON RS.ItemID = SI.ItemID
WHERE ' + @condition + ';

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		RS.ID
	FROM RDSServers AS RS
	LEFT OUTER JOIN ServiceItems AS SI ON RS.ItemID = SI.ItemID
	WHERE ' + @condition + '
)
SELECT
	RS.ID AS Id,
	RS.ItemID AS ItemId,
	RS.Name,
	RS.FqdName,
	RS.Description,
	RS.RDSCollectionId AS RdsCollectionId,
	RS.NetBiosName,
	RS.ServerId,
	SI.ItemName,
	RS.ConnectionEnabled,
	RS.AzureServiceId
FROM TempItems AS TI
INNER JOIN RDSServers AS RS ON TI.ID = RS.ID
LEFT OUTER JOIN ServiceItems AS SI ON RS.ItemID = SI.ItemID
WHERE TI.Row BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY TI.Row'

EXEC sp_executesql @sql, N'@ItemID int, @CollectionId int, @IgnoreItemId bit, @IgnoreRdsCollectionId bit, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
	@ItemID, @CollectionId, @IgnoreItemId, @IgnoreRdsCollectionId, @StartRow, @MaximumRows, @FilterValue

END
GO
-- The resource groups (first table) and the server's services in them (second table), in group order.
CREATE PROCEDURE [dbo].[GetRawServicesByServerId]
(
	@ActorId int,
	@ServerId int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	RG.GroupID,
	RG.GroupName
FROM ResourceGroups AS RG
WHERE
	@IsAdmin = 1
	AND (RG.ShowGroup = 1 OR RG.GroupID IN (SELECT P.GroupID FROM Services AS S
		INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID WHERE S.ServerID = @ServerId))
ORDER BY RG.GroupOrder

SELECT
	S.ServiceID,
	S.ServerID,
	S.ServiceName,
	S.Comments,
	RG.GroupID,
	S.ProviderID,
	PROV.ProviderName,
	PROV.DisplayName
FROM Services AS S
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE
	S.ServerID = @ServerId
	AND @IsAdmin = 1
ORDER BY RG.GroupOrder

RETURN
GO
-- The latest certificate kept for an RDS service; Hash comes back as the text whose bytes AddRdsCertificate kept.
CREATE PROCEDURE [dbo].[GetRdsCertificateByServiceId]
(
	@ServiceId int
)
AS
BEGIN
	SELECT TOP 1
		[Id],
		[ServiceId],
		[Content],
		CAST(CAST([Hash] AS varchar(max)) AS nvarchar(max)) AS [Hash],
		[FileName],
		[ValidFrom],
		[ExpiryDate]
	FROM [dbo].[RDSCertificates]
	WHERE [ServiceId] = @ServiceId
	ORDER BY [Id] DESC
END
GO
-- The RDP settings a collection sets to its own value.
CREATE PROCEDURE [dbo].[GetRdsCollectionCustomSettingsByCollectionId]
(
	@CollectionId INT
)
AS
SELECT Id, RdpSettingId, RdsCollectionId, Value
FROM RDSCollectionCustomSettings
WHERE RdsCollectionId = @CollectionId
GO
-- A named group of an RDS server's policy properties.
CREATE PROCEDURE [dbo].[GetRdsServerSettings]
(
	@ServerId INT,
	@SettingsName NVARCHAR(50)
)
AS
SELECT
	RdsServerId,
	SettingsName,
	PropertyName,
	PropertyValue,
	ApplyUsers,
	ApplyAdministrators
FROM RDSServerSettings
WHERE RdsServerId = @ServerId AND SettingsName = @SettingsName
GO
-- A page of a device's remote AD users (rows @StartRow + 1 .. @StartRow + @MaximumRows; @MaximumRows 0: all), with
-- the account each is mapped to. @UserId (not 0): only a device of that user's spaces or of their sub-users'.
-- @IsImported: only the (not) imported users. Filter and sort columns come from a fixed list (DisplayName,
-- UserPrincipalName, MappedAccount); Info only @WithInfo.
CREATE PROCEDURE [dbo].[GetRemoteAdUsersPaged]
(
	@DeviceId INT,
	@UserId INT = 0,
	@IsImported BIT = NULL,
	@FilterColumn NVARCHAR(50) = '',
	@FilterValue NVARCHAR(50) = '',
	@SortColumn NVARCHAR(50) = '',
	@StartRow INT = 0,
	@MaximumRows INT = 0,
	@WithInfo BIT = 0
)
AS
IF ISNULL(@UserId, 0) <> 0 AND NOT EXISTS (
	SELECT 1 FROM Device AS D
	INNER JOIN ServiceItems AS SI ON SI.ItemID = D.ItemID
	INNER JOIN Packages AS P ON P.PackageID = SI.PackageID
	WHERE D.ID = @DeviceId AND dbo.CheckUserParent(@UserId, P.UserID) = 1)
	RETURN

DECLARE @FilterName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@FilterColumn, '')))
DECLARE @SortName NVARCHAR(50) = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
DECLARE @SortDesc BIT = 0
IF UPPER(RIGHT(@SortName, 5)) = ' DESC'
BEGIN
	SET @SortDesc = 1
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
END
ELSE IF UPPER(RIGHT(@SortName, 4)) = ' ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))

EXEC OpenCYNEDEXKey

SELECT
	U.Id,
	U.DeviceId,
	U.DisplayName,
	U.UserPrincipalName,
	U.MappedAccount,
	U.MappedAccountId,
	U.IsImported,
	Info = CASE WHEN @WithInfo = 1 THEN U.Info ELSE NULL END
FROM
(
	SELECT
		RU.ID AS Id,
		RU.DeviceId,
		RU.DisplayName,
		RU.UserPrincipalName,
		MappedAccount = dbo.NewFieldDecrypt(EA.DisplayName),
		RU.MappedAccountId,
		RU.IsImported,
		RU.Info
	FROM RemoteAdUsersDecrypted AS RU
	LEFT JOIN ExchangeAccounts AS EA ON EA.AccountID = RU.MappedAccountId
	WHERE RU.DeviceId = @DeviceId
		AND (@IsImported IS NULL OR RU.IsImported = @IsImported)
) AS U
WHERE ISNULL(@FilterValue, '') = ''
	OR (@FilterName = '' AND (U.DisplayName LIKE @FilterValue OR U.UserPrincipalName LIKE @FilterValue))
	OR (@FilterName = 'DisplayName' AND U.DisplayName LIKE @FilterValue)
	OR (@FilterName = 'UserPrincipalName' AND U.UserPrincipalName LIKE @FilterValue)
	OR (@FilterName = 'MappedAccount' AND U.MappedAccount LIKE @FilterValue)
ORDER BY
	CASE WHEN @SortDesc = 0 THEN
		CASE @SortName WHEN 'UserPrincipalName' THEN U.UserPrincipalName WHEN 'MappedAccount' THEN U.MappedAccount ELSE U.DisplayName END
	END ASC,
	CASE WHEN @SortDesc = 1 THEN
		CASE @SortName WHEN 'UserPrincipalName' THEN U.UserPrincipalName WHEN 'MappedAccount' THEN U.MappedAccount ELSE U.DisplayName END
	END DESC,
	U.Id
OFFSET ISNULL(@StartRow, 0) ROWS
FETCH NEXT (CASE WHEN ISNULL(@MaximumRows, 0) > 0 THEN @MaximumRows ELSE 2147483647 END) ROWS ONLY

EXEC CloseCYNEDEXKey
GO
-- The domains of the spaces above the space that allow hosting under them (sub-domains for the space's sites).
CREATE PROCEDURE [dbo].[GetResellerDomains]
(
	@ActorId int,
	@PackageId int
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	D.DomainID,
	D.PackageID,
	D.ZoneItemID,
	D.DomainItemID,
	D.DomainName,
	D.HostingAllowed,
	ISNULL(WS.ItemID, 0) AS WebSiteID,
	WS.ItemName AS WebSiteName,
	ISNULL(MD.ItemID, 0) AS MailDomainID,
	MD.ItemName AS MailDomainName,
	Z.ItemName AS ZoneName,
	D.IsSubDomain,
	D.IsInstantAlias,
	D.IsDomainPointer,
	D.CreationDate,
	D.ExpirationDate,
	D.LastUpdateDate,
	D.RegistrarName,
	D.IsDisableExpirationNotifications,
	D.WhoisLastRefreshedDate,
	D.IsUseForInstanceAliasHostnames,
	D.InstantAliasId,
	D.AllowHypervHostnames,
	D.AllowHypervForAllCustomers,
	D.Status,
	SBR.RouteId AS EmailSecurityRouteId,
	ISNULL(SRV.ServerID, 0) AS ServerID,
	ISNULL(SRV.ServerName, '') AS ServerName,
	P.PackageName,
	P.UserID,
	U.Username
FROM Domains AS D
INNER JOIN Packages AS P ON D.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN SenderBasedRoutingDomains AS SBR ON SBR.DomainId = D.DomainID
LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
WHERE
	D.PackageID <> @PackageId
	AND dbo.CheckPackageParent(D.PackageID, @PackageId) = 1
	AND D.HostingAllowed = 1
	AND D.IsSubDomain = 0
	AND D.IsDomainPointer = 0
ORDER BY D.DomainName

RETURN
GO
-- The resellers (role 2, not peers): ResellerUserID and ResellerName (the name, or the user name when it has none).
CREATE PROCEDURE [dbo].[GetResellers]
AS
EXEC OpenCYNEDEXKey

SELECT
	U.UserID AS ResellerUserID,
	CASE WHEN ISNULL(LTRIM(RTRIM(U.FullName)), N'') = N'' THEN U.Username ELSE U.FullName END AS ResellerName,
	U.Username,
	U.CompanyName,
	U.Email
FROM UsersDecrypted AS U
WHERE U.RoleID = 2 AND U.IsPeer = 0
ORDER BY U.Username

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[GetResourceGroup]
(
	@GroupId int
)
AS
SELECT
	GroupID,
	GroupOrder,
	GroupName,
	GroupController,
	ShowGroup
FROM ResourceGroups
WHERE GroupID = @GroupId
RETURN
GO
CREATE PROCEDURE [dbo].[GetResourceGroupByName]
(
	@GroupName nvarchar(100)
)
AS
SELECT
	GroupID,
	GroupOrder,
	GroupName,
	GroupController,
	ShowGroup
FROM ResourceGroups
WHERE GroupName = @GroupName
RETURN
GO
CREATE PROCEDURE [dbo].[GetResourceGroups]
AS
SELECT
	GroupID,
	GroupOrder,
	GroupName,
	GroupController,
	ShowGroup
FROM ResourceGroups
ORDER BY GroupOrder
RETURN
GO
-- A certificate of the package's sites, its encrypted details decrypted.
CREATE PROCEDURE [dbo].[GetSSL]
(
	@ActorId int,
	@PackageId int,
	@Id int
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

EXEC OpenCYNEDEXKey

SELECT
	[ID], [UserID], [SiteID], [FriendlyName], [Hostname], [DistinguishedName], [CSR] = dbo.NewFieldDecrypt(CSR),
	[CSRLength], [Certificate] = dbo.NewFieldDecrypt(Certificate), [Hash] = dbo.NewFieldDecrypt(Hash), [Installed],
	[IsRenewal], [ValidFrom], [ExpiryDate], [SerialNumber] = dbo.NewFieldDecrypt(SerialNumber), [PreviousId],
	[IsLetsEncryptCertificate], [SAN] = dbo.NewFieldDecrypt(SAN)
FROM SSLCertificates
WHERE ID = @Id

EXEC CloseCYNEDEXKey
RETURN
GO
-- A web site's certificate or certificate request by its id, when the actor may access the site's space.
CREATE PROCEDURE [dbo].[GetSSLCertificateByID]
(
	@ActorId int,
	@Id int
)
AS
DECLARE @PackageID int
SELECT @PackageID = SI.[PackageID]
FROM [dbo].[SSLCertificates] AS C
INNER JOIN [dbo].[ServiceItems] AS SI ON SI.[ItemID] = C.[SiteID]
WHERE C.[ID] = @Id

IF @PackageID IS NULL
	RETURN

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

SELECT
	[ID], [UserID], [SiteID], [FriendlyName], [Hostname], [DistinguishedName],
	[CSR] = dbo.NewFieldDecrypt([CSR]), [CSRLength], [Certificate] = dbo.NewFieldDecrypt([Certificate]),
	[Hash] = dbo.NewFieldDecrypt([Hash]), [Installed], [IsRenewal], [ValidFrom], [ExpiryDate],
	[SerialNumber] = dbo.NewFieldDecrypt([SerialNumber]), [PreviousId], [IsLetsEncryptCertificate],
	[SAN] = dbo.NewFieldDecrypt([SAN])
FROM [dbo].[SSLCertificates]
WHERE [ID] = @Id

EXEC CloseCYNEDEXKey
RETURN
GO
-- A schedule (result sets by position: the schedule, its task, its parameters), when the actor may access its space.
-- Migration 4468 alters it to return the schedule's notification groups as a fourth set.
CREATE PROCEDURE [dbo].[GetSchedule]
(
	@ActorID int,
	@ScheduleID int
)
AS

-- select schedule
SELECT TOP 1
	S.ScheduleID,
	S.TaskID,
	S.PackageID,
	S.ScheduleName,
	S.ScheduleTypeID,
	S.Interval,
	S.FromTime,
	S.ToTime,
	S.StartTime,
	S.LastRun,
	S.NextRun,
	S.Enabled,
	S.HistoriesNumber,
	S.PriorityID,
	S.MaxExecutionTime,
	S.WeekMonthDay,
	S.MonthDay,
	S.WeekDays,
	S.MinimumRecordSeverityForSave,
	1 AS StatusID
FROM Schedule AS S
WHERE
	S.ScheduleID = @ScheduleID
	AND dbo.CheckActorPackageRights(@ActorID, S.PackageID) = 1

-- select task
SELECT
	ST.TaskID,
	ST.TaskType,
	ST.RoleID
FROM Schedule AS S
INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
WHERE
	S.ScheduleID = @ScheduleID
	AND dbo.CheckActorPackageRights(@ActorID, S.PackageID) = 1

-- select schedule parameters
SELECT
	S.ScheduleID,
	STP.ParameterID,
	STP.DataTypeID,
	ISNULL(SP.ParameterValue, STP.DefaultValue) AS ParameterValue
FROM Schedule AS S
INNER JOIN ScheduleTaskParameters AS STP ON S.TaskID = STP.TaskID
LEFT OUTER JOIN ScheduleParameters AS SP ON STP.ParameterID = SP.ParameterID AND SP.ScheduleID = S.ScheduleID
WHERE
	S.ScheduleID = @ScheduleID
	AND dbo.CheckActorPackageRights(@ActorID, S.PackageID) = 1

RETURN
GO
-- The run records of a schedule, newest first (without their logs).
CREATE PROCEDURE [dbo].[GetScheduleHistories]
(
	@ActorId int,
	@ScheduleId int
)
AS
DECLARE @PackageID int
SELECT @PackageID = [PackageID] FROM [dbo].[Schedule] WHERE [ScheduleID] = @ScheduleId

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	H.[ScheduleHistoryID],
	H.[ScheduleID],
	S.[ScheduleName],
	H.[StartTime],
	H.[FinishTime],
	H.[StatusID]
FROM [dbo].[ScheduleHistory] AS H
INNER JOIN [dbo].[Schedule] AS S ON S.[ScheduleID] = H.[ScheduleID]
WHERE H.[ScheduleID] = @ScheduleId
ORDER BY H.[StartTime] DESC
RETURN
GO
-- A run record of a schedule with its log.
CREATE PROCEDURE [dbo].[GetScheduleHistory]
(
	@ActorId int,
	@ScheduleHistoryId int
)
AS
DECLARE @PackageID int
SELECT @PackageID = S.[PackageID]
FROM [dbo].[ScheduleHistory] AS H
INNER JOIN [dbo].[Schedule] AS S ON S.[ScheduleID] = H.[ScheduleID]
WHERE H.[ScheduleHistoryID] = @ScheduleHistoryId

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

SELECT
	H.[ScheduleHistoryID],
	H.[ScheduleID],
	S.[ScheduleName],
	H.[StartTime],
	H.[FinishTime],
	H.[StatusID],
	H.[ExecutionLog]
FROM [dbo].[ScheduleHistory] AS H
INNER JOIN [dbo].[Schedule] AS S ON S.[ScheduleID] = H.[ScheduleID]
WHERE H.[ScheduleHistoryID] = @ScheduleHistoryId
RETURN
GO
-- The parameters of a task type with the schedule's values (the default where the schedule has none), in their order.
-- A schedule id of 0 gives the defaults of a new schedule.
CREATE PROCEDURE [dbo].[GetScheduleParameters]
(
	@ActorId int,
	@TaskId nvarchar(100),
	@ScheduleId int
)
AS
BEGIN
	IF @ScheduleId > 0
	BEGIN
		DECLARE @PackageID int
		SELECT @PackageID = [PackageID] FROM [dbo].[Schedule] WHERE [ScheduleID] = @ScheduleId

		IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
		BEGIN
			RAISERROR('You are not allowed to access this package', 16, 1)
			RETURN
		END
	END

	SELECT
		STP.[TaskID],
		STP.[ParameterID],
		STP.[DataTypeID],
		STP.[DefaultValue],
		ISNULL(SP.[ParameterValue], STP.[DefaultValue]) AS [ParameterValue],
		STP.[ParameterOrder]
	FROM [dbo].[ScheduleTaskParameters] AS STP
	LEFT OUTER JOIN [dbo].[ScheduleParameters] AS SP ON SP.[ParameterID] = STP.[ParameterID] AND SP.[ScheduleID] = @ScheduleId
	WHERE STP.[TaskID] = @TaskId
	ORDER BY STP.[ParameterOrder]
END
GO
-- A task type by its id, as ScheduleTaskInfo maps it (its RoleID is what esSchedulerController checks the caller
-- against).
CREATE PROCEDURE [dbo].[GetScheduleTask]
(
	@ActorId int,
	@TaskId nvarchar(100)
)
AS
BEGIN
	SELECT ST.*
	FROM [dbo].[ScheduleTasks] AS ST
	WHERE ST.[TaskID] = @TaskId
END
GO
-- The mail parameters of a task type (MAIL_FROM, MAIL_TO, MAIL_SUBJECT, MAIL_BODY ...) with their default values.
CREATE PROCEDURE [dbo].[GetScheduleTaskEmailTemplate]
(
	@TaskId nvarchar(100)
)
AS
BEGIN
	SELECT [TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]
	FROM [dbo].[ScheduleTaskParameters]
	WHERE [TaskID] = @TaskId AND [ParameterID] LIKE N'MAIL[_]%'
	ORDER BY [ParameterOrder]
END
GO
-- The portal controls of a task type's parameters.
CREATE PROCEDURE [dbo].[GetScheduleTaskViewConfigurations]
(
	@TaskId nvarchar(100)
)
AS
BEGIN
	SELECT [TaskID], [ConfigurationID], [Environment], [Description]
	FROM [dbo].[ScheduleTaskViewConfiguration]
	WHERE [TaskID] = @TaskId
END
GO
-- The task types the actor may schedule: those open to everyone (RoleID 0) and those of the actor's role or a narrower
-- one (RoleID 1 administrator, 2 reseller, 3 user), as ScheduleTaskInfo maps them.
CREATE PROCEDURE [dbo].[GetScheduleTasks]
(
	@ActorId int
)
AS
BEGIN
	DECLARE @RoleID int
	SELECT @RoleID = [RoleID] FROM [dbo].[Users] WHERE [UserID] = @ActorId

	SELECT ST.*
	FROM [dbo].[ScheduleTasks] AS ST
	WHERE ST.[RoleID] = 0 OR ST.[RoleID] >= ISNULL(@RoleID, 3)
	ORDER BY ST.[TaskID]
END
GO
-- The schedules of a space with their task and the space's owner, as ScheduleInfo maps them, when the actor may access
-- the space.
CREATE PROCEDURE [dbo].[GetSchedules]
(
	@ActorId int,
	@PackageId int
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

SELECT
	S.ScheduleID,
	S.TaskID,
	ST.TaskType,
	ST.RoleID,
	S.PackageID,
	S.ScheduleName,
	S.ScheduleTypeID,
	S.Interval,
	S.FromTime,
	S.ToTime,
	S.StartTime,
	S.LastRun,
	S.NextRun,
	S.Enabled,
	1 AS StatusID,
	S.PriorityID,
	S.HistoriesNumber,
	S.MaxExecutionTime,
	S.WeekMonthDay,
	S.MonthDay,
	S.WeekDays,
	S.MinimumRecordSeverityForSave,
	P.PackageName,
	P.UserID,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.Email
FROM Schedule AS S
INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
INNER JOIN Packages AS P ON S.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE S.PackageID = @PackageId
ORDER BY S.ScheduleName

EXEC CloseCYNEDEXKey
RETURN
GO
-- A page of the schedules of a space (with @Recursive, of its sub-spaces too): the count, then the rows with their task,
-- last result (the severity of the schedule's latest audit log record) and the space's owner. @FilterColumn and
-- @SortColumn ('S.ScheduleName DESC' ...) are taken from a fixed list of columns. Migration 3199 alters it.
CREATE PROCEDURE [dbo].[GetSchedulesPaged]
(
	@ActorID int,
	@PackageID int,
	@Recursive bit,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

DECLARE @Filter nvarchar(50) = UPPER(ISNULL(PARSENAME(LTRIM(RTRIM(@FilterColumn)), 1), ''))
IF @FilterValue = '' SET @FilterValue = NULL

DECLARE @Sort nvarchar(50) = UPPER(LTRIM(RTRIM(ISNULL(@SortColumn, ''))))
DECLARE @Desc bit = CASE WHEN @Sort LIKE '% DESC' THEN 1 ELSE 0 END
IF @Sort LIKE '% DESC' SET @Sort = RTRIM(LEFT(@Sort, LEN(@Sort) - 5))
ELSE IF @Sort LIKE '% ASC' SET @Sort = RTRIM(LEFT(@Sort, LEN(@Sort) - 4))
SET @Sort = ISNULL(PARSENAME(@Sort, 1), '')
IF @Sort NOT IN ('SCHEDULENAME', 'TASKID', 'SCHEDULETYPEID', 'USERNAME', 'PACKAGENAME', 'NEXTRUN', 'LASTRUN', 'ENABLED', 'SCHEDULEID')
	SET @Sort = 'SCHEDULENAME'

DECLARE @Schedules TABLE (ScheduleID int, RowNumber int)

INSERT INTO @Schedules (ScheduleID, RowNumber)
SELECT S.ScheduleID,
	ROW_NUMBER() OVER (ORDER BY
		CASE WHEN @Desc = 0 THEN CASE @Sort
			WHEN 'SCHEDULENAME' THEN S.ScheduleName WHEN 'TASKID' THEN S.TaskID WHEN 'SCHEDULETYPEID' THEN S.ScheduleTypeID
			WHEN 'USERNAME' THEN U.Username WHEN 'PACKAGENAME' THEN P.PackageName END END ASC,
		CASE WHEN @Desc = 1 THEN CASE @Sort
			WHEN 'SCHEDULENAME' THEN S.ScheduleName WHEN 'TASKID' THEN S.TaskID WHEN 'SCHEDULETYPEID' THEN S.ScheduleTypeID
			WHEN 'USERNAME' THEN U.Username WHEN 'PACKAGENAME' THEN P.PackageName END END DESC,
		CASE WHEN @Desc = 0 THEN CASE @Sort WHEN 'NEXTRUN' THEN S.NextRun WHEN 'LASTRUN' THEN S.LastRun END END ASC,
		CASE WHEN @Desc = 1 THEN CASE @Sort WHEN 'NEXTRUN' THEN S.NextRun WHEN 'LASTRUN' THEN S.LastRun END END DESC,
		CASE WHEN @Desc = 0 THEN CASE @Sort WHEN 'ENABLED' THEN CAST(S.Enabled AS int) WHEN 'SCHEDULEID' THEN S.ScheduleID END END ASC,
		CASE WHEN @Desc = 1 THEN CASE @Sort WHEN 'ENABLED' THEN CAST(S.Enabled AS int) WHEN 'SCHEDULEID' THEN S.ScheduleID END END DESC,
		S.ScheduleID)
FROM Schedule AS S
INNER JOIN dbo.PackagesTree(@PackageID, @Recursive) AS PT ON S.PackageID = PT.PackageID
INNER JOIN Packages AS P ON S.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE @FilterValue IS NULL
	OR (@Filter IN ('', 'SCHEDULENAME') AND S.ScheduleName LIKE @FilterValue)
	OR (@Filter = 'TASKID' AND S.TaskID LIKE @FilterValue)
	OR (@Filter = 'SCHEDULETYPEID' AND S.ScheduleTypeID LIKE @FilterValue)
	OR (@Filter IN ('', 'USERNAME') AND U.Username LIKE @FilterValue)
	OR (@Filter = 'PACKAGENAME' AND P.PackageName LIKE @FilterValue)

SELECT COUNT(*) FROM @Schedules

SELECT
	S.ScheduleID,
	S.TaskID,
	ST.TaskType,
	ST.RoleID,
	S.ScheduleName,
	S.ScheduleTypeID,
	S.Interval,
	S.FromTime,
	S.ToTime,
	S.StartTime,
	S.LastRun,
	S.NextRun,
	S.Enabled,
	1 AS StatusID,
	S.PriorityID,
	S.MaxExecutionTime,
	S.WeekMonthDay,
	S.MonthDay,
	S.WeekDays,
	ISNULL((SELECT TOP 1 L.SeverityID FROM AuditLog AS L WHERE L.ItemID = S.ScheduleID AND L.SourceName = 'SCHEDULER' ORDER BY L.StartDate DESC), 0) AS LastResult,
	P.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email
FROM @Schedules AS STEMP
INNER JOIN Schedule AS S ON STEMP.ScheduleID = S.ScheduleID
INNER JOIN ScheduleTasks AS ST ON S.TaskID = ST.TaskID
INNER JOIN Packages AS P ON S.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE STEMP.RowNumber BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY STEMP.RowNumber

EXEC CloseCYNEDEXKey
END
RETURN
GO
-- The global search over the account's tree (every level when @Recursive = 1): accounts by name, e-mail, company or full
-- name, spaces by name and service items by name, of a status and role when given (not 0) and of a column type and full
-- type when given; the count first, then a page sorted by the found text (or ColumnType/FullType/Username), then the
-- column types found (with @OnlyFind = 1 the page holds every match).
CREATE PROCEDURE [dbo].[GetSearchObject]
(
	@ActorId int,
	@UserId int,
	@FilterColumn nvarchar(50) = N'',
	@FilterValue nvarchar(50) = N'',
	@StatusId int = 0,
	@RoleId int = 0,
	@SortColumn nvarchar(50) = N'',
	@StartRow int = 0,
	@MaximumRows int = 0,
	@ColType nvarchar(50) = N'',
	@FullType nvarchar(50) = N'',
	@Recursive bit = 1,
	@OnlyFind bit = 0
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

DECLARE @Tree TABLE (UserID int PRIMARY KEY)
INSERT INTO @Tree (UserID)
SELECT UserID FROM dbo.UsersTree(@UserId, @Recursive)

DECLARE @Items TABLE
(
	ItemID int,
	TextSearch nvarchar(500),
	ColumnType nvarchar(50),
	FullType nvarchar(50),
	PackageID int,
	AccountID int,
	Username nvarchar(501),
	Fullname nvarchar(501),
	UserID int
)

-- accounts
INSERT INTO @Items (ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
SELECT U.UserID, S.TextSearch, S.ColumnType, CASE WHEN U.IsPeer = 1 THEN N'Peers' ELSE N'Users' END, 0, 0, U.Username, U.FullName, U.UserID
FROM @Tree AS T
INNER JOIN UsersDecrypted AS U ON T.UserID = U.UserID
CROSS APPLY
(
	SELECT U.Username AS TextSearch, N'Username' AS ColumnType
	UNION ALL SELECT U.Email, N'Email'
	UNION ALL SELECT U.CompanyName, N'CompanyName'
	UNION ALL SELECT U.FullName, N'FullName'
) AS S
WHERE U.UserID <> @UserId
	AND ISNULL(S.TextSearch, N'') <> N''
	AND (@StatusId = 0 OR U.StatusID = @StatusId)
	AND (@RoleId = 0 OR U.RoleID = @RoleId)

-- spaces
INSERT INTO @Items (ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
SELECT P.PackageID, P.PackageName, N'PackageName', N'Spaces', P.PackageID, 0, U.Username, U.FullName, U.UserID
FROM @Tree AS T
INNER JOIN Packages AS P ON T.UserID = P.UserID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE P.ParentPackageID IS NOT NULL AND ISNULL(P.PackageName, N'') <> N''

-- service items
INSERT INTO @Items (ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID)
SELECT SI.ItemID, SI.ItemName, SIT.DisplayName, SIT.DisplayName, SI.PackageID, 0, U.Username, U.FullName, U.UserID
FROM @Tree AS T
INNER JOIN Packages AS P ON T.UserID = P.UserID
INNER JOIN ServiceItems AS SI ON SI.PackageID = P.PackageID
INNER JOIN ServiceItemTypes AS SIT ON SI.ItemTypeID = SIT.ItemTypeID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE ISNULL(SI.ItemName, N'') <> N''

DELETE FROM @Items
WHERE NOT (
	(ISNULL(@FilterValue, N'') = N'' OR TextSearch LIKE @FilterValue)
	AND (ISNULL(@FilterColumn, N'') = N'' OR ColumnType = @FilterColumn)
	AND (ISNULL(@ColType, N'') = N'' OR ColumnType = @ColType)
	AND (ISNULL(@FullType, N'') = N'' OR FullType = @FullType))

DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, N'')))
DECLARE @SortDesc bit = CASE WHEN @SortName LIKE N'% DESC' THEN 1 ELSE 0 END
SET @SortName = LTRIM(RTRIM(REPLACE(REPLACE(@SortName, N' DESC', N''), N' ASC', N'')))

DECLARE @Rows TABLE
(
	ItemPosition int,
	ItemID int,
	TextSearch nvarchar(500),
	ColumnType nvarchar(50),
	FullType nvarchar(50),
	PackageID int,
	AccountID int,
	Username nvarchar(501),
	Fullname nvarchar(501),
	UserID int
)

INSERT INTO @Rows
SELECT
	ROW_NUMBER() OVER (ORDER BY
		CASE WHEN @SortDesc = 0 THEN CASE @SortName WHEN N'ColumnType' THEN ColumnType WHEN N'FullType' THEN FullType
			WHEN N'Username' THEN Username ELSE TextSearch END END ASC,
		CASE WHEN @SortDesc = 1 THEN CASE @SortName WHEN N'ColumnType' THEN ColumnType WHEN N'FullType' THEN FullType
			WHEN N'Username' THEN Username ELSE TextSearch END END DESC,
		TextSearch, ItemID),
	ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID
FROM (SELECT DISTINCT ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID FROM @Items) AS I

SELECT COUNT(*) FROM @Rows

SELECT ItemPosition, ItemID, TextSearch, ColumnType, FullType, PackageID, AccountID, Username, Fullname, UserID
FROM @Rows
WHERE @OnlyFind = 1
	OR (ItemPosition > @StartRow AND (@MaximumRows <= 0 OR ItemPosition <= @StartRow + @MaximumRows))
ORDER BY ItemPosition

SELECT DISTINCT ColumnType FROM @Rows ORDER BY ColumnType

EXEC CloseCYNEDEXKey
RETURN
GO
-- The accounts ('Users') or spaces ('Packages', the only lists @PagedStored may name) in the actor's tree (at every level
-- when @Recursive = 1) whose columns in @FilterColumns (a comma list of Username, Email, CompanyName, FullName,
-- PackageName, PlanName) match @FilterValue, of a status, role, plan and package when given (not 0); at most
-- @MaximumRows rows (all for 0).
CREATE PROCEDURE [dbo].[GetSearchTableByColumns]
(
	@PagedStored nvarchar(50),
	@FilterValue nvarchar(50) = N'',
	@MaximumRows int = 0,
	@Recursive bit = 1,
	@PoolID int = 0,
	@ServerID int = 0,
	@ActorID int,
	@StatusID int = 0,
	@PlanID int = 0,
	@OrgID int = 0,
	@ItemTypeName nvarchar(200) = N'',
	@GroupName nvarchar(100) = N'',
	@PackageID int = 0,
	@VPSType nvarchar(50) = N'',
	@RoleID int = 0,
	@UserID int = 0,
	@FilterColumns nvarchar(max) = N''
)
AS
IF @UserID = 0 SET @UserID = @ActorID

IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

DECLARE @Columns TABLE ([Value] nvarchar(max))
INSERT INTO @Columns SELECT [Value] FROM dbo.GetStringValues(@FilterColumns, N',')
IF NOT EXISTS (SELECT * FROM @Columns)
	INSERT INTO @Columns VALUES (N'Username'), (N'Email'), (N'CompanyName'), (N'FullName'), (N'PackageName')

DECLARE @Top int = CASE WHEN ISNULL(@MaximumRows, 0) <= 0 THEN 2147483647 ELSE @MaximumRows END

IF @PagedStored IN (N'Users', N'GetUsersPaged')
BEGIN
	SELECT TOP (@Top)
		U.UserID,
		U.Username,
		U.FirstName,
		U.LastName,
		U.FullName,
		U.Email,
		U.CompanyName,
		U.RoleID,
		U.StatusID,
		U.OwnerID,
		U.IsPeer
	FROM dbo.UsersTree(@UserID, @Recursive) AS T
	INNER JOIN UsersDecrypted AS U ON T.UserID = U.UserID
	WHERE U.UserID <> @UserID
		AND (@StatusID = 0 OR U.StatusID = @StatusID)
		AND (@RoleID = 0 OR U.RoleID = @RoleID)
		AND (ISNULL(@FilterValue, N'') = N''
			OR (EXISTS (SELECT * FROM @Columns WHERE [Value] = N'Username') AND U.Username LIKE @FilterValue)
			OR (EXISTS (SELECT * FROM @Columns WHERE [Value] = N'Email') AND U.Email LIKE @FilterValue)
			OR (EXISTS (SELECT * FROM @Columns WHERE [Value] = N'CompanyName') AND U.CompanyName LIKE @FilterValue)
			OR (EXISTS (SELECT * FROM @Columns WHERE [Value] = N'FullName') AND U.FullName LIKE @FilterValue))
	ORDER BY U.Username
END
ELSE IF @PagedStored IN (N'Packages', N'GetPackagesPaged')
BEGIN
	SELECT TOP (@Top)
		P.PackageID,
		P.PackageName,
		P.StatusID,
		P.PlanID,
		HP.PlanName,
		P.ServerID,
		P.UserID,
		U.Username,
		U.FullName
	FROM dbo.UsersTree(@UserID, @Recursive) AS T
	INNER JOIN Packages AS P ON T.UserID = P.UserID
	INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
	LEFT OUTER JOIN HostingPlans AS HP ON P.PlanID = HP.PlanID
	WHERE P.ParentPackageID IS NOT NULL
		AND (@StatusID = 0 OR P.StatusID = @StatusID)
		AND (@PlanID = 0 OR P.PlanID = @PlanID)
		AND (@ServerID = 0 OR P.ServerID = @ServerID)
		AND (@PackageID = 0 OR P.PackageID = @PackageID OR P.ParentPackageID = @PackageID)
		AND (ISNULL(@FilterValue, N'') = N''
			OR (EXISTS (SELECT * FROM @Columns WHERE [Value] = N'PackageName') AND P.PackageName LIKE @FilterValue)
			OR (EXISTS (SELECT * FROM @Columns WHERE [Value] = N'PlanName') AND HP.PlanName LIKE @FilterValue)
			OR (EXISTS (SELECT * FROM @Columns WHERE [Value] = N'Username') AND U.Username LIKE @FilterValue))
	ORDER BY P.PackageName
END
ELSE
	RAISERROR('The search does not know this list', 16, 1)

EXEC CloseCYNEDEXKey
RETURN
GO
-- The item types the search offers.
CREATE PROCEDURE [dbo].[GetSearchableServiceItemTypes]
AS
SELECT
	ItemTypeID,
	DisplayName
FROM ServiceItemTypes
WHERE Searchable = 1
ORDER BY TypeOrder

RETURN
GO
CREATE PROCEDURE [dbo].[GetSenderBasedRoutingForDomain]
(
	@DomainId int
)
AS
SELECT TOP 1
	[ID] AS Id,
	[DomainId],
	[RouteId]
FROM [dbo].[SenderBasedRoutingDomains]
WHERE [DomainId] = @DomainId
ORDER BY [ID]

RETURN
GO
CREATE PROCEDURE [dbo].[GetServer]
(
	@ActorID int,
	@ServerID int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	ServerID,
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADEnabled,
	ADRootDomain,
	ADUsername,
	ADPassword,
	ADAuthenticationType
FROM Servers
WHERE
	ServerID = @ServerID
	AND @IsAdmin = 1

RETURN
GO
CREATE PROCEDURE [dbo].[GetServerByName]
(
	@ActorID int,
	@ServerName nvarchar(100)
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	ServerID,
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADEnabled,
	ADRootDomain,
	ADUsername,
	ADPassword,
	ADAuthenticationType
FROM Servers
WHERE
	ServerName = @ServerName
	AND @IsAdmin = 1

RETURN
GO
-- The server the space is on (0 when none).
CREATE PROCEDURE [dbo].[GetServerIdForPackage]
(
	@PackageId int
)
AS
SELECT ISNULL(ServerID, 0)
FROM Packages
WHERE PackageID = @PackageId

RETURN
GO
CREATE PROCEDURE [dbo].[GetServerInternal]
(
	@ServerID int
)
AS
SELECT
	ServerID,
	ServerName,
	ServerUrl,
	Password,
	Comments,
	VirtualServer,
	InstantDomainAlias,
	PrimaryGroupID,
	ADEnabled,
	ADRootDomain,
	ADUsername,
	ADPassword,
	ADAuthenticationType
FROM Servers
WHERE
	ServerID = @ServerID

RETURN
GO
CREATE PROCEDURE [dbo].[GetServerShortDetails]
(
	@ServerId int
)
AS
SELECT
	ServerID,
	ServerName,
	Comments,
	VirtualServer,
	InstantDomainAlias
FROM Servers
WHERE
	ServerID = @ServerId

RETURN
GO
-- A service with its server, group and provider; the proxies read it for any actor (no secrets in it).
CREATE PROCEDURE [dbo].[GetService]
(
	@ActorId int,
	@ServiceId int
)
AS
SELECT
	S.ServiceID,
	S.ServerID,
	S.ProviderID,
	S.ServiceName,
	S.ServiceQuotaValue,
	S.ClusterID,
	S.Comments,
	SRV.ServerName,
	RG.GroupName,
	P.ProviderName,
	P.DisplayName
FROM Services AS S
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
LEFT OUTER JOIN ResourceGroups AS RG ON P.GroupID = RG.GroupID
WHERE
	S.ServiceID = @ServiceId

RETURN
GO
-- The space's service of that provider (0 when the space has none).
CREATE PROCEDURE [dbo].[GetServiceIdForProviderIdAndPackageId]
(
	@ProviderId int,
	@PackageId int
)
AS
SELECT ISNULL((SELECT TOP 1 S.ServiceID
	FROM PackageServices AS PS
	INNER JOIN Services AS S ON PS.ServiceID = S.ServiceID
	WHERE PS.PackageID = @PackageId AND S.ProviderID = @ProviderId
	ORDER BY S.ServiceID), 0)

RETURN
GO
-- The item, then its properties.
CREATE PROCEDURE [dbo].[GetServiceItem]
(
	@ActorId int,
	@ItemID int
)
AS
BEGIN

DECLARE @PackageId int
SELECT @PackageId = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
WHERE SI.ItemID = @ItemID

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
-- The space's item of that name and type (in the group, when given), then its properties.
CREATE PROCEDURE [dbo].[GetServiceItemByName]
(
	@ActorId int,
	@PackageId int,
	@GroupName nvarchar(100) = NULL,
	@ItemName nvarchar(500),
	@ItemTypeName nvarchar(200)
)
AS
BEGIN

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT TOP 1 SI.ItemID
FROM ServiceItems AS SI
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
WHERE
	SI.PackageID = @PackageId
	AND SI.ItemName = @ItemName
	AND IT.TypeName = @ItemTypeName
	AND (@GroupName IS NULL OR RG.GroupName = @GroupName)
ORDER BY SI.ItemID

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
CREATE PROCEDURE [dbo].[GetServiceItemType]
(
	@ItemTypeId int
)
AS
SELECT
	ItemTypeID,
	GroupID,
	DisplayName,
	TypeName,
	TypeOrder,
	CalculateDiskspace,
	CalculateBandwidth,
	Suspendable,
	Disposable,
	Searchable,
	Importable,
	Backupable
FROM ServiceItemTypes
WHERE ItemTypeID = @ItemTypeId

RETURN
GO
CREATE PROCEDURE [dbo].[GetServiceItemTypes]
AS
SELECT
	ItemTypeID,
	GroupID,
	DisplayName,
	TypeName,
	TypeOrder,
	CalculateDiskspace,
	CalculateBandwidth,
	Suspendable,
	Disposable,
	Searchable,
	Importable,
	Backupable
FROM ServiceItemTypes
ORDER BY TypeOrder

RETURN
GO
-- The space's (with @Recursive, also its sub-spaces') items of the type (NULL: any) in the group (NULL: any), then
-- their properties.
CREATE PROCEDURE [dbo].[GetServiceItems]
(
	@ActorId int,
	@PackageId int,
	@GroupName nvarchar(100) = NULL,
	@ItemTypeName nvarchar(200) = NULL,
	@Recursive bit = 0
)
AS
BEGIN

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
WHERE
	((@Recursive = 0 AND SI.PackageID = @PackageId)
		OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageId, SI.PackageID) = 1))
	AND (@ItemTypeName IS NULL OR IT.TypeName = @ItemTypeName)
	AND (@GroupName IS NULL OR RG.GroupName = @GroupName)

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
-- The space's items of that name (any type), then their properties.
CREATE PROCEDURE [dbo].[GetServiceItemsByName]
(
	@ActorId int,
	@PackageId int,
	@ItemName nvarchar(500)
)
AS
BEGIN

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
WHERE
	SI.PackageID = @PackageId
	AND SI.ItemName = @ItemName

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
-- All of the space's items, then their properties.
CREATE PROCEDURE [dbo].[GetServiceItemsByPackage]
(
	@ActorId int,
	@PackageId int
)
AS
BEGIN

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
WHERE SI.PackageID = @PackageId

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
-- The service's items (administrators only), then their properties.
CREATE PROCEDURE [dbo].[GetServiceItemsByService]
(
	@ActorId int,
	@ServiceId int
)
AS
BEGIN

-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
WHERE
	SI.ServiceID = @ServiceId
	AND @IsAdmin = 1

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
-- The number of items of the type (NULL: any) in the group (NULL: any) on the service (0: any).
CREATE PROCEDURE [dbo].[GetServiceItemsCount]
(
	@TypeName nvarchar(200),
	@GroupName nvarchar(100) = NULL,
	@ServiceId int = 0
)
AS
SELECT COUNT(SI.ItemID)
FROM ServiceItems AS SI
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
WHERE
	(@TypeName IS NULL OR IT.TypeName = @TypeName)
	AND (@GroupName IS NULL OR RG.GroupName = @GroupName)
	AND (@ServiceId IS NULL OR @ServiceId = 0 OR SI.ServiceID = @ServiceId)

RETURN
GO
-- The number of items of that name and type (in the group, when given) on the service.
CREATE PROCEDURE [dbo].[GetServiceItemsCountByNameAndServiceId]
(
	@ActorId int,
	@ServiceId int,
	@GroupName nvarchar(100) = NULL,
	@ItemName nvarchar(500),
	@ItemTypeName nvarchar(200)
)
AS
SELECT COUNT(SI.ItemID)
FROM ServiceItems AS SI
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
WHERE
	SI.ServiceID = @ServiceId
	AND SI.ItemName = @ItemName
	AND IT.TypeName = @ItemTypeName
	AND (@GroupName IS NULL OR RG.GroupName = @GroupName)

RETURN
GO
-- The items of the service (0: any) in the space (0: any) whose type has each asked flag (disk space, bandwidth,
-- suspendable, disposable) set, then their properties.
CREATE PROCEDURE [dbo].[GetServiceItemsForStatistics]
(
	@ActorId int,
	@ServiceId int,
	@PackageId int,
	@CalculateDiskspace bit,
	@CalculateBandwidth bit,
	@Suspendable bit,
	@Disposable bit
)
AS
BEGIN

-- check rights
IF @PackageId > 0 AND dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

IF @PackageId = 0 AND dbo.CheckIsUserAdmin(@ActorId) = 0
BEGIN
	RAISERROR('You are not allowed to access all packages', 16, 1)
	RETURN
END

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
WHERE
	(@ServiceId = 0 OR SI.ServiceID = @ServiceId)
	AND (@PackageId = 0 OR SI.PackageID = @PackageId)
	AND (@CalculateDiskspace = 0 OR IT.CalculateDiskspace = 1)
	AND (@CalculateBandwidth = 0 OR IT.CalculateBandwidth = 1)
	AND (@Suspendable = 0 OR IT.Suspendable = 1)
	AND (@Disposable = 0 OR IT.Disposable = 1)

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
-- The count of the matching items, then one page of them, then their properties. The filter and sort columns are
-- taken as column names (optionally table-qualified) and quoted; the values are parameters.
CREATE PROCEDURE [dbo].[GetServiceItemsPaged]
(
	@ActorID int,
	@PackageID int,
	@ItemTypeName nvarchar(200),
	@GroupName nvarchar(100) = NULL,
	@ServerID int,
	@ServiceID int = 0,
	@Recursive bit,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

-- start
DECLARE @GroupID int
SELECT @GroupID = GroupID FROM ResourceGroups
WHERE GroupName = @GroupName

DECLARE @ItemTypeID int
SELECT @ItemTypeID = ItemTypeID FROM ServiceItemTypes
WHERE TypeName = @ItemTypeName
AND ((@GroupID IS NULL) OR (@GroupID IS NOT NULL AND GroupID = @GroupID))

DECLARE @condition nvarchar(800)
SET @condition = 'SI.ItemTypeID = @ItemTypeID
AND ((@Recursive = 0 AND P.PackageID = @PackageID)
		OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, P.PackageID) = 1))
AND ((@GroupID IS NULL) OR (@GroupID IS NOT NULL AND IT.GroupID = @GroupID))
AND (@ServerID = 0 OR (@ServerID > 0 AND S.ServerID = @ServerID))
AND (@ServiceID = 0 OR SI.ServiceID = @ServiceID)
'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn IS NULL OR @FilterColumn = ''
	SET @FilterColumn = 'SI.ItemName'

	IF PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
	BEGIN
		RAISERROR('Invalid filter column', 16, 1)
		RETURN
	END

	SET @condition = @condition + ' AND '
		+ ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '')
		+ QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'SI.ItemName ASC'

DECLARE @SortDirection nvarchar(5)
SET @SortDirection = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))

IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

IF PARSENAME(@SortColumn, 1) IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '')
	+ QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

DECLARE @sql nvarchar(3500)

SET @sql = '
SELECT COUNT(SI.ItemID) FROM Packages AS P
INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ItemID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		SI.ItemID
	FROM Packages AS P
	INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
	INNER JOIN Users AS U ON P.UserID = U.UserID
	INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
	INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
	INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
	WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ItemID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	SI.CreatedDate,
	RG.GroupName,

	-- packages
	P.PackageName,

	-- server
	ISNULL(SRV.ServerID, 0) AS ServerID,
	ISNULL(SRV.ServerName, '''') AS ServerName,
	ISNULL(SRV.Comments, '''') AS ServerComments,
	ISNULL(SRV.VirtualServer, 0) AS VirtualServer,

	-- user
	P.UserID,
	U.Username,
	U.RoleID
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
INNER JOIN Services AS S ON SI.ServiceID = S.ServiceID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID

SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID'

EXEC sp_executesql @sql, N'@ItemTypeID int, @PackageID int, @GroupID int, @StartRow int, @MaximumRows int, @Recursive bit, @ServerID int, @ServiceID int, @FilterValue nvarchar(50)',
@ItemTypeID, @PackageID, @GroupID, @StartRow, @MaximumRows, @Recursive, @ServerID, @ServiceID, @FilterValue

RETURN
GO
-- The service's settings as stored (secrets encrypted); administrators and the system actor only.
CREATE PROCEDURE [dbo].[GetServiceProperties]
(
	@ActorId int,
	@ServiceId int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	ServiceID,
	PropertyName,
	PropertyValue
FROM ServiceProperties
WHERE
	ServiceID = @ServiceId
	AND @IsAdmin = 1

RETURN
GO
CREATE PROCEDURE [dbo].[GetServicesByGroupId]
(
	@ActorId int,
	@GroupId int
)
AS
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	S.ServiceID,
	S.ServiceName,
	S.ServerID,
	S.ServiceQuotaValue,
	SRV.ServerName,
	S.ProviderID,
	PROV.DisplayName AS ProviderName,
	S.ServiceName + ' on ' + SRV.ServerName AS FullServiceName
FROM Services AS S
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
WHERE
	PROV.GroupID = @GroupId
	AND @IsAdmin = 1
ORDER BY S.ServiceName
RETURN
GO
CREATE PROCEDURE [dbo].[GetServicesByGroupName]
(
	@ActorID int,
	@GroupName nvarchar(100)
)
AS
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	S.ServiceID,
	S.ServiceName,
	S.ServerID,
	S.ServiceQuotaValue,
	SRV.ServerName,
	S.ProviderID,
	S.ServiceName + ' on ' + SRV.ServerName AS FullServiceName
FROM Services AS S
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE
	RG.GroupName = @GroupName
	AND @IsAdmin = 1
ORDER BY S.ServiceName
RETURN
GO
-- The server's services with their group and provider, in group order (administrators only).
CREATE PROCEDURE [dbo].[GetServicesByServerId]
(
	@ActorId int,
	@ServerId int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	S.ServiceID,
	S.ServerID,
	S.ServiceName,
	S.Comments,
	S.ServiceQuotaValue,
	S.ClusterID,
	RG.GroupName,
	S.ProviderID,
	PROV.ProviderName,
	PROV.DisplayName
FROM Services AS S
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE
	S.ServerID = @ServerId
	AND @IsAdmin = 1
ORDER BY RG.GroupOrder

RETURN
GO
CREATE PROCEDURE [dbo].[GetServicesByServerIdGroupName]
(
	@ActorID int,
	@ServerID int,
	@GroupName nvarchar(50)
)
AS
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

SELECT
	S.ServiceID,
	S.ProviderID,
	S.ServerID,
	S.ServiceName,
	S.Comments,
	S.ServiceQuotaValue,
	RG.GroupName,
	PROV.DisplayName AS ProviderName
FROM Services AS S
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE
	S.ServerID = @ServerID AND RG.GroupName = @GroupName
	AND @IsAdmin = 1
ORDER BY RG.GroupOrder
RETURN
GO
-- Every item that is on a service (administrators only), then their properties.
CREATE PROCEDURE [dbo].[GetServicesItems]
(
	@ActorId int
)
AS
BEGIN

-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

DECLARE @Items TABLE (ItemID int)

INSERT INTO @Items (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
WHERE
	SI.ServiceID IS NOT NULL
	AND @IsAdmin = 1

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	IT.TypeName,
	SI.ServiceID,
	SI.PackageID,
	P.PackageName,
	S.ServiceName,
	ISNULL(S.ServerID, 0) AS ServerID,
	SRV.ServerName,
	RG.GroupName,
	P.UserID,
	U.Username,
	SI.CreatedDate
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
LEFT OUTER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
LEFT OUTER JOIN ResourceGroups AS RG ON IT.GroupID = RG.GroupID
LEFT OUTER JOIN Packages AS P ON SI.PackageID = P.PackageID
LEFT OUTER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN Services AS S ON SI.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
ORDER BY SI.ItemName

-- properties
SELECT
	IP.ItemID,
	IP.PropertyName,
	IP.PropertyValue
FROM ServiceItemProperties AS IP
INNER JOIN @Items AS TSI ON IP.ItemID = TSI.ItemID

END
GO
-- The certificate installed on the site (the latest), its encrypted details decrypted.
CREATE PROCEDURE [dbo].[GetSiteCert]
(
	@ActorId int,
	@SiteID int
)
AS

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @SiteID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

SELECT TOP 1
	[ID], [UserID], [SiteID], [FriendlyName], [Hostname], [DistinguishedName], [CSR] = dbo.NewFieldDecrypt(CSR),
	[CSRLength], [Certificate] = dbo.NewFieldDecrypt(Certificate), [Hash] = dbo.NewFieldDecrypt(Hash), [Installed],
	[IsRenewal], [ValidFrom], [ExpiryDate], [SerialNumber] = dbo.NewFieldDecrypt(SerialNumber), [PreviousId],
	[IsLetsEncryptCertificate], [SAN] = dbo.NewFieldDecrypt(SAN)
FROM [dbo].[SSLCertificates]
WHERE [SiteID] = @SiteID AND [Installed] = 1
ORDER BY [ID] DESC

EXEC CloseCYNEDEXKey
RETURN
GO
-- Migration 4285 drops it with the Skype Online tables.
CREATE PROCEDURE [dbo].[GetSkypeOnlineUserPlan]
(
	@PlanId int
)
AS
SELECT
	P.[SkypeOnlineUserPlanId] AS [PlanId],
	P.[ItemID] AS [ItemId],
	P.[PlanName],
	P.[PlanType],
	P.[IsDefault],
	P.[IM],
	P.[EnterpriseVoiceEnabled],
	P.[TelephonyVoicePolicy],
	P.[TelephonyDialPlanPolicy],
	P.[EnableOutsideVoice],
	P.[EnableMobility],
	P.[AllowIPVideo],
	P.[EnableFederationAccess],
	P.[EnableOutsideAccess]
FROM [dbo].[SkypeOnlineUserPlans] AS P
WHERE P.[SkypeOnlineUserPlanId] = @PlanId
GO
-- The plan of the account's Skype Online user. Migration 4285 drops it with the Skype Online tables.
CREATE PROCEDURE [dbo].[GetSkypeOnlineUserPlanByAccountId]
(
	@AccountID int
)
AS
SELECT
	P.[SkypeOnlineUserPlanId] AS [PlanId],
	P.[ItemID] AS [ItemId],
	P.[PlanName],
	P.[PlanType],
	P.[IsDefault],
	P.[IM],
	P.[EnterpriseVoiceEnabled],
	P.[TelephonyVoicePolicy],
	P.[TelephonyDialPlanPolicy],
	P.[EnableOutsideVoice],
	P.[EnableMobility],
	P.[AllowIPVideo],
	P.[EnableFederationAccess],
	P.[EnableOutsideAccess]
FROM [dbo].[SkypeOnlineUsers] AS U
INNER JOIN [dbo].[SkypeOnlineUserPlans] AS P ON P.[SkypeOnlineUserPlanId] = U.[SkypeOnlineUserPlanId]
WHERE U.[AccountID] = @AccountID
GO
-- Migration 4285 drops it with the Skype Online tables.
CREATE PROCEDURE [dbo].[GetSkypeOnlineUserPlans]
(
	@ItemID int
)
AS
SELECT
	P.[SkypeOnlineUserPlanId] AS [PlanId],
	P.[ItemID] AS [ItemId],
	P.[PlanName],
	P.[PlanType],
	P.[IsDefault],
	P.[IM],
	P.[EnterpriseVoiceEnabled],
	P.[TelephonyVoicePolicy],
	P.[TelephonyDialPlanPolicy],
	P.[EnableOutsideVoice],
	P.[EnableMobility],
	P.[AllowIPVideo],
	P.[EnableFederationAccess],
	P.[EnableOutsideAccess]
FROM [dbo].[SkypeOnlineUserPlans] AS P
WHERE P.[ItemID] = @ItemID
ORDER BY P.[PlanName]
GO
-- The organization's accounts on a Skype Online user plan. Migration 4285 drops the tables it reads.
CREATE PROCEDURE [dbo].[GetSkypeOnlineUsersByPlanId]
(
	@ItemID int,
	@PlanId int
)
AS
SELECT
	EA.[AccountID],
	EA.[ItemID],
	EA.[AccountName],
	EA.[DisplayName],
	EA.[PrimaryEmailAddress],
	EA.[UserPrincipalName],
	EA.[SamAccountName],
	U.[SkypeOnlineUserPlanId] AS [PlanId]
FROM [dbo].[SkypeOnlineUsers] AS U
INNER JOIN [dbo].[ExchangeAccountsDecrypted] AS EA ON EA.[AccountID] = U.[AccountID]
WHERE EA.[ItemID] = @ItemID AND U.[SkypeOnlineUserPlanId] = @PlanId
GO
-- The command timeout (seconds) for long deletes: the reports' SQL timeout of the system settings when one is set,
-- else 30.
CREATE PROCEDURE [dbo].[GetSqlTimeout]
AS
DECLARE @Timeout int

SELECT TOP 1 @Timeout = ISNULL(PropertyValueInt, TRY_CONVERT(int, PropertyValue))
FROM [dbo].[SystemSettings]
WHERE [SettingsName] = N'ReportsSettings' AND [PropertyName] = N'ReportsSqlTimeout'

SELECT CASE WHEN @Timeout > 0 THEN @Timeout ELSE 30 END
RETURN
GO
-- The states of the country of that code, by name.
CREATE PROCEDURE [dbo].[GetStatesByCountryCode]
(
	@CountryCode nvarchar(10)
)
AS
SELECT S.Name, S.Code
FROM States AS S
INNER JOIN Countries AS C ON S.CountryId = C.Id
WHERE C.Code = @CountryCode
ORDER BY S.Name
RETURN
GO
-- The states of a country, by name.
CREATE PROCEDURE [dbo].[GetStatesByCountryId]
(
	@CountryId int
)
AS
SELECT Name, Code
FROM States
WHERE CountryId = @CountryId
ORDER BY Name
RETURN
GO
-- The pending move of a folder to another storage space (StorageSpaceId, Domain).
CREATE PROCEDURE [dbo].[GetStorageMigrationFolder]
(
	@FolderId INT
)
AS
SELECT TOP 1 ID AS Id, FolderId, Domain, StorageSpaceId
FROM StorageMigrationFolders
WHERE FolderId = @FolderId
GO
-- A storage space folder.
CREATE PROCEDURE [dbo].[GetStorageSpaceFolderById]
(
	@Id INT
)
AS
EXEC OpenCYNEDEXKey

SELECT TOP 1 
	SSF.ID,
	SSF.StorageSpaceId,
	SSF.Name,
	[Path] = dbo.NewFieldDecrypt(SSF.Path),
	UncPath = dbo.NewFieldDecrypt(SSF.UncPath),
	SSF.FsrmQuotaType,
	SSF.FsrmQuotaSizeBytes,
	SSF.AdministratorEmail,
	SSF.LimitPercent,
	SSF.Domain,
	SSF.ItemID,
	SSF.AccountID,
	SSF.FolderType
FROM StorageSpaceFolders AS SSF
WHERE SSF.ID = @Id

EXEC CloseCYNEDEXKey
GO
-- The folders of a storage space.
CREATE PROCEDURE [dbo].[GetStorageSpaceFolderBySpaceId]
(
	@Id INT
)
AS
EXEC OpenCYNEDEXKey

SELECT 
	SSF.ID,
	SSF.StorageSpaceId,
	SSF.Name,
	[Path] = dbo.NewFieldDecrypt(SSF.Path),
	UncPath = dbo.NewFieldDecrypt(SSF.UncPath),
	SSF.FsrmQuotaType,
	SSF.FsrmQuotaSizeBytes,
	SSF.AdministratorEmail,
	SSF.LimitPercent,
	SSF.Domain,
	SSF.ItemID,
	SSF.AccountID,
	SSF.FolderType
FROM StorageSpaceFolders AS SSF
WHERE SSF.StorageSpaceId = @Id

EXEC CloseCYNEDEXKey
GO
-- The folders bound to an account (its personal folders).
CREATE PROCEDURE [dbo].[GetStorageSpaceFoldersByAccountId]
(
	@AccountId INT
)
AS
EXEC OpenCYNEDEXKey

SELECT 
	SSF.ID,
	SSF.StorageSpaceId,
	SSF.Name,
	[Path] = dbo.NewFieldDecrypt(SSF.Path),
	UncPath = dbo.NewFieldDecrypt(SSF.UncPath),
	SSF.FsrmQuotaType,
	SSF.FsrmQuotaSizeBytes,
	SSF.AdministratorEmail,
	SSF.LimitPercent,
	SSF.Domain,
	SSF.ItemID,
	SSF.AccountID,
	SSF.FolderType
FROM StorageSpaceFolders AS SSF
WHERE SSF.AccountID = @AccountId

EXEC CloseCYNEDEXKey
GO
-- The folders of a storage space.
CREATE PROCEDURE [dbo].[GetStorageSpaceFoldersByStorageSpaceId]
(
	@Id INT
)
AS
EXEC OpenCYNEDEXKey

SELECT 
	SSF.ID,
	SSF.StorageSpaceId,
	SSF.Name,
	[Path] = dbo.NewFieldDecrypt(SSF.Path),
	UncPath = dbo.NewFieldDecrypt(SSF.UncPath),
	SSF.FsrmQuotaType,
	SSF.FsrmQuotaSizeBytes,
	SSF.AdministratorEmail,
	SSF.LimitPercent,
	SSF.Domain,
	SSF.ItemID,
	SSF.AccountID,
	SSF.FolderType
FROM StorageSpaceFolders AS SSF
WHERE SSF.StorageSpaceId = @Id

EXEC CloseCYNEDEXKey
GO
-- The resource groups a storage space level serves.
CREATE PROCEDURE [dbo].[GetStorageSpaceLevelResourceGroups]
(
	@LevelId INT
)
AS
SELECT
	RG.GroupID AS GroupId,
	RG.GroupOrder,
	RG.GroupName,
	RG.GroupController
FROM StorageSpaceLevelResourceGroups AS SSLRG
INNER JOIN ResourceGroups AS RG ON RG.GroupID = SSLRG.GroupId
WHERE SSLRG.LevelId = @LevelId
ORDER BY RG.GroupOrder
GO
-- The storage spaces of a level with the space their folders take. Migration 2149 alters it.
CREATE PROCEDURE [dbo].[GetStorageSpacesByLevelId]
(
	@LevelID INT
)
AS
EXEC OpenCYNEDEXKey

SELECT
		SS.ID,
		SS.Name ,
		SS.ServiceId ,
		SS.LevelId,
		[Path] = dbo.NewFieldDecrypt(SS.Path),
		UncPath = dbo.NewFieldDecrypt(SS.UncPath),
		SS.FsrmQuotaType,
		SS.FsrmQuotaSizeBytes,
		SS.IsDisabled,
		ISNULL((SELECT SUM(SSF.FsrmQuotaSizeBytes) FROM StorageSpaceFolders AS SSF WHERE SSF.StorageSpaceId = SS.ID), 0) UsedSizeBytes
FROM StorageSpaces AS SS
INNER JOIN StorageSpaceLevels AS SSL
ON SSL.ID = SS.LevelId
WHERE SS.LevelId = @LevelID

EXEC CloseCYNEDEXKey
GO
CREATE PROCEDURE [dbo].[GetSupportServiceLevel]
(
	@LevelID int
)
AS
SELECT
	LevelID,
	LevelName,
	LevelDescription,
	Color,
	ConnectWiseContactTypeName,
	ConnectWiseContactsSyncDisabled,
	EnforceLicenseAssignment
FROM SupportServiceLevels
WHERE LevelID = @LevelID

RETURN
GO
CREATE PROCEDURE [dbo].[GetSupportServiceLevels]
AS
SELECT
	LevelID,
	LevelName,
	LevelDescription,
	Color,
	ConnectWiseContactTypeName,
	ConnectWiseContactsSyncDisabled,
	EnforceLicenseAssignment
FROM SupportServiceLevels
ORDER BY LevelName

RETURN
GO
-- The id of the system peer role (1 Admin, 2 Reseller, 3 Customer); NULL when it is missing.
CREATE PROCEDURE [dbo].[GetSystemPeerRoleId]
(
	@SystemRole int
)
AS
SELECT TOP 1 ID FROM PeerRoles WHERE SystemRole = @SystemRole ORDER BY ID
RETURN
GO
-- The value of the property of that name in whichever settings group holds it (the first group by name).
CREATE PROCEDURE [dbo].[GetSystemSettingValueByPropertyName]
(
	@PropertyName nvarchar(50)
)
AS
SELECT TOP 1 [PropertyValue]
FROM [dbo].[SystemSettings]
WHERE [PropertyName] = @PropertyName
ORDER BY [SettingsName]
RETURN
GO
CREATE PROCEDURE [dbo].[GetSystemSettings]
	@SettingsName nvarchar(50)
AS
BEGIN

	SET NOCOUNT ON;

	SELECT
		[PropertyName],
		[PropertyValue],
		[PropertyValueInt]
	FROM
		[dbo].[SystemSettings]
	WHERE
		[SettingsName] = @SettingsName;
END
GO
-- The tags (TagType, TagTypeId) that documentation items with id @LinkedItemId carry. Migration 4750 drops the procedure.
CREATE PROCEDURE [dbo].[GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId]
(
	@LinkedItemId int,
	@TagType int,
	@TagTypeId int
)
AS
BEGIN
	SELECT
		[ID],
		[UserId],
		[TagType],
		[TagTypeId],
		[LinkedItemType],
		[LinkedItemId],
		[CreatedDate],
		[TagTypeName]
	FROM [dbo].[TaggedItems]
	WHERE [LinkedItemId] = @LinkedItemId AND [TagType] = @TagType AND [TagTypeId] = @TagTypeId
END
GO
-- The tags of a documentation item, as TaggedItem maps them.
CREATE PROCEDURE [dbo].[GetTaggedItemsByLinkedItemIdAndLinkedItemType]
(
	@LinkedItemId int,
	@LinkedItemType int
)
AS
BEGIN
	SELECT
		[ID],
		[UserId],
		[TagType],
		[TagTypeId],
		[LinkedItemType],
		[LinkedItemId],
		[CreatedDate],
		[TagTypeName]
	FROM [dbo].[TaggedItems]
	WHERE [LinkedItemId] = @LinkedItemId AND [LinkedItemType] = @LinkedItemType
	ORDER BY [ID]
END
GO
-- The pool's addresses a space can take: for a space of the system space (or pool 4), the free addresses of its
-- server (a virtual server: of the servers behind the service); otherwise the ones the parent space holds on the
-- service's server and has not given to an item. Pool 6 takes the free addresses of the space's server or none.
-- @OrgID is taken; migration 4810, which re-creates this procedure, filters by it.
CREATE PROCEDURE [dbo].[GetUnallottedIPAddresses]
	@PackageID int,
	@ServiceID int,
	@PoolID int = 0,
	@OrgID int = 0
AS
BEGIN

	DECLARE @ParentPackageID int
	DECLARE @ServerID int

	SELECT
		@ParentPackageID = ParentPackageID,
		@ServerID = ServerID
	FROM Packages
	WHERE PackageID = @PackageID

	IF (@PoolID = 6)
	BEGIN
		SELECT
			IP.AddressID,
			IP.ExternalIP,
			IP.InternalIP,
			IP.ServerID,
			IP.PoolID,
			IP.SubnetMask,
			IP.DefaultGateway
		FROM dbo.IPAddresses AS IP
		WHERE
			(IP.ServerID IS NULL OR IP.ServerID = @ServerID)
			AND IP.AddressID NOT IN (SELECT PIP.AddressID FROM dbo.PackageIPAddresses AS PIP)
			AND IP.PoolID = @PoolID
		ORDER BY IP.DefaultGateway, IP.ExternalIP
	END
	ELSE IF (@ParentPackageID = 1 OR @PoolID = 4)
	BEGIN
		IF EXISTS (SELECT * FROM Servers WHERE ServerID = @ServerID AND VirtualServer = 0)
		BEGIN
			SELECT
				IP.AddressID,
				IP.ExternalIP,
				IP.InternalIP,
				IP.ServerID,
				IP.PoolID,
				IP.SubnetMask,
				IP.DefaultGateway
			FROM dbo.IPAddresses AS IP
			WHERE
				IP.ServerID = @ServerID
				AND IP.AddressID NOT IN (SELECT PIP.AddressID FROM dbo.PackageIPAddresses AS PIP)
				AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
			ORDER BY IP.DefaultGateway, IP.ExternalIP
		END
		ELSE
		BEGIN
			SELECT
				IP.AddressID,
				IP.ExternalIP,
				IP.InternalIP,
				IP.ServerID,
				IP.PoolID,
				IP.SubnetMask,
				IP.DefaultGateway
			FROM dbo.IPAddresses AS IP
			WHERE
				IP.ServerID IN (SELECT SVC.ServerID FROM [dbo].[Services] AS SVC WHERE SVC.ServiceID = @ServiceID)
				AND IP.AddressID NOT IN (SELECT PIP.AddressID FROM dbo.PackageIPAddresses AS PIP)
				AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
			ORDER BY IP.DefaultGateway, IP.ExternalIP
		END
	END
	ELSE
	BEGIN
		SELECT @ServerID = S.ServerID FROM Services AS S
		WHERE S.ServiceID = @ServiceID

		SELECT
			IP.AddressID,
			IP.ExternalIP,
			IP.InternalIP,
			IP.ServerID,
			IP.PoolID,
			IP.SubnetMask,
			IP.DefaultGateway
		FROM dbo.PackageIPAddresses AS PIP
		INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
		WHERE
			PIP.PackageID = @ParentPackageID
			AND PIP.ItemID IS NULL
			AND (@PoolID = 0 OR @PoolID <> 0 AND IP.PoolID = @PoolID)
			AND IP.ServerID = @ServerID
		ORDER BY IP.DefaultGateway, IP.ExternalIP
	END
END
GO
-- The hosting add-ons the account may buy: the available add-ons of its owner.
CREATE PROCEDURE [dbo].[GetUserAvailableHostingAddons]
(
	@ActorId int,
	@UserId int
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

DECLARE @OwnerId int
SELECT @OwnerId = OwnerID FROM Users WHERE UserID = @UserId

SELECT
	HP.PlanID,
	HP.UserID,
	HP.PackageID,
	HP.ServerID,
	HP.PlanName,
	HP.PlanDescription,
	HP.Available,
	HP.IsAddon,
	HP.SetupPrice,
	HP.RecurringPrice,
	HP.RecurrenceUnit,
	HP.RecurrenceLength
FROM HostingPlans AS HP
WHERE HP.UserID = @OwnerId AND HP.IsAddon = 1 AND HP.Available = 1
ORDER BY HP.PlanName
RETURN
GO
-- The hosting plans (not add-ons) the account may get a space from: the available plans of its owner (@OwnerId, or the
-- account's own owner when it is 0).
CREATE PROCEDURE [dbo].[GetUserAvailableHostingPlans]
(
	@ActorId int,
	@UserId int,
	@OwnerId int = 0
)
AS
IF @OwnerId IS NULL OR @OwnerId = 0
SELECT @OwnerId = OwnerID FROM Users WHERE UserID = @UserId

IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0 AND dbo.CheckActorUserRights(@ActorId, @OwnerId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

SELECT
	HP.PlanID,
	HP.UserID,
	HP.PackageID,
	HP.ServerID,
	HP.PlanName,
	HP.PlanDescription,
	HP.Available,
	HP.IsAddon,
	HP.SetupPrice,
	HP.RecurringPrice,
	HP.RecurrenceUnit,
	HP.RecurrenceLength
FROM HostingPlans AS HP
WHERE HP.UserID = @OwnerId AND HP.IsAddon = 0 AND HP.Available = 1
ORDER BY HP.PlanName
RETURN
GO
-- The account, when the actor may read it (its password only for the account itself and its owners). Migration 2049
-- alters it.
CREATE PROCEDURE [dbo].[GetUserById]
(
 @ActorID int,
 @UserID int
)
AS
EXEC OpenCYNEDEXKey

 -- user can retrieve his own account, his users accounts
 -- and his reseller account (without pasword)
 SELECT
  U.UserID,
  U.RoleID,
  U.StatusID,
  U.SubscriberNumber,
  U.LoginStatusID,
  U.FailedLogins,
  U.OwnerID,
  U.Created,
  U.Changed,
  U.Comments,
  U.IsPeer,
  U.PeerRoleId,
  U.Username,
  CASE WHEN dbo.CanGetUserPassword(@ActorID, @UserID) = 1 THEN U.Password
  ELSE '' END AS Password,
  U.FirstName,
  U.LastName,
  U.Email,
  U.SecondaryEmail,
  U.Address,
  U.City,
  U.State,
  U.Country,
  U.Zip,
  U.PrimaryPhone,
  U.SecondaryPhone,
  U.Fax,
  U.HtmlMail,
  U.CompanyName,
  U.EcommerceEnabled,
  U.[AdditionalParams],
  U.TwoFactorToken,
  U.TwoFactorProvider,
  U.ScreenConnectUserName,
  U.ScreenConnectPassword,
  U.PhotoFileId,
  U.ThumbnailFileId,
  U.RequireExternalLogin
 FROM UsersDecrypted AS U
 WHERE U.UserID = @UserID
 AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 -- actor user rights

EXEC CloseCYNEDEXKey
RETURN
GO
-- The account with its password fields, for the server's own use (sign-in, tokens). Migration 2049 alters it.
CREATE PROCEDURE [dbo].[GetUserByIdInternally]
(
	@UserID int
)
AS
EXEC OpenCYNEDEXKey

	SELECT
		U.UserID,
		U.RoleID,
		U.StatusID,
		U.SubscriberNumber,
		U.LoginStatusID,
		U.FailedLogins,
		U.OwnerID,
		U.Created,
		U.Changed,
		U.Comments,
		U.IsPeer,
		U.PeerRoleId,
		U.Username,
		U.Password,
		U.Salt,
		U.FirstName,
		U.LastName,
		U.Email,
		U.SecondaryEmail,
		U.Address,
		U.City,
		U.State,
		U.Country,
		U.Zip,
		U.PrimaryPhone,
		U.SecondaryPhone,
		U.Fax,
		U.HtmlMail,
		U.CompanyName,
		U.EcommerceEnabled,
		U.[AdditionalParams],
		U.OneTimePasswordState,
		U.TwoFactorToken,
		U.TwoFactorProvider,
		U.PhotoFileId,
		U.ThumbnailFileId,
		U.RequireExternalLogin
	FROM UsersDecrypted AS U
	WHERE U.UserID = @UserID

EXEC CloseCYNEDEXKey
RETURN
GO
-- The account of that name, when the actor may read it. Migration 2049 alters it.
CREATE PROCEDURE [dbo].[GetUserByUsername]
(
 @ActorID int,
 @Username nvarchar(101)
)
AS
EXEC OpenCYNEDEXKey

 SELECT
  U.UserID,
  U.RoleID,
  U.StatusID,
  U.SubscriberNumber,
  U.LoginStatusID,
  U.FailedLogins,
  U.OwnerID,
  U.Created,
  U.Changed,
  U.Comments,
  U.IsPeer,
  U.PeerRoleId,
  U.Username,
  CASE WHEN dbo.CanGetUserPassword(@ActorID, UserID) = 1 THEN U.Password
  ELSE '' END AS Password,
  U.FirstName,
  U.LastName,
  U.Email,
  U.SecondaryEmail,
  U.Address,
  U.City,
  U.State,
  U.Country,
  U.Zip,
  U.PrimaryPhone,
  U.SecondaryPhone,
  U.Fax,
  U.HtmlMail,
  U.CompanyName,
  U.EcommerceEnabled,
  U.[AdditionalParams],
  U.TwoFactorToken,
  U.TwoFactorProvider,
  U.PasswordChanged,
  U.PhotoFileId,
  U.ThumbnailFileId,
  U.RequireExternalLogin
 FROM UsersDecrypted AS U
 WHERE U.Username = @Username
 AND dbo.CanGetUserDetails(@ActorID, UserID) = 1 -- actor user rights

EXEC CloseCYNEDEXKey
RETURN
GO
-- The account of that name with its password fields, for the server's own use (sign-in). Migration 2049 alters it.
CREATE PROCEDURE [dbo].[GetUserByUsernameInternally]
(
	@Username nvarchar(101)
)
AS
EXEC OpenCYNEDEXKey

	SELECT
		U.UserID,
		U.RoleID,
		U.StatusID,
		U.SubscriberNumber,
		U.LoginStatusID,
		U.FailedLogins,
		U.OwnerID,
		U.Created,
		U.Changed,
		U.Comments,
		U.IsPeer,
		U.PeerRoleId,
		U.Username,
		U.Password,
		U.Salt,
		U.FirstName,
		U.LastName,
		U.Email,
		U.SecondaryEmail,
		U.Address,
		U.City,
		U.State,
		U.Country,
		U.Zip,
		U.PrimaryPhone,
		U.SecondaryPhone,
		U.Fax,
		U.HtmlMail,
		U.CompanyName,
		U.EcommerceEnabled,
		U.[AdditionalParams],
		U.OneTimePasswordState,
		U.TwoFactorToken,
		U.TwoFactorProvider,
		U.PasswordChanged,
		U.PhotoFileId,
		U.ThumbnailFileId,
		U.RequireExternalLogin
	FROM UsersDecrypted AS U
	WHERE U.Username = @Username

EXEC CloseCYNEDEXKey
RETURN
GO
-- The count of the matching domains of the user's spaces, then one page of them. The filter and sort columns are
-- taken as column names (optionally table-qualified) and quoted; the values are parameters.
CREATE PROCEDURE [dbo].[GetUserDomainsPaged]
(
	@ActorId int,
	@UserId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN

-- check rights
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

DECLARE @condition nvarchar(700)
SET @condition = 'P.UserID = @UserId'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
	BEGIN
		DECLARE @FilterColumnName nvarchar(300)
		SET @FilterColumnName = ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1))
		IF @FilterColumnName IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL
		BEGIN
			RAISERROR('Invalid filter column', 16, 1)
			RETURN
		END
		SET @condition = @condition + ' AND ' + @FilterColumnName + ' LIKE @FilterValue'
	END
	ELSE
		SET @condition = @condition + ' AND (D.DomainName LIKE @FilterValue OR U.Username LIKE @FilterValue OR P.PackageName LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'D.DomainName ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @SortExpression IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @sql nvarchar(max)

SET @sql = '
SELECT COUNT(D.DomainID)
FROM Domains AS D
INNER JOIN Packages AS P ON D.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
WHERE ' + @condition + ';

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		D.DomainID
	FROM Domains AS D
	INNER JOIN Packages AS P ON D.PackageID = P.PackageID
	INNER JOIN Users AS U ON P.UserID = U.UserID
	LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
	LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
	WHERE ' + @condition + '
)
SELECT
	D.DomainID,
	D.PackageID,
	D.ZoneItemID,
	D.DomainItemID,
	D.DomainName,
	D.HostingAllowed,
	ISNULL(WS.ItemID, 0) AS WebSiteID,
	WS.ItemName AS WebSiteName,
	ISNULL(MD.ItemID, 0) AS MailDomainID,
	MD.ItemName AS MailDomainName,
	Z.ItemName AS ZoneName,
	D.IsSubDomain,
	D.IsInstantAlias,
	D.IsDomainPointer,
	D.CreationDate,
	D.ExpirationDate,
	D.LastUpdateDate,
	D.RegistrarName,
	D.IsDisableExpirationNotifications,
	D.WhoisLastRefreshedDate,
	D.IsUseForInstanceAliasHostnames,
	D.InstantAliasId,
	D.AllowHypervHostnames,
	D.AllowHypervForAllCustomers,
	D.Status,
	SBR.RouteId AS EmailSecurityRouteId,
	ISNULL(SRV.ServerID, 0) AS ServerID,
	ISNULL(SRV.ServerName, '''') AS ServerName,
	P.PackageName,
	P.UserID,
	U.Username
FROM TempItems AS TI
INNER JOIN Domains AS D ON TI.DomainID = D.DomainID
INNER JOIN Packages AS P ON D.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS WS ON D.WebSiteID = WS.ItemID
LEFT OUTER JOIN ServiceItems AS MD ON D.MailDomainID = MD.ItemID
LEFT OUTER JOIN ServiceItems AS Z ON D.ZoneItemID = Z.ItemID
LEFT OUTER JOIN SenderBasedRoutingDomains AS SBR ON SBR.DomainId = D.DomainID
LEFT OUTER JOIN Services AS S ON Z.ServiceID = S.ServiceID
LEFT OUTER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
WHERE TI.Row BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY TI.Row'

EXEC sp_executesql @sql, N'@UserId int, @FilterValue nvarchar(50), @StartRow int, @MaximumRows int',
	@UserId, @FilterValue, @StartRow, @MaximumRows

END
GO
-- The enterprise folders whose files an account may edit from Outlook on the web.
CREATE PROCEDURE [dbo].[GetUserEnterpriseFolderWithOwaEditPermission]
(
	@AccountID INT
)
AS
EXEC OpenCYNEDEXKey

SELECT
	SSF.ID,
	SSF.StorageSpaceId,
	SSF.Name,
	[Path] = dbo.NewFieldDecrypt(SSF.Path),
	UncPath = dbo.NewFieldDecrypt(SSF.UncPath),
	SSF.FsrmQuotaType,
	SSF.FsrmQuotaSizeBytes,
	SSF.AdministratorEmail,
	SSF.LimitPercent,
	SSF.Domain,
	SSF.ItemID,
	SSF.AccountID,
	SSF.FolderType
FROM EnterpriseFoldersOwaPermissions AS EFOP
INNER JOIN StorageSpaceFolders AS SSF ON SSF.ID = EFOP.FolderID
WHERE EFOP.AccountID = @AccountID

EXEC CloseCYNEDEXKey
GO
-- The account's external identity of that type.
CREATE PROCEDURE [dbo].[GetUserExternalLoginIdentity]
(
	@Type int,
	@UserId int
)
AS
SELECT [Identity] FROM UsersExternalLogins WHERE UserId = @UserId AND [Type] = @Type
RETURN
GO
-- The account bound to the external identity of that type.
CREATE PROCEDURE [dbo].[GetUserIdByByExternalIdentity]
(
	@Type int,
	@Identity nvarchar(256)
)
AS
SELECT TOP 1 UserId FROM UsersExternalLogins WHERE [Type] = @Type AND [Identity] = @Identity
RETURN
GO
-- 1 when the account may access the package.
CREATE PROCEDURE [dbo].[GetUserPackageAccess]
(
	@UserId int,
	@PackageId int
)
AS
SELECT dbo.CheckActorPackageRights(@UserId, @PackageId)
RETURN
GO
-- The account's latest @PasswordCount passwords (hash and salt), newest first.
CREATE PROCEDURE [dbo].[GetUserPasswordsHistory]
(
	@ActorId int,
	@UserId int,
	@PasswordCount int
)
AS
IF dbo.CanUpdateUserDetails(@ActorId, @UserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

SELECT TOP (CASE WHEN @PasswordCount > 0 THEN @PasswordCount ELSE 0 END)
	Id, UserId, Password, Salt, PasswordDate
FROM UserPasswords
WHERE UserId = @UserId
ORDER BY PasswordDate DESC, Id DESC
RETURN
GO
-- The peers of the account (all peers for 0), when the actor may read it. Migration 2049 alters it.
CREATE PROCEDURE [dbo].[GetUserPeers]
(
	@ActorID int,
	@UserID int
)
AS
EXEC OpenCYNEDEXKey

DECLARE @CanGetDetails bit

DECLARE @RealUserId int = CASE WHEN @UserID = 0 THEN 1 ELSE @UserID END
SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @RealUserId)

SELECT
	U.UserID,
	U.RoleID,
	U.PeerRoleId,
	U.StatusID,
	U.LoginStatusID,
	U.FailedLogins,
	U.OwnerID,
	U.Created,
	U.Changed,
	U.Comments,
	U.IsPeer,
	U.Username,
	U.FirstName,
	U.LastName,
	U.Email,
	U.HtmlMail,
	U.FullName,
	(U.FirstName + ' ' + U.LastName) AS FullName,
	U.CompanyName,
	U.EcommerceEnabled,
	U.PasswordChanged,
	U.TwoFactorProvider,
	U.LastLoginDate,
	U.ThumbnailFileId,
	U.RequireExternalLogin
FROM UsersDecrypted AS U
WHERE (@UserID = 0 OR U.OwnerID = @RealUserId)
AND IsPeer = 1
AND @CanGetDetails = 1 -- actor rights
ORDER BY U.Username

EXEC CloseCYNEDEXKey
RETURN
GO
-- The settings group of the account, or of the nearest owner that has it. Migration 4263 alters it.
CREATE PROCEDURE [dbo].[GetUserSettings]
(
	@ActorID int,
	@UserID int,
	@SettingsName nvarchar(60)
)
AS

-- check rights
IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

-- find which parent package has overriden NS
DECLARE @ParentUserID int, @TmpUserID int
SET @TmpUserID = @UserID

WHILE 10 = 10
BEGIN

	IF EXISTS
	(
		SELECT PropertyName FROM UserSettings
		WHERE SettingsName = @SettingsName AND UserID = @TmpUserID
	)
	BEGIN
		SELECT
			UserID,
			PropertyName,
			PropertyValue
		FROM
			UserSettings
		WHERE
			UserID = @TmpUserID AND
			SettingsName = @SettingsName

		BREAK
	END

	SET @ParentUserID = NULL --reset var

	-- get owner
	SELECT
		@ParentUserID = OwnerID
	FROM Users
	WHERE UserID = @TmpUserID

	IF @ParentUserID IS NULL -- the last parent
	BREAK

	SET @TmpUserID = @ParentUserID
END

RETURN
GO
-- The web services (group Web) of the user's spaces, each with its space.
CREATE PROCEDURE [dbo].[GetUserWebServices]
(
	@UserId int
)
AS
SELECT
	S.ServiceID,
	S.ServiceName,
	SRV.ServerName,
	P.PackageID AS PackageId,
	P.PackageName
FROM Packages AS P
INNER JOIN PackageServices AS PS ON P.PackageID = PS.PackageID
INNER JOIN Services AS S ON PS.ServiceID = S.ServiceID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN Providers AS PROV ON S.ProviderID = PROV.ProviderID
INNER JOIN ResourceGroups AS RG ON PROV.GroupID = RG.GroupID
WHERE
	P.UserID = @UserId
	AND RG.GroupName = N'Web'
ORDER BY P.PackageName, S.ServiceName

RETURN
GO
-- A page of the accounts below the account (directly, or at every level when @Recursive = 1; peers left out), of a status
-- and role when given (not 0), filtered by a fixed set of columns (Username, FullName, FirstName, LastName, CompanyName,
-- Email, SubscriberNumber) and sorted by one of them (or Created, StatusID, RoleID); the count first. Migration 2220
-- alters it.
CREATE PROCEDURE [dbo].[GetUsersPaged]
(
	@ActorID int,
	@UserID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@StatusID int,
	@RoleID int,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit
)
AS
EXEC OpenCYNEDEXKey

DECLARE @HasUserRights bit
SET @HasUserRights = dbo.CheckActorUserRights(@ActorID, @UserID)

DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, N'')))
DECLARE @SortDesc bit = CASE WHEN @SortName LIKE N'% DESC' THEN 1 ELSE 0 END
SET @SortName = LTRIM(RTRIM(REPLACE(REPLACE(@SortName, N' DESC', N''), N' ASC', N'')))
IF CHARINDEX(N'.', @SortName) > 0 SET @SortName = SUBSTRING(@SortName, CHARINDEX(N'.', @SortName) + 1, 50)

DECLARE @Users TABLE (RowNumber int, UserID int)

INSERT INTO @Users (RowNumber, UserID)
SELECT
	ROW_NUMBER() OVER (ORDER BY
		CASE WHEN @SortDesc = 0 THEN CASE @SortName
			WHEN N'Username' THEN U.Username WHEN N'FullName' THEN U.FullName WHEN N'FirstName' THEN U.FirstName
			WHEN N'LastName' THEN U.LastName WHEN N'CompanyName' THEN U.CompanyName WHEN N'Email' THEN U.Email
			WHEN N'SubscriberNumber' THEN U.SubscriberNumber END END ASC,
		CASE WHEN @SortDesc = 1 THEN CASE @SortName
			WHEN N'Username' THEN U.Username WHEN N'FullName' THEN U.FullName WHEN N'FirstName' THEN U.FirstName
			WHEN N'LastName' THEN U.LastName WHEN N'CompanyName' THEN U.CompanyName WHEN N'Email' THEN U.Email
			WHEN N'SubscriberNumber' THEN U.SubscriberNumber END END DESC,
		CASE WHEN @SortDesc = 0 AND @SortName = N'Created' THEN U.Created END ASC,
		CASE WHEN @SortDesc = 1 AND @SortName = N'Created' THEN U.Created END DESC,
		CASE WHEN @SortDesc = 0 AND @SortName IN (N'StatusID', N'RoleID') THEN CASE @SortName WHEN N'StatusID' THEN U.StatusID ELSE U.RoleID END END ASC,
		CASE WHEN @SortDesc = 1 AND @SortName IN (N'StatusID', N'RoleID') THEN CASE @SortName WHEN N'StatusID' THEN U.StatusID ELSE U.RoleID END END DESC,
		U.Username, U.UserID),
	U.UserID
FROM UsersDecrypted AS U
WHERE
	U.UserID <> @UserID AND U.IsPeer = 0 AND
	(
		(@Recursive = 0 AND U.OwnerID = @UserID) OR
		(@Recursive = 1 AND dbo.CheckUserParent(@UserID, U.UserID) = 1)
	)
	AND ((@StatusID = 0) OR (@StatusID > 0 AND U.StatusID = @StatusID))
	AND ((@RoleID = 0) OR (@RoleID > 0 AND U.RoleID = @RoleID))
	AND @HasUserRights = 1
	AND (@FilterValue IS NULL OR @FilterValue = N''
		OR (@FilterColumn = N'Username' AND U.Username LIKE @FilterValue)
		OR (@FilterColumn = N'FullName' AND U.FullName LIKE @FilterValue)
		OR (@FilterColumn = N'FirstName' AND U.FirstName LIKE @FilterValue)
		OR (@FilterColumn = N'LastName' AND U.LastName LIKE @FilterValue)
		OR (@FilterColumn = N'CompanyName' AND U.CompanyName LIKE @FilterValue)
		OR (@FilterColumn = N'Email' AND U.Email LIKE @FilterValue)
		OR (@FilterColumn = N'SubscriberNumber' AND U.SubscriberNumber LIKE @FilterValue)
		OR (ISNULL(@FilterColumn, N'') = N'' AND (U.Username LIKE @FilterValue OR U.FullName LIKE @FilterValue
			OR U.CompanyName LIKE @FilterValue OR U.Email LIKE @FilterValue)))

SELECT COUNT(UserID) FROM @Users

SELECT
	U.UserID,
	U.RoleID,
	U.StatusID,
	U.SubscriberNumber,
	U.LoginStatusID,
	U.FailedLogins,
	U.OwnerID,
	U.Created,
	U.Changed,
	dbo.GetItemComments(U.UserID, 'USER', @ActorID) AS Comments,
	U.IsPeer,
	U.Username,
	U.FirstName,
	U.LastName,
	U.Email,
	U.FullName,
	U.OwnerUsername,
	U.OwnerFirstName,
	U.OwnerLastName,
	U.OwnerRoleID,
	U.OwnerFullName,
	U.OwnerEmail,
	U.PackagesNumber,
	U.CompanyName,
	U.EcommerceEnabled
FROM @Users AS TU
INNER JOIN UsersDecrypted AS U ON TU.UserID = U.UserID
WHERE TU.RowNumber > @StartRow AND (@MaximumRows <= 0 OR TU.RowNumber <= @StartRow + @MaximumRows)
ORDER BY TU.RowNumber

EXEC CloseCYNEDEXKey
RETURN
GO
-- The number of accounts below the account (not peers, at every level) by status, then by role; nothing when the actor
-- may not read the account.
CREATE PROCEDURE [dbo].[GetUsersSummary]
(
	@ActorId int,
	@UserId int
)
AS
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

SELECT
	U.StatusID,
	COUNT(U.UserID) AS UsersNumber
FROM Users AS U
WHERE U.UserID <> @UserId AND U.IsPeer = 0 AND dbo.CheckUserParent(@UserId, U.UserID) = 1
GROUP BY U.StatusID
ORDER BY U.StatusID

SELECT
	U.RoleID,
	COUNT(U.UserID) AS UsersNumber
FROM Users AS U
WHERE U.UserID <> @UserId AND U.IsPeer = 0 AND dbo.CheckUserParent(@UserId, U.UserID) = 1
GROUP BY U.RoleID
ORDER BY U.RoleID
RETURN
GO
-- The virtual machines (VirtualMachine item types of the @GroupName group) of a package, or of it and its sub-packages
-- (@Recursive).
-- First result: the number of machines; second: the page (rows @StartRow + 1 .. @StartRow + @MaximumRows). The
-- filter and sort columns are taken from a fixed list (ItemName, Username, PackageName, ExternalIP, IPAddress).
CREATE PROCEDURE [dbo].[GetVirtualMachinesPaged]
(
	@ActorId int,
	@PackageId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit,
	@GroupName nvarchar(100) = N'VPS'
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @FilterName nvarchar(50) = REPLACE(REPLACE(LTRIM(RTRIM(ISNULL(@FilterColumn, ''))), 'SI.', ''), 'U.', '')
DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
DECLARE @SortDesc bit = 0
IF UPPER(RIGHT(@SortName, 5)) = ' DESC'
BEGIN
	SET @SortDesc = 1
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
END
ELSE IF UPPER(RIGHT(@SortName, 4)) = ' ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
SET @SortName = REPLACE(REPLACE(@SortName, 'SI.', ''), 'U.', '')

DECLARE @Items TABLE
(
	ItemPosition int IDENTITY(1,1),
	ItemID int
)

INSERT INTO @Items (ItemID)
SELECT VM.ItemID
FROM
(
	SELECT
		SI.ItemID,
		SI.ItemName,
		P.PackageName,
		U.Username,
		EIP.ExternalIP,
		PIP.IPAddress
	FROM Packages AS P
	INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
	INNER JOIN Users AS U ON P.UserID = U.UserID
	LEFT OUTER JOIN (
		SELECT PIA.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIA
		INNER JOIN IPAddresses AS IP ON PIA.AddressID = IP.AddressID
		WHERE PIA.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
	) AS EIP ON SI.ItemID = EIP.ItemID
	LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
	WHERE SI.ItemTypeID IN (SELECT SIT.ItemTypeID FROM ServiceItemTypes AS SIT
		INNER JOIN ResourceGroups AS RG ON RG.GroupID = SIT.GroupID
		WHERE RG.GroupName = @GroupName AND SIT.TypeName LIKE '%VirtualMachine%')
	AND ((@Recursive = 0 AND P.PackageID = @PackageId)
		OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageId, P.PackageID) = 1))
) AS VM
WHERE ISNULL(@FilterValue, '') = ''
	OR (@FilterName = '' AND (VM.ItemName LIKE @FilterValue OR VM.Username LIKE @FilterValue
		OR VM.ExternalIP LIKE @FilterValue OR VM.IPAddress LIKE @FilterValue))
	OR (@FilterName = 'ItemName' AND VM.ItemName LIKE @FilterValue)
	OR (@FilterName = 'Username' AND VM.Username LIKE @FilterValue)
	OR (@FilterName = 'PackageName' AND VM.PackageName LIKE @FilterValue)
	OR (@FilterName = 'ExternalIP' AND VM.ExternalIP LIKE @FilterValue)
	OR (@FilterName = 'IPAddress' AND VM.IPAddress LIKE @FilterValue)
ORDER BY
	CASE WHEN @SortDesc = 0 THEN
		CASE @SortName
			WHEN 'Username' THEN VM.Username
			WHEN 'PackageName' THEN VM.PackageName
			WHEN 'ExternalIP' THEN VM.ExternalIP
			WHEN 'IPAddress' THEN VM.IPAddress
			ELSE VM.ItemName
		END
	END ASC,
	CASE WHEN @SortDesc = 1 THEN
		CASE @SortName
			WHEN 'Username' THEN VM.Username
			WHEN 'PackageName' THEN VM.PackageName
			WHEN 'ExternalIP' THEN VM.ExternalIP
			WHEN 'IPAddress' THEN VM.IPAddress
			ELSE VM.ItemName
		END
	END DESC,
	VM.ItemID

SELECT COUNT(ItemID) FROM @Items

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	EIP.ExternalIP,
	PIP.IPAddress,
	CAST(NULL AS varchar(15)) AS VirtualIP
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN (
	SELECT PIA.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIA
	INNER JOIN IPAddresses AS IP ON PIA.AddressID = IP.AddressID
	WHERE PIA.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
) AS EIP ON SI.ItemID = EIP.ItemID
LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
WHERE TSI.ItemPosition BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY TSI.ItemPosition

RETURN
GO
-- The Hyper-V 2012 virtual machines (VPS2012 group items) of a package, or of it and its sub-packages (@Recursive):
-- GetVirtualMachinesPaged over the VPS2012 group.
CREATE PROCEDURE [dbo].[GetVirtualMachinesPaged2012]
(
	@ActorId int,
	@PackageId int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit
)
AS
EXEC [dbo].[GetVirtualMachinesPaged] @ActorId, @PackageId, @FilterColumn, @FilterValue, @SortColumn, @StartRow, @MaximumRows, @Recursive, N'VPS2012'
GO
-- The Hyper-V 2016 virtual machines of a package, or of it and its sub-packages (@Recursive). Migration 2028 alters it.
-- First result: the number of machines; second: the page (rows @StartRow + 1 .. @StartRow + @MaximumRows). The
-- filter and sort columns are taken from a fixed list (ItemName, Username, PackageName, ExternalIP, IPAddress).
CREATE PROCEDURE [dbo].[GetVirtualMachinesPaged2016]
(
	@ActorID int,
	@PackageID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit
)
AS
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)

DECLARE @FilterName nvarchar(50) = REPLACE(REPLACE(LTRIM(RTRIM(ISNULL(@FilterColumn, ''))), 'SI.', ''), 'U.', '')
DECLARE @SortName nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, '')))
DECLARE @SortDesc bit = 0
IF UPPER(RIGHT(@SortName, 5)) = ' DESC'
BEGIN
	SET @SortDesc = 1
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
END
ELSE IF UPPER(RIGHT(@SortName, 4)) = ' ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
SET @SortName = REPLACE(REPLACE(@SortName, 'SI.', ''), 'U.', '')

DECLARE @Items TABLE
(
	ItemPosition int IDENTITY(1,1),
	ItemID int
)

INSERT INTO @Items (ItemID)
SELECT VM.ItemID
FROM
(
	SELECT
		SI.ItemID,
		SI.ItemName,
		P.PackageName,
		U.Username,
		EIP.ExternalIP,
		PIP.IPAddress
	FROM Packages AS P
	INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
	INNER JOIN Users AS U ON P.UserID = U.UserID
	LEFT OUTER JOIN (
		SELECT PIA.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIA
		INNER JOIN IPAddresses AS IP ON PIA.AddressID = IP.AddressID
		WHERE PIA.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
	) AS EIP ON SI.ItemID = EIP.ItemID
	LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
	WHERE SI.ItemTypeID = 43 -- VPS2016
	AND ((@Recursive = 0 AND P.PackageID = @PackageID)
		OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, P.PackageID) = 1))
) AS VM
WHERE ISNULL(@FilterValue, '') = ''
	OR (@FilterName = '' AND (VM.ItemName LIKE @FilterValue OR VM.Username LIKE @FilterValue
		OR VM.ExternalIP LIKE @FilterValue OR VM.IPAddress LIKE @FilterValue))
	OR (@FilterName = 'ItemName' AND VM.ItemName LIKE @FilterValue)
	OR (@FilterName = 'Username' AND VM.Username LIKE @FilterValue)
	OR (@FilterName = 'PackageName' AND VM.PackageName LIKE @FilterValue)
	OR (@FilterName = 'ExternalIP' AND VM.ExternalIP LIKE @FilterValue)
	OR (@FilterName = 'IPAddress' AND VM.IPAddress LIKE @FilterValue)
ORDER BY
	CASE WHEN @SortDesc = 0 THEN
		CASE @SortName
			WHEN 'Username' THEN VM.Username
			WHEN 'PackageName' THEN VM.PackageName
			WHEN 'ExternalIP' THEN VM.ExternalIP
			WHEN 'IPAddress' THEN VM.IPAddress
			ELSE VM.ItemName
		END
	END ASC,
	CASE WHEN @SortDesc = 1 THEN
		CASE @SortName
			WHEN 'Username' THEN VM.Username
			WHEN 'PackageName' THEN VM.PackageName
			WHEN 'ExternalIP' THEN VM.ExternalIP
			WHEN 'IPAddress' THEN VM.IPAddress
			ELSE VM.ItemName
		END
	END DESC,
	VM.ItemID

SELECT COUNT(ItemID) FROM @Items

SELECT
	SI.ItemID,
	SI.ItemName,
	SI.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	EIP.ExternalIP,
	PIP.IPAddress,
	CAST(NULL AS varchar(15)) AS VirtualIP
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN (
	SELECT PIA.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIA
	INNER JOIN IPAddresses AS IP ON PIA.AddressID = IP.AddressID
	WHERE PIA.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
) AS EIP ON SI.ItemID = EIP.ItemID
LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
WHERE TSI.ItemPosition BETWEEN @StartRow + 1 AND @StartRow + @MaximumRows
ORDER BY TSI.ItemPosition

RETURN
GO
-- The virtual servers (groups of services of several servers), for an administrator only.
CREATE PROCEDURE [dbo].[GetVirtualServers]
(
	@ActorId int
)
AS
-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorId)

SELECT
	S.ServerID,
	S.ServerName,
	S.ServerUrl,
	(SELECT COUNT(VS.ServiceID) FROM VirtualServices AS VS WHERE S.ServerID = VS.ServerID) AS ServicesNumber,
	S.Comments,
	S.PrimaryGroupID,
	S.VirtualServer
FROM Servers AS S
WHERE S.VirtualServer = 1
AND @IsAdmin = 1
ORDER BY S.ServerName

RETURN
GO
-- The token's row while it has not expired.
CREATE PROCEDURE [dbo].[GetWebDavAccessTokenByAccessToken]
(
	@AccessToken UNIQUEIDENTIFIER
)
AS
SELECT Id, FilePath, AccessToken, ExpirationDate, AccountId, ItemId
FROM WebDavAccessTokens
WHERE AccessToken = @AccessToken AND ExpirationDate > GETDATE()
GO
CREATE PROCEDURE [dbo].[GetWebDavAccessTokenById]
(
	@Id INT
)
AS
SELECT Id, FilePath, AccessToken, ExpirationDate, AccountId, ItemId
FROM WebDavAccessTokens
WHERE Id = @Id
GO
CREATE PROCEDURE [dbo].[GetWebDavPortalUserSettingsByAccountId]
(
	@AccountID INT
)
AS
SELECT TOP 1 Id, AccountId, Settings
FROM WebDavPortalUsersSettings
WHERE AccountId = @AccountID
GO
-- Marks a remote AD user as imported (or not) as an organization account.
CREATE PROCEDURE [dbo].[ImportRemoteAdUser]
(
	@Id INT,
	@IsImported BIT = 1
)
AS
UPDATE RemoteAdUsers SET IsImported = ISNULL(@IsImported, 1) WHERE ID = @Id
RETURN
GO
-- 1 when the account has a pending password reset.
CREATE PROCEDURE [dbo].[IsExistsAccountPasswordResetState]
(
	@AccountId int
)
AS
BEGIN
	SELECT CAST(CASE WHEN EXISTS (SELECT 1 FROM [dbo].[ExchangeAccountPasswordResetState] WHERE [AccountID] = @AccountId)
		THEN 1 ELSE 0 END AS bit)
END
GO
-- 1 when the site's latest finished scan found a virus (ClamScanResults.VirusDetected = 2).
CREATE PROCEDURE [dbo].[IsSiteInfected]
(
	@SiteId int
)
AS
SELECT CAST(CASE WHEN (SELECT TOP 1 [Result] FROM [dbo].[AntivirusScanHistory]
	WHERE [SiteID] = @SiteId AND [Result] IS NOT NULL AND [Result] <> 0
	ORDER BY [ScanId] DESC) = 2 THEN 1 ELSE 0 END AS bit)

RETURN
GO
CREATE PROCEDURE [dbo].[LyncUserExists]
(
	@AccountID int,
	@SipAddress nvarchar(300)
)
AS
SELECT CAST(CASE WHEN EXISTS(SELECT * FROM LyncUsers WHERE SipAddress = @SipAddress AND AccountID <> @AccountID) THEN 1 ELSE 0 END AS bit)
RETURN
GO
-- Fills CacheAllocatedQuotas with every quota's allocated value for the package, unless it is there already. Migration
-- 4249 alters it.
CREATE PROCEDURE [dbo].[MakeCacheAllocatedQuotas]
(
	@PackageID int
)
AS

BEGIN TRY

IF @PackageId IS NOT NULL AND NOT EXISTS (SELECT * FROM CacheAllocatedQuotas WHERE PackageId = @PackageId)
BEGIN
	INSERT INTO CacheAllocatedQuotas ([PackageId],[QuotaId],[QuotaValue])
	SELECT @PackageID, Q.QuotaID, dbo.GetPackageAllocatedQuota(@PackageID, Q.QuotaID)
	FROM Quotas as Q
END
END TRY
BEGIN CATCH
	DELETE CacheAllocatedQuotas WHERE [PackageId] = @PackageID;
END CATCH

RETURN
GO
-- Maps a remote AD user to an organization account; no @MappedAccountId removes the mapping.
CREATE PROCEDURE [dbo].[MapRemoteAdUser]
(
	@ID INT,
	@MappedAccountId INT = NULL
)
AS
UPDATE RemoteAdUsers SET MappedAccountId = NULLIF(@MappedAccountId, 0) WHERE ID = @ID
RETURN
GO
CREATE PROCEDURE [dbo].[MoveExchangeAccountAnotherOrganization]
(
	@ItemID int,
	@AccountID int
)
AS
UPDATE ExchangeAccounts
SET ItemID = @ItemID
WHERE AccountID = @AccountID
RETURN
GO
-- Puts the item on another service (administrators only).
CREATE PROCEDURE [dbo].[MoveServiceItem]
(
	@ActorId int,
	@ItemID int,
	@DestinationServiceId int
)
AS

IF dbo.CheckIsUserAdmin(@ActorId) = 0
BEGIN
	RAISERROR('You are not allowed to move service items', 16, 1)
	RETURN
END

UPDATE ServiceItems SET ServiceID = @DestinationServiceId
WHERE ItemID = @ItemID

RETURN
GO
-- Opens the data encryption key for the session when it exists (the first-install flow creates it through
-- CreateMasterKey). Migration 5014 re-creates it in this form.
CREATE PROCEDURE [dbo].[OpenCYNEDEXKey]
AS
	IF EXISTS (SELECT * FROM sys.symmetric_keys WHERE name = 'CYNEDEXSymmetricKey')
		EXEC ('OPEN SYMMETRIC KEY CYNEDEXSymmetricKey DECRYPTION BY CERTIFICATE CYNEDEXEncryptCert');
GO
-- Marks a collection's account for removal (applied by RemoveMarkedRDSCollectionUsers).
CREATE PROCEDURE [dbo].[RDSCollectionUsersMarkForDeletion]
(
	@AccountId int,
	@RdsCollectionId int
)
AS
UPDATE RDSCollectionUsers SET MarkedForDeletion = 1
WHERE AccountID = @AccountId AND RDSCollectionId = @RdsCollectionId
RETURN
GO
-- Applies the collection's pending changes: new accounts and local administrators become current, the marks are cleared.
CREATE PROCEDURE [dbo].[RDSCollectionUsersResetParams]
(
	@CollectionId int
)
AS
UPDATE RDSCollectionUsers SET IsLocalAdmin = 1 WHERE RDSCollectionId = @CollectionId AND AdminNewRecord = 1
UPDATE RDSCollectionUsers SET
	NewRecord = 0,
	MarkedForDeletion = 0,
	AdminNewRecord = 0,
	AdminMarkedForDeletion = 0
WHERE RDSCollectionId = @CollectionId
RETURN
GO
-- Marks a collection's local administrator for removal (applied by RemoveMarkedRDSLocalAdmins).
CREATE PROCEDURE [dbo].[RDSLocalAdminsMarkForDeletion]
(
	@AccountId int,
	@RdsCollectionId int
)
AS
UPDATE RDSCollectionUsers SET AdminMarkedForDeletion = 1
WHERE AccountID = @AccountId AND RDSCollectionId = @RdsCollectionId
RETURN
GO
-- Locks the account after too many failed sign-ins, unlocks it when the lock-out time is over, and forgets failed
-- attempts older than the reset time. Migration 4766 alters it.
CREATE PROCEDURE [dbo].[RecalcUserLockout]
(
    @UserID int,
    @LockOutMinutes int,
    @LockOutThreshold int,
    @AttemptResetMinutes int
)
AS

IF (@LockOutMinutes < 0 OR @LockOutThreshold < 0 OR @AttemptResetMinutes < 0)
    RETURN

DECLARE @FailedLogins int = 0
DECLARE @LoginStatusId int = 0
DECLARE @FailedLoginUtc DATETIME = 0
DECLARE @LoginLockedUtc DATETIME = 0

SELECT
    @FailedLogins = isnull(FailedLogins, 0),
    @LoginStatusId = isnull(LoginStatusID, 0),
    @FailedLoginUtc = isnull(FailedLoginUtc, GETUTCDATE()),
    @LoginLockedUtc = isnull(LoginLockedUtc, GETUTCDATE())
FROM Users WHERE UserID = @UserID

IF @LoginStatusId = 2
BEGIN
    IF @LockOutMinutes > 0 AND DATEADD(minute, @LockOutMinutes, @LoginLockedUtc) < GETUTCDATE()
        UPDATE Users SET LoginStatusID = 0, FailedLogins = 0, LoginLockedUtc = NULL, FailedLoginUtc = NULL WHERE UserID = @UserID

    RETURN;
END

IF @AttemptResetMinutes > 0 AND DATEADD(minute, @AttemptResetMinutes, @FailedLoginUtc) < GETUTCDATE()
BEGIN
    UPDATE Users SET FailedLogins = 0, FailedLoginUtc = NULL WHERE UserID = @UserID
    RETURN
END

IF (@FailedLogins >= @LockOutThreshold)
BEGIN
    UPDATE Users SET LoginStatusID = 2, LoginLockedUtc = GETUTCDATE() WHERE UserID = @UserID
    RETURN
END
GO
-- The organization's licence rows whose account is no longer one of its accounts.
CREATE PROCEDURE [dbo].[RemovO365UserLicensesForOrphanedUsers]
(
	@ItemId int
)
AS
DELETE L
FROM [dbo].[O365UserLicenses] AS L
WHERE L.[ItemID] = @ItemId
	AND NOT EXISTS (SELECT 1 FROM [dbo].[ExchangeAccounts] AS EA WHERE EA.[AccountID] = L.[AccountID] AND EA.[ItemID] = @ItemId)
GO
-- Ends an account's pending password reset. When the password was reset (@IsPasswordReseted) the state is kept in
-- ExchangeAccountPasswordResetStateArchive with the time of the reset.
CREATE PROCEDURE [dbo].[RemoveAccountPasswordResetState]
(
	@AccountId int,
	@IsPasswordReseted bit
)
AS
BEGIN
	BEGIN TRAN

	IF @IsPasswordReseted = 1
		INSERT INTO [dbo].[ExchangeAccountPasswordResetStateArchive]
			([AccountID], [NotifyAfter], [RestoreType], [Address], [ResetReason], [NumberOfReminders], [LastReminderTime], [TimeOfPasswordReset])
		SELECT [AccountID], [NotifyAfter], [RestoreType], [Address], [ResetReason], [NumberOfReminders], [LastReminderTime], GETDATE()
		FROM [dbo].[ExchangeAccountPasswordResetState]
		WHERE [AccountID] = @AccountId

	DELETE FROM [dbo].[ExchangeAccountPasswordResetState]
	WHERE [AccountID] = @AccountId

	COMMIT TRAN
END
GO
CREATE PROCEDURE [dbo].[RemoveAllO365OfferResourceGroups]
(
	@OfferId nvarchar(200)
)
AS
DELETE FROM [dbo].[O365OfferResourceGroups]
WHERE [OfferId] = @OfferId
GO
CREATE PROCEDURE [dbo].[RemoveAllO365UserLicenses]
(
	@AccountID int
)
AS
DELETE FROM [dbo].[O365UserLicenses]
WHERE [AccountID] = @AccountID
GO
CREATE PROCEDURE [dbo].[RemoveChocoPackageFromRDSServer]
(
	@ServerId INT,
	@PackageId INT
)
AS
DELETE FROM RDSServerChocoPackages WHERE RdsServerId = @ServerId AND PackageId = @PackageId
RETURN
GO
-- Removes a Chocolatey feed with its packages and their installations on the RDS servers.
CREATE PROCEDURE [dbo].[RemoveChocoSource]
(
	@Id INT
)
AS
BEGIN TRAN
DELETE FROM RDSServerChocoPackages WHERE PackageId IN (SELECT ID FROM ChocoSourcePackages WHERE SourceID = @Id)
DELETE FROM ChocoSourcePackages WHERE SourceID = @Id
DELETE FROM ChocoSources WHERE Id = @Id
COMMIT TRAN
RETURN
GO
CREATE PROCEDURE [dbo].[RemoveExchangeAccountArchive]
(
	@AccountID int,
	@ArchiveId int
)
AS
DELETE FROM ExchangeAccountsArchives
WHERE AccountId = @AccountID AND ID = @ArchiveId
RETURN
GO
CREATE PROCEDURE [dbo].[RemoveExchangeDynamicDistributionGroup]
(
	@IdentityGuid uniqueidentifier
)
AS
DELETE FROM ExchangeDynamicDistributionGroup
WHERE IdentityGuid = @IdentityGuid
RETURN
GO
-- Removes the quota of a Helicon Zoo engine and its values in plans and packages.
CREATE PROCEDURE [dbo].[RemoveHeliconZooQuota]
(
	@GroupId int,
	@EngineName nvarchar(100)
)
AS
DECLARE @QuotaID int
SELECT @QuotaID = QuotaID FROM Quotas WHERE GroupID = @GroupId AND QuotaName = N'HeliconZoo.' + @EngineName

IF @QuotaID IS NULL
RETURN

BEGIN TRAN
DELETE FROM HostingPlanQuotas WHERE QuotaID = @QuotaID
DELETE FROM PackageQuotas WHERE QuotaID = @QuotaID
DELETE FROM CacheAllocatedQuotas WHERE QuotaId = @QuotaID
DELETE FROM Quotas WHERE QuotaID = @QuotaID
COMMIT TRAN
RETURN
GO
-- Removes the collection's accounts marked for removal.
CREATE PROCEDURE [dbo].[RemoveMarkedRDSCollectionUsers]
(
	@RdsCollectionId int
)
AS
DELETE FROM RDSCollectionUsers WHERE RDSCollectionId = @RdsCollectionId AND MarkedForDeletion = 1
RETURN
GO
-- Takes the local administrator role from the collection's accounts marked for it.
CREATE PROCEDURE [dbo].[RemoveMarkedRDSLocalAdmins]
(
	@RdsCollectionId int
)
AS
UPDATE RDSCollectionUsers SET IsLocalAdmin = 0, AdminMarkedForDeletion = 0, AdminNewRecord = 0
WHERE RDSCollectionId = @RdsCollectionId AND AdminMarkedForDeletion = 1
RETURN
GO
-- Approves an account that signed itself up (it no longer needs approving).
CREATE PROCEDURE [dbo].[RemoveNeedApprovingForUser]
(
	@UserId int
)
AS
UPDATE Users SET NeedApproving = 0, Changed = GETDATE() WHERE UserID = @UserId
RETURN
GO
-- The account's licences other than the external ones (those the organization did not assign through this panel).
CREATE PROCEDURE [dbo].[RemoveOwnO365UserLicenses]
(
	@AccountID int
)
AS
DELETE FROM [dbo].[O365UserLicenses]
WHERE [AccountID] = @AccountID AND ([IsExternal] IS NULL OR [IsExternal] = 0)
GO
-- Removes every RDP setting value of a collection.
CREATE PROCEDURE [dbo].[RemoveRDSCollectionCustomSettings]
(
	@RdsCollectionId int
)
AS
DELETE FROM RDSCollectionCustomSettings WHERE RdsCollectionId = @RdsCollectionId
RETURN
GO
CREATE PROCEDURE [dbo].[RemoveRDSServerFromCollection]
(
	@ServerId int
)
AS
UPDATE RDSServers SET RDSCollectionId = NULL
WHERE ID = @ServerId

RETURN
GO
CREATE PROCEDURE [dbo].[RemoveRDSServerFromOrganization]
(
	@ServerId int
)
AS
UPDATE RDSServers
SET ItemID = NULL
WHERE ID = @ServerId
RETURN
GO
-- Removes an account from a collection.
CREATE PROCEDURE [dbo].[RemoveRDSUserFromRDSCollection]
(
	@RdsCollectionId int,
	@AccountID int
)
AS
DELETE FROM RDSCollectionUsers WHERE RDSCollectionId = @RdsCollectionId AND AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[RemoveStorageSpace]
(
	@Id INT
)
AS
DELETE FROM StorageSpaces WHERE ID = @Id
RETURN
GO
-- Removes a storage space folder with its Outlook on the web edit rights.
CREATE PROCEDURE [dbo].[RemoveStorageSpaceFolder]
(
	@Id INT
)
AS
DELETE FROM EnterpriseFoldersOwaPermissions WHERE FolderID = @Id
DELETE FROM StorageSpaceFolders WHERE ID = @Id
RETURN
GO
-- Removes a storage space level with its resource groups.
CREATE PROCEDURE [dbo].[RemoveStorageSpaceLevel]
(
	@Id INT
)
AS
DELETE FROM StorageSpaceLevelResourceGroups WHERE LevelId = @Id
DELETE FROM StorageSpaceLevels WHERE ID = @Id
RETURN
GO
CREATE PROCEDURE [dbo].[RemoveStorageSpaceLevelResourceGroups]
(
	@LevelId INT
)
AS
DELETE FROM StorageSpaceLevelResourceGroups WHERE LevelId = @LevelId
RETURN
GO
-- Sets a new recovery password for the database master key. Migration 2103 alters it (and adds VerifyRestorePassword,
-- which checks the old one first).
CREATE PROCEDURE [dbo].[ResetRecoveryPassword]
(
	@NewPassword NVARCHAR(MAX)
)
AS
	DECLARE @SQL NVARCHAR(MAX) =
	'ALTER MASTER KEY REGENERATE WITH ENCRYPTION BY PASSWORD = ''' + REPLACE(@NewPassword, '''', '''''') + ''''

	EXEC sp_ExecuteSQL @SQL
GO
-- Restores the database master key from a backup file (its password @DecyprtPassword) with a new recovery password, and
-- protects it again by the service master key so it opens without a password.
CREATE PROCEDURE [dbo].[RestoreMasterKey]
(
	@FileName NVARCHAR(MAX),
	@DecyprtPassword NVARCHAR(MAX),
	@EncyprtPassword NVARCHAR(MAX)
)
AS
	DECLARE @sql NVARCHAR(MAX) = N'RESTORE MASTER KEY FROM FILE = ''' + REPLACE(@FileName, '''', '''''') + N''''
		+ N' DECRYPTION BY PASSWORD = ''' + REPLACE(@DecyprtPassword, '''', '''''') + N''''
		+ N' ENCRYPTION BY PASSWORD = ''' + REPLACE(@EncyprtPassword, '''', '''''') + N''''

	EXEC sp_executesql @sql

	SET @sql = N'OPEN MASTER KEY DECRYPTION BY PASSWORD = ''' + REPLACE(@EncyprtPassword, '''', '''''') + N''';'
		+ N' ALTER MASTER KEY ADD ENCRYPTION BY SERVICE MASTER KEY;'
		+ N' CLOSE MASTER KEY;'

	EXEC sp_executesql @sql
GO
-- After the database moved to another SQL Server: opens the master key with its recovery password and protects it by this
-- server's service master key, so the data encryption key opens again.
CREATE PROCEDURE [dbo].[RestoreMasterKeyWithPassword]
(
	@Password NVARCHAR(MAX)
)
AS
	DECLARE @sql NVARCHAR(MAX) = N'OPEN MASTER KEY DECRYPTION BY PASSWORD = ''' + REPLACE(@Password, '''', '''''') + N''';'
		+ N' ALTER MASTER KEY ADD ENCRYPTION BY SERVICE MASTER KEY;'
		+ N' CLOSE MASTER KEY;'

	EXEC sp_executesql @sql
GO
CREATE PROCEDURE [dbo].[SearchExchangeAccount]
(
	@ActorId int,
	@AccountType int,
	@PrimaryEmailAddress nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

SELECT
	E.AccountID,
	E.ItemID,
	SI.PackageID,
	E.AccountType,
	E.AccountName,
	E.DisplayName,
	E.PrimaryEmailAddress,
	E.MailEnabledPublicFolder,
	E.MailboxManagerActions,
	E.SamAccountName,
	E.SubscriberNumber,
	E.UserPrincipalName,
	E.MailboxPlanId,
	E.LevelID,
	E.IsVIP,
	E.IsO365Account,
	E.AccountStatus
FROM ExchangeAccountsDecrypted AS E
INNER JOIN ServiceItems AS SI ON E.ItemID = SI.ItemID
WHERE
	E.PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress))
	AND E.AccountType = @AccountType
	AND dbo.CheckActorPackageRights(@ActorId, SI.PackageID) = 1

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[SearchExchangeAccounts]
(
	@ActorID int,
	@ItemID int,
	@UserId int,
	@IncludeMailboxes bit,
	@IncludeSharedMailboxes bit,
	@IncludeContacts bit,
	@IncludeDistributionLists bit,
	@IncludeRooms bit,
	@IncludeEquipment bit,
	@IncludeSecurityGroups bit,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50)
)
AS
IF (@ItemID > 0)
BEGIN
	DECLARE @PackageID int
	SELECT @PackageID = PackageID FROM ServiceItems
	WHERE ItemID = @ItemID

	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	BEGIN
		RAISERROR('You are not allowed to access this package', 16, 1)
		RETURN
	END
END
ELSE
BEGIN
	IF EXISTS (SELECT Packages.PackageID
		FROM ServiceItems
		JOIN Packages ON Packages.PackageID = ServiceItems.PackageID
		JOIN ExchangeOrganizations ON ExchangeOrganizations.ItemID = ServiceItems.ItemID
		WHERE Packages.UserID = @UserId AND dbo.CheckActorPackageRights(@ActorID, Packages.PackageID) = 0)
	BEGIN
		RAISERROR('You are not allowed to access this package', 16, 1)
		RETURN
	END
END

IF @FilterColumn IS NULL SET @FilterColumn = ''
IF @FilterValue IS NULL SET @FilterValue = ''
IF @FilterColumn <> '' AND (PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL)
BEGIN
	RAISERROR('Invalid filter column', 16, 1)
	RETURN
END

DECLARE @condition nvarchar(1000)
SET @condition = '
((@IncludeMailboxes = 1 AND EA.AccountType = 1)
OR (@IncludeSharedMailboxes = 1 AND EA.AccountType = 10)
OR (@IncludeContacts = 1 AND EA.AccountType = 2)
OR (@IncludeDistributionLists = 1 AND EA.AccountType = 3)
OR (@IncludeRooms = 1 AND EA.AccountType = 5)
OR (@IncludeEquipment = 1 AND EA.AccountType = 6)
OR (@IncludeSecurityGroups = 1 AND EA.AccountType = 8)) '

IF (@ItemID > 0)
	SET @condition = @condition + ' AND EA.ItemID = @ItemID '
ELSE
	SET @condition = @condition + ' AND EA.ItemID IN (SELECT ServiceItems.ItemID
FROM ServiceItems
JOIN Packages ON Packages.PackageID = ServiceItems.PackageID
JOIN ExchangeOrganizations ON ExchangeOrganizations.ItemID = ServiceItems.ItemID
WHERE Packages.UserID = @UserId) '

IF @FilterColumn <> '' AND @FilterValue <> ''
	SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'

DECLARE @sql nvarchar(3500)
SET @sql = '
SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountType,
	EA.AccountName,
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.MailEnabledPublicFolder,
	EA.SubscriberNumber,
	EA.UserPrincipalName,
	isnull(SSL.Color, ''FFFFFF'') AS Color
FROM ExchangeAccountsDecrypted AS EA
LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
WHERE ' + @condition + '
ORDER BY EA.DisplayName'

EXEC OpenCYNEDEXKey

EXEC sp_executesql @sql, N'@ItemID int, @UserId int, @IncludeMailboxes bit, @IncludeSharedMailboxes bit,
	@IncludeContacts bit, @IncludeDistributionLists bit, @IncludeRooms bit, @IncludeEquipment bit, @IncludeSecurityGroups bit,
	@FilterValue nvarchar(50)',
	@ItemID, @UserId, @IncludeMailboxes, @IncludeSharedMailboxes, @IncludeContacts, @IncludeDistributionLists, @IncludeRooms,
	@IncludeEquipment, @IncludeSecurityGroups, @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[SearchOrganizationAccounts]
(
	@ActorID int,
	@ItemID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@IncludeMailboxes bit
)
AS
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

IF @FilterColumn IS NULL SET @FilterColumn = ''
IF @FilterValue IS NULL SET @FilterValue = ''
IF @FilterColumn <> '' AND (PARSENAME(@FilterColumn, 1) IS NULL OR PARSENAME(@FilterColumn, 3) IS NOT NULL)
BEGIN
	RAISERROR('Invalid filter column', 16, 1)
	RETURN
END

IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'EA.DisplayName ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF RIGHT(@SortColumn, 5) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF RIGHT(@SortColumn, 4) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

IF PARSENAME(@SortColumn, 1) IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

DECLARE @condition nvarchar(1000)
SET @condition = '
(EA.AccountType = 7 OR ((EA.AccountType = 1 OR EA.AccountType = 5 OR EA.AccountType = 6 OR EA.AccountType = 10) AND @IncludeMailboxes = 1))
AND EA.ItemID = @ItemID
'

IF EXISTS (SELECT * FROM Users WHERE UserID = @ActorID AND IsPeer = 1 AND ISNULL(PeerAllLocations, CAST(1 AS bit)) = 0)
	SET @condition = @condition + ' AND EA.OrganizationLocationId IN (SELECT LocationId FROM PeerUserLocations WHERE UserId = @ActorID) '

IF @FilterColumn <> '' AND @FilterValue <> ''
	SET @condition = @condition + ' AND ' + ISNULL(QUOTENAME(PARSENAME(@FilterColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@FilterColumn, 1)) + ' LIKE @FilterValue'

DECLARE @sql nvarchar(3500)
SET @sql = '
SELECT
	EA.AccountID,
	EA.ItemID,
	EA.AccountType,
	EA.AccountName,
	EA.SamAccountName,
	EA.DisplayName,
	EA.PrimaryEmailAddress,
	EA.SubscriberNumber,
	EA.UserPrincipalName,
	EA.LevelID,
	isnull(SSL.Color, ''FFFFFF'') AS Color,
	EA.IsVIP,
	(CASE WHEN LU.AccountID IS NULL THEN ''false'' ELSE ''true'' END) as IsLyncUser
FROM ExchangeAccountsDecrypted AS EA
LEFT JOIN LyncUsers AS LU ON LU.AccountID = EA.AccountID
LEFT OUTER JOIN SupportServiceLevels AS SSL ON EA.LevelID = SSL.LevelID
WHERE ' + @condition + '
ORDER BY ' + ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

EXEC OpenCYNEDEXKey

EXEC sp_executesql @sql, N'@ItemID int, @ActorID int, @IncludeMailboxes bit, @FilterValue nvarchar(50)',
	@ItemID, @ActorID, @IncludeMailboxes, @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO
-- The count of the items of the type (0: any searchable type) in the spaces of the user and the users below it whose
-- name matches, then one page of them with their space and owner. The sort column is taken as a column name
-- (optionally table-qualified) and quoted; the values are parameters.
CREATE PROCEDURE [dbo].[SearchServiceItemsPaged]
(
	@ActorId int,
	@UserId int,
	@ItemTypeId int,
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
BEGIN

-- check rights
IF dbo.CheckActorUserRights(@ActorId, @UserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

IF @FilterValue IS NULL
SET @FilterValue = ''

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'SI.ItemName ASC'

DECLARE @SortDirection nvarchar(5) = ''
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END

DECLARE @SortExpression nvarchar(300)
SET @SortExpression = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection
IF @SortExpression IS NULL OR PARSENAME(@SortColumn, 3) IS NOT NULL
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

DECLARE @sql nvarchar(3500)

SET @sql = '
DECLARE @Found AS TABLE
(
	ItemID int
);

INSERT INTO @Found (ItemID)
SELECT SI.ItemID
FROM ServiceItems AS SI
INNER JOIN ServiceItemTypes AS IT ON SI.ItemTypeID = IT.ItemTypeID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN dbo.UsersTree(@UserId, 1) AS UT ON P.UserID = UT.UserID
WHERE
	((@ItemTypeId = 0 AND IT.Searchable = 1) OR SI.ItemTypeID = @ItemTypeId)
	AND (@FilterValue = '''' OR SI.ItemName LIKE @FilterValue);

SELECT COUNT(ItemID) FROM @Found;

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortExpression + ') as Row,
		SI.ItemID
	FROM @Found AS F
	INNER JOIN ServiceItems AS SI ON F.ItemID = SI.ItemID
	INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
	INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
)
SELECT
	SI.ItemID,
	SI.ItemName,
	SI.ItemTypeID,
	P.PackageID,
	P.PackageName,
	P.StatusID,
	P.PurchaseDate,
	U.UserID,
	U.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	U.RoleID,
	U.Email
FROM TempItems AS TI
INNER JOIN ServiceItems AS SI ON TI.ItemID = SI.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
WHERE TI.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows
ORDER BY TI.Row'

EXEC sp_executesql @sql, N'@UserId int, @ItemTypeId int, @FilterValue nvarchar(50), @StartRow int, @MaximumRows int',
	@UserId, @ItemTypeId, @FilterValue, @StartRow, @MaximumRows

EXEC CloseCYNEDEXKey

END
GO
-- Whether a peer sees all the locations of its owner's organizations (AllLocations), then the peer's own
-- locations (PeerUserLocations.LocationId), which the reader puts in UserPeerLocationsInfo.LocationIds.
CREATE PROCEDURE [dbo].[SelectUserPeerLocations]
(
	@UserId INT
)
AS
SELECT
	U.UserID AS UserId,
	AllLocations = CAST(ISNULL(U.PeerAllLocations, 1) AS bit)
FROM Users AS U
WHERE U.UserID = @UserId

SELECT LocationId FROM PeerUserLocations WHERE UserId = @UserId
GO
-- Stores the response a token's message got (e.g. the SMS gateway's), encrypted like the SMS response.
CREATE PROCEDURE [dbo].[SetAccessTokenResponseMessage]
(
	@AccessToken uniqueidentifier,
	@Response nvarchar(max)
)
AS
EXEC OpenCYNEDEXKey

UPDATE AccessTokens SET ResponseMessage = dbo.NewFieldEncrypt(@Response) WHERE AccessTokenGuid = @AccessToken

EXEC CloseCYNEDEXKey
RETURN
GO
-- Stores the SMS response of an access token. Migration 33 alters it.
CREATE PROCEDURE [dbo].[SetAccessTokenSmsResponse]
(
	@AccessToken UNIQUEIDENTIFIER,
	@SmsResponse varchar(100)
)
AS
EXEC OpenCYNEDEXKey

UPDATE [dbo].[AccessTokens] SET [SmsResponse] = dbo.NewFieldEncrypt(@SmsResponse) WHERE [AccessTokenGuid] = @AccessToken

EXEC CloseCYNEDEXKey
RETURN
GO
-- Binds a folder to an account (a personal folder) or unbinds it (@AccountId NULL), with the folder's new type.
CREATE PROCEDURE [dbo].[SetAccountToStorageSpaceFolder]
(
	@FolderId INT,
	@AccountId INT = NULL,
	@FolderType INT
)
AS
UPDATE StorageSpaceFolders
SET AccountID = @AccountId, FolderType = @FolderType
WHERE ID = @FolderId
RETURN
GO
-- Sets what the certificate file tells of a documentation certificate: expiry, subject and alternative names.
CREATE PROCEDURE [dbo].[SetCertificateAttrs]
(
	@Id int,
	@Expires datetime = NULL,
	@Subject nvarchar(256) = NULL,
	@SubjectAlternativeNames nvarchar(256) = NULL
)
AS
BEGIN
	UPDATE [dbo].[Certificates]
	SET [Expires] = @Expires,
		[Subject] = @Subject,
		[SubjectAlternativeNames] = @SubjectAlternativeNames
	WHERE [ID] = @Id
END
GO
-- Sets the vault certificate's name, its password secret's name and its version of a documentation certificate (stored
-- encrypted, as GetCertificateById reads them).
CREATE PROCEDURE [dbo].[SetCertificateObjectNameAndVersion]
(
	@Id int,
	@ObjectName nvarchar(512),
	@PasswordName nvarchar(512),
	@Version nvarchar(max)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Certificates]
	SET [ObjectName] = ISNULL(dbo.CYNEDEXEncryptString(@ObjectName), @ObjectName),
		[PasswordName] = ISNULL(dbo.CYNEDEXEncryptString(@PasswordName), @PasswordName),
		[Version] = ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version)
	WHERE [ID] = @Id

	EXEC CloseCYNEDEXKey
END
GO
-- Sets the name of the vault secret holding a documentation certificate's password (stored encrypted).
CREATE PROCEDURE [dbo].[SetCertificatePasswordName]
(
	@CertificateId int,
	@PasswordName nvarchar(512)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Certificates]
	SET [PasswordName] = ISNULL(dbo.CYNEDEXEncryptString(@PasswordName), @PasswordName)
	WHERE [ID] = @CertificateId

	EXEC CloseCYNEDEXKey
END
GO
-- Sets the vault version of a documentation certificate (stored encrypted, as UpdateCertificate stores it).
CREATE PROCEDURE [dbo].[SetCertificateVersion]
(
	@Id int,
	@Version nvarchar(max)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Certificates]
	SET [Version] = ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version)
	WHERE [ID] = @Id

	EXEC CloseCYNEDEXKey
END
GO
-- Sets whether the certificates of @Ids (a comma-separated list of ids) need an authorization to be seen: they become private
-- (IsPrivate = @Required).
CREATE PROCEDURE [dbo].[SetCertificatesRequiresAuthorization]
(
	@Ids nvarchar(max),
	@Required bit
)
AS
BEGIN
	UPDATE [dbo].[Certificates]
	SET [IsPrivate] = @Required
	WHERE [ID] IN (SELECT TRY_CAST(value AS int) FROM STRING_SPLIT(ISNULL(@Ids, ''), ','))
END
GO
CREATE PROCEDURE [dbo].[SetDeletedExchangeMailbox]
(
	@AccountID int,
	@State bit
)
AS
UPDATE ExchangeAccounts
SET MailboxDeleted = @State
WHERE AccountID = @AccountID
RETURN
GO
-- The antivirus status the agent of a device reports.
CREATE PROCEDURE [dbo].[SetDeviceAntivirusStatus]
(
	@Guid UNIQUEIDENTIFIER,
	@AntivirusStatus NVARCHAR(255) = NULL
)
AS
UPDATE Device SET AntivirusStatus = @AntivirusStatus WHERE [Guid] = @Guid
RETURN
GO
-- The device's name on the Azure IoT hub.
CREATE PROCEDURE [dbo].[SetDeviceIoTName]
(
	@Id INT,
	@IoTName NVARCHAR(255) = NULL
)
AS
UPDATE Device SET IoTName = @IoTName WHERE ID = @Id
RETURN
GO
-- Turns the remote AD synchronization of a device on or off.
CREATE PROCEDURE [dbo].[SetDeviceRemoteAd]
(
	@Id INT,
	@IsEnabled BIT
)
AS
UPDATE Device SET IsRemoteAd = @IsEnabled WHERE ID = @Id
RETURN
GO
CREATE PROCEDURE [dbo].[SetExchangeAccountDisclaimerId]
(
	@AccountID int,
	@ExchangeDisclaimerId int
)
AS
UPDATE ExchangeAccounts
SET ExchangeDisclaimerId = NULLIF(@ExchangeDisclaimerId, 0)
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[SetExchangeAccountEmailSignatureId]
(
	@AccountID int,
	@EmailSignatureId int
)
AS
UPDATE ExchangeAccounts
SET EmailSignatureId = @EmailSignatureId
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[SetExchangeAccountJournalingRuleId]
(
	@AccountID int,
	@JournalingRuleId int
)
AS
UPDATE ExchangeAccounts
SET JournalingRuleId = NULLIF(@JournalingRuleId, 0)
WHERE AccountID = @AccountID
RETURN
GO
-- Puts an account in an organization location (0: in none).
CREATE PROCEDURE [dbo].[SetExchangeAccountLocationId]
(
	@AccountID INT,
	@OrganizationLocationId INT = NULL
)
AS
UPDATE ExchangeAccounts SET OrganizationLocationId = NULLIF(@OrganizationLocationId, 0) WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[SetExchangeAccountMailboxPlan]
(
	@AccountID int,
	@MailboxPlanId int,
	@ArchivePlanId int,
	@EnableArchiving bit
)
AS
UPDATE ExchangeAccounts SET
	MailboxPlanId = CASE WHEN @MailboxPlanId = -1 THEN NULL ELSE @MailboxPlanId END,
	ArchivingMailboxPlanID = CASE WHEN @ArchivePlanId < 1 THEN NULL ELSE @ArchivePlanId END,
	EnableArchiving = @EnableArchiving
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[SetExchangeAccountType]
(
	@AccountID int,
	@AccountTypeId int
)
AS
UPDATE ExchangeAccounts
SET AccountType = @AccountTypeId
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[SetIsExchangeOnlineMailboxRuleAutomatic]
(
	@ItemID int,
	@MailboxRuleID int,
	@Value bit
)
AS
BEGIN
	SET NOCOUNT ON

	IF EXISTS (SELECT 1 FROM [dbo].[ExchangeOnlineMailboxAutomaticRules] WHERE [ItemID] = @ItemID AND [MailboxRuleID] = @MailboxRuleID)
		UPDATE [dbo].[ExchangeOnlineMailboxAutomaticRules]
		SET [AddToNewMailboxesAutomatically] = @Value
		WHERE [ItemID] = @ItemID AND [MailboxRuleID] = @MailboxRuleID
	ELSE
		INSERT INTO [dbo].[ExchangeOnlineMailboxAutomaticRules] ([MailboxRuleID], [ItemID], [AddToNewMailboxesAutomatically])
		VALUES (@MailboxRuleID, @ItemID, @Value)
END
GO
CREATE PROCEDURE [dbo].[SetIsMailboxRuleAutomatic]
(
	@ItemID int,
	@MailboxRuleID int,
	@Value bit
)
AS
IF EXISTS (SELECT * FROM ExchangeMailboxAutomaticRules WHERE ItemID = @ItemID AND MailboxRuleID = @MailboxRuleID)
	UPDATE ExchangeMailboxAutomaticRules
	SET AddToNewMailboxesAutomatically = @Value
	WHERE ItemID = @ItemID AND MailboxRuleID = @MailboxRuleID
ELSE
	INSERT INTO ExchangeMailboxAutomaticRules (MailboxRuleID, ItemID, AddToNewMailboxesAutomatically)
	VALUES (@MailboxRuleID, @ItemID, @Value)
RETURN
GO
-- Makes the address the item's primary one, the item's others not (0).
CREATE PROCEDURE [dbo].[SetItemPrimaryIPAddress]
(
	@ActorId int,
	@ItemID int,
	@PackageAddressId int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

UPDATE PackageIPAddresses SET
	IsPrimary = CASE PackageAddressID WHEN @PackageAddressId THEN 1 ELSE 0 END
WHERE ItemID = @ItemID

RETURN 0
END
GO
-- Makes the private address the item's primary one, its others not (0).
CREATE PROCEDURE [dbo].[SetItemPrivatePrimaryIPAddress]
(
	@ActorId int,
	@ItemID int,
	@PrivateAddressId int
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN -1
END

UPDATE PrivateIPAddresses SET
	IsPrimary = CASE PrivateAddressID WHEN @PrivateAddressId THEN 1 ELSE 0 END
WHERE ItemID = @ItemID

RETURN 0
END
GO
CREATE PROCEDURE [dbo].[SetLyncUserLyncUserplan]
(
	@AccountID int,
	@LyncUserPlanId int
)
AS
UPDATE LyncUsers
SET LyncUserPlanID = @LyncUserPlanId,
	ModifiedDate = GETDATE()
WHERE AccountID = @AccountID
RETURN
GO
-- Sets whether the notes of @Ids (a comma-separated list of ids) need an authorization to be seen: they become private
-- (IsPrivate = @Required).
CREATE PROCEDURE [dbo].[SetNotesRequiresAuthorization]
(
	@Ids nvarchar(max),
	@Required bit
)
AS
BEGIN
	UPDATE [dbo].[Notes]
	SET [IsPrivate] = @Required
	WHERE [ID] IN (SELECT TRY_CAST(value AS int) FROM STRING_SPLIT(ISNULL(@Ids, ''), ','))
END
GO
-- @Roles: the O365UserRoles flags of the account.
CREATE PROCEDURE [dbo].[SetO365UserRoles]
(
	@AccountID int,
	@ItemID int,
	@Roles int
)
AS
BEGIN
	SET NOCOUNT ON

	IF EXISTS (SELECT 1 FROM [dbo].[O365UserRoles] WHERE [AccountID] = @AccountID)
		UPDATE [dbo].[O365UserRoles]
		SET [ItemID] = @ItemID,
			[O365UserRole] = @Roles
		WHERE [AccountID] = @AccountID
	ELSE
		INSERT INTO [dbo].[O365UserRoles] ([ItemID], [AccountID], [O365UserRole])
		VALUES (@ItemID, @AccountID, @Roles)
END
GO
CREATE PROCEDURE [dbo].[SetOrganizationDefaultExchangeMailboxPlan]
(
	@ItemID int,
	@MailboxPlanId int
)
AS
UPDATE ExchangeOrganizations
SET ExchangeMailboxPlanID = @MailboxPlanId
WHERE ItemID = @ItemID

UPDATE ExchangeMailboxPlans
SET IsDefault = CASE WHEN MailboxPlanId = @MailboxPlanId THEN 1 ELSE 0 END
WHERE ItemID = @ItemID AND ISNULL(Archiving, 0) = 0
RETURN
GO
CREATE PROCEDURE [dbo].[SetOrganizationDefaultLyncUserPlan]
(
	@ItemID int,
	@LyncUserPlanId int
)
AS
UPDATE ExchangeOrganizations
SET LyncUserPlanID = @LyncUserPlanId
WHERE ItemID = @ItemID

UPDATE LyncUserPlans
SET IsDefault = CASE WHEN LyncUserPlanID = @LyncUserPlanId THEN 1 ELSE 0 END
WHERE ItemID = @ItemID
RETURN
GO
-- Migration 4285 drops it with ExchangeOrganizations.SkypeOnlineUserPlanID.
CREATE PROCEDURE [dbo].[SetOrganizationDefaultSkypeOnlineUserPlan]
(
	@ItemID int,
	@PlanId int
)
AS
BEGIN
	SET NOCOUNT ON

	UPDATE [dbo].[ExchangeOrganizations] SET [SkypeOnlineUserPlanID] = @PlanId WHERE [ItemID] = @ItemID
	UPDATE [dbo].[SkypeOnlineUserPlans] SET [IsDefault] = CASE WHEN [SkypeOnlineUserPlanId] = @PlanId THEN 1 ELSE 0 END WHERE [ItemID] = @ItemID
END
GO
-- Sets the vault secret's name and version of a documentation password (stored encrypted, as GetPasswordById reads them).
CREATE PROCEDURE [dbo].[SetPasswordObjectNameAndVersion]
(
	@Id int,
	@ObjectName nvarchar(512),
	@Version nvarchar(max)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Passwords]
	SET [ObjectName] = ISNULL(dbo.CYNEDEXEncryptString(@ObjectName), @ObjectName),
		[Version] = ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version)
	WHERE [ID] = @Id

	EXEC CloseCYNEDEXKey
END
GO
-- Sets the vault version of a documentation password (stored encrypted, as UpdatePassword stores it).
CREATE PROCEDURE [dbo].[SetPasswordVersion]
(
	@Id int,
	@Version nvarchar(max)
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	UPDATE [dbo].[Passwords]
	SET [Version] = ISNULL(dbo.CYNEDEXEncryptString(@Version), @Version)
	WHERE [ID] = @Id

	EXEC CloseCYNEDEXKey
END
GO
-- Sets whether the passwords of @Ids (a comma-separated list of ids) need an authorization to be seen: they become private
-- (IsPrivate = @Required).
CREATE PROCEDURE [dbo].[SetPasswordsRequiresAuthorization]
(
	@Ids nvarchar(max),
	@Required bit
)
AS
BEGIN
	UPDATE [dbo].[Passwords]
	SET [IsPrivate] = @Required
	WHERE [ID] IN (SELECT TRY_CAST(value AS int) FROM STRING_SPLIT(ISNULL(@Ids, ''), ','))
END
GO
-- Routes the domain's mail through the e-mail security route; route 0 takes the domain off any route.
CREATE PROCEDURE [dbo].[SetSenderBasedRoutingForDomain]
(
	@DomainId int,
	@RouteId int
)
AS
BEGIN

	SET NOCOUNT ON;

	IF @RouteId IS NULL OR @RouteId = 0
	BEGIN
		DELETE FROM [dbo].[SenderBasedRoutingDomains]
		WHERE [DomainId] = @DomainId
		RETURN
	END

	IF EXISTS (SELECT [ID] FROM [dbo].[SenderBasedRoutingDomains] WHERE [DomainId] = @DomainId)
		UPDATE [dbo].[SenderBasedRoutingDomains] SET [RouteId] = @RouteId
		WHERE [DomainId] = @DomainId
	ELSE
		INSERT INTO [dbo].[SenderBasedRoutingDomains] ([DomainId], [RouteId])
		VALUES (@DomainId, @RouteId)
END
GO
-- Puts the account on the plan (adds its Skype Online user row when it has none). Migration 4285 drops it.
CREATE PROCEDURE [dbo].[SetSkypeOnlineUserSkypeOnlineUserPlan]
(
	@AccountID int,
	@PlanId int
)
AS
BEGIN
	SET NOCOUNT ON

	IF EXISTS (SELECT 1 FROM [dbo].[SkypeOnlineUsers] WHERE [AccountID] = @AccountID)
		UPDATE [dbo].[SkypeOnlineUsers]
		SET [SkypeOnlineUserPlanId] = @PlanId,
			[ModifiedDate] = GETDATE()
		WHERE [AccountID] = @AccountID
	ELSE
		INSERT INTO [dbo].[SkypeOnlineUsers] ([AccountID], [SkypeOnlineUserPlanId], [CreatedDate], [ModifiedDate])
		VALUES (@AccountID, @PlanId, GETDATE(), GETDATE())
END
GO
-- Replaces the whole group with the properties of @Xml (<properties><property name="" value=""/></properties>);
-- PropertyValueInt keeps the value as a number where it is one.
CREATE PROCEDURE [dbo].[SetSystemSettings]
(
	@SettingsName nvarchar(50),
	@Xml ntext
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

	BEGIN TRAN

	DELETE FROM [dbo].[SystemSettings]
	WHERE [SettingsName] = @SettingsName

	INSERT INTO [dbo].[SystemSettings] ([SettingsName], [PropertyName], [PropertyValue], [PropertyValueInt])
	SELECT
		@SettingsName,
		XP.PropertyName,
		XP.PropertyValue,
		TRY_CONVERT(int, XP.PropertyValue)
	FROM OPENXML(@idoc, '/properties/property', 1) WITH
	(
		PropertyName nvarchar(50) '@name',
		PropertyValue nvarchar(max) '@value'
	) AS XP

	COMMIT TRAN

	EXEC sp_xml_removedocument @idoc
END
GO
-- Stamps the account's last sign-in.
CREATE PROCEDURE [dbo].[SetUserLastLogin]
(
	@UserId int
)
AS
UPDATE Users SET LastLoginDate = GETDATE() WHERE UserID = @UserId
RETURN
GO
-- Stores the account's one-time password state. Migration 4796 alters it.
CREATE PROCEDURE [dbo].[SetUserOneTimePassword]
(
	@UserID int,
	@OneTimePasswordState nvarchar(200)
)
AS
UPDATE Users
SET OneTimePasswordState = @OneTimePasswordState, Changed = GETDATE()
WHERE UserID = @UserID
RETURN
GO
-- Starts the reminders of an account's pending password reset now: its NotifyAfter becomes the current time, which is
-- returned (no row when the account has no pending reset).
CREATE PROCEDURE [dbo].[StartPasswordResetNotifyAfter]
(
	@AccountId int
)
AS
BEGIN
	UPDATE [dbo].[ExchangeAccountPasswordResetState]
	SET [NotifyAfter] = GETDATE()
	OUTPUT INSERTED.[NotifyAfter]
	WHERE [AccountID] = @AccountId
END
GO
CREATE PROCEDURE [dbo].[TryGetItemIdByAccountId]
(
	@AccountId int
)
AS
SELECT ItemID
FROM ExchangeAccounts
WHERE AccountID = @AccountId
RETURN
GO
-- Restores a documentation certificate deleted to the recycle bin (DeletedAt set).
CREATE PROCEDURE [dbo].[UndeleteCertificate]
(
	@Id int
)
AS
BEGIN
	UPDATE [dbo].[Certificates]
	SET [DeletedAt] = NULL
	WHERE [ID] = @Id
END
GO
-- Restores a documentation password deleted to the recycle bin (DeletedAt set).
CREATE PROCEDURE [dbo].[UndeletePassword]
(
	@Id int
)
AS
BEGIN
	UPDATE [dbo].[Passwords]
	SET [DeletedAt] = NULL
	WHERE [ID] = @Id
END
GO
-- Updates one access row of a documentation item.
CREATE PROCEDURE [dbo].[UpdateAccessItem]
(
	@Id int,
	@LinkedItemType int,
	@LinkedItemId int,
	@CreatedDate datetime,
	@AccessStatus int,
	@AccessUserId int,
	@Comment nvarchar(max),
	@UpdatedBy int,
	@UpdatedDate datetime,
	@SettedAccessAvailable datetime = NULL,
	@ViewAvaialbleHours int = NULL
)
AS
BEGIN
	UPDATE [dbo].[AccessItems]
	SET [LinkedItemType] = @LinkedItemType,
		[LinkedItemId] = @LinkedItemId,
		[CreatedDate] = @CreatedDate,
		[AccessStatus] = @AccessStatus,
		[AccessUserId] = @AccessUserId,
		[Comment] = @Comment,
		[UpdatedBy] = @UpdatedBy,
		[UpdatedDate] = @UpdatedDate,
		[SettedAccessAvailable] = @SettedAccessAvailable,
		[ViewAvaialbleHours] = @ViewAvaialbleHours
	WHERE [ID] = @Id
END
GO
CREATE PROCEDURE [dbo].[UpdateAdditionalGroup]
(
	@GroupId int,
	@GroupName nvarchar(255)
)
AS
UPDATE AdditionalGroups
SET GroupName = @GroupName
WHERE ID = @GroupId
RETURN
GO
-- Writes the offer over the one stored under @OfferIdBefore (the id may change); adds it when there is none.
CREATE PROCEDURE [dbo].[UpdateAzureOffer]
(
	@OfferIdBefore nvarchar(200),
	@OfferId nvarchar(200),
	@DisplayName nvarchar(300),
	@OfferUrl nvarchar(500)
)
AS
BEGIN
	SET NOCOUNT ON

	IF EXISTS (SELECT 1 FROM [dbo].[AzureOffers] WHERE [OfferId] = ISNULL(@OfferIdBefore, @OfferId))
		UPDATE [dbo].[AzureOffers]
		SET [OfferId] = @OfferId,
			[DisplayName] = @DisplayName,
			[OfferUrl] = @OfferUrl,
			[Updated] = 1
		WHERE [OfferId] = ISNULL(@OfferIdBefore, @OfferId)
	ELSE
		INSERT INTO [dbo].[AzureOffers] ([OfferId], [DisplayName], [OfferUrl], [Updated])
		VALUES (@OfferId, @DisplayName, @OfferUrl, 1)
END
GO
-- Updates a background task (@TaskId is its id).
CREATE PROCEDURE [dbo].[UpdateBackgroundTask]
(
	@Guid uniqueidentifier,
	@TaskId int,
	@ScheduleId int,
	@PackageId int,
	@TaskName nvarchar(255),
	@ItemID int,
	@ItemName nvarchar(max),
	@FinishDate datetime,
	@IndicatorCurrent int,
	@IndicatorMaximum int,
	@MaximumExecutionTime int,
	@Source nvarchar(255),
	@Severity int,
	@Completed bit,
	@NotifyOnComplete bit,
	@Status int,
	@MinimumRecordSeverityForSave int = 0
)
AS
BEGIN
	UPDATE [dbo].[BackgroundTasks]
	SET [Guid] = @Guid,
		[ScheduleID] = @ScheduleId,
		[PackageID] = @PackageId,
		[TaskName] = @TaskName,
		[ItemID] = @ItemID,
		[ItemName] = @ItemName,
		[FinishDate] = @FinishDate,
		[IndicatorCurrent] = @IndicatorCurrent,
		[IndicatorMaximum] = @IndicatorMaximum,
		[MaximumExecutionTime] = @MaximumExecutionTime,
		[Source] = @Source,
		[Severity] = @Severity,
		[Completed] = @Completed,
		[NotifyOnComplete] = @NotifyOnComplete,
		[Status] = @Status,
		[MinimumRecordSeverityForSave] = ISNULL(@MinimumRecordSeverityForSave, 0)
	WHERE [ID] = @TaskId
END
GO
-- @ItemId 0: the account in whatever organization it is (as migration 2251's UpdateBotUserAdminStatus).
CREATE PROCEDURE [dbo].[UpdateBotUserAdminRole]
(
	@ItemId int,
	@AccountId int,
	@IsAdmin bit
)
AS
UPDATE [dbo].[ExchangeAccounts]
SET [IsBotAdmin] = @IsAdmin
WHERE ([ItemID] = @ItemId OR @ItemId = 0) AND [AccountID] = @AccountId
GO
-- Changes the license type of an account's CRM user (@ItemID holds the account id). Migration 3122 drops it.
CREATE PROCEDURE [dbo].[UpdateCRMUser]
(
	@ItemID int,
	@CALType int
)
AS
UPDATE CRMUsers SET CALType = @CALType, ChangedDate = GETDATE() WHERE AccountID = @ItemID
RETURN
GO
-- Rewrites a feed's package (by Id).
CREATE PROCEDURE [dbo].[UpdateChocoPackage]
(
	@Id INT = NULL,
	@SourceId INT,
	@Name NVARCHAR(255),
	@Title NVARCHAR(500) = NULL,
	@Version NVARCHAR(100) = NULL,
	@PublishedDate DATETIME = NULL,
	@Description NVARCHAR(MAX) = NULL,
	@Status INT = 0
)
AS
UPDATE ChocoSourcePackages
SET
	SourceID = @SourceId,
	Name = @Name,
	Title = @Title,
	Version = @Version,
	PublishedDate = @PublishedDate,
	Description = @Description,
	Status = @Status
WHERE ID = @Id
RETURN
GO
-- Records the version of a feed's package now installed on an RDS server (after an upgrade).
CREATE PROCEDURE [dbo].[UpdateChocoPackageForRdsServer]
(
	@ServerId INT,
	@Id INT = NULL,
	@SourceId INT,
	@Name NVARCHAR(255),
	@Title NVARCHAR(500) = NULL,
	@Version NVARCHAR(100) = NULL,
	@PublishedDate DATETIME = NULL,
	@Description NVARCHAR(MAX) = NULL,
	@Status INT = 0
)
AS
UPDATE RDSServerChocoPackages
SET Version = ISNULL(@Version, (SELECT Version FROM ChocoSourcePackages WHERE ID = @Id)), InstalledDate = GETDATE()
WHERE RdsServerId = @ServerId AND PackageId = @Id
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateChocoSource]
(
	@Id INT = NULL,
	@Name NVARCHAR(255),
	@Url NVARCHAR(1000),
	@Status INT = 1
)
AS
UPDATE ChocoSources
SET Name = @Name, Url = @Url, Status = @Status
WHERE Id = @Id
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateDnsRecord]
(
	@ActorId int,
	@RecordId int,
	@RecordType nvarchar(10),
	@RecordName nvarchar(50),
	@RecordData nvarchar(500),
	@MxPriority int,
	@SrvPriority int,
	@SrvWeight int,
	@SrvPort int,
	@IpAddressId int
)
AS

IF @IpAddressId = 0 SET @IpAddressId = NULL

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM GlobalDnsRecords
WHERE RecordID = @RecordId

IF (@PackageID IS NULL AND dbo.CheckIsUserAdmin(@ActorId) = 0)
	OR (@PackageID IS NOT NULL AND dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0)
BEGIN
	RAISERROR('You are not allowed to perform this operation', 16, 1)
	RETURN
END

UPDATE GlobalDnsRecords SET
	RecordType = @RecordType,
	RecordName = @RecordName,
	RecordData = @RecordData,
	MXPriority = @MxPriority,
	SrvPriority = @SrvPriority,
	SrvWeight = @SrvWeight,
	SrvPort = @SrvPort,
	IPAddressID = @IpAddressId
WHERE RecordID = @RecordId

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateDomainCreationDate]
(
	@DomainId int,
	@Date datetime
)
AS
UPDATE [dbo].[Domains] SET [CreationDate] = @Date
WHERE [DomainID] = @DomainId

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateDomainDates]
(
	@DomainId int,
	@DomainCreationDate datetime,
	@DomainExpirationDate datetime,
	@DomainLastUpdateDate datetime
)
AS
UPDATE [dbo].[Domains] SET
	[CreationDate] = @DomainCreationDate,
	[ExpirationDate] = @DomainExpirationDate,
	[LastUpdateDate] = @DomainLastUpdateDate
WHERE [DomainID] = @DomainId

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateDomainExpirationDate]
(
	@DomainId int,
	@Date datetime
)
AS
UPDATE [dbo].[Domains] SET [ExpirationDate] = @Date
WHERE [DomainID] = @DomainId

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateDomainIsAutoRenew]
(
	@DomainId int,
	@IsAutoRenew bit
)
AS
UPDATE [dbo].[Domains] SET [IsAutoRenew] = @IsAutoRenew
WHERE [DomainID] = @DomainId

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateDomainIsExpirationDisabled]
(
	@DomainId int,
	@IsExpirationDisabled bit
)
AS
UPDATE [dbo].[Domains] SET [IsExpirationDisabled] = @IsExpirationDisabled
WHERE [DomainID] = @DomainId

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateDomainLastUpdateDate]
(
	@DomainId int,
	@Date datetime
)
AS
UPDATE [dbo].[Domains] SET [LastUpdateDate] = @Date
WHERE [DomainID] = @DomainId

RETURN
GO
-- The organization domain's Microsoft 365 type (MosDomainTypes) and verification.
CREATE PROCEDURE [dbo].[UpdateDomainMosSettings]
(
	@ItemID int,
	@DomainId int,
	@Type int,
	@IsVerified bit
)
AS
UPDATE [dbo].[ExchangeOrganizationDomains] SET
	[MosDomainType] = @Type,
	[MosIsVerified] = @IsVerified
WHERE [ItemID] = @ItemID AND [DomainID] = @DomainId

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccountDeleted]
(
	@AccountID int,
	@AccountName nvarchar(300),
	@PrimaryEmailAddress nvarchar(300),
	@SamAccountName nvarchar(100),
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

UPDATE ExchangeAccounts SET
	AccountName = dbo.NewFieldEncrypt(LOWER(@AccountName)),
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LOWER(@PrimaryEmailAddress)),
	SamAccountName = dbo.NewFieldEncrypt(@SamAccountName),
	UserPrincipalName = dbo.NewFieldEncrypt(LOWER(@UserPrincipalName)),
	AccountNameHash = dbo.CYNEDEXHash(LOWER(@AccountName)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@PrimaryEmailAddress)),
	UserPrincipalNameHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))
WHERE AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccountMailAddress]
(
	@AccountID int,
	@EmailAddress nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

UPDATE ExchangeAccounts SET
	PrimaryEmailAddress = dbo.NewFieldEncrypt(LOWER(@EmailAddress)),
	PrimaryEmailAddressHash = dbo.CYNEDEXHash(LOWER(@EmailAddress))
WHERE AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccountO365Status]
(
	@AccountID int,
	@O365WrongAccount bit
)
AS
UPDATE [dbo].[ExchangeAccounts]
SET [O365WrongAccount] = @O365WrongAccount
WHERE [AccountID] = @AccountID
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccountServiceLevelSettings]
(
	@AccountID int,
	@LevelId int,
	@IsVIP bit = NULL
)
AS
UPDATE ExchangeAccounts SET
	LevelID = @LevelId,
	IsVIP = ISNULL(@IsVIP, IsVIP)
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateExchangeAccountUserPrincipalName]
(
	@AccountID int,
	@UserPrincipalName nvarchar(300)
)
AS
EXEC OpenCYNEDEXKey

UPDATE ExchangeAccounts SET
	UserPrincipalName = dbo.NewFieldEncrypt(LOWER(@UserPrincipalName)),
	UserPrincipalNameHash = dbo.CYNEDEXHash(LOWER(@UserPrincipalName))
WHERE AccountID = @AccountID

EXEC CloseCYNEDEXKey
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateExchangeMailboxPlan]
(
	@MailboxPlanID int,
	@MailboxPlan nvarchar(300),
	@EnableActiveSync bit,
	@EnableIMAP bit,
	@EnableMAPI bit,
	@EnableOWA bit,
	@EnablePOP bit,
	@IsDefault bit,
	@IssueWarningPct int,
	@KeepDeletedItemsDays int,
	@MailboxSizeMB int,
	@MaxReceiveMessageSizeKB int,
	@MaxRecipients int,
	@MaxSendMessageSizeKB int,
	@ProhibitSendPct int,
	@ProhibitSendReceivePct int,
	@HideFromAddressBook bit,
	@MailboxPlanType int,
	@EnabledLitigationHold bit,
	@RecoverabelItemsSpace bigint,
	@RecoverabelItemsWarning bigint,
	@LitigationHoldUrl nvarchar(256),
	@LitigationHoldMsg nvarchar(512),
	@Archiving bit,
	@EnableArchiving bit,
	@ArchiveSizeMB int,
	@ArchiveWarningPct int,
	@LitigationHoldDuration int
)
AS
UPDATE ExchangeMailboxPlans SET
	MailboxPlan = @MailboxPlan,
	EnableActiveSync = @EnableActiveSync,
	EnableIMAP = @EnableIMAP,
	EnableMAPI = @EnableMAPI,
	EnableOWA = @EnableOWA,
	EnablePOP = @EnablePOP,
	IsDefault = @IsDefault,
	IssueWarningPct = @IssueWarningPct,
	KeepDeletedItemsDays = @KeepDeletedItemsDays,
	MailboxSizeMB = @MailboxSizeMB,
	MaxReceiveMessageSizeKB = @MaxReceiveMessageSizeKB,
	MaxRecipients = @MaxRecipients,
	MaxSendMessageSizeKB = @MaxSendMessageSizeKB,
	ProhibitSendPct = @ProhibitSendPct,
	ProhibitSendReceivePct = @ProhibitSendReceivePct,
	HideFromAddressBook = @HideFromAddressBook,
	MailboxPlanType = @MailboxPlanType,
	AllowLitigationHold = @EnabledLitigationHold,
	RecoverableItemsSpace = @RecoverabelItemsSpace,
	RecoverableItemsWarningPct = @RecoverabelItemsWarning,
	LitigationHoldUrl = @LitigationHoldUrl,
	LitigationHoldMsg = @LitigationHoldMsg,
	Archiving = @Archiving,
	EnableArchiving = @EnableArchiving,
	ArchiveSizeMB = @ArchiveSizeMB,
	ArchiveWarningPct = @ArchiveWarningPct,
	LitigationHoldDuration = @LitigationHoldDuration
WHERE MailboxPlanId = @MailboxPlanID
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateExchangeMailboxRule]
(
	@MailboxRuleID int = 0,
	@ItemId int = NULL,
	@MailboxRuleName nvarchar(255) = NULL,
	@ValidateOnly bit = NULL,
	@AddToNewMailboxesAutomatically bit = NULL,
	@AlwaysDeleteOutlookRulesBlob bit = NULL,
	@ApplyCategory nvarchar(512) = NULL,
	@ApplySystemCategory nvarchar(512) = NULL,
	@BodyContainsWords nvarchar(512) = NULL,
	@Confirm bit = NULL,
	@CopyToFolder nvarchar(128) = NULL,
	@DeleteMessage bit = NULL,
	@DeleteSystemCategory nvarchar(512) = NULL,
	@DomainController nvarchar(64) = NULL,
	@ExceptIfBodyContainsWords nvarchar(512) = NULL,
	@ExceptIfFlaggedForAction int = NULL,
	@ExceptIfFrom nvarchar(512) = NULL,
	@ExceptIfFromAddressContainsWords nvarchar(512) = NULL,
	@ExceptIfFromSubscription nvarchar(128) = NULL,
	@ExceptIfHasAttachment bit = NULL,
	@ExceptIfHasClassification nvarchar(512) = NULL,
	@ExceptIfHeaderContainsWords nvarchar(512) = NULL,
	@ExceptIfMessageTypeMatches int = NULL,
	@ExceptIfMyNameInCcBox bit = NULL,
	@ExceptIfMyNameInToBox bit = NULL,
	@ExceptIfMyNameInToOrCcBox bit = NULL,
	@ExceptIfMyNameNotInToBox bit = NULL,
	@ExceptIfReceivedAfterDate datetime = NULL,
	@ExceptIfReceivedBeforeDate datetime = NULL,
	@ExceptIfRecipientAddressContainsWords nvarchar(512) = NULL,
	@ExceptIfSentOnlyToMe bit = NULL,
	@ExceptIfSentTo nvarchar(512) = NULL,
	@ExceptIfSubjectContainsWords nvarchar(512) = NULL,
	@ExceptIfSubjectOrBodyContainsWords nvarchar(512) = NULL,
	@ExceptIfWithImportance int = NULL,
	@ExceptIfWithinSizeRangeMaximum int = NULL,
	@ExceptIfWithinSizeRangeMinimum int = NULL,
	@ExceptIfWithSensitivity int = NULL,
	@FlaggedForAction int = NULL,
	@Force bit = NULL,
	@ForwardAsAttachmentTo nvarchar(512) = NULL,
	@ForwardTo nvarchar(512) = NULL,
	@From nvarchar(512) = NULL,
	@FromAddressContainsWords nvarchar(512) = NULL,
	@FromSubscription nvarchar(128) = NULL,
	@HasAttachment bit = NULL,
	@HasClassification nvarchar(512) = NULL,
	@HeaderContainsWords nvarchar(512) = NULL,
	@MarkAsRead bit = NULL,
	@MarkImportance int = NULL,
	@MessageTypeMatches int = NULL,
	@MoveToFolder nvarchar(128) = NULL,
	@MyNameInCcBox bit = NULL,
	@MyNameInToBox bit = NULL,
	@MyNameInToOrCcBox bit = NULL,
	@MyNameNotInToBox bit = NULL,
	@PinMessage bit = NULL,
	@ReceivedAfterDate datetime = NULL,
	@ReceivedBeforeDate datetime = NULL,
	@RecipientAddressContainsWords nvarchar(512) = NULL,
	@RedirectTo nvarchar(512) = NULL,
	@SendTextMessageNotificationTo nvarchar(512) = NULL,
	@SentOnlyToMe bit = NULL,
	@SentTo nvarchar(512) = NULL,
	@StopProcessingRules bit = NULL,
	@SubjectContainsWords nvarchar(512) = NULL,
	@SubjectOrBodyContainsWords nvarchar(512) = NULL,
	@WhatIf bit = NULL,
	@WithImportance int = NULL,
	@WithinSizeRangeMaximum int = NULL,
	@WithinSizeRangeMinimum int = NULL,
	@WithSensitivity int = NULL,
	@Comments nvarchar(512) = NULL,
	@Enabled bit = NULL,
	@IsGlobal bit = NULL
)
AS
UPDATE ExchangeMailboxRules SET
	[MailboxRuleName] = @MailboxRuleName,
	[ValidateOnly] = ISNULL(@ValidateOnly, 0),
	[AddToNewMailboxesAutomatically] = ISNULL(@AddToNewMailboxesAutomatically, 0),
	[AlwaysDeleteOutlookRulesBlob] = ISNULL(@AlwaysDeleteOutlookRulesBlob, 0),
	[ApplyCategory] = @ApplyCategory,
	[ApplySystemCategory] = @ApplySystemCategory,
	[BodyContainsWords] = @BodyContainsWords,
	[Confirm] = ISNULL(@Confirm, 0),
	[CopyToFolder] = @CopyToFolder,
	[DeleteMessage] = ISNULL(@DeleteMessage, 0),
	[DeleteSystemCategory] = @DeleteSystemCategory,
	[DomainController] = @DomainController,
	[ExceptIfBodyContainsWords] = @ExceptIfBodyContainsWords,
	[ExceptIfFlaggedForAction] = @ExceptIfFlaggedForAction,
	[ExceptIfFrom] = @ExceptIfFrom,
	[ExceptIfFromAddressContainsWords] = @ExceptIfFromAddressContainsWords,
	[ExceptIfFromSubscription] = @ExceptIfFromSubscription,
	[ExceptIfHasAttachment] = ISNULL(@ExceptIfHasAttachment, 0),
	[ExceptIfHasClassification] = @ExceptIfHasClassification,
	[ExceptIfHeaderContainsWords] = @ExceptIfHeaderContainsWords,
	[ExceptIfMessageTypeMatches] = @ExceptIfMessageTypeMatches,
	[ExceptIfMyNameInCcBox] = ISNULL(@ExceptIfMyNameInCcBox, 0),
	[ExceptIfMyNameInToBox] = ISNULL(@ExceptIfMyNameInToBox, 0),
	[ExceptIfMyNameInToOrCcBox] = ISNULL(@ExceptIfMyNameInToOrCcBox, 0),
	[ExceptIfMyNameNotInToBox] = ISNULL(@ExceptIfMyNameNotInToBox, 0),
	[ExceptIfReceivedAfterDate] = @ExceptIfReceivedAfterDate,
	[ExceptIfReceivedBeforeDate] = @ExceptIfReceivedBeforeDate,
	[ExceptIfRecipientAddressContainsWords] = @ExceptIfRecipientAddressContainsWords,
	[ExceptIfSentOnlyToMe] = ISNULL(@ExceptIfSentOnlyToMe, 0),
	[ExceptIfSentTo] = @ExceptIfSentTo,
	[ExceptIfSubjectContainsWords] = @ExceptIfSubjectContainsWords,
	[ExceptIfSubjectOrBodyContainsWords] = @ExceptIfSubjectOrBodyContainsWords,
	[ExceptIfWithImportance] = @ExceptIfWithImportance,
	[ExceptIfWithinSizeRangeMaximum] = @ExceptIfWithinSizeRangeMaximum,
	[ExceptIfWithinSizeRangeMinimum] = @ExceptIfWithinSizeRangeMinimum,
	[ExceptIfWithSensitivity] = @ExceptIfWithSensitivity,
	[FlaggedForAction] = @FlaggedForAction,
	[Force] = ISNULL(@Force, 0),
	[ForwardAsAttachmentTo] = @ForwardAsAttachmentTo,
	[ForwardTo] = @ForwardTo,
	[From] = @From,
	[FromAddressContainsWords] = @FromAddressContainsWords,
	[FromSubscription] = @FromSubscription,
	[HasAttachment] = ISNULL(@HasAttachment, 0),
	[HasClassification] = @HasClassification,
	[HeaderContainsWords] = @HeaderContainsWords,
	[MarkAsRead] = ISNULL(@MarkAsRead, 0),
	[MarkImportance] = @MarkImportance,
	[MessageTypeMatches] = @MessageTypeMatches,
	[MoveToFolder] = @MoveToFolder,
	[MyNameInCcBox] = ISNULL(@MyNameInCcBox, 0),
	[MyNameInToBox] = ISNULL(@MyNameInToBox, 0),
	[MyNameInToOrCcBox] = ISNULL(@MyNameInToOrCcBox, 0),
	[MyNameNotInToBox] = ISNULL(@MyNameNotInToBox, 0),
	[PinMessage] = ISNULL(@PinMessage, 0),
	[ReceivedAfterDate] = @ReceivedAfterDate,
	[ReceivedBeforeDate] = @ReceivedBeforeDate,
	[RecipientAddressContainsWords] = @RecipientAddressContainsWords,
	[RedirectTo] = @RedirectTo,
	[SendTextMessageNotificationTo] = @SendTextMessageNotificationTo,
	[SentOnlyToMe] = ISNULL(@SentOnlyToMe, 0),
	[SentTo] = @SentTo,
	[StopProcessingRules] = ISNULL(@StopProcessingRules, 0),
	[SubjectContainsWords] = @SubjectContainsWords,
	[SubjectOrBodyContainsWords] = @SubjectOrBodyContainsWords,
	[WhatIf] = ISNULL(@WhatIf, 0),
	[WithImportance] = @WithImportance,
	[WithinSizeRangeMaximum] = @WithinSizeRangeMaximum,
	[WithinSizeRangeMinimum] = @WithinSizeRangeMinimum,
	[WithSensitivity] = @WithSensitivity,
	[Comments] = @Comments,
	[Enabled] = ISNULL(@Enabled, 1)
WHERE MailboxRuleID = @MailboxRuleID
RETURN
GO
-- Since migration 4032 the Exchange Online rule templates are rows of ExchangeMailboxRules (global when ItemID is NULL),
-- applied to accounts in ExchangeMailboxAccountRules; ExchangeOnlineMailboxAutomaticRules marks those added to new mailboxes.
CREATE PROCEDURE [dbo].[UpdateExchangeOnlineMailboxRule]
(
	@MailboxRuleID int = NULL,
	@MailboxRuleName nvarchar(max) = NULL,
	@ItemId int = NULL,
	@IsGlobal bit = 0,
	@IsExchangeGlobalRule bit = 0,
	@AddToNewMailboxesAutomatically bit = 0,
	@ValidateOnly bit = 0,
	@AlwaysDeleteOutlookRulesBlob bit = 0,
	@ApplyCategory nvarchar(max) = NULL,
	@ApplySystemCategory nvarchar(max) = NULL,
	@BodyContainsWords nvarchar(max) = NULL,
	@Confirm bit = 0,
	@CopyToFolder nvarchar(max) = NULL,
	@DeleteMessage bit = 0,
	@DeleteSystemCategory nvarchar(max) = NULL,
	@DomainController nvarchar(max) = NULL,
	@ExceptIfBodyContainsWords nvarchar(max) = NULL,
	@ExceptIfFlaggedForAction int = NULL,
	@ExceptIfFrom nvarchar(max) = NULL,
	@ExceptIfFromAddressContainsWords nvarchar(max) = NULL,
	@ExceptIfFromSubscription nvarchar(max) = NULL,
	@ExceptIfHasAttachment bit = 0,
	@ExceptIfHasClassification nvarchar(max) = NULL,
	@ExceptIfHeaderContainsWords nvarchar(max) = NULL,
	@ExceptIfMessageTypeMatches int = NULL,
	@ExceptIfMyNameInCcBox bit = 0,
	@ExceptIfMyNameInToBox bit = 0,
	@ExceptIfMyNameInToOrCcBox bit = 0,
	@ExceptIfMyNameNotInToBox bit = 0,
	@ExceptIfReceivedAfterDate datetime = NULL,
	@ExceptIfReceivedBeforeDate datetime = NULL,
	@ExceptIfRecipientAddressContainsWords nvarchar(max) = NULL,
	@ExceptIfSentOnlyToMe bit = 0,
	@ExceptIfSentTo nvarchar(max) = NULL,
	@ExceptIfSubjectContainsWords nvarchar(max) = NULL,
	@ExceptIfSubjectOrBodyContainsWords nvarchar(max) = NULL,
	@ExceptIfWithImportance int = NULL,
	@ExceptIfWithinSizeRangeMaximum int = NULL,
	@ExceptIfWithinSizeRangeMinimum int = NULL,
	@ExceptIfWithSensitivity int = NULL,
	@FlaggedForAction int = NULL,
	@Force bit = 0,
	@ForwardAsAttachmentTo nvarchar(max) = NULL,
	@ForwardTo nvarchar(max) = NULL,
	@From nvarchar(max) = NULL,
	@FromAddressContainsWords nvarchar(max) = NULL,
	@FromSubscription nvarchar(max) = NULL,
	@HasAttachment bit = 0,
	@HasClassification nvarchar(max) = NULL,
	@HeaderContainsWords nvarchar(max) = NULL,
	@MarkAsRead bit = 0,
	@MarkImportance int = NULL,
	@MessageTypeMatches int = NULL,
	@MoveToFolder nvarchar(max) = NULL,
	@MyNameInCcBox bit = 0,
	@MyNameInToBox bit = 0,
	@MyNameInToOrCcBox bit = 0,
	@MyNameNotInToBox bit = 0,
	@PinMessage bit = 0,
	@ReceivedAfterDate datetime = NULL,
	@ReceivedBeforeDate datetime = NULL,
	@RecipientAddressContainsWords nvarchar(max) = NULL,
	@RedirectTo nvarchar(max) = NULL,
	@SendTextMessageNotificationTo nvarchar(max) = NULL,
	@SentOnlyToMe bit = 0,
	@SentTo nvarchar(max) = NULL,
	@StopProcessingRules bit = 0,
	@SubjectContainsWords nvarchar(max) = NULL,
	@SubjectOrBodyContainsWords nvarchar(max) = NULL,
	@WhatIf bit = 0,
	@WithImportance int = NULL,
	@WithinSizeRangeMaximum int = NULL,
	@WithinSizeRangeMinimum int = NULL,
	@WithSensitivity int = NULL,
	@Comments nvarchar(max) = NULL,
	@Enabled bit = 0
)
AS
BEGIN
	SET NOCOUNT ON

	UPDATE [dbo].[ExchangeMailboxRules]
	SET
		[ItemID] = @ItemId,
		[MailboxRuleName] = @MailboxRuleName,
		[ValidateOnly] = @ValidateOnly,
		[AddToNewMailboxesAutomatically] = @AddToNewMailboxesAutomatically,
		[AlwaysDeleteOutlookRulesBlob] = @AlwaysDeleteOutlookRulesBlob,
		[ApplyCategory] = @ApplyCategory,
		[ApplySystemCategory] = @ApplySystemCategory,
		[BodyContainsWords] = @BodyContainsWords,
		[Confirm] = @Confirm,
		[CopyToFolder] = @CopyToFolder,
		[DeleteMessage] = @DeleteMessage,
		[DeleteSystemCategory] = @DeleteSystemCategory,
		[DomainController] = @DomainController,
		[ExceptIfBodyContainsWords] = @ExceptIfBodyContainsWords,
		[ExceptIfFlaggedForAction] = @ExceptIfFlaggedForAction,
		[ExceptIfFrom] = @ExceptIfFrom,
		[ExceptIfFromAddressContainsWords] = @ExceptIfFromAddressContainsWords,
		[ExceptIfFromSubscription] = @ExceptIfFromSubscription,
		[ExceptIfHasAttachment] = @ExceptIfHasAttachment,
		[ExceptIfHasClassification] = @ExceptIfHasClassification,
		[ExceptIfHeaderContainsWords] = @ExceptIfHeaderContainsWords,
		[ExceptIfMessageTypeMatches] = @ExceptIfMessageTypeMatches,
		[ExceptIfMyNameInCcBox] = @ExceptIfMyNameInCcBox,
		[ExceptIfMyNameInToBox] = @ExceptIfMyNameInToBox,
		[ExceptIfMyNameInToOrCcBox] = @ExceptIfMyNameInToOrCcBox,
		[ExceptIfMyNameNotInToBox] = @ExceptIfMyNameNotInToBox,
		[ExceptIfReceivedAfterDate] = @ExceptIfReceivedAfterDate,
		[ExceptIfReceivedBeforeDate] = @ExceptIfReceivedBeforeDate,
		[ExceptIfRecipientAddressContainsWords] = @ExceptIfRecipientAddressContainsWords,
		[ExceptIfSentOnlyToMe] = @ExceptIfSentOnlyToMe,
		[ExceptIfSentTo] = @ExceptIfSentTo,
		[ExceptIfSubjectContainsWords] = @ExceptIfSubjectContainsWords,
		[ExceptIfSubjectOrBodyContainsWords] = @ExceptIfSubjectOrBodyContainsWords,
		[ExceptIfWithImportance] = @ExceptIfWithImportance,
		[ExceptIfWithinSizeRangeMaximum] = @ExceptIfWithinSizeRangeMaximum,
		[ExceptIfWithinSizeRangeMinimum] = @ExceptIfWithinSizeRangeMinimum,
		[ExceptIfWithSensitivity] = @ExceptIfWithSensitivity,
		[FlaggedForAction] = @FlaggedForAction,
		[Force] = @Force,
		[ForwardAsAttachmentTo] = @ForwardAsAttachmentTo,
		[ForwardTo] = @ForwardTo,
		[From] = @From,
		[FromAddressContainsWords] = @FromAddressContainsWords,
		[FromSubscription] = @FromSubscription,
		[HasAttachment] = @HasAttachment,
		[HasClassification] = @HasClassification,
		[HeaderContainsWords] = @HeaderContainsWords,
		[MarkAsRead] = @MarkAsRead,
		[MarkImportance] = @MarkImportance,
		[MessageTypeMatches] = @MessageTypeMatches,
		[MoveToFolder] = @MoveToFolder,
		[MyNameInCcBox] = @MyNameInCcBox,
		[MyNameInToBox] = @MyNameInToBox,
		[MyNameInToOrCcBox] = @MyNameInToOrCcBox,
		[MyNameNotInToBox] = @MyNameNotInToBox,
		[PinMessage] = @PinMessage,
		[ReceivedAfterDate] = @ReceivedAfterDate,
		[ReceivedBeforeDate] = @ReceivedBeforeDate,
		[RecipientAddressContainsWords] = @RecipientAddressContainsWords,
		[RedirectTo] = @RedirectTo,
		[SendTextMessageNotificationTo] = @SendTextMessageNotificationTo,
		[SentOnlyToMe] = @SentOnlyToMe,
		[SentTo] = @SentTo,
		[StopProcessingRules] = @StopProcessingRules,
		[SubjectContainsWords] = @SubjectContainsWords,
		[SubjectOrBodyContainsWords] = @SubjectOrBodyContainsWords,
		[WhatIf] = @WhatIf,
		[WithImportance] = @WithImportance,
		[WithinSizeRangeMaximum] = @WithinSizeRangeMaximum,
		[WithinSizeRangeMinimum] = @WithinSizeRangeMinimum,
		[WithSensitivity] = @WithSensitivity,
		[Comments] = @Comments,
		[Enabled] = @Enabled
	WHERE [MailboxRuleID] = @MailboxRuleID
END
GO
-- Records the identity of the inbox rule a template (MailboxRuleID) made in the account's mailbox; rules not made
-- from a template (MailboxRuleID 0) are not recorded.
CREATE PROCEDURE [dbo].[UpdateExchangeOnlineMailboxRuleKeysByIdentity]
(
	@AccountID int,
	@IsFromTemplate bit = 0,
	@AccountName nvarchar(max) = NULL,
	@Identity nvarchar(max) = NULL,
	@Priority int = NULL,
	@MailboxRuleID int = NULL,
	@MailboxRuleName nvarchar(max) = NULL,
	@ItemId int = NULL,
	@IsGlobal bit = 0,
	@IsExchangeGlobalRule bit = 0,
	@AddToNewMailboxesAutomatically bit = 0,
	@ValidateOnly bit = 0,
	@AlwaysDeleteOutlookRulesBlob bit = 0,
	@ApplyCategory nvarchar(max) = NULL,
	@ApplySystemCategory nvarchar(max) = NULL,
	@BodyContainsWords nvarchar(max) = NULL,
	@Confirm bit = 0,
	@CopyToFolder nvarchar(max) = NULL,
	@DeleteMessage bit = 0,
	@DeleteSystemCategory nvarchar(max) = NULL,
	@DomainController nvarchar(max) = NULL,
	@ExceptIfBodyContainsWords nvarchar(max) = NULL,
	@ExceptIfFlaggedForAction int = NULL,
	@ExceptIfFrom nvarchar(max) = NULL,
	@ExceptIfFromAddressContainsWords nvarchar(max) = NULL,
	@ExceptIfFromSubscription nvarchar(max) = NULL,
	@ExceptIfHasAttachment bit = 0,
	@ExceptIfHasClassification nvarchar(max) = NULL,
	@ExceptIfHeaderContainsWords nvarchar(max) = NULL,
	@ExceptIfMessageTypeMatches int = NULL,
	@ExceptIfMyNameInCcBox bit = 0,
	@ExceptIfMyNameInToBox bit = 0,
	@ExceptIfMyNameInToOrCcBox bit = 0,
	@ExceptIfMyNameNotInToBox bit = 0,
	@ExceptIfReceivedAfterDate datetime = NULL,
	@ExceptIfReceivedBeforeDate datetime = NULL,
	@ExceptIfRecipientAddressContainsWords nvarchar(max) = NULL,
	@ExceptIfSentOnlyToMe bit = 0,
	@ExceptIfSentTo nvarchar(max) = NULL,
	@ExceptIfSubjectContainsWords nvarchar(max) = NULL,
	@ExceptIfSubjectOrBodyContainsWords nvarchar(max) = NULL,
	@ExceptIfWithImportance int = NULL,
	@ExceptIfWithinSizeRangeMaximum int = NULL,
	@ExceptIfWithinSizeRangeMinimum int = NULL,
	@ExceptIfWithSensitivity int = NULL,
	@FlaggedForAction int = NULL,
	@Force bit = 0,
	@ForwardAsAttachmentTo nvarchar(max) = NULL,
	@ForwardTo nvarchar(max) = NULL,
	@From nvarchar(max) = NULL,
	@FromAddressContainsWords nvarchar(max) = NULL,
	@FromSubscription nvarchar(max) = NULL,
	@HasAttachment bit = 0,
	@HasClassification nvarchar(max) = NULL,
	@HeaderContainsWords nvarchar(max) = NULL,
	@MarkAsRead bit = 0,
	@MarkImportance int = NULL,
	@MessageTypeMatches int = NULL,
	@MoveToFolder nvarchar(max) = NULL,
	@MyNameInCcBox bit = 0,
	@MyNameInToBox bit = 0,
	@MyNameInToOrCcBox bit = 0,
	@MyNameNotInToBox bit = 0,
	@PinMessage bit = 0,
	@ReceivedAfterDate datetime = NULL,
	@ReceivedBeforeDate datetime = NULL,
	@RecipientAddressContainsWords nvarchar(max) = NULL,
	@RedirectTo nvarchar(max) = NULL,
	@SendTextMessageNotificationTo nvarchar(max) = NULL,
	@SentOnlyToMe bit = 0,
	@SentTo nvarchar(max) = NULL,
	@StopProcessingRules bit = 0,
	@SubjectContainsWords nvarchar(max) = NULL,
	@SubjectOrBodyContainsWords nvarchar(max) = NULL,
	@WhatIf bit = 0,
	@WithImportance int = NULL,
	@WithinSizeRangeMaximum int = NULL,
	@WithinSizeRangeMinimum int = NULL,
	@WithSensitivity int = NULL,
	@Comments nvarchar(max) = NULL,
	@Enabled bit = 0
)
AS
BEGIN
	SET NOCOUNT ON

	IF ISNULL(@MailboxRuleID, 0) = 0
		RETURN

	IF NOT EXISTS (SELECT 1 FROM [dbo].[ExchangeMailboxRules] WHERE [MailboxRuleID] = @MailboxRuleID)
		RETURN

	IF EXISTS (SELECT 1 FROM [dbo].[ExchangeMailboxAccountRules] WHERE [AccountID] = @AccountID AND [MailboxRuleID] = @MailboxRuleID)
		UPDATE [dbo].[ExchangeMailboxAccountRules]
		SET [RuleIdentity] = @Identity
		WHERE [AccountID] = @AccountID AND [MailboxRuleID] = @MailboxRuleID
	ELSE
		INSERT INTO [dbo].[ExchangeMailboxAccountRules] ([MailboxRuleID], [AccountID], [RuleIdentity])
		VALUES (@MailboxRuleID, @AccountID, @Identity)
END
GO
-- Updates a retention policy tag.
CREATE PROCEDURE [dbo].[UpdateExchangeRetentionPolicyTag]
(
	@TagID int,
	@ItemID int,
	@TagName nvarchar(255),
	@TagType int,
	@AgeLimitForRetention int,
	@RetentionAction int
)
AS
BEGIN
	UPDATE [dbo].[ExchangeRetentionPolicyTags]
	SET
		[ItemID] = @ItemID,
		[TagName] = @TagName,
		[TagType] = @TagType,
		[AgeLimitForRetention] = @AgeLimitForRetention,
		[RetentionAction] = @RetentionAction
	WHERE [TagID] = @TagID
END
GO
-- Updates a hosting plan or add-on with its resource groups and quotas (the XML of AddHostingPlan); the allocated quotas
-- kept for its packages are forgotten. Returns the quotas of the plan's space that the spaces below it now exceed.
CREATE PROCEDURE [dbo].[UpdateHostingPlan]
(
	@ActorId int,
	@PlanId int,
	@PackageId int,
	@ServerId int,
	@PlanName nvarchar(200),
	@PlanDescription nvarchar(max),
	@Available bit,
	@SetupPrice money,
	@RecurringPrice money,
	@RecurrenceUnit int,
	@RecurrenceLength int,
	@InheritableByReseller bit = 0,
	@QuotasXml ntext
)
AS
DECLARE @UserID int
SELECT @UserID = UserID FROM HostingPlans WHERE PlanID = @PlanId

IF dbo.CheckActorUserRights(@ActorId, @UserID) = 0
BEGIN
	RAISERROR('You are not allowed to access this hosting plan', 16, 1)
	RETURN
END

IF @PackageId = 0 SET @PackageId = NULL
IF @ServerId = 0 SET @ServerId = NULL

IF @ServerId IS NULL AND @PackageId IS NOT NULL
SELECT @ServerId = ServerID FROM Packages WHERE PackageID = @PackageId

BEGIN TRAN

UPDATE HostingPlans SET
	PackageID = @PackageId,
	ServerID = @ServerId,
	PlanName = @PlanName,
	PlanDescription = @PlanDescription,
	Available = @Available,
	SetupPrice = @SetupPrice,
	RecurringPrice = @RecurringPrice,
	RecurrenceUnit = @RecurrenceUnit,
	RecurrenceLength = @RecurrenceLength,
	InheritableByReseller = @InheritableByReseller
WHERE PlanID = @PlanId

DECLARE @idoc int
EXEC sp_xml_preparedocument @idoc OUTPUT, @QuotasXml

DELETE FROM HostingPlanResources WHERE PlanID = @PlanId

INSERT INTO HostingPlanResources (PlanID, GroupID, CalculateDiskSpace, CalculateBandwidth)
SELECT DISTINCT @PlanId, GroupID, CalculateDiskSpace, CalculateBandwidth
FROM OPENXML(@idoc, '/plan/groups/group', 1) WITH
(
	GroupID int '@id',
	[Enabled] int '@enabled',
	CalculateDiskSpace bit '@calculateDiskSpace',
	CalculateBandwidth bit '@calculateBandwidth'
) AS XRG
WHERE [Enabled] = 1 AND GroupID IS NOT NULL

DELETE FROM HostingPlanQuotas WHERE PlanID = @PlanId

INSERT INTO HostingPlanQuotas (PlanID, QuotaID, QuotaValue)
SELECT @PlanId, QuotaID, MAX(QuotaValue)
FROM OPENXML(@idoc, '/plan/quotas/quota', 1) WITH
(
	QuotaID int '@id',
	QuotaValue int '@value'
) AS XQ
WHERE QuotaID IS NOT NULL AND QuotaValue IS NOT NULL
GROUP BY QuotaID

EXEC sp_xml_removedocument @idoc

-- the packages made from the plan or holding it as an add-on, and every package below them
DELETE FROM CacheAllocatedQuotas
WHERE PackageId IN
(
	SELECT PT.PackageID FROM PackagesTreeCache AS PT
	INNER JOIN Packages AS P ON PT.ParentPackageID = P.PackageID
	WHERE P.PlanID = @PlanId
		OR P.PackageID IN (SELECT PackageID FROM PackageAddons WHERE PlanID = @PlanId)
)

COMMIT TRAN

SELECT * FROM dbo.GetPackageExceedingQuotas(@PackageId) WHERE QuotaValue > 0

RETURN
GO
-- Sets pool, server, mask, gateway and comments of the addresses of /items/item/@id.
CREATE PROCEDURE [dbo].[UpdateIPAddresses]
(
	@XmlIds ntext,
	@PoolId int,
	@ServerId int,
	@SubnetMask varchar(15),
	@DefaultGateway varchar(15),
	@Comments ntext
)
AS
BEGIN

	SET NOCOUNT ON;

	IF @ServerId = 0
	SET @ServerId = NULL

	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @XmlIds

	UPDATE IPAddresses SET
		ServerID = @ServerId,
		PoolID = @PoolId,
		SubnetMask = @SubnetMask,
		DefaultGateway = @DefaultGateway,
		Comments = @Comments
	FROM IPAddresses AS IP
	INNER JOIN OPENXML(@idoc, '/items/item', 1) WITH
	(
		AddressID int '@id'
	) AS XA ON IP.AddressID = XA.AddressID

	EXEC sp_xml_removedocument @idoc
END
GO
CREATE PROCEDURE [dbo].[UpdateLyncUser]
(
	@AccountID int,
	@SipAddress nvarchar(300)
)
AS
UPDATE LyncUsers
SET SipAddress = @SipAddress,
	ModifiedDate = GETDATE()
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateLyncUserPlan]
(
	@ItemID int,
	@LyncUserPlanId int,
	@LyncUserPlanName nvarchar(300),
	@LyncUserPlanType int = 0,
	@IsDefault bit = 0
)
AS
UPDATE LyncUserPlans SET
	LyncUserPlanName = @LyncUserPlanName,
	LyncUserPlanType = @LyncUserPlanType,
	IsDefault = ISNULL(@IsDefault, 0)
WHERE LyncUserPlanID = @LyncUserPlanId AND ItemID = @ItemID
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateMailboxRuleKeysByIdentity]
(
	@AccountID int,
	@MailboxRuleID int = 0,
	@ItemId int = NULL,
	@MailboxRuleName nvarchar(255) = NULL,
	@ValidateOnly bit = NULL,
	@AddToNewMailboxesAutomatically bit = NULL,
	@AlwaysDeleteOutlookRulesBlob bit = NULL,
	@ApplyCategory nvarchar(512) = NULL,
	@ApplySystemCategory nvarchar(512) = NULL,
	@BodyContainsWords nvarchar(512) = NULL,
	@Confirm bit = NULL,
	@CopyToFolder nvarchar(128) = NULL,
	@DeleteMessage bit = NULL,
	@DeleteSystemCategory nvarchar(512) = NULL,
	@DomainController nvarchar(64) = NULL,
	@ExceptIfBodyContainsWords nvarchar(512) = NULL,
	@ExceptIfFlaggedForAction int = NULL,
	@ExceptIfFrom nvarchar(512) = NULL,
	@ExceptIfFromAddressContainsWords nvarchar(512) = NULL,
	@ExceptIfFromSubscription nvarchar(128) = NULL,
	@ExceptIfHasAttachment bit = NULL,
	@ExceptIfHasClassification nvarchar(512) = NULL,
	@ExceptIfHeaderContainsWords nvarchar(512) = NULL,
	@ExceptIfMessageTypeMatches int = NULL,
	@ExceptIfMyNameInCcBox bit = NULL,
	@ExceptIfMyNameInToBox bit = NULL,
	@ExceptIfMyNameInToOrCcBox bit = NULL,
	@ExceptIfMyNameNotInToBox bit = NULL,
	@ExceptIfReceivedAfterDate datetime = NULL,
	@ExceptIfReceivedBeforeDate datetime = NULL,
	@ExceptIfRecipientAddressContainsWords nvarchar(512) = NULL,
	@ExceptIfSentOnlyToMe bit = NULL,
	@ExceptIfSentTo nvarchar(512) = NULL,
	@ExceptIfSubjectContainsWords nvarchar(512) = NULL,
	@ExceptIfSubjectOrBodyContainsWords nvarchar(512) = NULL,
	@ExceptIfWithImportance int = NULL,
	@ExceptIfWithinSizeRangeMaximum int = NULL,
	@ExceptIfWithinSizeRangeMinimum int = NULL,
	@ExceptIfWithSensitivity int = NULL,
	@FlaggedForAction int = NULL,
	@Force bit = NULL,
	@ForwardAsAttachmentTo nvarchar(512) = NULL,
	@ForwardTo nvarchar(512) = NULL,
	@From nvarchar(512) = NULL,
	@FromAddressContainsWords nvarchar(512) = NULL,
	@FromSubscription nvarchar(128) = NULL,
	@HasAttachment bit = NULL,
	@HasClassification nvarchar(512) = NULL,
	@HeaderContainsWords nvarchar(512) = NULL,
	@MarkAsRead bit = NULL,
	@MarkImportance int = NULL,
	@MessageTypeMatches int = NULL,
	@MoveToFolder nvarchar(128) = NULL,
	@MyNameInCcBox bit = NULL,
	@MyNameInToBox bit = NULL,
	@MyNameInToOrCcBox bit = NULL,
	@MyNameNotInToBox bit = NULL,
	@PinMessage bit = NULL,
	@ReceivedAfterDate datetime = NULL,
	@ReceivedBeforeDate datetime = NULL,
	@RecipientAddressContainsWords nvarchar(512) = NULL,
	@RedirectTo nvarchar(512) = NULL,
	@SendTextMessageNotificationTo nvarchar(512) = NULL,
	@SentOnlyToMe bit = NULL,
	@SentTo nvarchar(512) = NULL,
	@StopProcessingRules bit = NULL,
	@SubjectContainsWords nvarchar(512) = NULL,
	@SubjectOrBodyContainsWords nvarchar(512) = NULL,
	@WhatIf bit = NULL,
	@WithImportance int = NULL,
	@WithinSizeRangeMaximum int = NULL,
	@WithinSizeRangeMinimum int = NULL,
	@WithSensitivity int = NULL,
	@Comments nvarchar(512) = NULL,
	@Enabled bit = NULL,
	@IsGlobal bit = NULL,
	@AccountName nvarchar(300) = NULL,
	@Identity nvarchar(128) = NULL,
	@Priority int = NULL,
	@IsFromTemplate bit = NULL
)
AS
-- One rule found in the mailbox (ExchangeMailboxRuleInstance): the account's link to the stored rule of that id, else of
-- that name, keeps the inbox rule's identity.
DECLARE @RuleId int
IF ISNULL(@MailboxRuleID, 0) > 0 AND EXISTS (SELECT * FROM ExchangeMailboxAccountRules WHERE AccountID = @AccountID AND MailboxRuleID = @MailboxRuleID)
	SET @RuleId = @MailboxRuleID
ELSE
	SELECT TOP 1 @RuleId = AR.MailboxRuleID
	FROM ExchangeMailboxAccountRules AS AR
	INNER JOIN ExchangeMailboxRules AS R ON R.MailboxRuleID = AR.MailboxRuleID
	WHERE AR.AccountID = @AccountID AND R.MailboxRuleName = @MailboxRuleName
	ORDER BY CASE WHEN AR.RuleIdentity = @Identity THEN 0 WHEN AR.RuleIdentity IS NULL THEN 1 ELSE 2 END, AR.MailboxRuleID

IF @RuleId IS NOT NULL
	UPDATE ExchangeMailboxAccountRules
	SET RuleIdentity = @Identity
	WHERE AccountID = @AccountID AND MailboxRuleID = @RuleId
RETURN
GO
-- Marks whether an organization account's password has been synchronized to Microsoft 365.
CREATE PROCEDURE [dbo].[UpdateMosExchangeAccountPasswordSyncedStatus]
(
	@ItemID int,
	@AccountID int,
	@IsPasswordSynced bit
)
AS
BEGIN
	UPDATE [dbo].[ExchangeAccounts]
	SET [IsO365PasswordSynced] = @IsPasswordSynced
	WHERE [ItemID] = @ItemID AND [AccountID] = @AccountID
END
GO
CREATE PROCEDURE [dbo].[UpdateMosExchangeAccountSettings]
(
	@ItemID int,
	@AccountID int,
	@IsO365Account bit
)
AS
UPDATE ExchangeAccounts
SET IsO365Account = @IsO365Account
WHERE ItemID = @ItemID AND AccountID = @AccountID
RETURN
GO
-- Updates a note. Callers pass @UseInAIDecisionMaking or not: migration 4704 adds the column and alters the procedure
-- to store it.
CREATE PROCEDURE [dbo].[UpdateNote]
(
	@Id int,
	@IsPrivate bit,
	@UserId int,
	@NoteText nvarchar(max),
	@CreatedDate datetime,
	@UpdatedDate datetime,
	@UpdatedBy int,
	@UseInAIDecisionMaking bit = 0
)
AS
BEGIN
	UPDATE [dbo].[Notes]
	SET [UserId] = @UserId,
		[Note] = @NoteText,
		[CreatedDate] = @CreatedDate,
		[UpdatedDate] = @UpdatedDate,
		[IsPrivate] = @IsPrivate,
		[UpdatedBy] = @UpdatedBy
	WHERE ID = @Id
END
GO
CREATE PROCEDURE [dbo].[UpdateO365UserLicense]
(
	@AccountId int,
	@SkuId uniqueidentifier,
	@IsExternal bit
)
AS
UPDATE [dbo].[O365UserLicenses]
SET [IsExternal] = @IsExternal
WHERE [AccountID] = @AccountId AND [SkuId] = @SkuId
GO
CREATE PROCEDURE [dbo].[UpdateOrganizationDeletedUser]
(
	@AccountID int,
	@OriginAT int,
	@StoragePath nvarchar(max),
	@FolderName nvarchar(max),
	@FileName nvarchar(max),
	@ExpirationDate datetime,
	@ArchivingRequired bit
)
AS
UPDATE ExchangeDeletedAccounts SET
	OriginAT = @OriginAT,
	StoragePath = @StoragePath,
	FolderName = @FolderName,
	[FileName] = @FileName,
	ExpirationDate = @ExpirationDate,
	ArchivingRequired = @ArchivingRequired
WHERE AccountID = @AccountID
RETURN
GO
CREATE PROCEDURE [dbo].[UpdateOrganizationSettings]
(
	@ItemID int,
	@SettingsName nvarchar(100),
	@Xml nvarchar(max)
)
AS
EXEC OpenCYNEDEXKey

IF EXISTS (SELECT * FROM ExchangeOrganizationSettings WHERE ItemID = @ItemID AND SettingsName = @SettingsName)
BEGIN
	UPDATE ExchangeOrganizationSettings
	SET [Xml] = dbo.NewBigFieldEncrypt(@Xml)
	WHERE ItemID = @ItemID AND SettingsName = @SettingsName
END
ELSE
BEGIN
	INSERT INTO ExchangeOrganizationSettings (ItemID, SettingsName, [Xml])
	VALUES (@ItemID, @SettingsName, dbo.NewBigFieldEncrypt(@Xml))
END

EXEC CloseCYNEDEXKey
RETURN
GO
-- Updates a package (its plan, name, status, ...) and, when @QuotasXml is given (the plan XML of AddHostingPlan), its own
-- resource groups and quotas; the allocated quotas kept for it and the packages below it are forgotten. Rolled back, with
-- the quotas the parent would exceed returned, when the parent has not enough.
CREATE PROCEDURE [dbo].[UpdatePackage]
(
	@ActorId int,
	@PackageId int,
	@PlanId int,
	@PackageName nvarchar(300),
	@PackageComments nvarchar(max),
	@StatusId int,
	@PurchaseDate datetime,
	@OverrideQuotas bit,
	@QuotasXml ntext = NULL,
	@DefaultTopPackage bit = 0
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @ParentPackageID int, @OldPlanID int
SELECT @ParentPackageID = ParentPackageID, @OldPlanID = PlanID FROM Packages WHERE PackageID = @PackageId

IF @PlanId = 0 SET @PlanId = NULL

BEGIN TRAN

EXEC OpenCYNEDEXKey

UPDATE Packages SET
	PlanID = @PlanId,
	PackageName = @PackageName,
	PackageComments = dbo.NewFieldEncrypt(@PackageComments),
	StatusID = @StatusId,
	PurchaseDate = @PurchaseDate,
	OverrideQuotas = @OverrideQuotas,
	DefaultTopPackage = @DefaultTopPackage
WHERE PackageID = @PackageId

EXEC CloseCYNEDEXKey

-- the server follows the new plan's server
IF @PlanId IS NOT NULL AND (@OldPlanID IS NULL OR @OldPlanID <> @PlanId)
	UPDATE Packages SET ServerID = ISNULL((SELECT ServerID FROM HostingPlans WHERE PlanID = @PlanId), ServerID)
	WHERE PackageID = @PackageId

IF @OverrideQuotas = 0
BEGIN
	DELETE FROM PackageResources WHERE PackageID = @PackageId
	DELETE FROM PackageQuotas WHERE PackageID = @PackageId
END
ELSE IF @QuotasXml IS NOT NULL
BEGIN
	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @QuotasXml

	DELETE FROM PackageResources WHERE PackageID = @PackageId

	INSERT INTO PackageResources (PackageID, GroupID, CalculateDiskSpace, CalculateBandwidth)
	SELECT DISTINCT @PackageId, GroupID, CalculateDiskSpace, CalculateBandwidth
	FROM OPENXML(@idoc, '/plan/groups/group', 1) WITH
	(
		GroupID int '@id',
		[Enabled] int '@enabled',
		CalculateDiskSpace bit '@calculateDiskSpace',
		CalculateBandwidth bit '@calculateBandwidth'
	) AS XRG
	WHERE [Enabled] = 1 AND GroupID IS NOT NULL

	DELETE FROM PackageQuotas WHERE PackageID = @PackageId

	INSERT INTO PackageQuotas (PackageID, QuotaID, QuotaValue)
	SELECT @PackageId, QuotaID, MAX(QuotaValue)
	FROM OPENXML(@idoc, '/plan/quotas/quota', 1) WITH
	(
		QuotaID int '@id',
		QuotaValue int '@value'
	) AS XQ
	WHERE QuotaID IS NOT NULL AND QuotaValue IS NOT NULL
	GROUP BY QuotaID

	EXEC sp_xml_removedocument @idoc
END

DELETE FROM CacheAllocatedQuotas
WHERE PackageId IN (SELECT PackageID FROM PackagesTreeCache WHERE ParentPackageID = @PackageId)
	OR PackageId = @PackageId

DECLARE @ExceedingQuotas AS TABLE (QuotaID int, QuotaName nvarchar(120), QuotaValue int)
INSERT INTO @ExceedingQuotas
SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0

SELECT * FROM @ExceedingQuotas

IF EXISTS (SELECT * FROM @ExceedingQuotas)
BEGIN
	ROLLBACK TRAN
	RETURN
END

COMMIT TRAN
RETURN
GO
-- Updates a package's add-on; rolled back, with the quotas it would exceed returned, when the parent has not enough.
-- Migration 4278 alters it (and adds Ticket).
CREATE PROCEDURE [dbo].[UpdatePackageAddon]
(
	@ActorID int,
	@PackageAddonID int,
	@PlanID int,
	@Quantity int,
	@PurchaseDate datetime,
	@StatusID int,
	@Comments ntext,
	@Ticket nvarchar(max)
)
AS

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM PackageAddons
WHERE PackageAddonID = @PackageAddonID

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN

DECLARE @ParentPackageID int
SELECT @ParentPackageID = ParentPackageID FROM Packages
WHERE PackageID = @PackageID

-- update record
UPDATE PackageAddons SET
	PlanID = @PlanID,
	Quantity = @Quantity,
	PurchaseDate = @PurchaseDate,
	StatusID = @StatusID,
	Comments = @Comments
WHERE PackageAddonID = @PackageAddonID

DECLARE @ExceedingQuotas AS TABLE (QuotaID int, QuotaName nvarchar(50), QuotaValue int)
INSERT INTO @ExceedingQuotas
SELECT * FROM dbo.GetPackageExceedingQuotas(@ParentPackageID) WHERE QuotaValue > 0

SELECT * FROM @ExceedingQuotas

IF EXISTS(SELECT * FROM @ExceedingQuotas)
BEGIN
	ROLLBACK TRAN
	RETURN
END

COMMIT TRAN

RETURN
GO
-- Stores a package's traffic per resource group and day from the XML
-- (<items><item groupId date sent received/></items>), replacing the days it gives.
CREATE PROCEDURE [dbo].[UpdatePackageBandwidth]
(
	@PackageId int,
	@Xml ntext
)
AS
DECLARE @idoc int
EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

DECLARE @Items TABLE (GroupID int, LogDate datetime, BytesSent bigint, BytesReceived bigint)

INSERT INTO @Items (GroupID, LogDate, BytesSent, BytesReceived)
SELECT GroupID, CAST(CONVERT(date, LogDate) AS datetime), SUM(ISNULL(BytesSent, 0)), SUM(ISNULL(BytesReceived, 0))
FROM OPENXML(@idoc, '/items/item', 1) WITH
(
	GroupID int '@groupId',
	LogDate datetime '@date',
	BytesSent bigint '@sent',
	BytesReceived bigint '@received'
)
WHERE GroupID IS NOT NULL AND LogDate IS NOT NULL
GROUP BY GroupID, CAST(CONVERT(date, LogDate) AS datetime)

EXEC sp_xml_removedocument @idoc

BEGIN TRAN

DELETE PB FROM PackagesBandwidth AS PB
INNER JOIN @Items AS I ON PB.GroupID = I.GroupID AND PB.LogDate = I.LogDate
WHERE PB.PackageID = @PackageId

INSERT INTO PackagesBandwidth (PackageID, GroupID, LogDate, BytesSent, BytesReceived)
SELECT @PackageId, GroupID, LogDate, BytesSent, BytesReceived FROM @Items

COMMIT TRAN
RETURN
GO
-- Stamps when the package's traffic was last collected.
CREATE PROCEDURE [dbo].[UpdatePackageBandwidthUpdate]
(
	@PackageId int,
	@UpdateDate datetime
)
AS
UPDATE Packages SET BandwidthUpdated = @UpdateDate WHERE PackageID = @PackageId
RETURN
GO
-- Stores a package's disk space per resource group from <items><item groupId="..." diskspace="..." /></items>
-- (bytes); a group missing from the list keeps its value.
CREATE PROCEDURE [dbo].[UpdatePackageDiskSpace]
(
	@PackageId INT,
	@Xml NVARCHAR(MAX)
)
AS
DECLARE @Items XML
SET @Items = CAST(@Xml AS XML)

DECLARE @Usage TABLE
(
	GroupID INT PRIMARY KEY,
	DiskSpace BIGINT
)

INSERT INTO @Usage (GroupID, DiskSpace)
SELECT I.value('@groupId', 'int'), MAX(ISNULL(I.value('@diskspace', 'bigint'), 0))
FROM @Items.nodes('/items/item') AS T(I)
WHERE I.value('@groupId', 'int') IS NOT NULL
GROUP BY I.value('@groupId', 'int')

UPDATE PD
SET DiskSpace = U.DiskSpace
FROM PackagesDiskspace AS PD
INNER JOIN @Usage AS U ON U.GroupID = PD.GroupID
WHERE PD.PackageID = @PackageId

INSERT INTO PackagesDiskspace (PackageID, GroupID, DiskSpace)
SELECT @PackageId, U.GroupID, U.DiskSpace
FROM @Usage AS U
WHERE NOT EXISTS (SELECT 1 FROM PackagesDiskspace AS PD WHERE PD.PackageID = @PackageId AND PD.GroupID = U.GroupID)

RETURN
GO
-- Renames a package and sets its comments.
CREATE PROCEDURE [dbo].[UpdatePackageName]
(
	@ActorId int,
	@PackageId int,
	@PackageName nvarchar(300),
	@PackageComments nvarchar(max)
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

EXEC OpenCYNEDEXKey

UPDATE Packages SET
	PackageName = @PackageName,
	PackageComments = dbo.NewFieldEncrypt(@PackageComments)
WHERE PackageID = @PackageId

EXEC CloseCYNEDEXKey
RETURN
GO
-- Replaces the package's settings group by the properties of the XML (<properties><property name= value=/>...).
CREATE PROCEDURE [dbo].[UpdatePackageSettings]
(
	@ActorId int,
	@PackageId int,
	@SettingsName nvarchar(50),
	@Xml ntext
)
AS
IF dbo.CheckActorPackageRights(@ActorId, @PackageId) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

BEGIN TRAN
DECLARE @idoc int
EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

DELETE FROM PackageSettings
WHERE PackageID = @PackageId AND SettingsName = @SettingsName

INSERT INTO PackageSettings (PackageID, SettingsName, PropertyName, PropertyValue)
SELECT DISTINCT
	@PackageId,
	@SettingsName,
	PropertyName,
	PropertyValue
FROM OPENXML(@idoc, '/properties/property', 1) WITH
(
	PropertyName nvarchar(50) '@name',
	PropertyValue nvarchar(max) '@value'
) AS PV
WHERE PropertyName IS NOT NULL

EXEC sp_xml_removedocument @idoc
COMMIT TRAN
RETURN
GO
-- Updates a peer's invitation (its code and validity); returns the number of invitations changed.
CREATE PROCEDURE [dbo].[UpdatePeerInvitation]
(
	@Id int = NULL,
	@UserId int = NULL,
	@UserName nvarchar(101) = NULL,
	@InviteCode nvarchar(255) = NULL,
	@CreatedCode datetime = NULL,
	@ExpiredCode datetime = NULL,
	@Email nvarchar(255) = NULL,
	@PrimaryPhone nvarchar(30) = NULL,
	@CustomerName nvarchar(255) = NULL
)
AS
UPDATE PeerInvitations SET
	InviteCode = ISNULL(@InviteCode, InviteCode),
	CreatedCode = ISNULL(@CreatedCode, CreatedCode),
	ExpiredCode = @ExpiredCode
WHERE (@Id IS NOT NULL AND @Id <> 0 AND ID = @Id)
	OR ((@Id IS NULL OR @Id = 0) AND UserId = @UserId)

RETURN @@ROWCOUNT
GO
-- Renames a peer role and sets whether the owner's accounts below inherit it.
CREATE PROCEDURE [dbo].[UpdatePeerRole]
(
	@ActorId int,
	@UserId int,
	@Id int,
	@Name nvarchar(255),
	@Inheritable bit
)
AS
DECLARE @OwnerUserId int
SELECT @OwnerUserId = OwnerUserId FROM PeerRoles WHERE ID = @Id

IF dbo.CheckActorUserRights(@ActorId, @OwnerUserId) = 0
BEGIN
	RAISERROR('You are not allowed to access this account', 16, 1)
	RETURN
END

UPDATE PeerRoles SET Name = @Name, Inheritable = @Inheritable WHERE ID = @Id
RETURN
GO
-- Sets an RDP setting's default value and whether the portal hides it.
CREATE PROCEDURE [dbo].[UpdateRDPSetting]
(
	@Id int,
	@Value nvarchar(max),
	@HideSetting bit
)
AS
UPDATE RDPSettings SET DefaultValue = @Value, HideSetting = @HideSetting WHERE Id = @Id
RETURN
GO
-- Updates a collection's organization, name, description and display name (the code passes a collection's properties
-- by name, Servers and CustomSettings being lists it leaves out).
CREATE PROCEDURE [dbo].[UpdateRDSCollection]
(
	@Id int,
	@ItemID int,
	@Name nvarchar(255),
	@Description nvarchar(255),
	@DisplayName nvarchar(255)
)
AS
UPDATE RDSCollections SET
	ItemID = @ItemID,
	Name = @Name,
	Description = @Description,
	DisplayName = @DisplayName
WHERE ID = @Id
RETURN
GO
-- Updates a collection's session settings row. Migration 4064 alters it.
CREATE PROCEDURE [dbo].[UpdateRDSCollectionSettings]
(
	@ID INT,
	@RDSCollectionID INT,
	@DisconnectedSessionLimitMin INT, 
	@ActiveSessionLimitMin INT,
	@IdleSessionLimitMin INT,
	@BrokenConnectionAction NVARCHAR(20),
	@AutomaticReconnectionEnabled BIT,
	@TemporaryFoldersDeletedOnExit BIT,
	@TemporaryFoldersPerSession BIT,
	@ClientDeviceRedirectionOptions NVARCHAR(250),
	@ClientPrinterRedirected BIT,
	@ClientPrinterAsDefault BIT,
	@RDEasyPrintDriverEnabled BIT,
	@MaxRedirectedMonitors INT,
	@SecurityLayer  NVARCHAR(30),
	@EncryptionLevel NVARCHAR(30),
	@AuthenticateUsingNLA BIT

)
AS

UPDATE RDSCollectionSettings
SET
	RdsCollectionID = @RDSCollectionID,
	DisconnectedSessionLimitMin = @DisconnectedSessionLimitMin,
	ActiveSessionLimitMin = @ActiveSessionLimitMin,
	IdleSessionLimitMin = @IdleSessionLimitMin,
	BrokenConnectionAction = @BrokenConnectionAction,
	AutomaticReconnectionEnabled = @AutomaticReconnectionEnabled,
	TemporaryFoldersDeletedOnExit = @TemporaryFoldersDeletedOnExit,
	TemporaryFoldersPerSession = @TemporaryFoldersPerSession,
	ClientDeviceRedirectionOptions = @ClientDeviceRedirectionOptions,
	ClientPrinterRedirected = @ClientPrinterRedirected,
	ClientPrinterAsDefault = @ClientPrinterAsDefault,
	RDEasyPrintDriverEnabled = @RDEasyPrintDriverEnabled,
	MaxRedirectedMonitors = @MaxRedirectedMonitors,
	SecurityLayer = @SecurityLayer,
	EncryptionLevel = @EncryptionLevel,
	AuthenticateUsingNLA = @AuthenticateUsingNLA
WHERE ID = @ID
GO
-- Stores the server's row; callers passing the whole RdsServer also pass ItemName, Address and Status, which are not
-- kept. A NetBiosName not passed keeps the stored one.
CREATE PROCEDURE [dbo].[UpdateRDSServer]
(
	@Id int,
	@ItemID int = NULL,
	@Name nvarchar(255) = NULL,
	@FqdName nvarchar(255) = NULL,
	@Description nvarchar(255) = NULL,
	@RdsCollectionId int = NULL,
	@NetBiosName nvarchar(255) = NULL,
	@ServerId int = NULL,
	@ItemName nvarchar(500) = NULL,
	@Address nvarchar(255) = NULL,
	@Status nvarchar(255) = NULL,
	@ConnectionEnabled bit = 1,
	@AzureServiceId int = NULL
)
AS
UPDATE RDSServers SET
	ItemID = @ItemID,
	Name = @Name,
	FqdName = @FqdName,
	Description = @Description,
	RDSCollectionId = @RdsCollectionId,
	NetBiosName = ISNULL(@NetBiosName, NetBiosName),
	ServerId = @ServerId,
	ConnectionEnabled = @ConnectionEnabled,
	AzureServiceId = @AzureServiceId
WHERE ID = @Id

RETURN
GO
-- Makes the accounts of the comma-separated @AccountIds the collection's local administrators and no other account:
-- a listed account not yet in the collection is added as an administrator only.
CREATE PROCEDURE [dbo].[UpdateRdsLocalAdmins]
(
	@RdsCollectionId INT,
	@AccountIds NVARCHAR(MAX)
)
AS
DECLARE @Admins TABLE (AccountID INT PRIMARY KEY)

INSERT INTO @Admins (AccountID)
SELECT DISTINCT TRY_CAST(LTRIM(RTRIM(value)) AS INT)
FROM STRING_SPLIT(ISNULL(@AccountIds, N''), N',')
WHERE TRY_CAST(LTRIM(RTRIM(value)) AS INT) IS NOT NULL

UPDATE RDSCollectionUsers
SET IsLocalAdmin = CASE WHEN AccountID IN (SELECT AccountID FROM @Admins) THEN 1 ELSE 0 END
WHERE RDSCollectionId = @RdsCollectionId

INSERT INTO RDSCollectionUsers (RDSCollectionId, AccountID, IsLocalAdmin)
SELECT @RdsCollectionId, A.AccountID, 1
FROM @Admins AS A
WHERE NOT EXISTS (SELECT 1 FROM RDSCollectionUsers AS CU WHERE CU.RDSCollectionId = @RdsCollectionId AND CU.AccountID = A.AccountID)

RETURN
GO
-- Rewrites a collection's user profile disk (by Id).
CREATE PROCEDURE [dbo].[UpdateRdsProfileDisk]
(
	@Id INT = NULL,
	@RdsCollectionId INT,
	@StorageFolderId INT,
	@StorageSpaceId INT,
	@DiskPath NVARCHAR(MAX),
	@MaxUserProfileDiskSizeGB INT = NULL,
	@IncludeFilePath NVARCHAR(MAX) = NULL,
	@IncludeFolderPath NVARCHAR(MAX) = NULL,
	@ExcludeFilePath NVARCHAR(MAX) = NULL,
	@ExcludeFolderPath NVARCHAR(MAX) = NULL
)
AS
UPDATE RDSCollectionProfileDisks
SET
	RdsCollectionId = @RdsCollectionId,
	StorageFolderId = @StorageFolderId,
	StorageSpaceId = @StorageSpaceId,
	DiskPath = @DiskPath,
	MaxUserProfileDiskSizeGB = @MaxUserProfileDiskSizeGB,
	IncludeFilePath = @IncludeFilePath,
	IncludeFolderPath = @IncludeFolderPath,
	ExcludeFilePath = @ExcludeFilePath,
	ExcludeFolderPath = @ExcludeFolderPath
WHERE Id = @Id
RETURN
GO
-- Replaces a named group of an RDS server's policy properties with the ones of
-- <properties><property name="..." value="..." applyUsers="1|0" applyAdministrators="1|0" /></properties>.
CREATE PROCEDURE [dbo].[UpdateRdsServerSettings]
(
	@ServerId INT,
	@SettingsName NVARCHAR(50),
	@Xml NVARCHAR(MAX)
)
AS
DECLARE @Properties XML
SET @Properties = CAST(@Xml AS XML)

BEGIN TRAN

DELETE FROM RDSServerSettings WHERE RdsServerId = @ServerId AND SettingsName = @SettingsName

INSERT INTO RDSServerSettings (RdsServerId, SettingsName, PropertyName, PropertyValue, ApplyUsers, ApplyAdministrators)
SELECT
	@ServerId,
	@SettingsName,
	P.value('@name', 'nvarchar(50)'),
	P.value('@value', 'nvarchar(max)'),
	ISNULL(P.value('@applyUsers', 'bit'), 0),
	ISNULL(P.value('@applyAdministrators', 'bit'), 0)
FROM @Properties.nodes('/properties/property') AS T(P)
WHERE P.value('@name', 'nvarchar(50)') IS NOT NULL

COMMIT TRAN
RETURN
GO
-- Updates a run record of a schedule.
CREATE PROCEDURE [dbo].[UpdateScheduleHistory]
(
	@ActorId int,
	@ScheduleHistoryId int,
	@StartTime datetime,
	@FinishTime datetime,
	@StatusId nvarchar(50),
	@ExecutionLog nvarchar(max)
)
AS
DECLARE @PackageID int
SELECT @PackageID = S.[PackageID]
FROM [dbo].[ScheduleHistory] AS H
INNER JOIN [dbo].[Schedule] AS S ON S.[ScheduleID] = H.[ScheduleID]
WHERE H.[ScheduleHistoryID] = @ScheduleHistoryId

IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

UPDATE [dbo].[ScheduleHistory]
SET [StartTime] = @StartTime,
	[FinishTime] = @FinishTime,
	[StatusID] = @StatusId,
	[ExecutionLog] = @ExecutionLog
WHERE [ScheduleHistoryID] = @ScheduleHistoryId
RETURN
GO
-- As AddServer: the directory-security parameters are stored once migrations 2224 and 2230 have added their columns.
CREATE PROCEDURE [dbo].[UpdateServer]
(
	@ServerID int,
	@ServerName nvarchar(100),
	@ServerUrl nvarchar(100),
	@Password nvarchar(max),
	@Comments ntext,
	@InstantDomainAlias nvarchar(200),
	@PrimaryGroupID int,
	@ADEnabled bit,
	@ADRootDomain nvarchar(200),
	@ADDomainControllers nvarchar(200) = NULL,
	@ADPrimaryDomainController nvarchar(200) = NULL,
	@ADSslEnabled bit = NULL,
	@ADUsername nvarchar(100),
	@ADPassword nvarchar(max),
	@ADAuthenticationType varchar(50)
)
AS

IF @PrimaryGroupID = 0
SET @PrimaryGroupID = NULL

UPDATE Servers SET
	ServerName = @ServerName,
	ServerUrl = @ServerUrl,
	Password = @Password,
	Comments = @Comments,
	InstantDomainAlias = @InstantDomainAlias,
	PrimaryGroupID = @PrimaryGroupID,
	ADEnabled = @ADEnabled,
	ADRootDomain = @ADRootDomain,
	ADUsername = @ADUsername,
	ADPassword = @ADPassword,
	ADAuthenticationType = @ADAuthenticationType
WHERE ServerID = @ServerID
RETURN
GO
-- Distributes the server's services (again) to each space on the server.
CREATE PROCEDURE [dbo].[UpdateServerPackageServices]
(
	@ServerId int
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @PackageID int

	DECLARE PackagesCursor CURSOR LOCAL FAST_FORWARD FOR
	SELECT PackageID FROM Packages
	WHERE ServerID = @ServerId

	OPEN PackagesCursor
	FETCH NEXT FROM PackagesCursor INTO @PackageID

	WHILE @@FETCH_STATUS = 0
	BEGIN
		EXEC dbo.DistributePackageServices -1, @PackageID

		FETCH NEXT FROM PackagesCursor INTO @PackageID
	END

	CLOSE PackagesCursor
	DEALLOCATE PackagesCursor
END
GO
CREATE PROCEDURE [dbo].[UpdateService]
(
	@ServiceId int,
	@ServiceName nvarchar(100),
	@ServiceQuotaValue int,
	@ClusterId int,
	@Comments ntext
)
AS

IF @ClusterId = 0
SET @ClusterId = NULL

UPDATE Services SET
	ServiceName = @ServiceName,
	ServiceQuotaValue = @ServiceQuotaValue,
	ClusterID = @ClusterId,
	Comments = @Comments
WHERE ServiceID = @ServiceId

RETURN
GO
-- Renames the item and replaces its properties with /properties/property (@name, @value).
CREATE PROCEDURE [dbo].[UpdateServiceItem]
(
	@ActorId int,
	@ItemID int,
	@ItemName nvarchar(500),
	@XmlProperties ntext
)
AS
BEGIN

DECLARE @PackageID int
SELECT @PackageID = PackageID FROM ServiceItems
WHERE ItemID = @ItemID

-- check rights
IF dbo.CheckActorPackageRights(@ActorId, @PackageID) = 0
BEGIN
	RAISERROR('You are not allowed to access this package', 16, 1)
	RETURN
END

DECLARE @idoc int
EXEC sp_xml_preparedocument @idoc OUTPUT, @XmlProperties

BEGIN TRAN

UPDATE ServiceItems SET ItemName = @ItemName
WHERE ItemID = @ItemID

DELETE FROM ServiceItemProperties
WHERE ItemID = @ItemID

INSERT INTO ServiceItemProperties (ItemID, PropertyName, PropertyValue)
SELECT @ItemID, XP.PropertyName, XP.PropertyValue
FROM OPENXML(@idoc, '/properties/property', 1) WITH
(
	PropertyName nvarchar(50) '@name',
	PropertyValue nvarchar(max) '@value'
) AS XP

COMMIT TRAN

EXEC sp_xml_removedocument @idoc

RETURN
END
GO
-- Puts the space's item on the space's new service of its group.
CREATE PROCEDURE [dbo].[UpdateServiceItemServiceId]
(
	@ItemId int,
	@PackageId int,
	@ServiceId int
)
AS
UPDATE ServiceItems SET ServiceID = @ServiceId
WHERE ItemID = @ItemId AND PackageID = @PackageId

RETURN
GO
-- Replaces the service's settings with /properties/property (@name, @value).
CREATE PROCEDURE [dbo].[UpdateServiceProperties]
(
	@ServiceId int,
	@Xml ntext
)
AS
BEGIN

	SET NOCOUNT ON;

	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

	BEGIN TRAN

	DELETE FROM ServiceProperties
	WHERE ServiceID = @ServiceId

	INSERT INTO ServiceProperties (ServiceID, PropertyName, PropertyValue)
	SELECT @ServiceId, XP.PropertyName, XP.PropertyValue
	FROM OPENXML(@idoc, '/properties/property', 1) WITH
	(
		PropertyName nvarchar(50) '@name',
		PropertyValue nvarchar(max) '@value'
	) AS XP

	COMMIT TRAN

	EXEC sp_xml_removedocument @idoc
END
GO
-- The caller passes SkypeOnlineUserPlan's scalar properties (AddObjectParameters); the policy names are derived and the
-- obsolete Lync-era flags are not stored. Migration 4285 drops this procedure with the Skype Online tables.
CREATE PROCEDURE [dbo].[UpdateSkypeOnlineUserPlan]
(
	@ItemID int,
	@PlanId int = 0,
	@PlanName nvarchar(300) = NULL,
	@PlanType int = 0,
	@IsDefault bit = 0,
	@IM bit = 0,
	@EnterpriseVoiceEnabled bit = 0,
	@TelephonyVoicePolicy nvarchar(300) = NULL,
	@TelephonyDialPlanPolicy nvarchar(300) = NULL,
	@EnableOutsideVoice bit = 0,
	@EnableMobility bit = 0,
	@MobilityPolicyName nvarchar(max) = NULL,
	@AllowIPVideo bit = 0,
	@ConferencingPolicyName nvarchar(max) = NULL,
	@EnableFederationAccess bit = 0,
	@EnableOutsideAccess bit = 0,
	@ExternalAccessPolicyName nvarchar(max) = NULL,
	@Federation bit = 0,
	@Conferencing bit = 0,
	@EnterpriseVoice bit = 0,
	@Mobility bit = 0,
	@MobilityEnableOutsideVoice bit = 0,
	@VoicePolicy int = 0,
	@RemoteUserAccess bit = 0,
	@PublicIMConnectivity bit = 0,
	@AllowOrganizeMeetingsWithExternalAnonymous bit = 0,
	@Telephony int = 0,
	@ServerURI nvarchar(max) = NULL,
	@ArchivePolicy nvarchar(max) = NULL
)
AS
UPDATE [dbo].[SkypeOnlineUserPlans]
SET
		[PlanName] = @PlanName,
		[PlanType] = ISNULL(@PlanType, 0),
		[IM] = ISNULL(@IM, 0),
		[EnterpriseVoiceEnabled] = ISNULL(@EnterpriseVoiceEnabled, 0),
		[TelephonyVoicePolicy] = @TelephonyVoicePolicy,
		[TelephonyDialPlanPolicy] = @TelephonyDialPlanPolicy,
		[EnableOutsideVoice] = ISNULL(@EnableOutsideVoice, 0),
		[EnableMobility] = ISNULL(@EnableMobility, 0),
		[AllowIPVideo] = ISNULL(@AllowIPVideo, 0),
		[EnableFederationAccess] = ISNULL(@EnableFederationAccess, 0),
		[EnableOutsideAccess] = ISNULL(@EnableOutsideAccess, 0)
WHERE [SkypeOnlineUserPlanId] = @PlanId AND [ItemID] = @ItemID
GO
-- Stores the certificate's hash as AddPFX stores it: base64 text, encrypted.
CREATE PROCEDURE [dbo].[UpdateSslHash]
(
	@Id int,
	@Hash varbinary(max)
)
AS

DECLARE @HashText nvarchar(max)
SELECT @HashText = CAST(N'' AS xml).value('xs:base64Binary(sql:column("HashColumn"))', 'nvarchar(max)')
FROM (SELECT @Hash AS HashColumn) A

EXEC OpenCYNEDEXKey

UPDATE [dbo].[SSLCertificates] SET [Hash] = dbo.NewFieldEncrypt(@HashText)
WHERE [ID] = @Id

EXEC CloseCYNEDEXKey
RETURN
GO
-- Rewrites a storage space. Migration 2149 alters it.
CREATE PROCEDURE [dbo].[UpdateStorageSpace]
(
	@ID INT,
	@name nvarchar(300),
	@ServiceId INT ,
	@LevelID INT,
	@Path varchar(max),
	@FsrmQuotaType INT,
	@FsrmQuotaSizeBytes BIGINT,
	@IsDisabled BIT,
	@UncPath varchar(max)
)
AS
EXEC OpenCYNEDEXKey

	UPDATE StorageSpaces
	SET 
	Name = @name, 
	ServiceId = @ServiceId,
	LevelId=@LevelID, 
	Path=dbo.NewFieldEncrypt(@Path),
	FsrmQuotaType=@FsrmQuotaType,
	FsrmQuotaSizeBytes=@FsrmQuotaSizeBytes,
	UncPath=dbo.NewFieldEncrypt(@UncPath),
	IsDisabled=@IsDisabled
	WHERE ID = @ID

EXEC CloseCYNEDEXKey
GO
-- Rewrites a storage space folder; returns its ID.
CREATE PROCEDURE [dbo].[UpdateStorageSpaceFolder]
(
	@Id INT,
	@FolderName NVARCHAR(300),
	@StorageSpaceId INT,
	@Path NVARCHAR(MAX),
	@UncPath NVARCHAR(MAX),
	@Type INT,
	@FsrmQuotaSizeBytes BIGINT,
	@AdministratorEmail NVARCHAR(255) = NULL,
	@LimitPercent INT = NULL,
	@Domain NVARCHAR(255),
	@ItemId INT,
	@AccountId INT = NULL,
	@FolderType INT
)
AS
EXEC OpenCYNEDEXKey

UPDATE StorageSpaceFolders
SET
	Name = @FolderName,
	StorageSpaceId = @StorageSpaceId,
	Path = dbo.NewFieldEncrypt(@Path),
	UncPath = dbo.NewFieldEncrypt(@UncPath),
	FsrmQuotaType = @Type,
	FsrmQuotaSizeBytes = @FsrmQuotaSizeBytes,
	AdministratorEmail = @AdministratorEmail,
	LimitPercent = @LimitPercent,
	Domain = @Domain,
	ItemID = @ItemId,
	AccountID = @AccountId,
	FolderType = @FolderType
WHERE ID = @Id

EXEC CloseCYNEDEXKey

RETURN @Id
GO
CREATE PROCEDURE [dbo].[UpdateSupportServiceLevel]
(
	@LevelID int,
	@LevelName nvarchar(100),
	@LevelDescription nvarchar(1000),
	@Color nvarchar(6),
	@ConnectWiseContactTypeName nvarchar(255) = NULL,
	@ConnectWiseContactsSyncDisabled bit = 0,
	@EnforceLicenseAssignment bit = 0
)
AS
BEGIN

	DECLARE @PrevQuotaName nvarchar(100), @PrevLevelName nvarchar(100)

	SELECT @PrevLevelName = LevelName FROM SupportServiceLevels WHERE LevelID = @LevelID

	SET @PrevQuotaName = N'ServiceLevel.' + @PrevLevelName

	UPDATE SupportServiceLevels
	SET LevelName = @LevelName,
		LevelDescription = @LevelDescription,
		Color = @Color,
		ConnectWiseContactTypeName = @ConnectWiseContactTypeName,
		ConnectWiseContactsSyncDisabled = @ConnectWiseContactsSyncDisabled,
		EnforceLicenseAssignment = ISNULL(@EnforceLicenseAssignment, 0)
	WHERE LevelID = @LevelID

	UPDATE Quotas
	SET QuotaName = N'ServiceLevel.' + @LevelName,
		QuotaDescription = @LevelName + ', users'
	WHERE QuotaName = @PrevQuotaName

END

RETURN
GO
-- Updates an account's details, when the actor may change it; a replaced photo's files are deleted. Migration 27 alters
-- it.
CREATE PROCEDURE [dbo].[UpdateUser]
(
	@ActorID int,
	@UserID int,
	@RoleID int,
	@StatusID int,
	@SubscriberNumber nvarchar(32),
	@LoginStatusID int,
	@IsPeer bit,
	@PeerRoleID int,
	@Comments ntext,
	@FirstName nvarchar(50),
	@LastName nvarchar(50),
	@Email nvarchar(255),
	@SecondaryEmail nvarchar(255),
	@Address nvarchar(200),
	@City nvarchar(50),
	@State nvarchar(50),
	@Country nvarchar(50),
	@Zip varchar(20),
	@PrimaryPhone varchar(30),
	@SecondaryPhone varchar(30),
	@Fax varchar(30),
	@HtmlMail bit,
	@CompanyName nvarchar(100),
	@EcommerceEnabled BIT,
	@AdditionalParams NVARCHAR(max),
	@TwoFactorProvider NVARCHAR(255),
	@ScreenConnectUserName NVARCHAR(255),
	@ScreenConnectPassword NVARCHAR(255),
	@PhotoFileId int,
	@ThumbnailFileId int,
	@OwnerID int
)
AS

	
	IF dbo.CanUpdateUserDetails(@ActorID, @UserID) = 0
	BEGIN
		RETURN
	END

	IF @LoginStatusID = 0
	BEGIN
		UPDATE Users SET
			FailedLogins = 0
		WHERE UserID = @UserID
	END

	DECLARE @OldPhotoFileId int
	DECLARE @OldThumbnailFileId int
	DECLARE @OldOwnerID int
	SELECT @OldPhotoFileId = PhotoFileId,
		@OldThumbnailFileId = ThumbnailFileId,
		@OldOwnerID = OwnerID
	FROM Users
	WHERE UserID = @UserID

	IF @OwnerID IS NULL OR @OwnerID = 0 SET @OwnerID = @OldOwnerID 

	UPDATE Users SET
		RoleID = @RoleID,
		StatusID = @StatusID,
		SubscriberNumber = @SubscriberNumber,
		LoginStatusID = @LoginStatusID,
		Changed = GetDate(),
		IsPeer = @IsPeer,
		PeerRoleId = @PeerRoleID,
		Comments = @Comments,
		FirstName = @FirstName,
		LastName = @LastName,
		Email = @Email,
		SecondaryEmail = @SecondaryEmail,
		Address = @Address,
		City = @City,
		State = @State,
		Country = @Country,
		Zip = @Zip,
		PrimaryPhone = @PrimaryPhone,
		SecondaryPhone = @SecondaryPhone,
		Fax = @Fax,
		HtmlMail = @HtmlMail,
		CompanyName = @CompanyName,
		EcommerceEnabled = @EcommerceEnabled,
		[AdditionalParams] = @AdditionalParams,
		TwoFactorProvider = @TwoFactorProvider,
		ScreenConnectUserName = @ScreenConnectUserName,
		ScreenConnectPassword = @ScreenConnectPassword,
		PhotoFileId = @PhotoFileId,
	    ThumbnailFileId = @ThumbnailFileId,
		OwnerID = @OwnerID
	WHERE UserID = @UserID

	IF @OldPhotoFileId IS NOT NULL AND (@PhotoFileId IS NULL OR @OldPhotoFileId != @PhotoFileId)
		DELETE FROM Files 
		WHERE FileId = @OldPhotoFileId

	IF @OldThumbnailFileId IS NOT NULL AND (@ThumbnailFileId IS NULL OR @OldThumbnailFileId != @ThumbnailFileId)
		DELETE FROM Files 
		WHERE FileId = @OldThumbnailFileId

RETURN
GO
-- Counts a failed sign-in of the account, or resets the count. Migration 4766 alters it.
CREATE PROCEDURE [dbo].[UpdateUserFailedLoginAttempt]
(
    @UserID int,
    @LockOut int,
    @Reset int
)
AS

IF (@Reset = 1)
    UPDATE Users SET FailedLogins = 0, FailedLoginUtc = NULL WHERE UserID = @UserID
ELSE
    UPDATE Users SET FailedLogins = isnull(FailedLogins, 0) + 1, FailedLoginUtc = GETUTCDATE() WHERE UserID = @UserID
GO
-- Sets whether a peer sees all the locations of its owner's organizations, and its own list of locations
-- (PeerUserLocations), both as given. The caller hands every simple field of its UserPeerLocationsInfo (UserId,
-- AllLocations) and LocationIds as a comma-separated list of ids.
CREATE PROCEDURE [dbo].[UpdateUserPeerLocations]
(
	@UserId INT,
	@AllLocations BIT,
	@LocationIds NVARCHAR(MAX) = NULL
)
AS
UPDATE Users SET PeerAllLocations = @AllLocations WHERE UserID = @UserId

DELETE FROM PeerUserLocations WHERE UserId = @UserId

INSERT INTO PeerUserLocations (UserId, LocationId)
SELECT DISTINCT @UserId, CAST(LTRIM(RTRIM([value])) AS INT)
FROM STRING_SPLIT(ISNULL(@LocationIds, N''), N',')
WHERE LTRIM(RTRIM([value])) <> N''
RETURN
GO
-- Replaces the account's settings group by the properties of the XML (<properties><property name= value=/>...).
-- Migration 4264 alters it.
CREATE PROCEDURE [dbo].[UpdateUserSettings]
(
@ActorID int,
@UserID int,
@SettingsName nvarchar(60),
@Xml ntext
)
AS

-- check rights
IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
RAISERROR('You are not allowed to access this account', 16, 1)

-- delete old properties
BEGIN TRAN
DECLARE @idoc int
--Create an internal representation of the Xml document.
EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

-- Execute a SELECT statement that uses the OPENXML rowset provider.
DELETE FROM UserSettings
WHERE UserID = @UserID AND SettingsName = @SettingsName

INSERT INTO UserSettings
(
UserID,
SettingsName,
PropertyName,
PropertyValue
)
SELECT
@UserID,
@SettingsName,
PropertyName,
PropertyValue
FROM OPENXML(@idoc, '/properties/property',1) WITH
(
PropertyName nvarchar(50) '@name',
PropertyValue ntext '@value'
) as PV

-- remove document
exec sp_xml_removedocument @idoc

COMMIT TRAN

RETURN
GO
CREATE PROCEDURE [dbo].[UpdateWebDavPortalUsersSettings]
(
	@AccountID INT,
	@Settings NVARCHAR(MAX)
)
AS
UPDATE WebDavPortalUsersSettings SET Settings = @Settings WHERE AccountId = @AccountID
RETURN
GO
-- The whois dates and registrar of the domain, and when they were read (now, or @WhoisLastRefreshedDate).
CREATE PROCEDURE [dbo].[UpdateWhoisDomainInfo]
(
	@DomainID int,
	@DomainCreationDate datetime,
	@DomainExpirationDate datetime,
	@DomainLastUpdateDate datetime,
	@DomainRegistrarName nvarchar(max),
	@DomainName nvarchar(255) = NULL,
	@WhoisLastRefreshedDate datetime = NULL
)
AS
BEGIN
	UPDATE [dbo].[Domains]
	SET [CreationDate] = @DomainCreationDate,
		[ExpirationDate] = @DomainExpirationDate,
		[LastUpdateDate] = @DomainLastUpdateDate,
		[RegistrarName] = @DomainRegistrarName,
		[WhoisLastRefreshedDate] = ISNULL(@WhoisLastRefreshedDate, GETDATE())
	WHERE [DomainID] = @DomainID
END
GO
-- The administrator's account (user 1): no password and no salt, so CheckFirstInstall reports the first install until
-- the first-install flow (esAuth/ChangeUserFirstUsernameAndPassword) sets the name and password the administrator
-- chooses. PeerRoleId 0: the account itself, not a peer (CheckIsUserAdmin).
SET IDENTITY_INSERT [dbo].[Users] ON
INSERT INTO [dbo].[Users] ([UserID], [OwnerID], [RoleID], [StatusID], [IsPeer], [PeerRoleId], [LoginStatusID], [FailedLogins],
	[Created], [Changed], [Username], [Password], [Salt], [HtmlMail], [EcommerceEnabled])
VALUES (1, NULL, 1, 1, 0, 0, 0, 0, GETDATE(), GETDATE(), N'serveradmin', N'', NULL, 1, 0)
SET IDENTITY_INSERT [dbo].[Users] OFF
GO

-- The system space (package 1, the code's SystemPackageId): the administrator's root package, which the spaces and
-- plans below take their resources from.
SET IDENTITY_INSERT [dbo].[Packages] ON
INSERT INTO [dbo].[Packages] ([PackageID], [ParentPackageID], [UserID], [PackageName], [StatusID], [PlanID], [PurchaseDate],
	[OverrideQuotas], [DefaultTopPackage])
VALUES (1, NULL, 1, N'System', 1, NULL, GETDATE(), 0, 0)
SET IDENTITY_INSERT [dbo].[Packages] OFF
GO

INSERT INTO [dbo].[PackagesTreeCache] ([ParentPackageID], [PackageID]) VALUES (1, 1)
GO

-- The quotas the code checks by name (and the bandwidth quota 51 its reports read), in the resource groups of
-- servers-services' seed. Where the migrations' CalculateQuotaUsage counts a quota by its id, the quota has that id;
-- the others are numbered from 300001, clear of the ids the migrations insert.
-- QuotaTypeID 1: enabled/disabled, 2: a number.
INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota])
VALUES
(52, 1, 1, N'OS.Diskspace', N'Disk space, MB', 2, 0, NULL, NULL),
(51, 1, 2, N'OS.Bandwidth', N'Bandwidth, MB', 2, 0, NULL, NULL),
(71, 1, 3, N'OS.ScheduledTasks', N'Scheduled Tasks', 2, 0, NULL, NULL),
(300001, 13, 1, N'HostedSolution.Organizations', N'Organizations', 2, 0, 29, NULL),
(206, 13, 2, N'HostedSolution.Users', N'Users', 2, 0, NULL, NULL),
(300002, 13, 3, N'HostedSolution.Domains', N'Domains per Organization', 2, 0, NULL, NULL),
(423, 13, 4, N'HostedSolution.SecurityGroups', N'Security Groups', 2, 0, NULL, NULL),
(495, 13, 5, N'HostedSolution.DeletedUsers', N'Deleted Users', 2, 0, NULL, NULL),
(300003, 13, 6, N'HostedSolution.Locations', N'Locations', 2, 0, NULL, NULL),
(300004, 13, 7, N'HostedSolution.Devices', N'Devices', 2, 0, NULL, NULL),
(300005, 13, 8, N'HostedSolution.AllowChangeUPN', N'Allow to Change UserPrincipalName', 1, 0, NULL, NULL),
(300006, 13, 9, N'HostedSolution.SendNewUserWelcomeLetter', N'Send a welcome letter to new users', 1, 0, NULL, NULL),
(300007, 13, 10, N'HostedSolution.DeviceBackupReportEnabled', N'Device backup report', 1, 0, NULL, NULL),
(300008, 13, 11, N'HostedSolution.DeviceBackupSettingsOverride', N'Override device backup settings', 1, 0, NULL, NULL),
(78, 12, 1, N'Exchange2007.Mailboxes', N'Mailboxes', 2, 0, NULL, NULL),
(300009, 12, 2, N'Exchange2007.Contacts', N'Contacts', 2, 0, NULL, NULL),
(300010, 12, 3, N'Exchange2007.DistributionLists', N'Distribution Lists', 2, 0, NULL, NULL),
(300011, 12, 4, N'Exchange2007.PublicFolders', N'Public Folders', 2, 0, NULL, NULL),
(300012, 12, 5, N'Exchange2007.ActiveSyncAllowed', N'ActiveSync Access', 1, 0, NULL, NULL),
(300013, 12, 6, N'Exchange2007.DisclaimersAllowed', N'Disclaimers', 1, 0, NULL, NULL),
(300014, 12, 7, N'Exchange2007.EnablePlansEditing', N'Mailbox plans editing', 1, 0, NULL, NULL),
(300015, 12, 8, N'Exchange2007.IsConsumer', N'Consumer Organization', 1, 0, NULL, NULL),
(300016, 12, 9, N'Exchange2013.AllowRetentionPolicy', N'Retention policies', 1, 0, NULL, NULL),
(102400, 12, 10, N'Exchange2013.DynamicDistributionLists', N'Dynamic Distribution Lists', 2, 0, NULL, NULL),
(300017, 12, 11, N'Exchange2013.JournalingRulesUsers', N'Journaling rules users', 2, 0, NULL, NULL),
(100000, 12, 12, N'Exchange2013.MailboxRulesCount', N'Mailbox rules', 2, 0, NULL, NULL),
(77, 12, 13, N'Exchange2007.DiskSpace', N'Mailbox storage, MB', 2, 0, NULL, NULL),
(300030, 12, 14, N'Exchange2013.SharedMailboxes', N'Shared Mailboxes', 2, 0, NULL, NULL),
(300031, 12, 15, N'Exchange2013.ResourceMailboxes', N'Resource Mailboxes', 2, 0, NULL, NULL),
(300018, 41, 1, N'Lync.Federation', N'Federation', 1, 0, NULL, NULL),
(300019, 41, 2, N'Lync.PhoneNumbers', N'Phone numbers', 2, 0, NULL, NULL),
(450, 45, 1, N'RDS.Users', N'Remote Desktop Users', 2, 0, NULL, NULL),
(451, 45, 2, N'RDS.Servers', N'Remote Desktop Servers', 2, 0, NULL, NULL),
(430, 44, 1, N'EnterpriseStorage.DiskStorageSpace', N'Disk Storage Space (Mb)', 2, 0, NULL, NULL),
(431, 44, 2, N'EnterpriseStorage.Folders', N'Number of Root Folders', 2, 0, NULL, NULL),
(469, 44, 3, N'EnterpriseStorage.PersonalFolders', N'Personal Folders', 2, 0, NULL, NULL),
(811, 44, 4, N'EnterpriseStorage.PersonalFoldersDiskStorageSpace', N'Personal Folders Disk Storage Space (Mb)', 2, 0, NULL, NULL),
(300020, 44, 5, N'EnterpriseStorage.DriveMaps', N'Drive Maps', 1, 0, NULL, NULL),
(600, 50, 1, N'Mos.Office365Domains', N'Office 365 Domains', 2, 0, NULL, NULL),
(300021, 50, 2, N'Mos.Office365SharedMailboxes', N'Office 365 Shared Mailboxes', 2, 0, NULL, NULL),
(300022, 50, 3, N'Mos.Office365ResourceMailboxes', N'Office 365 Resource Mailboxes', 2, 0, NULL, NULL),
(300023, 50, 4, N'Mos.EnableAzureSubscriptions', N'Azure Subscriptions', 1, 0, NULL, NULL),
(601, 50, 5, N'Mos.Office365Users', N'Office 365 Users', 2, 0, NULL, NULL),
(300024, 60, 1, N'EmailSecurity.Domains', N'Email Security Domains', 2, 0, NULL, NULL),
(300025, 60, 2, N'EmailSecurity.Emails', N'Email Security Emails', 2, 0, NULL, NULL),
(300026, 100, 1, N'DomainRegistrar.AllowRegister', N'Allow to register domains', 1, 0, NULL, NULL),
(300027, 100, 2, N'DomainRegistrar.AllowTransfer', N'Allow to transfer domains', 1, 0, NULL, NULL),
(300028, 100, 3, N'DomainRegistrar.TopLevelDomains', N'Top level domains', 2, 0, NULL, NULL),
(102222, 111, 1, N'Belnetia.SiteNumber', N'Sites', 2, 0, NULL, NULL),
(300029, 111, 2, N'Belnetia.AgentNumber', N'Agents', 2, 0, NULL, NULL)
GO
-- Resource groups the code names (ResourceGroups constants, the group names its controllers and permission map use),
-- under the ids the migrations give them where they insert providers, item types and quotas into them by id
-- (OS 1, Web 2, FTP 3, Mail 4, DNS 7, Statistics 8, Exchange 12, VPS 30, VPS2016 34, EnterpriseStorage 44 (3172
-- renames it CynedexCloudFolders), RDS 45, StorageSpaceServices 49, MicrosoftOnlineServices 50, MsSQL2016 51 and
-- MsSQL2017 54 (4749/4751 turn them into MsSqlServer 140 / MsSqlServerLinux 141), MsSQL2019 55, Ecommerce 90,
-- DomainRegistrar 100). Groups the migrations insert themselves (MsSQL2025, Wsus, MySQL, MySQLLinux, MsSqlServer,
-- MsSqlServerLinux, Account Management, Documentation) are left to them.
INSERT INTO [dbo].[ResourceGroups] ([GroupID], [GroupName], [GroupOrder], [GroupController], [ShowGroup]) VALUES
(1, N'OS', 1, N'TalleRex.EnterpriseServer.Code.OperatingSystems.OperatingSystemController', 1),
(2, N'Web', 2, N'TalleRex.EnterpriseServer.Code.WebServers.WebServerController', 1),
(3, N'FTP', 3, N'TalleRex.EnterpriseServer.Code.FtpServers.FtpServerController', 1),
(4, N'Mail', 4, N'TalleRex.EnterpriseServer.Code.MailServers.MailServerController', 1),
(51, N'MsSQL2016', 5, N'TalleRex.EnterpriseServer.Code.DatabaseServers.DatabaseServerController', 1),
(54, N'MsSQL2017', 6, N'TalleRex.EnterpriseServer.Code.DatabaseServers.DatabaseServerController', 1),
(55, N'MsSQL2019', 7, N'TalleRex.EnterpriseServer.Code.DatabaseServers.DatabaseServerController', 1),
(7, N'DNS', 8, N'TalleRex.EnterpriseServer.Code.DnsServers.DnsServerController', 1),
(8, N'Statistics', 9, N'TalleRex.EnterpriseServer.Code.StatisticsServers.StatisticsServerController', 1),
(13, N'Hosted Organizations', 11, N'TalleRex.EnterpriseServer.Code.HostedSolution.OrganizationController', 1),
(12, N'Exchange', 12, N'TalleRex.EnterpriseServer.Code.ExchangeServer.ExchangeServerController', 1),
(41, N'Lync', 13, NULL, 1),
(20, N'Sharepoint  Server', 14, N'TalleRex.EnterpriseServer.Code.SharePoint.HostedSharePointServerController', 1),
(21, N'Sharepoint Enterprise Server', 15, N'TalleRex.EnterpriseServer.Code.SharePoint.HostedSharePointServerEntController', 1),
(30, N'VPS', 16, N'TalleRex.EnterpriseServer.Code.Virtualization.VirtualizationServerController', 1),
(34, N'VPS2016', 17, N'TalleRex.EnterpriseServer.Code.Virtualization.VirtualizationServerController', 1),
(44, N'EnterpriseStorage', 18, NULL, 1),
(48, N'CynedexStorageSpaces', 19, N'TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.CynedexStorageSpacesController', 1),
(49, N'StorageSpaceServices', 20, NULL, 1),
(45, N'RDS', 21, N'TalleRex.EnterpriseServer.Code.RemoteDesktopServices.RemoteDesktopServicesController', 1),
(50, N'MicrosoftOnlineServices', 22, N'TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MicrosoftOnlineServicesController', 1),
(60, N'EmailSecurity', 23, NULL, 1),
(47, N'Service Levels', 24, NULL, 1),
(110, N'PBX', 25, NULL, 1),
(111, N'Belnetia', 26, NULL, 1),
(90, N'Ecommerce', 27, NULL, 1),
(100, N'DomainRegistrar', 28, NULL, 1);
GO

-- The Microsoft Online Services provider, which the code finds by its name (GetAllMsolServices) and migrations
-- 3150/4201 update by name.
INSERT INTO [dbo].[Providers] ([ProviderID], [GroupID], [ProviderName], [DisplayName], [ProviderType], [EditorControl], [DisableAutoDiscovery])
VALUES (1300, 50, N'MicrosoftOnlineServices', N'Microsoft Online Services', N'TalleRex.Providers.MicrosoftOnline.MicrosoftOnlineServices, TalleRex.Providers.MicrosoftOnline', N'MicrosoftOnlineServices', 1);
GO

-- The organization item type, which the code and the migrations name by id (29).
INSERT INTO [dbo].[ServiceItemTypes] ([ItemTypeID], [GroupID], [DisplayName], [TypeName], [TypeOrder], [CalculateDiskSpace], [CalculateBandwidth], [Suspendable], [Disposable], [Searchable], [Importable], [Backupable])
VALUES (29, 13, N'Organization', N'TalleRex.Providers.Base.HostedSolution.Organization, TalleRex.Providers.Base', 1, 1, 0, 1, 1, 1, 1, 1);
GO
-- The Microsoft 365 resource groups the code names before any offer is configured (O365ResourceGroups enum, first
-- members); the migrations add the later ones (Dynamics 2030, VisioPro and ProjectOnlineProf 2041, EMS 3009, OneDrive 3041,
-- the Defender groups 3348/4069, the mailbox storage groups 4596 under ExchangeOnline, Intune).
SET IDENTITY_INSERT [dbo].[O365ResourceGroups] ON
INSERT INTO [dbo].[O365ResourceGroups] ([ID], [Name]) VALUES (1, N'ExchangeOnline')
INSERT INTO [dbo].[O365ResourceGroups] ([ID], [Name]) VALUES (2, N'SkypeForBusinessOnline')
INSERT INTO [dbo].[O365ResourceGroups] ([ID], [Name]) VALUES (3, N'MicrosoftTeams')
INSERT INTO [dbo].[O365ResourceGroups] ([ID], [Name]) VALUES (4, N'Office365ProfessionalPlus')
INSERT INTO [dbo].[O365ResourceGroups] ([ID], [Name]) VALUES (5, N'Office365Business')
INSERT INTO [dbo].[O365ResourceGroups] ([ID], [Name]) VALUES (6, N'SharePointOnline')
SET IDENTITY_INSERT [dbo].[O365ResourceGroups] OFF
GO
-- The task types the code schedules (CreateOneTimeTask, AddScheduleTask, a ScheduleInfo's TaskId) and no migration
-- inserts, under the class the scheduler builds (3195 leaves these names as they are); RoleID 1 as below.
INSERT INTO [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES
(N'SCHEDULE_TASK_CHANGE_AZURE_SUBSCRIPTION_FRIENDLY_NAME', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureUpdateSubscriptionFriendlyNameTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureDomainServiceCreateTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_CREATE_TEAM_AND_CHANNEL', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.MicrosoftOnline.CreateTeamAndChannelOneTimeTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_DEVICE_BACKUP_REPORT', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.DeviceBackupReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.DomainRegistrarDnsRefreshTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_ENCRYPT_DATABASE', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.EncryptDatabaseTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_FULL_QUOTA_SUBSCRIPTION', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.FullQuotaSubscriptionTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_IMPLEMENT_DISABLE_USER_OPTIONS', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks.ImplementDisableUserOptionsTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_MAILBOX_RULE_APPLY_TO_ALL', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.MailboxRuleApplyToAllTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_MAILBOX_RULE_REMOVE_FROM_ALL', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.MailboxRuleRemoveFromAllTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.MosO365PasswordPolicySyncTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.AzureDomainServiceRemoveTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_UPDATE_SERVERS', N'TalleRex.EnterpriseServer.Code.SchedulerTasks.UpgradeServerTask, TalleRex.EnterpriseServer.Code', 1)
GO
-- The parameters the tasks of install_db's and the migrations' rows read (BackgroundTask.GetParamValue,
-- ScheduleTaskParametersHelper.Get*Parameter) and no migration declares: GetNextSchedule hands a task only the parameters
-- its TaskID declares. DefaultValue is what the task takes for an unset value (the call's default, else its type's; NULL
-- where no value means "none"). MAX_PASSWORD_AGE and EMAIL_ADDRESSES_TO_NOTIFY are 2127's own rows: it inserts them
-- only while the task declares no parameter.
INSERT INTO [dbo].[ScheduleTaskParameters] ([TaskID], [ParameterID], [DataTypeID], [DefaultValue], [ParameterOrder]) VALUES
(N'SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE', N'DAYS_TO_EXPIRE', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE', N'EMAIL_ADDRESS_TO_NOTIFY', N'String', N'', 2),
(N'SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE', N'ORGANIZATION_ITEM_ID', N'Integer', N'0', 3),
(N'SCHEDULE_TASK_AZURE_CHECK_BUDGET_EXCEED', N'ADMIN_EMAIL_ADDRESSES_TO_NOTIFY', N'String', N'', 1),
(N'SCHEDULE_TASK_AZURE_CHECK_BUDGET_EXCEED', N'CUSTOMER_ITEM_ID', N'Integer', N'0', 2),
(N'SCHEDULE_TASK_AZURE_CHECK_BUDGET_EXCEED', N'NOTIFY_ON_ADMIN', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_AZURE_CHECK_REACHED_WARNING_PERCENTAGE', N'ADMIN_EMAIL_ADDRESSES_TO_NOTIFY', N'String', N'', 1),
(N'SCHEDULE_TASK_AZURE_CHECK_REACHED_WARNING_PERCENTAGE', N'CUSTOMER_ITEM_ID', N'Integer', N'0', 2),
(N'SCHEDULE_TASK_AZURE_CHECK_REACHED_WARNING_PERCENTAGE', N'NOTIFY_ON_ADMIN', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_AZURE_DEFENDER_SYNC', N'SYNC_MASTER_DATA', N'Boolean', N'false', 1),
(N'SCHEDULE_TASK_AZURE_DEFENDER_SYNC', N'SYNC_LINKS', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_AZURE_PLAN_UTILIZATION_RECORDS_UPDATE', N'ALGO_VERSION', N'Integer', N'2', 4),
(N'SCHEDULE_TASK_CLOUD_FOLDERS_OVERAGE_REPORT', N'EMAIL', N'String', N'', 1),
(N'SCHEDULE_TASK_CLOUD_FOLDERS_OVERAGE_REPORT', N'ORGANIZATION_ID', N'String', N'', 2),
(N'SCHEDULE_TASK_CLOUD_FOLDERS_OVERAGE_REPORT', N'INCLUDE_SHARED_FOLDERS', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_CLOUD_FOLDERS_OVERAGE_REPORT', N'INCLUDE_PERSONAL_FOLDERS', N'Boolean', N'false', 4),
(N'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', N'DISABLE_SYNC_INCIDENTS', N'Boolean', N'false', 1),
(N'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', N'DISABLE_SYNC_SECURITY_RECOMMENDATIONS', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', N'DISABLE_SYNC_CONTACTS', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', N'USER_ID', N'Integer', N'0', 10),
(N'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', N'DISABLE_SYNC_DOMAINS_DKIM_RECORDS_DOES_NOT_EXIST', N'Boolean', N'false', 17),
(N'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', N'DISABLE_SYNC_DOMAINS_SPF_RECORDS_DOES_NOT_EXIST', N'Boolean', N'false', 19),
(N'SCHEDULE_TASK_CONNECT_WISE_INCIDENTS_SYNC', N'DISABLE_SYNC_DOMAINS_DMARC_RECORDS_DOES_NOT_EXIST', N'Boolean', N'false', 20),
(N'SCHEDULE_TASK_CUSTOMER_SNAPSHOT_REPORT', N'ORGANIZATION_ID', N'String', N'', 1),
(N'SCHEDULE_TASK_CUSTOMER_SNAPSHOT_REPORT', N'RECIPIENTS', N'String', N'', 2),
(N'SCHEDULE_TASK_DELETE_USER', N'ITEM_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_DELETE_USER', N'ACCOUNT_ID', N'Integer', N'0', 2),
(N'SCHEDULE_TASK_DELETE_USER', N'ARCHIVE', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_DELETE_USER', N'ARCHIVE_ONLINE_MAILBOX', N'Boolean', N'false', 4),
(N'SCHEDULE_TASK_DELETE_USER', N'ARCHIVE_ONLINE_ARCHIVE_MAILBOX', N'Boolean', N'false', 5),
(N'SCHEDULE_TASK_DELETE_USER', N'EMAIL_FORWARDINGS_XML', N'String', N'', 6),
(N'SCHEDULE_TASK_DELETE_USER', N'DELETED_BY_ID', N'Integer', N'0', 7),
(N'SCHEDULE_TASK_DELETE_USER', N'DELETED_ACCOUNT_LINK', N'String', N'', 8),
(N'SCHEDULE_TASK_DELETE_USER', N'ONE_DRIVE_RETENTION_DAYS', N'Integer', N'', 10),
(N'SCHEDULE_TASK_DELETE_USER', N'LEAVE_O365', N'Boolean', N'false', 11),
(N'SCHEDULE_TASK_DEVICE_TELEMETRY_ROLLUP', N'BACKFILL_DAYS', N'Integer', N'2', 1),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'EMAIL', N'String', N'', 1),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'ALL', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'ONLINE_DEVICES', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'OFFLINE_DEVICES', N'Boolean', N'false', 4),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'ORPHANED_DEVICES', N'Boolean', N'false', 5),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'AGENTS_NOT_UPTODATE', N'Boolean', N'false', 6),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'LOW_DRIVE_SPACE', N'Boolean', N'false', 7),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'FIREWALL_NOT_OPTIMAL', N'Boolean', N'false', 8),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'ANTIVIRUS_NOT_OPTIMAL', N'Boolean', N'false', 9),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'JOINED_TO_AAD', N'Boolean', N'false', 10),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'JOINED_TO_INTUNE', N'Boolean', N'false', 25),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'COMPLIANT_IN_INTUNE', N'Boolean', N'false', 26),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'MISSING_UPDATES', N'Boolean', N'false', 27),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'CREATE_PM_TICKET_SLA_NOT_MET', N'Boolean', N'false', 29),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'CREATE_PM_TICKET_END_OF_SERVICING', N'Boolean', N'false', 32),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'CREATE_PM_TICKET_WINDOWS_IS_NOT_ACTIVATED', N'Boolean', N'false', 33),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'ALL_DEVICES', N'Boolean', N'false', 34),
(N'SCHEDULE_TASK_DIAGNOSTIC_BUNDLE_PURGE', N'FINDING_SIGNATURE_BACKFILL_BUNDLES', N'Integer', N'50', 3),
(N'SCHEDULE_TASK_DOCUMENTATION_REMOVE_EXPIRED_ACCESS', N'DELETION_DELAY_DAYS', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'DAYS_BEFORE', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'ENABLE_NOTIFICATION', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'INCLUDE_NONEXISTEN_DOMAINS', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'MAIL_TO', N'String', N'', 4),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'WEB_PORTAL_URL', N'String', N'', 6),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'POST_EXPIRY_FORCED_LOOKUP_PERIOD_DAYS', N'Integer', N'0', 7),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'ENABLE_FORCED_LOOKUP_EXPIRED_DOMAINS', N'Boolean', N'false', 8),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'INCLUDE_ENABLED_DOMAINS_WITH_INCORRECT_NAMESERVERS', N'Boolean', N'false', 13),
(N'SCHEDULE_TASK_ECOMMERCE_CREDIT_LIMIT_NOTIFICATION', N'NOTIFY_ON_ADMIN', N'Boolean', N'false', 1),
(N'SCHEDULE_TASK_ECOMMERCE_CREDIT_LIMIT_NOTIFICATION', N'ADMIN_EMAIL_ADDRESSES_TO_NOTIFY', N'String', N'', 2),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'USER_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'SUBSCRIPTION_ID', N'Integer', N'0', 2),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'NOTIFICATION_TYPE', N'Integer', N'0', 3),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'AMOUNT', N'String', N'0', 4),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'COMMENT', N'String', N'', 5),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'TRANSACTION_ID', N'String', N'', 6),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'INVOICE_IDS', N'String', N'', 7),
(N'SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT', N'EMAIL', N'String', N'', 1),
(N'SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT', N'ORGANIZATION_ID', N'String', N'', 2),
(N'SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT', N'REMOVE_SCHEDULE_AFTER_EXECUTION', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT', N'EMAIL', N'String', N'', 1),
(N'SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT', N'ORGANIZATION_ID', N'String', N'', 2),
(N'SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT', N'REMOVE_SCHEDULE_AFTER_EXECUTION', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'ITEM_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'MAILBOX_SMTP_ADDRESS', N'String', N'', 2),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'STORE_PATH', N'String', N'', 3),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'MAILBOX_TYPE', N'String', N'', 4),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'REMOVE_SCHEDULE_AFTER_EXECUTION', N'Boolean', N'false', 5),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'ARCHIVE_MAILBOX', N'Boolean', N'false', 6),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'ARCHIVE_ONLINE_MAILBOX', N'Boolean', N'false', 7),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'ARCHIVES_LINK', N'String', N'', 8),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'DELETED_BY_ID', N'Integer', N'0', 10),
(N'SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING', N'TEST_MODE', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_GDAP_ADMIN_RELATIONSHIPS_CHECKING', N'CREATE_CW_TICKET', N'Boolean', N'false', 4),
(N'SCHEDULE_TASK_INACTIVE_USER_NOTIFICATION', N'INACTIVITY_PERIOD', N'Integer', NULL, 1),
(N'SCHEDULE_TASK_INACTIVE_USER_NOTIFICATION', N'EMAIL_ADDRESSES_TO_NOTIFY', N'String', N'', 2),
(N'SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT', N'EMAIL_ADDRESS_TO_NOTIFY', N'String', N'', 1),
(N'SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT', N'INCLUDE_ALL_IP_ADDRESSES', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', N'DISABLE_SHARED_MAILBOXES', N'Boolean', N'false', 1),
(N'SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', N'DISABLE_ROOM_MAILBOXES', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', N'CHANGE_ACCOUNT_TYPE', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', N'TEST_MODE', N'Boolean', N'true', 4),
(N'SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', N'EMAIL_ADDRESS_TO_NOTIFY', N'String', N'', 5),
(N'SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', N'ORGANIZATION_ID', N'Integer', N'0', 7),
(N'SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', N'MAX_PASSWORD_AGE', N'Int', N'0', 1),
(N'SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', N'EMAIL_ADDRESSES_TO_NOTIFY', N'Int', N'0', 1),
(N'SCHEDULE_TASK_MAX_PASSWORD_AGE_REPORT', N'REMOVE_SCHEDULE_AFTER_EXECUTION', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', N'TEST_MODE', N'Boolean', N'false', 1),
(N'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', N'IMPORT_USERS', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', N'SERVICE_LEVEL_ID', N'Integer', N'80', 3),
(N'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', N'EMAIL_ADDRESSES_TO_NOTIFY', N'String', N'', 4),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'DELETE_UNMATCHED_USERS', N'Boolean', N'false', 1),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'DELETE_UNMATCHED_GROUPS', N'Boolean', N'false', 2),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'SYNC_USERS', N'Boolean', N'true', 3),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'SYNC_GROUPS', N'Boolean', N'true', 4),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'SYNC_LICENSES', N'Boolean', N'true', 5),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'SYNC_USERS_ATTRIBUTES_AND_ROLES', N'Boolean', N'true', 6),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'SYNC_EMAIL_ADDRESSES', N'Boolean', N'true', 8),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'SYNC_DOMAINS', N'Boolean', N'true', 9),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'FIX_SUBSCRIPTIONS_QUANTITY', N'Boolean', N'true', 10),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'SYNC_AZURE_BUDGETS', N'Boolean', N'true', 11),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'REMOVE_ORPHANED_DLISTS', N'Boolean', N'false', 15),
(N'SCHEDULE_TASK_ORGANIZATION_USERS_REPORT', N'EMAIL', N'String', N'', 2),
(N'SCHEDULE_TASK_ORGANIZATION_USERS_REPORT', N'ORGANIZATION_ID', N'String', N'', 3),
(N'SCHEDULE_TASK_ORGANIZATION_USERS_REPORT', N'REMOVE_SCHEDULE_AFTER_EXECUTION', N'Boolean', N'false', 4),
(N'SCHEDULE_TASK_QMTH_REPORT_NOTCOMPLIANT_ACCOUNTS', N'OFFICE_APP_REGEX', N'String', N'^Microsoft Office.*', 2),
(N'SCHEDULE_TASK_REMOVE_ARCHIVES', N'ORGANIZATION_ID', N'Integer', N'0', 5),
(N'SCHEDULE_TASK_ULTIPRO_SYNC', N'EMAIL_ADDRESS_TO_NOTIFY', N'String', N'', 2),
(N'SCHEDULE_TASK_UNIFIED_AUDIT_LOG_REPORT', N'FREE_TEXT', N'String', N'', 7),
(N'SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS', N'WORK_MODE', N'String', N'All', 2),
(N'SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS', N'SUMMARY_EMAIL_LIST', N'String', N'', 3),
(N'SCHEDULE_TASK_USERS_CHECKED_IN_OVER_8_HOURS', N'HOURS_THRESHOLD', N'Integer', N'8', 4),
(N'SCHEDULE_TASK_USERS_MFA_REPORT', N'EMAIL_ADDRESS_TO_NOTIFY', N'String', N'', 1),
(N'SCHEDULE_TASK_USERS_MFA_REPORT', N'INCLUDE_RISKY_USERS_REPORT', N'Boolean', N'false', 7),
(N'SCHEDULE_TASK_USERS_MFA_REPORT', N'GET_RISKY_DATA_START_WITHIN_LAST_X_DAYS', N'Integer', N'30', 8),
(N'SCHEDULE_TASK_CHANGE_AZURE_SUBSCRIPTION_FRIENDLY_NAME', N'NOTIFY_EMAIL', N'String', N'', 1),
(N'SCHEDULE_TASK_CHANGE_AZURE_SUBSCRIPTION_FRIENDLY_NAME', N'FRIENDLY_NAME', N'String', N'', 2),
(N'SCHEDULE_TASK_CHANGE_AZURE_SUBSCRIPTION_FRIENDLY_NAME', N'ORGANIZATION_ITEM_ID', N'Integer', N'0', 3),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'ITEM_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'AZURE_LOCATION', N'String', N'', 2),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'MANAGED_DOMAIN', N'String', N'', 3),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'RESOURCE_GROUP_NAME', N'String', N'', 4),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'VN_NAME', N'String', N'', 5),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'VN_ADDRESS_SPACE', N'String', N'', 6),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'DS_SUBNET_NAME', N'String', N'', 7),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'DS_SUBNET_ADDRESS_RANGE', N'String', N'', 8),
(N'SCHEDULE_TASK_CREATE_AZURE_DOMAIN_SERVICE', N'WL_SUBNET_ADDRESS_RANGE', N'String', N'', 9),
(N'SCHEDULE_TASK_CREATE_TEAM_AND_CHANNEL', N'USER_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_DEVICE_BACKUP_REPORT', N'CREATION_DATE', N'DateTime', N'', 1),
(N'SCHEDULE_TASK_DEVICE_BACKUP_REPORT', N'DAYS_COUNT', N'Integer', N'1', 2),
(N'SCHEDULE_TASK_DEVICE_BACKUP_REPORT', N'OBJECT_ID', N'String', N'', 3),
(N'SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH', N'PACKAGE_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_DOMAIN_REGISTRAR_DNS_REFRESH', N'DOMAIN_ID', N'Integer', N'0', 2),
(N'SCHEDULE_TASK_IMPLEMENT_DISABLE_USER_OPTIONS', N'ITEM_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_IMPLEMENT_DISABLE_USER_OPTIONS', N'ACCOUNT_ID', N'Integer', N'0', 2),
(N'SCHEDULE_TASK_IMPLEMENT_DISABLE_USER_OPTIONS', N'OPTIONS', N'String', N'', 3),
(N'SCHEDULE_TASK_IMPLEMENT_DISABLE_USER_OPTIONS', N'INITIATOR_EMAIL', N'String', N'', 4),
(N'SCHEDULE_TASK_MAILBOX_RULE_APPLY_TO_ALL', N'RULE_ID', N'Integer', NULL, 1),
(N'SCHEDULE_TASK_MAILBOX_RULE_APPLY_TO_ALL', N'ITEM_ID', N'Integer', NULL, 2),
(N'SCHEDULE_TASK_MAILBOX_RULE_REMOVE_FROM_ALL', N'RULE_ID', N'Integer', NULL, 1),
(N'SCHEDULE_TASK_MAILBOX_RULE_REMOVE_FROM_ALL', N'ITEM_ID', N'Integer', NULL, 2),
(N'SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC', N'ITEM_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC', N'NOTIFICATION_DAYS', N'Integer', N'0', 2),
(N'SCHEDULE_TASK_MOS_O365_PASSWORD_POLICY_SYNC', N'VALIDITY_PERIOD', N'Integer', N'0', 3),
(N'SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE', N'ITEM_ID', N'Integer', N'0', 1),
(N'SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE', N'MANAGED_DOMAIN', N'String', N'', 2),
(N'SCHEDULE_TASK_REMOVE_AZURE_DOMAIN_SERVICE', N'REMOVE_VN_AND_RESOURCEGROUP', N'Boolean', N'false', 3),
(N'SCHEDULE_TASK_UPDATE_SERVERS', N'SERVER_ID', N'String', N'', 1)
GO
-- Task types that the code schedules and reads (GetSchedule, GetNextSchedule and the portal's task list join
-- ScheduleTasks for the task class) and that the migrations give parameters or update, but insert into ScheduleTasks
-- nowhere. In the form the migrations expect: TaskType as 3195 finds the older rows (the class under
-- TalleRex.EnterpriseServer; 3195 moves it under Code.SchedulerTasks, 3198 the Ecommerce ones under .Ecommerce,
-- 3011, 4316, 4340, 4351 and 4378 point the others at their classes), RoleID 1 (2243 and 3044 open some to customers).
INSERT INTO [dbo].[ScheduleTasks] ([TaskID], [TaskType], [RoleID]) VALUES
(N'SCHEDULE_TASK_AZURE_APPS_EXPIRATION_MAINTENANCE', N'TalleRex.EnterpriseServer.AzureAppsExpirationMaintenanceTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_AZURE_CHECK_BUDGET_EXCEED', N'TalleRex.EnterpriseServer.AzureBudgetExceedTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_AZURE_CHECK_REACHED_WARNING_PERCENTAGE', N'TalleRex.EnterpriseServer.AzureBudgetWarningTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_AZURE_IOT_MESSAGES', N'TalleRex.EnterpriseServer.AzureIoTMessagesTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_CLOUD_FOLDERS_OVERAGE_REPORT', N'TalleRex.EnterpriseServer.CloudFoldersOverageReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_CREATE_AZURE_INVOICES', N'TalleRex.EnterpriseServer.AzureInvoiceCreateTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_CUSTOMER_SNAPSHOT_REPORT', N'TalleRex.EnterpriseServer.CustomerSnapshotReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_DELETE_USER', N'TalleRex.EnterpriseServer.DeleteUserTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_DEVICES_REPORT', N'TalleRex.EnterpriseServer.DevicesReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_DOMAIN_EXPIRATION', N'TalleRex.EnterpriseServer.DomainExpirationTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_ECOMMERCE_CHARGE', N'TalleRex.EnterpriseServer.EcommerceChargeTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_ECOMMERCE_CREDIT_LIMIT_NOTIFICATION', N'TalleRex.EnterpriseServer.EcommerceCreditLimitExceedNotification, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_ECOMMERCE_PAYMENT_NOTIFICATION', N'TalleRex.EnterpriseServer.EcommercePaymentNotification, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_ECOMMERCE_SUSPEND', N'TalleRex.EnterpriseServer.EcommerceSuspendTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_EXCHANGEONLINE_DISTRIBUTION_LISTS_REPORT', N'TalleRex.EnterpriseServer.ExchangeOnlineDistributionListsReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_EXCHANGE_DISTRIBUTION_LISTS_REPORT', N'TalleRex.EnterpriseServer.ExchangeDistributionListsReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_EXPORT_EXCHANGE_ONLINE_MAILBOX', N'TalleRex.EnterpriseServer.ExportMailboxesTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_INACTIVE_USER_NOTIFICATION', N'TalleRex.EnterpriseServer.InactiveUserNotificationTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_LOCATIONS_IP_ADDRESSES_REPORT', N'TalleRex.EnterpriseServer.LocationsIPAddressesReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_MAILBOX_ACCOUNTS_MAINTENANCE', N'TalleRex.EnterpriseServer.MailboxAccountsMaintenanceTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_MISSING_O365USER_NOTIFICATION', N'TalleRex.EnterpriseServer.MosMissingO365UserNotificationTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_MOS_O365_CREDENTIAL_REGENERATE', N'TalleRex.EnterpriseServer.MosO365CredentialRegenerateTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_MOS_O365_USER_SYNC', N'TalleRex.EnterpriseServer.MosO365UserSyncTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_ORGANIZATION_USERS_REPORT', N'TalleRex.EnterpriseServer.OrganizationUsersReportTask, TalleRex.EnterpriseServer.Code', 1),
(N'SCHEDULE_TASK_USERS_MFA_REPORT', N'TalleRex.EnterpriseServer.EmsComplianceReportTask, TalleRex.EnterpriseServer.Code', 1)
GO
