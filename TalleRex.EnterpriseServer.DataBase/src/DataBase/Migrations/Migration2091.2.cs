/*
 * Creates the storage for Exchange Online mailbox rules and registers two scheduled tasks, one to
 * apply a rule to all mailboxes and one to remove it from all. ExchangeOnlineMailboxRules holds
 * one row per rule definition with its conditions, exceptions and actions.
 * ExchangeOnlineMailboxAccountRules links a rule to accounts, and
 * ExchangeOnlineMailboxAutomatictRules links a rule to items. Each task takes RULE_ID and ITEM_ID
 * integer parameters. Every step checks for existence first, so rerunning the script on a partly
 * migrated database only adds what is missing.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// The number is the migration version; FluentMigrator applies migrations in ascending version
    /// order and records each applied one, so this script runs once per database after 2090.
    /// </summary>
    [FluentMigrator.Migration(2091, "#311. Add support Exchange Online Mailboxes Rules")]
    public class Migration2091 : FluentMigrator.Migration
    {
        /// <summary>
        /// GO lines split the single SQL string into separate batches. Each table and each task is
        /// guarded by its own existence check rather than one check for the whole script, so the
        /// steps succeed or skip independently of one another.
        /// </summary>
        public override void Up()
        {
            // Table checks match TABLE_NAME alone, so a same-named table in any schema also skips
            // creation. The rule table's identity key numbers rules from 1; the composite keys let
            // a rule be linked once per account and once per item. TEXTIMAGE_ON is valid here
            // because From is nvarchar(max). The task rows are inserted without a column list,
            // with 0 as the third value. The parameter rows also rely on column order, give
            // RULE_ID order 1 and ITEM_ID order 2, and are inserted only when the task has no
            // parameters at all.
            Execute.Sql(@"IF (NOT EXISTS (SELECT 1 
                 FROM INFORMATION_SCHEMA.TABLES 
                 WHERE TABLE_NAME = 'ExchangeOnlineMailboxRules'))
BEGIN
		CREATE TABLE [dbo].[ExchangeOnlineMailboxRules](
		[MailboxRuleID] [int] IDENTITY(1,1) NOT NULL,
		[ItemID] [int] NULL,
		[MailboxRuleName] [nvarchar](255) NOT NULL,
		[ValidateOnly] [bit] NOT NULL,
		[AddToNewMailboxesAutomatically] [bit] NOT NULL,
		[AlwaysDeleteOutlookRulesBlob] [bit] NOT NULL,
		[ApplyCategory] [nvarchar](512) NULL,
		[ApplySystemCategory] [nvarchar](512) NULL,
		[BodyContainsWords] [nvarchar](512) NULL,
		[Confirm] [bit] NOT NULL,
		[CopyToFolder] [nvarchar](128) NULL,
		[DeleteMessage] [bit] NOT NULL,
		[DeleteSystemCategory] [nvarchar](512) NULL,
		[DomainController] [nvarchar](64) NULL,
		[ExceptIfBodyContainsWords] [nvarchar](512) NULL,
		[ExceptIfFlaggedForAction] [int] NULL,
		[ExceptIfFrom] [nvarchar](512) NULL,
		[ExceptIfFromAddressContainsWords] [nvarchar](512) NULL,
		[ExceptIfFromSubscription] [nvarchar](128) NULL,
		[ExceptIfHasAttachment] [bit] NOT NULL,
		[ExceptIfHasClassification] [nvarchar](512) NULL,
		[ExceptIfHeaderContainsWords] [nvarchar](512) NULL,
		[ExceptIfMessageTypeMatches] [int] NULL,
		[ExceptIfMyNameInCcBox] [bit] NOT NULL,
		[ExceptIfMyNameInToBox] [bit] NOT NULL,
		[ExceptIfMyNameInToOrCcBox] [bit] NOT NULL,
		[ExceptIfMyNameNotInToBox] [bit] NOT NULL,
		[ExceptIfReceivedAfterDate] [datetime] NULL,
		[ExceptIfReceivedBeforeDate] [datetime] NULL,
		[ExceptIfRecipientAddressContainsWords] [nvarchar](512) NULL,
		[ExceptIfSentOnlyToMe] [bit] NOT NULL,
		[ExceptIfSentTo] [nvarchar](512) NULL,
		[ExceptIfSubjectContainsWords] [nvarchar](512) NULL,
		[ExceptIfSubjectOrBodyContainsWords] [nvarchar](512) NULL,
		[ExceptIfWithImportance] [int] NULL,
		[ExceptIfWithinSizeRangeMaximum] [int] NULL,
		[ExceptIfWithinSizeRangeMinimum] [int] NULL,
		[ExceptIfWithSensitivity] [int] NULL,
		[FlaggedForAction] [int] NULL,
		[Force] [bit] NOT NULL,
		[ForwardAsAttachmentTo] [nvarchar](512) NULL,
		[ForwardTo] [nvarchar](512) NULL,
		[From] [nvarchar](max) NULL,
		[FromAddressContainsWords] [nvarchar](512) NULL,
		[FromSubscription] [nvarchar](128) NULL,
		[HasAttachment] [bit] NOT NULL,
		[HasClassification] [nvarchar](512) NULL,
		[HeaderContainsWords] [nvarchar](512) NULL,
		[MarkAsRead] [bit] NOT NULL,
		[MarkImportance] [int] NULL,
		[MessageTypeMatches] [int] NULL,
		[MoveToFolder] [nvarchar](128) NULL,
		[MyNameInCcBox] [bit] NOT NULL,
		[MyNameInToBox] [bit] NOT NULL,
		[MyNameInToOrCcBox] [bit] NOT NULL,
		[MyNameNotInToBox] [bit] NOT NULL,
		[PinMessage] [bit] NOT NULL,
		[ReceivedAfterDate] [datetime] NULL,
		[ReceivedBeforeDate] [datetime] NULL,
		[RecipientAddressContainsWords] [nvarchar](512) NULL,
		[RedirectTo] [nvarchar](512) NULL,
		[SendTextMessageNotificationTo] [nvarchar](512) NULL,
		[SentOnlyToMe] [bit] NOT NULL,
		[SentTo] [nvarchar](512) NULL,
		[StopProcessingRules] [bit] NOT NULL,
		[SubjectContainsWords] [nvarchar](512) NULL,
		[SubjectOrBodyContainsWords] [nvarchar](512) NULL,
		[WhatIf] [bit] NOT NULL,
		[WithImportance] [int] NULL,
		[WithinSizeRangeMaximum] [int] NULL,
		[WithinSizeRangeMinimum] [int] NULL,
		[WithSensitivity] [int] NULL,
		[Comments] [nvarchar](512) NULL,
	PRIMARY KEY CLUSTERED 
	(
		[MailboxRuleID] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
END
GO

IF (NOT EXISTS (SELECT 1 
                 FROM INFORMATION_SCHEMA.TABLES 
                 WHERE TABLE_NAME = 'ExchangeOnlineMailboxAccountRules'))
BEGIN
	CREATE TABLE [dbo].[ExchangeOnlineMailboxAccountRules](
		[MailboxRuleID] [int] NOT NULL,
		[AccountID] [int] NOT NULL,
		[RuleIdentity] [nvarchar](128) NULL,
	PRIMARY KEY CLUSTERED 
	(
		[MailboxRuleID] ASC,
		[AccountID] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
END
GO

IF (NOT EXISTS (SELECT 1 
                 FROM INFORMATION_SCHEMA.TABLES 
                 WHERE TABLE_NAME = 'ExchangeOnlineMailboxAutomatictRules'))
BEGIN
	CREATE TABLE [dbo].[ExchangeOnlineMailboxAutomatictRules](
	[MailboxRuleID] [int] NOT NULL,
	[ItemID] [int] NOT NULL,
	PRIMARY KEY CLUSTERED 
	(
		[MailboxRuleID] ASC,
		[ItemID] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
	END

GO

IF NOT EXISTS(SELECT 1 FROM ScheduleTasks WHERE TaskID='SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL','TalleRex.EnterpriseServer.ExchangeOnlineMailboxRuleApplyToAllTask, TalleRex.EnterpriseServer.Code',0)
END
GO

IF NOT EXISTS(SELECT 1 FROM ScheduleTasks WHERE TaskID='SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL','TalleRex.EnterpriseServer.ExchangeOnlineMailboxRuleRemoveFromAllTask, TalleRex.EnterpriseServer.Code',0)
END
GO

IF NOT EXISTS(SELECT 1 FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL','ITEM_ID','INTEGER',NULL,2),
	('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_APPLY_TO_ALL','RULE_ID','INTEGER',NULL,1)
END
GO

IF NOT EXISTS(SELECT 1 FROM ScheduleTaskParameters WHERE TaskID='SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL')
BEGIN
	INSERT INTO ScheduleTaskParameters
	VALUES('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL','ITEM_ID','INTEGER',NULL,2),
	('SCHEDULE_TASK_EXCHANGE_ONLINE_MAILBOX_RULE_REMOVE_FROM_ALL','RULE_ID','INTEGER',NULL,1)
END
GO
");
        }

        /// <summary>
        /// Down throws, so this migration can't be reversed through FluentMigrator.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
