/*
 * Redefines GetUsersPaged, which pages through users under @UserID by building a SQL string and
 * running it with sp_executesql. Filter and sort column names are concatenated into that string,
 * so the procedure first blanks any value containing characters other than letters, digits,
 * underscore and dot, with comma and space also allowed for sort. Filter values, ids and paging
 * values are passed as bound parameters. OpenCYNEDEXKey and CloseCYNEDEXKey bracket the query,
 * which reads UsersDecrypted.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration((long) Version._2220, "#1676 Search not working right Customers")]
    public class Migration2220 : Migration
    {
        public override void Up()
        {
            // With no filter column, a non-empty value is matched with LIKE against Username,
            // FullName, CompanyName and Email. Rows are numbered from 0 in @Users, and BETWEEN
            // includes both ends, so StartRow 0 with MaximumRows 10 returns positions 0 through
            // 10. The first result set is the total count and the second is the page.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetUsersPaged]
(
	@ActorID int,
	@UserID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@StatusID int,
	@RoleID int,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit
)
AS
EXEC OpenCYNEDEXKey

IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
	SET @FilterColumn = ''
IF @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
	SET @SortColumn = ''

DECLARE @sql nvarchar(2000)

SET @sql = '

DECLARE @HasUserRights bit
SET @HasUserRights = dbo.CheckActorUserRights(@ActorID, @UserID)

DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
DECLARE @Users TABLE
(
	ItemPosition int IDENTITY(0,1),
	UserID int
)
INSERT INTO @Users (UserID)
SELECT
	U.UserID
FROM UsersDecrypted AS U
WHERE 
	U.UserID <> @UserID AND U.IsPeer = 0 AND
	(
		(@Recursive = 0 AND OwnerID = @UserID) OR
		(@Recursive = 1 AND dbo.CheckUserParent(@UserID, U.UserID) = 1)
	)
	AND ((@StatusID = 0) OR (@StatusID > 0 AND U.StatusID = @StatusID))
	AND ((@RoleID = 0) OR (@RoleID > 0 AND U.RoleID = @RoleID))
	AND @HasUserRights = 1 '

IF @FilterValue <> ''
BEGIN
	IF @FilterColumn <> ''
		SET @sql = @sql + ' AND ' + @FilterColumn + ' LIKE @FilterValue '
	ELSE
		SET @sql = @sql + '
			AND (Username LIKE @FilterValue
			OR FullName LIKE @FilterValue
			OR CompanyName LIKE @FilterValue
			OR Email LIKE @FilterValue) '
END

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(UserID) FROM @Users;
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
	dbo.GetItemComments(U.UserID, ''USER'', @ActorID) AS Comments,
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
	U.OwnerEmail,
	U.PackagesNumber,
	U.CompanyName,
	U.EcommerceEnabled
FROM @Users AS TU
INNER JOIN UsersDecrypted AS U ON TU.UserID = U.UserID
WHERE TU.ItemPosition BETWEEN @StartRow AND @EndRow'

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int, @UserID int, @FilterValue nvarchar(50), @ActorID int, @Recursive bit, @StatusID int, @RoleID int',
@StartRow, @MaximumRows, @UserID, @FilterValue, @ActorID, @Recursive, @StatusID, @RoleID

EXEC CloseCYNEDEXKey
RETURN
");

        }

        /// <summary>
        /// Down is empty, so a rollback keeps the redefined procedure.
        /// </summary>
        public override void Down()
        {
        }
    }
}
