/*
 * Adds a LimitSizeInBytes column to ExchangeMailboxesStatistics and rebuilds the procedures that
 * write and read that table so they carry the limit. It also removes the separate mailbox space
 * report: its table, its write procedure, and the rows for its task in the four scheduler tables.
 * GetExchangeMailboxesSpaceReport is recreated to read usage and limit from
 * ExchangeMailboxesStatistics, the same rows UpdateExchangeMailboxesStatistics fills. The whole
 * change runs as one SQL script from Up, and Down refuses to reverse it.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so 2246 runs once, after every lower-numbered migration.
    /// </summary>
    [Migration(2246, "#1871. Combine Calculate Exchange Diskpace and Calculate Mailbox tasks. Extend table by limit.")]
    public class Migration2246 : Migration
    {
        public override void Up()
        {
            // The column is added only when the table exists and lacks it, so a repeated run does
            // not fail, and DEFAULT(0) fills existing rows so NOT NULL holds. Each procedure is
            // dropped if present, then created in its own batch because CREATE PROCEDURE must open
            // a batch. In the upsert, SELECT TOP 1 1 yields NULL when the account has no row,
            // which chooses INSERT; otherwise that account's row is updated. The read procedures
            // open the CYNEDEX key before joining ExchangeAccountsDecrypted and close it
            // afterwards. The space report renames TotalSizeInBytes to UsageSizeInBytes and reads
            // with nolock.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'ExchangeMailboxesStatistics')
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sys.columns  WHERE Name = N'LimitSizeInBytes' AND Object_ID = Object_ID(N'dbo.ExchangeMailboxesStatistics'))
	BEGIN
		ALTER TABLE ExchangeMailboxesStatistics
		ADD LimitSizeInBytes bigint NOT NULL DEFAULT(0)
	END
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeMailboxesStatistics')
DROP PROCEDURE UpdateExchangeMailboxesStatistics
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[UpdateExchangeMailboxesStatistics]
(
	@ExchangeAccountId int,
	@ItemsCount int,
	@TotalSizeInBytes bigint,
	@LastLogoffTime datetime,
	@LastLogonTime datetime,
	@LitigationHoldEnabled bit,
	@LitigationSizeInBytes bigint,
	@ArchiveDatabase nvarchar(512),
	@ArchiveSizeInBytes bigint,
	@LimitSizeInBytes bigint
)
AS
BEGIN
	SET NOCOUNT ON;

	--check if item exist
	IF((SELECT TOP 1 1 FROM [dbo].[ExchangeMailboxesStatistics] WHERE [ExchangeAccountId]=@ExchangeAccountId) IS NULL)
	BEGIN
		INSERT INTO [dbo].[ExchangeMailboxesStatistics]
           ([ExchangeAccountId]
           ,[ItemsCount]
           ,[TotalSizeInBytes]
           ,[LastLogoffTime]
           ,[LastLogonTime]
           ,[LitigationHoldEnabled]
           ,[LitigationSizeInBytes]
           ,[ArchiveDatabase]
           ,[ArchiveSizeInBytes]
		   ,[LimitSizeInBytes])
     VALUES
           (@ExchangeAccountId
           ,@ItemsCount
           ,@TotalSizeInBytes
           ,@LastLogoffTime
           ,@LastLogonTime
           ,@LitigationHoldEnabled
           ,@LitigationSizeInBytes
           ,@ArchiveDatabase
           ,@ArchiveSizeInBytes
		   ,@LimitSizeInBytes)
	END
	ELSE
	BEGIN
		UPDATE [dbo].[ExchangeMailboxesStatistics] 
		SET 
			[ItemsCount] = @ItemsCount,
			[TotalSizeInBytes] = @TotalSizeInBytes,
			[LastLogoffTime] = @LastLogoffTime, 
			[LastLogonTime] = @LastLogonTime,
			[LitigationHoldEnabled] = @LitigationHoldEnabled,
			[LitigationSizeInBytes] = @LitigationSizeInBytes,
			[ArchiveDatabase] = @ArchiveDatabase,
			[ArchiveSizeInBytes] = @ArchiveSizeInBytes,
			[LimitSizeInBytes] = LimitSizeInBytes
		WHERE [ExchangeAccountId] = @ExchangeAccountId
	END
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeMailboxesStatistics')
DROP PROCEDURE GetExchangeMailboxesStatistics
GO

SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetExchangeMailboxesStatistics]
(
	@ItemId int
)
AS
BEGIN
	SET NOCOUNT ON;

	EXEC OpenCYNEDEXKey
	
	SELECT
	   ea.AccountID
	  ,ea.DisplayName as [MailboxName]	
      ,emt.[ExchangeAccountId]
      ,emt.[ItemsCount]
      ,emt.[TotalSizeInBytes]
      ,emt.[LastLogoffTime]
      ,emt.[LastLogonTime]
      ,emt.[LitigationHoldEnabled]
      ,emt.[LitigationSizeInBytes]
      ,emt.[ArchiveDatabase]
      ,emt.[ArchiveSizeInBytes]
	  ,emt.[LimitSizeInBytes]
	FROM [dbo].[ExchangeMailboxesStatistics] emt
	INNER JOIN ExchangeAccountsDecrypted ea ON emt.[ExchangeAccountId] = ea.AccountID
	WHERE ea.ItemID = @ItemId
	
	EXEC CloseCYNEDEXKey
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeMailboxesSpaceReport')
DROP PROCEDURE UpdateExchangeMailboxesSpaceReport
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'ExchangeMailboxesSpaceReport')
DROP TABLE ExchangeMailboxesSpaceReport
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeMailboxesSpaceReport')
DROP PROCEDURE GetExchangeMailboxesSpaceReport
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]
(
	@OrganizationId int 
)
AS

BEGIN
	SET NOCOUNT ON;

	EXEC OpenCYNEDEXKey

	SELECT 
		em.[ExchangeAccountId]
		,em.TotalSizeInBytes as [UsageSizeInBytes]
		,em.[LimitSizeInBytes]
		,ea.DisplayName
		,ea.PrimaryEmailAddress
		,ea.IsO365Account
		,eo.OrganizationID AS OrganizationName
	FROM [dbo].[ExchangeMailboxesStatistics] em with(nolock)
	INNER JOIN ExchangeAccountsDecrypted ea with(nolock) ON em.ExchangeAccountId = ea.AccountID
	INNER JOIN ExchangeOrganizations eo with(nolock) ON ea.ItemID = eo.ItemID
	WHERE ea.ItemID = @OrganizationId 

	EXEC CloseCYNEDEXKey
END
GO

DELETE FROM Schedule
WHERE TaskID = 'SCHEDULE_TASK_CALCULATE_MAILBOXES_SPACE_REPORT'
GO

DELETE FROM ScheduleTaskViewConfiguration
WHERE TaskID = 'SCHEDULE_TASK_CALCULATE_MAILBOXES_SPACE_REPORT'
GO

DELETE FROM ScheduleTaskParameters
WHERE TaskID='SCHEDULE_TASK_CALCULATE_MAILBOXES_SPACE_REPORT'
GO

DELETE FROM ScheduleTasks
WHERE TaskID = 'SCHEDULE_TASK_CALCULATE_MAILBOXES_SPACE_REPORT'
GO");
        }

        /// <summary>
        /// Down always throws NotSupportedException, so a rollback that reaches this migration
        /// stops there.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
