/*
 * Replaces the stored procedure UpdateExchangeMailboxesStatistics, which upserts one mailbox
 * statistics row per account and IsO365Account value. Up drops any existing procedure and creates
 * it again. Each GO ends a batch, because CREATE PROCEDURE must be the first statement in its
 * batch. On each call the procedure first deletes the account's rows whose IsO365Account is NULL,
 * then inserts a row if none matches the account and flag, or otherwise updates the matching row's
 * statistics columns.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator runs Up once for version 2280, records it, and orders migrations by this
    /// number.
    /// </summary>
    [Migration(2280, "#2089. Exchange Online - Mailbox Statistics is wrong")]
    public class Migration2280 : Migration
    {
        /// <summary>
        /// Dropping before creating lets the script run whether or not the procedure already
        /// exists.
        /// </summary>
        public override void Up()
        {
            // Example: account 7 has rows with IsO365Account NULL and 1. A call with 7 and 0
            // deletes the NULL row, finds no (7, 0) row and inserts one. A call with a NULL flag
            // always inserts, since = NULL never matches, but it first removes the earlier NULL
            // rows.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateExchangeMailboxesStatistics')
DROP PROCEDURE [dbo].[UpdateExchangeMailboxesStatistics]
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
	@LimitSizeInBytes bigint,
	@IsO365Account bit,
	@RetentionPolicy nvarchar(512)
)
AS
BEGIN
	SET NOCOUNT ON;

	IF EXISTS (SELECT * FROM  [dbo].[ExchangeMailboxesStatistics] WHERE [ExchangeAccountId]=@ExchangeAccountId AND IsO365Account IS NULL)
	BEGIN
		DELETE FROM [dbo].[ExchangeMailboxesStatistics] WHERE [ExchangeAccountId]=@ExchangeAccountId AND IsO365Account IS NULL
	END

	IF NOT EXISTS (SELECT * FROM [dbo].[ExchangeMailboxesStatistics] WHERE [ExchangeAccountId]= @ExchangeAccountId AND IsO365Account = @IsO365Account)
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
		   ,[LimitSizeInBytes]
		   ,[IsO365Account]
		   ,[RetentionPolicy])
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
		   ,@LimitSizeInBytes
		   ,@IsO365Account
		   ,@RetentionPolicy)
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
			[LimitSizeInBytes] = @LimitSizeInBytes,
			[RetentionPolicy] = @RetentionPolicy
		WHERE [ExchangeAccountId] = @ExchangeAccountId
			AND [IsO365Account] = @IsO365Account
	END
END
GO");
		}

        /// <summary>
        /// Down always throws, so rolling back past this version fails.
        /// </summary>
        public override void Down()
        {
			throw new NotSupportedException();
        }
	}
}
