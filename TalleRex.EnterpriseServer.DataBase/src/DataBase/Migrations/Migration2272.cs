/*
 * Adds a nullable RetentionPolicy column to ExchangeMailboxesStatistics and redefines the three
 * stored procedures that write and read that table. UpdateExchangeMailboxesStatistics stores one
 * mailbox's figures, including the new column. GetExchangeMailboxesStatistics lists the rows for
 * one item without that column. GetExchangeMailboxesSpaceReport lists the rows for one
 * organization with it, together with account names and primary addresses. Everything runs as one
 * Execute.Sql script split into batches by its GO lines. The column batch comes first because SQL
 * Server checks the column names of an existing table when a procedure that uses them is created.
 */
using FluentMigrator;
using System;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2272 places this step after 2271 and before 2273. FluentMigrator applies migrations
    /// in ascending version order and records each applied version, so Up runs once per database
    /// unless that record is removed; the text after the number is only a description.
    /// </summary>
    [Migration(2272, "#2050. Mailboxes Space Report - Add new columns")]
    public class Migration2272 : Migration
    {
        public override void Up()
        {
            // The column add is guarded by a sys.columns check, so running it again on an upgraded
            // database does not fail. The column is nullable, so existing rows keep NULL. The
            // upsert inserts when no row matches the account with an equal or NULL IsO365Account.
            // Otherwise it updates every row of that account, whatever the flag. For example, a
            // row with flag 1 and a call with flag 0 gives a second row; the next call then
            // updates both rows. Both readers fall back to the account's own IsO365Account when
            // the stored flag is NULL. The readers call OpenCYNEDEXKey before selecting from
            // ExchangeAccountsDecrypted and CloseCYNEDEXKey afterwards. Keep that pairing if the
            // SELECT changes. The space report reads with nolock, so figures may include
            // uncommitted writes. It also returns eo.OrganizationID under the name
            // OrganizationName, so callers bind to that alias.
            Execute.Sql("--add new column to domains table\r\n" +
						"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'RetentionPolicy' AND Object_ID = Object_ID(N'dbo.ExchangeMailboxesStatistics'))\r\n" +
						"BEGIN\r\n" +
						"\tALTER TABLE [dbo].[ExchangeMailboxesStatistics]\r\n" +
						"\tADD RetentionPolicy nvarchar(512) NULL\r\n" +
						"END\r\n\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeMailboxesStatistics')\r\n" +
						"DROP PROCEDURE [dbo].[UpdateExchangeMailboxesStatistics]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER ON\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[UpdateExchangeMailboxesStatistics]\r\n" +
						"(\r\n" +
						"\t@ExchangeAccountId int,\r\n" +
						"\t@ItemsCount int,\r\n" +
						"\t@TotalSizeInBytes bigint,\r\n" +
						"\t@LastLogoffTime datetime,\r\n" +
						"\t@LastLogonTime datetime,\r\n" +
						"\t@LitigationHoldEnabled bit,\r\n" +
						"\t@LitigationSizeInBytes bigint,\r\n" +
						"\t@ArchiveDatabase nvarchar(512),\r\n" +
						"\t@ArchiveSizeInBytes bigint,\r\n" +
						"\t@LimitSizeInBytes bigint,\r\n" +
						"\t@IsO365Account bit,\r\n" +
						"\t@RetentionPolicy nvarchar(512)\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n" +
						"\tSET NOCOUNT ON;\r\n\r\n" +
						"\t\r\n" +
						"\tIF((SELECT TOP 1 1 FROM [dbo].[ExchangeMailboxesStatistics] WHERE [ExchangeAccountId]=@ExchangeAccountId \r\n" +
						"\t\tAND (IsO365Account = @IsO365Account OR IsO365Account is null)) IS NULL)\r\n" +
						"\tBEGIN\r\n" +
						"\t\tINSERT INTO [dbo].[ExchangeMailboxesStatistics]\r\n" +
                        "           ([ExchangeAccountId]\r\n" +
                        "           ,[ItemsCount]\r\n" +
                        "           ,[TotalSizeInBytes]\r\n" +
                        "           ,[LastLogoffTime]\r\n" +
                        "           ,[LastLogonTime]\r\n" +
                        "           ,[LitigationHoldEnabled]\r\n" +
                        "           ,[LitigationSizeInBytes]\r\n" +
                        "           ,[ArchiveDatabase]\r\n" +
                        "           ,[ArchiveSizeInBytes]\r\n" +
						"\t\t   ,[LimitSizeInBytes]\r\n" +
						"\t\t   ,[IsO365Account]\r\n" +
						"\t\t   ,[RetentionPolicy])\r\n" +
                        "     VALUES\r\n" +
                        "           (@ExchangeAccountId\r\n" +
                        "           ,@ItemsCount\r\n" +
                        "           ,@TotalSizeInBytes\r\n" +
                        "           ,@LastLogoffTime\r\n" +
                        "           ,@LastLogonTime\r\n" +
                        "           ,@LitigationHoldEnabled\r\n" +
                        "           ,@LitigationSizeInBytes\r\n" +
                        "           ,@ArchiveDatabase\r\n" +
                        "           ,@ArchiveSizeInBytes\r\n" +
						"\t\t   ,@LimitSizeInBytes\r\n" +
						"\t\t   ,@IsO365Account\r\n" +
						"\t\t   ,@RetentionPolicy)\r\n" +
						"\tEND\r\n" +
						"\tELSE\r\n" +
						"\tBEGIN\r\n" +
						"\t\tUPDATE [dbo].[ExchangeMailboxesStatistics] \r\n" +
						"\t\tSET \r\n" +
						"\t\t\t[ItemsCount] = @ItemsCount,\r\n" +
						"\t\t\t[TotalSizeInBytes] = @TotalSizeInBytes,\r\n" +
						"\t\t\t[LastLogoffTime] = @LastLogoffTime, \r\n" +
						"\t\t\t[LastLogonTime] = @LastLogonTime,\r\n" +
						"\t\t\t[LitigationHoldEnabled] = @LitigationHoldEnabled,\r\n" +
						"\t\t\t[LitigationSizeInBytes] = @LitigationSizeInBytes,\r\n" +
						"\t\t\t[ArchiveDatabase] = @ArchiveDatabase,\r\n" +
						"\t\t\t[ArchiveSizeInBytes] = @ArchiveSizeInBytes,\r\n" +
						"\t\t\t[LimitSizeInBytes] = @LimitSizeInBytes,\r\n" +
						"\t\t\t[IsO365Account] = @IsO365Account,\r\n" +
						"\t\t\t[RetentionPolicy] = @RetentionPolicy\r\n" +
						"\t\tWHERE [ExchangeAccountId] = @ExchangeAccountId\r\n" +
						"\tEND\r\n" +
						"END\r\n" +
						"GO\r\n\r\n" +
						
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeMailboxesStatistics')\r\n" +
						"DROP PROCEDURE [dbo].[GetExchangeMailboxesStatistics]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER ON\r\n" +
						"GO\r\n\r\n" +
						"CREATE PROCEDURE [dbo].[GetExchangeMailboxesStatistics]\r\n" +
						"(\r\n" +
						"\t@ItemId int\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n" +
						"\tSET NOCOUNT ON;\r\n\r\n" +
						"\tEXEC OpenCYNEDEXKey\r\n" +
						"\t\r\n" +
						"\tSELECT\r\n" +
						"\t   ea.AccountID\r\n" +
						"\t  ,ea.DisplayName as [MailboxName]\t\r\n" +
						"      ,emt.[ExchangeAccountId]\r\n" +
						"      ,emt.[ItemsCount]\r\n" +
						"      ,emt.[TotalSizeInBytes]\r\n" +
						"      ,emt.[LastLogoffTime]\r\n" +
						"      ,emt.[LastLogonTime]\r\n" +
						"      ,emt.[LitigationHoldEnabled]\r\n" +
						"      ,emt.[LitigationSizeInBytes]\r\n" +
						"      ,emt.[ArchiveDatabase]\r\n" +
						"      ,emt.[ArchiveSizeInBytes]\r\n" +
						"\t  ,emt.[LimitSizeInBytes]\r\n" +
						"\t  ,(CASE \r\n" +
						"\t\t\tWHEN emt.IsO365Account IS NULL THEN ea.IsO365Account\r\n" +
						"\t\t\tELSE emt.IsO365Account\r\n" +
						"\t\tEND) AS IsO365Account\r\n" +
						"\tFROM [dbo].[ExchangeMailboxesStatistics] emt\r\n" +
						"\tINNER JOIN ExchangeAccountsDecrypted ea ON emt.[ExchangeAccountId] = ea.AccountID\r\n" +
						"\tWHERE ea.ItemID = @ItemId\r\n" +
						"\t\r\n" +
						"\tEXEC CloseCYNEDEXKey\r\n" +
						"END\r\n" +
						"GO\r\n\r\n" +
						"\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetExchangeMailboxesSpaceReport')\r\n" +
						"DROP PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER ON\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]\r\n" +
						"(\r\n" +
						"\t@OrganizationId int \r\n" +
						")\r\n" +
						"AS\r\n\r\n" +
						"BEGIN\r\n" +
						"\tSET NOCOUNT ON;\r\n\r\n" +
						"\tEXEC OpenCYNEDEXKey\r\n\r\n" +
						"\tSELECT \r\n" +
						"\t\tem.[ExchangeAccountId]\r\n" +
						"\t\t,em.TotalSizeInBytes as [UsageSizeInBytes]\r\n" +
						"\t\t,em.[LimitSizeInBytes]\r\n" +
						"\t\t,ea.DisplayName\r\n" +
						"\t\t,ea.PrimaryEmailAddress\r\n" +
						"\t\t ,(CASE \r\n" +
						"\t\t\tWHEN em.IsO365Account IS NULL THEN ea.IsO365Account\r\n" +
						"\t\t\tELSE em.IsO365Account\r\n" +
						"\t\tEND) AS IsO365Account\r\n" +
						"\t\t,eo.OrganizationID AS OrganizationName\r\n" +
						"\t\t,em.ArchiveDatabase\r\n" +
						"\t\t,em.ArchiveSizeInBytes\r\n" +
						"\t\t,em.RetentionPolicy\r\n" +
						"\tFROM [dbo].[ExchangeMailboxesStatistics] em with(nolock)\r\n" +
						"\tINNER JOIN ExchangeAccountsDecrypted ea with(nolock) ON em.ExchangeAccountId = ea.AccountID\r\n" +
						"\tINNER JOIN ExchangeOrganizations eo with(nolock) ON ea.ItemID = eo.ItemID\r\n" +
						"\tWHERE ea.ItemID = @OrganizationId \r\n\r\n" +
						"\tEXEC CloseCYNEDEXKey\r\n" +
						"END\r\n" +
						"GO");
        }

        public override void Down()
        {
            // The exception is raised before any SQL is queued, so this step adds nothing to a
            // rollback.
            throw new NotImplementedException();
        }
    }
}
