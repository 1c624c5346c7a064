/*
 * Recreates the AccessItems reader procedures and AddAccessItem. Both readers keep only rows whose
 * RequestReviewedResult is NULL or 1, so items with a result of 0 are left out. The script drops
 * each procedure when sys.objects lists it and then creates it again. It drops
 * GetAccessItemsByLinkedItemType without recreating it. Everything goes in one Execute.Sql call
 * whose GO lines split the text into batches.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies versions in ascending order, so 4199 has already added
    /// RequestReviewedResult to AccessItems when these procedures are created. This matters because
    /// a procedure that names a missing column of an existing table fails at CREATE time.
    /// </summary>
    [Migration(4200, "#10860: [Documentation -> Passwords] Implementation of a Consistent Approval Confirmation for Item Requests - 2")]
    public class Migration4200 : Migration
    {
        /// <summary>
        /// CREATE PROCEDURE must be the first statement of its batch, which is why each one follows
        /// a GO; the existence check before every DROP lets the script run on a database where a
        /// procedure is absent.
        /// </summary>
        public override void Up()
        {
            // The per-user reader lists the newest item first by CreatedDate. The other reader
            // first runs DeleteExpiredAccessItems, and its inner join to UsersDecrypted omits
            // items whose user has no row; a FirstName X, LastName Y and Email x@y give 'X Y (x@y)
            // '. AddAccessItem reads each AccessUserId child element from the XML, deletes those
            // users' rows for the same linked item, and inserts one row per user with
            // RequestReviewedResult left NULL, so the readers still return them. SCOPE_IDENTITY()
            // returns one identity value from that insert, or NULL when the XML lists no users.
            Execute.Sql(@"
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
	  ,[RequestReviewedResult]
    FROM [dbo].[AccessItems]
    WHERE [LinkedItemId] = @LinkedItemId
    AND [LinkedItemType] = @LinkedItemType
	AND [AccessUserId] = @AccessUserId
	AND ([RequestReviewedResult] IS NULL OR ISNULL([RequestReviewedResult], 0) =1)
    ORDER BY CreatedDate DESC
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
	  ,RequestReviewedResult
    FROM [dbo].[AccessItems]
    JOIN UsersDecrypted ON UsersDecrypted.UserID = AccessItems.AccessUserId
    WHERE [LinkedItemId] = @LinkedItemId
    AND [LinkedItemType] = @LinkedItemType
	AND ([RequestReviewedResult] IS NULL OR ISNULL([RequestReviewedResult], 0) =1);
    exec.CloseCYNEDEXKey;
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAccessItemsByLinkedItemType')
DROP PROCEDURE GetAccessItemsByLinkedItemType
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

	DECLARE @users TABLE(Id int);
	INSERT INTO @users (Id)
	SELECT aims.AccessUserId
	FROM OPENXML(@idoc, '/ArrayOfAccessItemModel/AccessItemModel',1) WITH
	(
		AccessUserId int 'AccessUserId'
	) as aims;


	DELETE FROM [AccessItems] WHERE [LinkedItemType]=@LinkedItemType AND [LinkedItemId] = @LinkedItemId AND [AccessUserId] IN (SELECT Id FROM @users);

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
		users.Id,
		@Comment,
		@UpdatedBy,
		@UpdatedDate,
		@SettedAccessAvailable,
		@ViewAvaialbleHours,
		@IPAddress,
		@ExpirationDate
	FROM @users as users

	SELECT SCOPE_IDENTITY()
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
