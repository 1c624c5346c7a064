/*
 * Replaces the GetAuditLogRecordsPaged stored procedure, which returns a count of matching
 * audit-log rows and then one page of those rows. After a rights check, it builds a query string.
 * That query copies the matching record IDs, in the requested order, into a table variable with an
 * identity column. It then joins back to AuditLog for the rows whose position falls inside the
 * page. Only the sort text and the organization item type ID are spliced into the string as text;
 * all other values reach the query as sp_executesql parameters.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2214, "#1638 HyperV - Audit Log")]
    public class Migration2214 : Migration
    {
        /// <summary>
        /// OpenCYNEDEXKey runs first, and CloseCYNEDEXKey runs before both RETURNs, including the
        /// early one after the rights error. Null SourceName, TaskName and ItemName become '', and
        /// null customer filters become 0, which the built WHERE reads as no filter; ItemName is
        /// compared with LIKE. Actors with RoleID 1 in UsersDecrypted count as admin and skip the
        /// appended package and dbo.CheckUserParent filter. UsernameCustomerOrganization joins user
        /// name, full name and organization name with ' / ', giving 'u1 / F / Org', 'u1 / F', 'u1 /
        /// / Org' or 'u1' as parts are empty.
        /// </summary>
        public override void Up()
        {
            // The sort text defaults to 'L.StartDate DESC', and a bare ItemName or Username gets
            // an 'L.' prefix. If the text, with ' DESC' and ' ASC' removed, holds anything but
            // letters, digits, _, . or , it is replaced by the default. Rows are inserted in that
            // order, so ItemPosition numbers them 1, 2, 3. With StartRow 20 and MaximumRows 10,
            // EndRow is 30 and positions 21 to 30 are returned. With IsInformation and IsError
            // set, ' AND ( L.SeverityID IN (-1 ,0 ,2 ))' is appended; with no flag set, severity
            // is not filtered.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetAuditLogRecordsPaged')
DROP PROCEDURE GetAuditLogRecordsPaged
GO
CREATE PROCEDURE [dbo].[GetAuditLogRecordsPaged]
(
	@ActorID int,
	@UserID int,
	@PackageID int,
	@ItemID int,
	@ItemName nvarchar(100),
	@StartDate datetime,
	@EndDate datetime,
	@SourceName varchar(100),
	@TaskName varchar(100),
	@CustomerID int,
	@CustomerOrganizationID int,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@IsInformation bit,
	@IsWarning bit,
	@IsError bit,
	@WithExecutionLog bit
)
AS
EXEC OpenCYNEDEXKey


IF dbo.CheckActorUserRights(@ActorID, @UserID) = 0
BEGIN
RAISERROR('You are not allowed to access this account', 16, 1)
EXEC CloseCYNEDEXKey
RETURN
END

DECLARE @OrganizationItemTypeID int
SELECT @OrganizationItemTypeID = ISNULL(ItemTypeID, -1) FROM ServiceItemTypes WHERE DisplayName = 'Organization'

IF @SourceName IS NULL SET @SourceName = ''
IF @TaskName IS NULL SET @TaskName = ''
IF @ItemName IS NULL SET @ItemName = ''
IF @CustomerID IS NULL SET @CustomerID = 0
IF @CustomerOrganizationID IS NULL SET @CustomerOrganizationID = 0

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'L.StartDate DESC'


IF @SortColumn IN ('ItemName', 'Username') SET @SortColumn = 'L.' + @SortColumn

IF REPLACE(REPLACE(@SortColumn, ' DESC', ''), ' ASC', '') LIKE '%[^a-zA-Z0-9_.,]%'
SET @SortColumn = 'L.StartDate DESC'


DECLARE @sql nvarchar(4000)

DECLARE @IsAdmin bit
SET @IsAdmin = 0
IF EXISTS(SELECT UserID FROM UsersDecrypted WHERE UserID = @ActorID AND RoleID = 1)
SET @IsAdmin = 1

SET @sql = '
DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows
DECLARE @Records TABLE
(
	ItemPosition int IDENTITY(1,1),
	RecordID varchar(32),
	UsernameCustomerOrganization varchar(max)
)
INSERT INTO @Records (RecordID, UsernameCustomerOrganization) 
SELECT
	L.RecordID,
	CASE ISNULL(SI.ItemName, '''')		
		WHEN '''' THEN 
			CASE ISNULL(U.FullName, '''')
				WHEN '''' THEN ISNULL(U.UserName, '''')			
				ELSE ISNULL(U.UserName, '''') + '' / '' + U.FullName
			END
		ELSE
			CASE ISNULL(U.FullName, '''')
				WHEN '''' THEN ISNULL(U.UserName, '''') + '' / / '' + SI.ItemName
				ELSE ISNULL(U.UserName, '''') + '' / '' + U.FullName + '' / '' + SI.ItemName
			END
	END UsernameCustomerOrganization
FROM AuditLog AS L WITH (NOLOCK)
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID
LEFT OUTER JOIN ServiceItems AS SI ON L.ItemID = SI.ItemID AND SI.ItemTypeID = ' + CAST(@OrganizationItemTypeID AS varchar(max)) + ' 
LEFT OUTER JOIN Packages P ON P.PackageID= L.PackageId
LEFT OUTER JOIN Packages SIP ON SIP.PackageID = SI.PackageID
WHERE L.StartDate BETWEEN @StartDate AND @EndDate
AND ((@SourceName = '''') OR (@SourceName <> '''' AND L.SourceName = @SourceName))
AND ((@TaskName = '''') OR (@TaskName <> '''' AND L.TaskName = @TaskName))
AND ((@ItemID = 0) OR (@ItemID > 0 AND L.ItemID = @ItemID))
AND ((@ItemName = '''') OR (@ItemName <> '''' AND L.ItemName LIKE @ItemName)) 
AND ((@CustomerID = 0) OR (@CustomerID > 0 AND (U.UserID = @CustomerID OR P.UserID=@CustomerID OR SIP.UserID=@CustomerID))) 
AND ((@CustomerOrganizationID = 0) OR (@CustomerOrganizationID > 0 AND L.ItemID = @CustomerOrganizationID)) '

IF @IsAdmin = 0
	SET @sql = @sql + '
	AND 
	(
		(
			@PackageID = 0 AND dbo.CheckUserParent(@UserID, L.UserID) = 1 
			OR (L.UserID IS NULL AND @IsAdmin = 1 AND @UserID = 1) 
			OR (L.UserID IS NULL AND dbo.CheckUserParent(@UserID, (SELECT UserID FROM UsersDecrypted Where Username=L.ItemName)) = 1)
		) 
		OR (@PackageID > 0 AND L.PackageID = @PackageID)
	) '

IF @IsInformation = 1 OR @IsWarning = 1 OR @IsError = 1
	SET @sql = @sql + ' AND ( L.SeverityID IN (-1 '

IF @IsInformation = 1
	SET @sql = @sql + ' ,0 '

IF @IsWarning = 1
	SET @sql = @sql + ' ,1 '

IF @IsError = 1
	SET @sql = @sql + ' ,2 '

IF @IsInformation = 1 OR @IsWarning = 1 OR @IsError = 1
	SET @sql = @sql + ' ))'


IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(RecordID) FROM @Records;
SELECT
	TL.RecordID,
    L.SeverityID,
    L.StartDate,
    L.FinishDate,
    L.ItemID,
    L.SourceName,
    L.TaskName,
    L.ItemName,
	ExecutionLog = CASE WHEN @WithExecutionLog = 1 THEN dbo.NewBigFieldDecrypt(L.ExecutionLog) ELSE '''' END,
    ISNULL(L.UserID, 0) AS UserID,
	L.Username,
	U.FirstName,
	U.LastName,
	U.FullName,
	TL.UsernameCustomerOrganization,
	ISNULL(U.RoleID, 0) AS RoleID,
	U.Email,
	CASE U.IsPeer
		WHEN 1 THEN U.OwnerID
		ELSE U.UserID
	END EffectiveUserID
FROM @Records AS TL
INNER JOIN AuditLog AS L WITH (NOLOCK) ON TL.RecordID COLLATE Latin1_General_CI_AS = L.RecordID 
LEFT OUTER JOIN UsersDecrypted AS U ON L.UserID = U.UserID 
WHERE TL.ItemPosition BETWEEN @StartRow + 1 AND @EndRow'

exec sp_executesql @sql, N'@TaskName varchar(100), @SourceName varchar(100), @PackageID int, @ItemID int, @ItemName nvarchar(100), @StartDate datetime,
@EndDate datetime, @CustomerID int, @CustomerOrganizationID int, @StartRow int, @MaximumRows int, @UserID int, @ActorID int, @IsInformation bit, 
@IsWarning bit, @IsError bit, @IsAdmin bit, @WithExecutionLog bit',
@TaskName, @SourceName, @PackageID, @ItemID, @ItemName, @StartDate, @EndDate, @CustomerID, @CustomerOrganizationID, @StartRow, @MaximumRows, @UserID, @ActorID,
@IsInformation, @IsWarning, @IsError, @IsAdmin, @WithExecutionLog

EXEC CloseCYNEDEXKey
RETURN");
        }

        public override void Down()
        {
        }
    }
}
