/*
 * Keeps mailbox statistics per account and per account type by adding a nullable IsO365Account
 * column to ExchangeMailboxesStatistics. The unique constraint is rebuilt over ExchangeAccountId
 * and IsO365Account, and the write procedure takes the type and matches rows on it. Both read
 * procedures return a type for each row, falling back to the account's own IsO365Account when the
 * statistics row has none. Rows written before this migration keep a NULL type until they are next
 * updated.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2250L, "#1898. Mailboxes Space Report - Changes. Added saving account type.")]
	public class Migration2250 : Migration
	{
		/// <summary>
		/// In the existence check, a row with a NULL type counts as a match, so the first update
		/// after this migration fills in the type on that row instead of inserting a duplicate. The
		/// UPDATE rewrites only the account's row of the given type, or its NULL-type row when no
		/// row of that type exists yet.
		/// </summary>
		public override void Up()
		{
            // The column is added as NULL, so existing rows get no type, and the CASE in the read
            // procedures fills one in from the account. The constraint is rebuilt only when
            // UK_ExchangeMailboxesStatistics already exists. A unique constraint treats NULLs as
            // equal, so an account can hold at most one NULL-type row and one row per type.
            // Example: account 7 has a NULL row and is updated with type 1, which turns that row
            // into type 1. A later call with type 0 finds neither a 0 row nor a NULL row, so it
            // inserts a second row for account 7.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'ExchangeMailboxesStatistics')
BEGIN
	IF NOT EXISTS (SELECT 1 FROM sys.columns  WHERE Name = N'IsO365Account' AND Object_ID = Object_ID(N'dbo.ExchangeMailboxesStatistics'))
	BEGIN
		ALTER TABLE ExchangeMailboxesStatistics
		ADD IsO365Account bit NULL
	END
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'UQ' AND name = 'UK_ExchangeMailboxesStatistics')
BEGIN
  	ALTER TABLE [dbo].ExchangeMailboxesStatistics
	DROP CONSTRAINT UK_ExchangeMailboxesStatistics

	
	ALTER TABLE [dbo].ExchangeMailboxesStatistics  WITH CHECK ADD CONSTRAINT UK_ExchangeMailboxesStatistics  UNIQUE NONCLUSTERED 
	(
		[ExchangeAccountId] ASC,
		[IsO365Account] ASC
	)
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
	@LimitSizeInBytes bigint,
	@IsO365Account bit
)
AS
BEGIN
	SET NOCOUNT ON;

	
	IF((SELECT TOP 1 1 FROM [dbo].[ExchangeMailboxesStatistics] WHERE [ExchangeAccountId]=@ExchangeAccountId 
		AND (IsO365Account = @IsO365Account OR IsO365Account is null)) IS NULL)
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
		   ,[IsO365Account])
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
		   ,@IsO365Account)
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
			[IsO365Account] = @IsO365Account
		WHERE [ExchangeAccountId] = @ExchangeAccountId
			AND (IsO365Account = @IsO365Account
				OR (IsO365Account is null AND NOT EXISTS (SELECT 1 FROM [dbo].[ExchangeMailboxesStatistics]
					WHERE [ExchangeAccountId] = @ExchangeAccountId AND IsO365Account = @IsO365Account)))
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
		 ,(CASE 
			WHEN em.IsO365Account IS NULL THEN ea.IsO365Account
			ELSE em.IsO365Account
		END) AS IsO365Account
		,eo.OrganizationID AS OrganizationName
	FROM [dbo].[ExchangeMailboxesStatistics] em with(nolock)
	INNER JOIN ExchangeAccountsDecrypted ea with(nolock) ON em.ExchangeAccountId = ea.AccountID
	INNER JOIN ExchangeOrganizations eo with(nolock) ON ea.ItemID = eo.ItemID
	WHERE ea.ItemID = @OrganizationId 

	EXEC CloseCYNEDEXKey
END
GO");
		}

        /// <summary>
        /// Down makes no change, so the column, the constraint and the procedures stay as Up left
        /// them when migrating below 2250.
        /// </summary>
        public override void Down()
		{
		}
	}
}
