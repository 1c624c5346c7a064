/*
 * Adds a nullable IPAddress column to AccessItems and recreates the procedures that insert, read
 * and update those rows so that they include it. AddAccessItem inserts one row per user in an XML
 * list, and all of those rows share the other values. The lookup returns a user's rows for one
 * linked item, newest CreatedDate first. UpdateAccessItemIpAddress sets the address on an existing
 * row by ID. Existence checks, and drops before each create, let the script run again.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3160, "#3972. Approval Page for notes/password/cert - Styles fixes, geolocation.")]
    public class Migration3160 : Migration
    {
        public override void Up()
        {
            // In AddAccessItem, each AccessItemModel element under ArrayOfAccessItemModel yields
            // one row. The explicit 'AccessUserId' pattern reads a child element and overrides the
            // attribute-centric flag 1, so two elements with AccessUserId 5 and 8 insert two rows.
            // SELECT SCOPE_IDENTITY() returns only the last inserted ID, or NULL when the list is
            // empty. The last three parameters default to NULL, so callers may leave them out.
            // UpdateAccessItemIpAddress changes nothing, and raises no error, when no row has the
            // ID.
            Execute.Sql(@"IF NOT EXISTS(SELECT 1 FROM sys.columns WHERE Name = N'IPAddress' AND Object_ID = Object_ID(N'dbo.AccessItems'))
BEGIN
	ALTER TABLE [dbo].[AccessItems]
	ADD IPAddress varchar(50) NULL
END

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
	@IPAddress varchar(50) = null
)
AS
BEGIN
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
		[IPAddress]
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
		@IPAddress
	FROM OPENXML(@idoc, '/ArrayOfAccessItemModel/AccessItemModel',1) WITH
	(
		AccessUserId int 'AccessUserId'
	) as aim

	SELECT SCOPE_IDENTITY()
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

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[UpdateAccessItemIpAddress]	
(
	@Id int,
	@IPAddress varchar(50)
)
AS
BEGIN
	UPDATE [dbo].[AccessItems]
	SET [IPAddress] = @IPAddress
	WHERE ID = @Id
END
GO");
        }

        public override void Down()
        {
            // Rollback is not supported, so migrating down past this version throws.
            throw new NotSupportedException();
        }
    }
}
