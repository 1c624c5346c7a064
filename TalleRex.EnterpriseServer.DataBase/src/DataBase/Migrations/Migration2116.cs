/*
 * Adds a UserInvitations table tied to Users and recreates GetPeersInvitationsPaged, which builds
 * a filtered, sorted and paged query as dynamic SQL and runs it. It also redefines the
 * UsersDecrypted view so it exposes NeedApproving, and recreates GetUserById and GetUsers so they
 * return that column. Everything runs as one script split into batches by GO. The view is altered
 * before the two user procedures are recreated, and both select U.NeedApproving through it.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Only the table block is guarded by IF NOT EXISTS on sys.tables, so a rerun keeps an existing
    /// UserInvitations table and its rows. The procedures are always dropped and recreated, and the
    /// view is always altered.
    /// </summary>
    [Migration(2116, "Users invitation")]
    public class Migration2116 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // The built statement returns two result sets: the total match count, then one page.
            // ROW_NUMBER numbers every match in sort order, and only IDs whose Row lies between
            // @StartRow + 1 and @StartRow + @MaximumRows go into @Items. For example, @StartRow 20
            // with @MaximumRows 10 keeps rows 21 to 30, which are joined back and sorted again.
            // GetUserById returns an empty Password unless CanGetUserPassword gives 1, and no row
            // unless CanGetUserDetails does. GetUsers walks descendants through CheckUserParent
            // when @Recursive is 1, otherwise direct children only, and omits peers unless
            // @IncludePeers is 1.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'UserInvitations')
BEGIN
	CREATE TABLE [dbo].[UserInvitations](
		[ID] [int] IDENTITY(1,1) NOT NULL,
		[UserId] [int] NOT NULL,
		[InviteCode] [nvarchar](256) NOT NULL,
		[CreatedCode] [datetime] NOT NULL,
		[ExpiredCode] [datetime] NULL,
	PRIMARY KEY CLUSTERED 
	(
		[ID] ASC
	)) 

	ALTER TABLE [dbo].[UserInvitations]  WITH CHECK ADD CONSTRAINT [User_UserInvitations_Cascade] FOREIGN KEY([UserId])
	REFERENCES [dbo].[Users] ([UserID])
	ON DELETE CASCADE

	ALTER TABLE [dbo].[UserInvitations] CHECK CONSTRAINT [User_UserInvitations_Cascade]
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPeersInvitationsPaged')
DROP PROCEDURE GetPeersInvitationsPaged
GO

CREATE PROCEDURE [dbo].[GetPeersInvitationsPaged]
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@UserId INT
)
AS
BEGIN

DECLARE @condition nvarchar(700)
SET @condition = '(@UserId = 0 OR U.UserId = @UserId)'

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL					
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'		
	ELSE
		SET @condition = @condition + ' AND ' + '(u.Username LIKE @FilterValue OR ud.Username LIKE @FilterValue)'
END

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'u.Username ASC'

DECLARE @fromSql nvarchar(700)
SET @fromSql = '
FROM [dbo].[PeerInvitations] peer
INNER JOIN [dbo].[UsersDecrypted] u ON peer.UserId = u.UserId 
INNER JOIN UsersDecrypted ud ON u.OwnerID = ud.UserID'


DECLARE @sql nvarchar(3500)

set @sql = '
SELECT COUNT(peer.ID) ' + @fromSql + ' WHERE ' + @condition + '

DECLARE @Items AS TABLE
(
	ID int
);

WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row, peer.ID '
	+ @fromSql + ' WHERE ' + @condition + '
)

INSERT INTO @Items
SELECT ID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows

SELECT
	peer.[UserId],
	peer.[InviteCode],
	peer.[CreatedCode],
	peer.[ExpiredCode],
	u.[Username],
	u.[Email],
	u.[PrimaryPhone],
	u.[OwnerID],
	ud.[username] AS ''CustomerName''
' +	@fromSql +'
	JOIN @Items I ON I.ID = peer.ID
	ORDER BY ' + @SortColumn

print @sql
	
EXEC OpenCYNEDEXKey
exec sp_executesql @sql, N'@UserId int, @StartRow int, @MaximumRows int, @FilterValue nvarchar(50)',
@UserId, @StartRow, @MaximumRows, @FilterValue
EXEC CloseCYNEDEXKey

END
GO

ALTER VIEW [dbo].[UsersDecrypted]
AS
SELECT     
	U.UserID, 
	U.RoleID, 
	U.StatusID, 
	U.LoginStatusID, 
	U.SubscriberNumber, 
	U.FailedLogins, 
	U.OwnerID, 
	U.Created, 
	U.Changed, 
	U.Comments, 
	U.IsPeer, 
	U.Username, 
	U.Password,
	FirstName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS, 
	LastName = dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS, 
	Email = dbo.NewFieldDecrypt(U.Email) COLLATE Latin1_General_CI_AS, 
	U.PeerRoleId, 
	U.PasswordChanged,
    CompanyName = dbo.NewFieldDecrypt(U.CompanyName) COLLATE Latin1_General_CI_AS, 
	FullName = dbo.NewFieldDecrypt(U.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(U.LastName) COLLATE Latin1_General_CI_AS, 
	[SecondaryEmail] = dbo.NewFieldDecrypt(U.SecondaryEmail) COLLATE Latin1_General_CI_AS,
	[Address] = dbo.NewFieldDecrypt(U.Address) COLLATE Latin1_General_CI_AS,
	[City] = dbo.NewFieldDecrypt(U.City) COLLATE Latin1_General_CI_AS,
	[State] = dbo.NewFieldDecrypt(U.[State]) COLLATE Latin1_General_CI_AS,
	[Country] = dbo.NewFieldDecrypt(U.Country) COLLATE Latin1_General_CI_AS,
	[Zip] = dbo.NewFieldDecrypt(U.Zip) COLLATE Latin1_General_CI_AS,
	[PrimaryPhone] = dbo.NewFieldDecrypt(U.PrimaryPhone) COLLATE Latin1_General_CI_AS,
	[SecondaryPhone] = dbo.NewFieldDecrypt(U.SecondaryPhone) COLLATE Latin1_General_CI_AS,
	[Fax] = dbo.NewFieldDecrypt(U.Fax) COLLATE Latin1_General_CI_AS,
	U.[HtmlMail],
	U.[AdditionalParams],
	U.[PeerAllLocations],
	U.[OneTimePasswordState],
	[TwoFactorToken] = dbo.NewFieldDecrypt(U.TwoFactorToken) COLLATE Latin1_General_CI_AS,
	U.[FailedLoginUtc],
	U.[LoginLockedUtc],
	U.[Salt],
	U.LastLoginDate, 
	U.TwoFactorProvider,
	U.ScreenConnectUserName,
	U.ScreenConnectPassword,
    U.PhotoFileId,
    U.ThumbnailFileId,		
	UP.Username AS OwnerUsername, 
	OwnerFirstName = dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS, 
    OwnerLastName = dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS, 
	UP.RoleID AS OwnerRoleID, 
	dbo.NewFieldDecrypt(UP.FirstName) COLLATE Latin1_General_CI_AS + ' ' + dbo.NewFieldDecrypt(UP.LastName) COLLATE Latin1_General_CI_AS AS OwnerFullName, 
	OwnerEmail = dbo.NewFieldDecrypt(UP.Email) COLLATE Latin1_General_CI_AS, 
	UP.RoleID AS Expr1,
    PackagesNumber =(SELECT COUNT(PackageID) AS Expr1 FROM dbo.Packages AS P WHERE (UserID = U.UserID)), 
	U.EcommerceEnabled,
	U.RequireExternalLogin,
	U.NeedApproving
FROM dbo.Users AS U 
	LEFT OUTER JOIN dbo.Users AS UP ON U.OwnerID = UP.UserID
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUserById')
DROP PROCEDURE GetUserById
GO

CREATE PROCEDURE [dbo].[GetUserById]
(
 @ActorID int,
 @UserID int
)
AS
EXEC OpenCYNEDEXKey

 SELECT
  U.UserID,
  U.RoleID,
  U.StatusID,
  U.SubscriberNumber,
  U.LoginStatusID,
  U.FailedLogins,
  U.OwnerID,
  U.Created,
  U.Changed,
  U.Comments,
  U.IsPeer,
  U.PeerRoleId,
  U.Username,
  CASE WHEN dbo.CanGetUserPassword(@ActorID, @UserID) = 1 THEN U.Password
  ELSE '' END AS Password,
  U.FirstName,
  U.LastName,
  U.Email,
  U.SecondaryEmail,
  U.Address,
  U.City,
  U.State,
  U.Country,
  U.Zip,
  U.PrimaryPhone,
  U.SecondaryPhone,
  U.Fax,
  U.HtmlMail,
  U.CompanyName,
  U.EcommerceEnabled,
  U.[AdditionalParams],
  U.TwoFactorToken,
  U.TwoFactorProvider,
  U.ScreenConnectUserName,
  U.ScreenConnectPassword,
  U.PhotoFileId,
  U.ThumbnailFileId,
  U.RequireExternalLogin,
  U.NeedApproving
 FROM UsersDecrypted AS U
 WHERE U.UserID = @UserID
 AND dbo.CanGetUserDetails(@ActorID, @UserID) = 1 

EXEC CloseCYNEDEXKey
RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUsers')
DROP PROCEDURE GetUsers
GO

CREATE PROCEDURE [dbo].[GetUsers]
(
	@ActorID int,
	@OwnerID int,
	@Recursive bit = 0,
	@IncludePeers bit = 0
)
AS
EXEC OpenCYNEDEXKey

DECLARE @CanGetDetails bit
SET @CanGetDetails = dbo.CanGetUserDetails(@ActorID, @OwnerID)

SELECT
	U.UserID,
	U.RoleID,
	U.StatusID,
	U.SubscriberNumber,
	U.LoginStatusID,
	U.FailedLogins,
	U.OwnerID,
	U.Created,
	U.Changed,
	U.Comments,
	U.IsPeer,
	U.Username,
	U.FirstName,
	U.LastName,
	U.Email,
	U.FullName,
	U.OwnerUsername,
	U.OwnerFirstName,
	U.OwnerLastName,
	U.OwnerRoleID,
	U.OwnerFullName,
	U.PackagesNumber,
	U.CompanyName,
	U.EcommerceEnabled,
	U.NeedApproving
FROM UsersDecrypted AS U
WHERE U.UserID <> @OwnerID AND
((@Recursive = 1 AND dbo.CheckUserParent(@OwnerID, U.UserID) = 1) OR
(@Recursive = 0 AND U.OwnerID = @OwnerID))
AND (@IncludePeers = 1 OR (@IncludePeers = 0 AND U.IsPeer = 0))
AND @CanGetDetails = 1 

EXEC CloseCYNEDEXKey
RETURN
GO

");
        }
    }
}
