/*
 * Rebuilds storage for per-mailbox Exchange statistics. It drops and recreates the
 * ExchangeMailboxesStatistics table, which allows one row per ExchangeAccountId through a unique
 * constraint and a foreign key to ExchangeAccounts. It then recreates a writer procedure that
 * stores one account's figures and a reader procedure that returns the figures for every account
 * of an item. Because the table is dropped first, any statistics already stored are lost when this
 * migration runs.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// The version number places this script after 2056; the text only describes it.
    /// </summary>
    [Migration(2069, "Exchange Online Storage Usage")]
    public class Migration2069 : Migration
    {
        /// <summary>
        /// The IF EXISTS guards let the drops succeed whether or not the objects exist. Each
        /// procedure is created after SET ANSI_NULLS ON and SET QUOTED_IDENTIFIER ON, and SQL
        /// Server stores those settings with the procedure. Sizes are bigint byte counts, and
        /// LitigationHoldEnabled defaults to 0. The foreign key rejects an ExchangeAccountId that
        /// is missing from ExchangeAccounts. The reader uses an INNER JOIN, so an account without a
        /// statistics row is left out: an item with three accounts, two of which have stats, yields
        /// two rows.
        /// </summary>
        public override void Up()
        {
            // UpdateExchangeMailboxesStatistics checks for a row and then inserts or updates it,
            // so each call replaces every column. Two calls at the same time for a new account can
            // both try to insert, and the unique key rejects the second one.
            // GetExchangeMailboxesStatistics opens the key before reading
            // ExchangeAccountsDecrypted and closes it afterwards. If the SELECT fails,
            // CloseCYNEDEXKey is not reached.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'U' AND name = 'ExchangeMailboxesStatistics')
DROP TABLE ExchangeMailboxesStatistics
GO

/****** Object:  Table [dbo].[ExchangeMailboxesStatistics]    Script Date: 4/28/2019 3:37:01 AM ******/
SET ANSI_NULLS ON
GO

SET QUOTED_IDENTIFIER ON
GO

CREATE TABLE [dbo].[ExchangeMailboxesStatistics](
	[ID] [int] IDENTITY(1,1) NOT NULL,
	[ExchangeAccountId] [int] NOT NULL,
	[ItemsCount] [int] NOT NULL,
	[TotalSizeInBytes] [bigint] NOT NULL,
	[LastLogoffTime] [datetime] NULL,
	[LastLogonTime] [datetime] NULL,
	[LitigationHoldEnabled] [bit] NOT NULL,
	[LitigationSizeInBytes] [bigint] NOT NULL,
	[ArchiveDatabase] [nvarchar](512) NULL,
	[ArchiveSizeInBytes] [bigint] NOT NULL,
 CONSTRAINT [PK_ExchangeOnlineMailboxesStatistics] PRIMARY KEY CLUSTERED 
(
	[ID] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY],
 CONSTRAINT [UK_ExchangeMailboxesStatistics] UNIQUE NONCLUSTERED 
(
	[ExchangeAccountId] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
GO

ALTER TABLE [dbo].[ExchangeMailboxesStatistics] ADD  CONSTRAINT [DF_ExchangeOnlineMailboxesStatistics_LitigationHoldEnabled]  DEFAULT ((0)) FOR [LitigationHoldEnabled]
GO

ALTER TABLE [dbo].[ExchangeMailboxesStatistics]  WITH CHECK ADD  CONSTRAINT [FK_ExchangeMailboxesStatistics_ExchangeAccounts] FOREIGN KEY([ExchangeAccountId])
REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
GO

ALTER TABLE [dbo].[ExchangeMailboxesStatistics] CHECK CONSTRAINT [FK_ExchangeMailboxesStatistics_ExchangeAccounts]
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
	@ArchiveSizeInBytes bigint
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
           ,[ArchiveSizeInBytes])
     VALUES
           (@ExchangeAccountId
           ,@ItemsCount
           ,@TotalSizeInBytes
           ,@LastLogoffTime
           ,@LastLogonTime
           ,@LitigationHoldEnabled
           ,@LitigationSizeInBytes
           ,@ArchiveDatabase
           ,@ArchiveSizeInBytes)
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
			[ArchiveSizeInBytes]= @ArchiveSizeInBytes 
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
	FROM [dbo].[ExchangeMailboxesStatistics] emt
	INNER JOIN ExchangeAccountsDecrypted ea ON emt.[ExchangeAccountId] = ea.AccountID
	WHERE ea.ItemID = @ItemId
	
	EXEC CloseCYNEDEXKey
END
GO");

        }
        public override void Down()
        {
            // The dropped table's data cannot be restored, so downgrading below 2069 throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
