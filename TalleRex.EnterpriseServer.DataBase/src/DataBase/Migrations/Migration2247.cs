/*
 * Recreates UpdateExchangeMailboxesStatistics as an upsert keyed on ExchangeAccountId. An account
 * with no row gets one inserted, and an existing row has every statistic overwritten with the
 * passed values, including LimitSizeInBytes.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2247 places this after 2246, which creates the LimitSizeInBytes column this
    /// procedure writes.
    /// </summary>
    [Migration(2247, "#1871. Combine Calculate Exchange Diskpace and Calculate Mailbox tasks. Fixed bug with limit size.")]
    public class Migration2247 : Migration
    {
        public override void Up()
        {
            // The update branch assigns @LimitSizeInBytes, so calling again with a new limit
            // replaces the stored one. For example, a stored 0 followed by a call with 52428800
            // leaves 52428800. Dropping first lets the CREATE run whether or not the procedure
            // already exists.
            Execute.Sql(@"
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
			[LimitSizeInBytes] = @LimitSizeInBytes
		WHERE [ExchangeAccountId] = @ExchangeAccountId
	END
END
GO
");
        }

        public override void Down()
        {
            // Rolling back is not supported, and any attempt ends in NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
