/*
 * Gives AccessItems a nullable ExpirationDate and backfills it for some existing rows.
 * DeleteExpiredAccessItems then hard-deletes status-1 items whose ExpirationDate has passed.
 * AddAccessItem and the two list procedures joined to UsersDecrypted run that delete first. The
 * per-user lookup does not run it, so it can still return items past their expiry.
 * UpdateAccessItemExtraData replaces UpdateAccessItemIpAddress and writes the IP address and
 * expiry together.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[FluentMigrator.Migration(3173, "#4171. Documentation and PAM Requets links - Expiration. Part 2")]
	public class Migration3173 : FluentMigrator.Migration
	{
		/// <summary>
		/// Unlike the request table, this column stays nullable. A NULL ExpirationDate means the
		/// item is never removed by DeleteExpiredAccessItems, because that delete requires IS NOT
		/// NULL. The backfill sets CreatedDate plus 12 hours only on rows with AccessStatus 1 and
		/// LinkedItemType 1, 2 or 5. Every other row keeps NULL.
		/// </summary>
		public override void Up()
		{
			// AddAccessItem inserts one row per AccessItemModel element in the XML, each taking
			// its AccessUserId and sharing all other arguments. An XML holding three elements
			// therefore yields three rows. SCOPE_IDENTITY then returns only the last identity
			// generated. The list procedures inner-join UsersDecrypted, so an item whose user row
			// is absent is omitted. AccessUserFullName becomes NULL when any of its parts is NULL
			// under the default concatenation setting. Passing NULL as @ExpirationDate to
			// UpdateAccessItemExtraData clears the expiry.
			Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExpirationDate' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	ALTER TABLE [dbo].[AccessItems]
	ADD ExpirationDate datetime NULL
END
GO

IF EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'ExpirationDate' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	UPDATE [dbo].[AccessItems]
	SET ExpirationDate = DATEADD(HOUR, 12, CreatedDate)
	WHERE AccessStatus = 1 AND ExpirationDate is null AND LinkedItemType IN (1,2,5)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteExpiredAccessItems')
DROP PROCEDURE [dbo].[DeleteExpiredAccessItems]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[DeleteExpiredAccessItems]
AS
BEGIN
	DELETE FROM [dbo].[AccessItems]
	WHERE AccessStatus = 1 AND ExpirationDate IS NOT NULL AND ExpirationDate < getdate()
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddAccessItem')
DROP PROCEDURE [dbo].[AddAccessItem]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[AddAccessItem]	
(	
	@AccessStatus int,
	@AccessUserIdsXml ntext,
	@LinkedItemType int,
	@LinkedItemId int,
	@CreatedDate datetime,
	@Comment nvarchar(max),
	@UpdatedBy int,
	@UpdatedDate datetime,
	@SettedAccessAvailable datetime = null,
	@ViewAvaialbleHours int = null,
	@IPAddress varchar(50) = null,
	@ExpirationDate datetime NULL
)
AS
BEGIN
	EXEC [dbo].[DeleteExpiredAccessItems]

	DECLARE @idoc int
	EXEC sp_xml_preparedocument @idoc OUTPUT, @AccessUserIdsXml

	INSERT INTO [dbo].[AccessItems]
    (
		[LinkedItemType],
		[LinkedItemId],
		[CreatedDate],
		[AccessStatus],
		[AccessUserId],
		[Comment],
		[UpdatedBy],
		[UpdatedDate],
		[SettedAccessAvailable],
		[ViewAvaialbleHours],
		[IPAddress],
		[ExpirationDate]
	)
	SELECT  
		@LinkedItemType,
		@LinkedItemId,
		@CreatedDate,
		@AccessStatus,
		aim.AccessUserId,
		@Comment,
		@UpdatedBy,
		@UpdatedDate,
		@SettedAccessAvailable,
		@ViewAvaialbleHours,
		@IPAddress,
		@ExpirationDate
	FROM OPENXML(@idoc, '/ArrayOfAccessItemModel/AccessItemModel',1) WITH
	(
		AccessUserId int 'AccessUserId'
	) as aim

	SELECT SCOPE_IDENTITY()
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAccessItemsByLinkedItemIdAndLinkedItemType')
DROP PROCEDURE [dbo].[GetAccessItemsByLinkedItemIdAndLinkedItemType]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetAccessItemsByLinkedItemIdAndLinkedItemType]    
(
    @LinkedItemType int,
    @LinkedItemId int
)
AS
BEGIN
	EXEC [dbo].[DeleteExpiredAccessItems]

    exec dbo.OpenCYNEDEXKey;
    SELECT [ID]
      ,[LinkedItemType]
      ,[LinkedItemId]
      ,[CreatedDate]
      ,[AccessStatus]
      ,[AccessUserId]
      ,[Comment]
      ,[UpdatedBy]
      ,[UpdatedDate]
      ,[SettedAccessAvailable]
      ,[ViewAvaialbleHours]
      ,UsersDecrypted.Username as AccessUserName
      ,UsersDecrypted.FirstName + ' ' + UsersDecrypted.LastName + ' (' + UsersDecrypted.Email +') ' as AccessUserFullName
	  ,IPAddress
	  ,ExpirationDate
    FROM [dbo].[AccessItems]
    JOIN UsersDecrypted ON UsersDecrypted.UserID = AccessItems.AccessUserId
    WHERE [LinkedItemId] = @LinkedItemId
    AND [LinkedItemType] = @LinkedItemType;
    exec.CloseCYNEDEXKey;
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAccessItemsByLinkedItemType')
DROP PROCEDURE [dbo].[GetAccessItemsByLinkedItemType]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetAccessItemsByLinkedItemType]    
(
    @LinkedItemType int
)
AS
BEGIN
	EXEC [dbo].[DeleteExpiredAccessItems]

    exec dbo.OpenCYNEDEXKey;
    SELECT [ID]
      ,[LinkedItemType]
      ,[LinkedItemId]
      ,[CreatedDate]
      ,[AccessStatus]
      ,[AccessUserId]
      ,[Comment]
      ,[UpdatedBy]
      ,[UpdatedDate]
      ,[SettedAccessAvailable]
      ,[ViewAvaialbleHours]
      , UsersDecrypted.Username as AccessUserName
      ,UsersDecrypted.FirstName + ' ' + UsersDecrypted.LastName + ' (' + UsersDecrypted.Email +') ' as AccessUserFullName
	  ,IPAddress
	  ,ExpirationDate
    FROM [dbo].[AccessItems]
    JOIN UsersDecrypted ON UsersDecrypted.UserID = AccessItems.AccessUserId
    WHERE [LinkedItemType] = @LinkedItemType;
    exec.CloseCYNEDEXKey;
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId')
DROP PROCEDURE [dbo].[GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[GetAccessItemsByLinkedItemIdAndLinkedItemTypeAndAccessUserId]    
(
    @LinkedItemType int,
    @LinkedItemId int,
	@AccessUserId int
)
AS
BEGIN
    SELECT [ID]
      ,[LinkedItemType]
      ,[LinkedItemId]
      ,[CreatedDate]
      ,[AccessStatus]
      ,[AccessUserId]
      ,[Comment]
      ,[UpdatedBy]
      ,[UpdatedDate]
      ,[SettedAccessAvailable]
      ,[ViewAvaialbleHours]
      ,[IPAddress]
	  ,[ExpirationDate]
    FROM [dbo].[AccessItems]
    WHERE [LinkedItemId] = @LinkedItemId
    AND [LinkedItemType] = @LinkedItemType
	AND [AccessUserId] = @AccessUserId
    ORDER BY CreatedDate DESC
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateAccessItemIpAddress')
DROP PROCEDURE [dbo].[UpdateAccessItemIpAddress]
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateAccessItemExtraData')
DROP PROCEDURE [dbo].[UpdateAccessItemExtraData]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateAccessItemExtraData]	
(
	@Id int,
	@IPAddress varchar(50),
	@ExpirationDate datetime
)
AS
BEGIN
	UPDATE [dbo].[AccessItems]
	SET [IPAddress] = @IPAddress,
	[ExpirationDate] = @ExpirationDate
	WHERE ID = @Id
END
GO");
        }

        /// <summary>
        /// Down runs no SQL, so rolling back leaves the column, the backfilled values and the
        /// procedures in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
