/*
 * Recreates the UpdateExchangeMailboxesStatistics stored procedure so that both its insert branch
 * and its update branch write LimitSizeInBytes along with the other mailbox statistics.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2247L, "#1871. Combine Calculate Exchange Diskpace and Calculate Mailbox tasks. Fixed bug with limit size.")]
	public class Migration2247 : Migration
	{
		public override void Up()
		{
			// The procedure is dropped first when present, so the CREATE always runs against a
			// free name. It is an upsert keyed only on ExchangeAccountId. A call for an account
			// with no row inserts one holding all ten parameters. A call for an account that
			// already has rows overwrites the nine statistics columns, limit included, on every
			// one of them.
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

        /// <summary>
        /// Down makes no change, so the recreated procedure stays in place when migrating below
        /// 2247.
        /// </summary>
        public override void Down()
		{
		}
	}
}
