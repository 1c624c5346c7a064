/*
 * Adds the WhenCreated and TypeDetails columns to ExchangeMailboxesStatistics. It then redefines
 * the procedures that read and write that table so both carry the new columns. The columns are
 * added before the procedures change because the procedures name them in their SELECT, INSERT and
 * UPDATE lists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The number given to Migration orders this class among the other migrations, and
    /// FluentMigrator records each applied number in its version table.
    /// </summary>
    [Migration(3243, "#5298: Add new mailbox statistics data to DB")]
    public class Migration3243 : Migration
    {
        /// <summary>
        /// Each column is added only when information_schema shows it missing, so a rerun on a
        /// database that already has it skips the ALTER TABLE. TypeDetails is NOT NULL with default
        /// 0, which fills the column for existing rows.
        /// </summary>
        public override void Up()
        {
            // GO splits the script into batches, and each ALTER PROCEDURE must start its own
            // batch. The update procedure first deletes the account's rows whose IsO365Account is
            // NULL. It then updates the row matching the account and flag, or inserts one if none
            // matches. With @IsO365Account NULL the equality test never matches, so a NULL row is
            // inserted and then removed on the next call. The getter takes IsO365Account from the
            // statistics row and falls back to the account's value when the row's is NULL.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeMailboxesStatistics' AND COLUMN_NAME='WhenCreated')
BEGIN
	ALTER TABLE ExchangeMailboxesStatistics ADD [WhenCreated] datetime NULL
END
GO

IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'ExchangeMailboxesStatistics' AND COLUMN_NAME='TypeDetails')
BEGIN
	ALTER TABLE ExchangeMailboxesStatistics ADD TypeDetails int NOT NULL default 0
END
GO

ALTER PROCEDURE [dbo].[GetExchangeMailboxesStatistics]
(
	@ItemId int = 9
)
AS
BEGIN
	SET NOCOUNT ON;

	EXEC OpenCYNEDEXKey
	
	SELECT
	   ea.AccountID
	  ,ea.DisplayName as [MailboxName]	
	  ,ea.UserPrincipalName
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
	  ,emt.[WhenCreated]
	  ,emt.[TypeDetails]
	  ,(CASE 
			WHEN emt.IsO365Account IS NULL THEN ea.IsO365Account
			ELSE emt.IsO365Account
		END) AS IsO365Account
	FROM [dbo].[ExchangeMailboxesStatistics] emt
	INNER JOIN ExchangeAccountsDecrypted ea ON emt.[ExchangeAccountId] = ea.AccountID
	WHERE ea.ItemID = @ItemId
	
	EXEC CloseCYNEDEXKey
END
GO

ALTER PROCEDURE [dbo].[UpdateExchangeMailboxesStatistics]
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
	@RetentionPolicy nvarchar(512),
	@WhenCreated datetime,
	@TypeDetails int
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
		   ,[RetentionPolicy]
		   ,[WhenCreated]
		   ,[TypeDetails])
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
		   ,@RetentionPolicy
		   ,@WhenCreated
		   ,@TypeDetails)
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
			[RetentionPolicy] = @RetentionPolicy,
			[WhenCreated] = @WhenCreated,
			[TypeDetails] = @TypeDetails
		WHERE [ExchangeAccountId] = @ExchangeAccountId
			AND [IsO365Account] = @IsO365Account
	END
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
