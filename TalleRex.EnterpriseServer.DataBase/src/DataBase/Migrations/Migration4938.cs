/*
 * Redefines one table-valued function and three stored procedures in place, so that account type
 * 21 is listed wherever type 7 is listed. GetDomainUsage reports the accounts, email addresses and
 * SkypeForBusiness users tied to a domain. CreatePasswordResetStates queues reset rows for
 * qualifying accounts. GetSkypeForBusinessUsers returns one page of an item's users, and
 * GetSkypeForBusinessUsersCount returns their total, with both applying the same location rule to
 * peer actors.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4938, "#16206: GetDomainUsage, CreatePasswordResetStates, SkypeForBusiness SPs - 21 as 7")]
    public class Migration4938 : Migration
    {
        /// <summary>
        /// Each function or procedure has its own Execute.Sql call ending in GO, because ALTER
        /// FUNCTION and ALTER PROCEDURE must be the first statement of their batch.
        /// </summary>
        public override void Up()
        {
            Execute.Sql(@"
ALTER FUNCTION [dbo].[GetDomainUsage](@DomainName nvarchar(100))
RETURNS TABLE--@table TABLE (Value NVARCHAR(MAX))
AS
RETURN SELECT
	'ExchangeAccounts' as ObjectName,
		AccountID as ObjectID,
	AccountType as ObjectType,
		DisplayName as DisplayName,
	0 as OwnerID
FROM
		ExchangeAccountsDecrypted
WHERE
	UserPrincipalName LIKE '%@'+ @DomainName AND AccountType!=2 AND AccountType!=11
UNION
SELECT
	'ExchangeAccountEmailAddresses' as ObjectName,
	eam.AddressID as ObjectID,
	EA.AccountType as ObjectType,
	eam.EmailAddress as DisplayName,
	eam.AccountID as OwnerID
FROM
	ExchangeAccountEmailAddresses as eam
INNER JOIN
	ExchangeAccountsDecrypted EA
ON
	EA.AccountID = eam.AccountID
WHERE
	--(EA.PrimaryEmailAddressHash != dbo.CYNEDEXHash(LOWER(eam.EmailAddress)))
	--AND (EA.UserPrincipalNameHash != dbo.CYNEDEXHash(LOWER(eam.EmailAddress)))
	--AND
	(eam.EmailAddress LIKE '%@'+ @DomainName)
	AND EA.AccountType NOT IN (7, 21, 11)
UNION
SELECT
	'LyncUsers' as ObjectName,
	EA.AccountID as ObjectID,
	EA.AccountType as ObjectType,
	EA.DisplayName as DisplayName,
	0 as OwnerID
FROM
	ExchangeAccountsDecrypted EA
INNER JOIN
	SkypeForBusinessUsers ou
ON
	EA.AccountID = ou.AccountID
WHERE
	ou.SipAddress LIKE '%@'+ @DomainName
GO
");
            // The procedure brackets its read of ExchangeAccountsDecrypted with OpenCYNEDEXKey and
            // CloseCYNEDEXKey. It inserts one 'Email' row, due now, for each unsynced Office 365
            // account of type 1, 7 or 21. The NOT IN subquery skips accounts that already have a
            // row, so a repeated run adds no duplicates.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].CreatePasswordResetStates
AS
EXEC OpenCYNEDEXKey

INSERT INTO ExchangeAccountPasswordResetState (AccountID, NotifyAfter, RestoreType, [Address], ResetReason)
SELECT AccountID, GETDATE() as NotifyAfter, 'Email' AS RestoreType, PrimaryEmailAddress as [Address], 'New Office 365 User' as ResetReason 
FROM ExchangeAccountsDecrypted
WHERE AccountType IN (1, 7, 21)
	AND IsO365PasswordSynced = 0 
	AND IsO365Account = 1
	AND AccountID NOT IN (SELECT AccountId from ExchangeAccountPasswordResetState)

EXEC CloseCYNEDEXKey
RETURN
GO
");
            // @condition gathers an optional peer-location filter, with @ActorId written into the
            // text, followed by an ORDER BY for a known sort column. sp_executesql passes @ItemID
            // as a parameter. The inner ON belongs to the plan join and the outer ON to the user
            // join. The IDENTITY column numbers the rows in insert order, and pages are cut by ID.
            // Example: 50 rows, StartRow 0, Count 10 gives IDs 1..10 ascending, or IDs 41..50
            // sorted descending. An empty or null sort column falls back to UserPrincipalName
            // descending.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetSkypeForBusinessUsers]
(
    @ActorId        int,
    @ItemID         int,
    @SortColumn     nvarchar(40),
    @SortDirection  nvarchar(20),
    @StartRow       int,
    @Count          int
)
AS
EXEC OpenCYNEDEXKey

CREATE TABLE #TempSfBUsers
(
    [ID]                            [int] IDENTITY(1,1) NOT NULL,
    [AccountID]                     [int],
    [ItemID]                        [int] NOT NULL,
    [AccountName]                   [nvarchar](300) NOT NULL,
    [DisplayName]                   [nvarchar](300) NOT NULL,
    [UserPrincipalName]             [nvarchar](300) NULL,
    [SipAddress]                    [nvarchar](300) NULL,
    [SamAccountName]                [nvarchar](100) NULL,
    [SkypeForBusinessUserPlanID]    [int] NOT NULL,
    [SkypeForBusinessUserPlanName]  [nvarchar](300) NOT NULL,
    [OrganizationLocationId]        int NULL
)

DECLARE @condition nvarchar(700)
SET @condition = ''
IF EXISTS (SELECT * FROM Users WHERE UserID=@ActorId AND IsPeer=1 AND ISNULL(PeerAllLocations, CAST(1 AS bit)) = 0)
    SET @condition = @condition + ' AND (ISNULL(ea.AccountType,-1) NOT IN (1, 7, 21, 11) OR ISNULL(ea.OrganizationLocationId, -1) IN (SELECT LocationId FROM PeerUserLocations WHERE UserId=' + CAST(@ActorId AS nvarchar(MAX)) + ')) ';

IF (@SortColumn = 'DisplayName')
    SET @condition = @condition + 'ORDER BY ea.DisplayName'
IF (@SortColumn = 'UserPrincipalName')
    SET @condition = @condition + 'ORDER BY ea.UserPrincipalName'
IF (@SortColumn = 'SipAddress')
    SET @condition = @condition + 'ORDER BY ou.SipAddress'
IF (@SortColumn = 'SkypeForBusinessUserPlanName')
    SET @condition = @condition + 'ORDER BY lp.SkypeForBusinessUserPlanName'

DECLARE @sql nvarchar(3500)
SET @sql = '
    INSERT INTO #TempSfBUsers
    SELECT
        ea.AccountID,
        ea.ItemID,
        ea.AccountName,
        ea.DisplayName,
        ea.UserPrincipalName,
        ou.SipAddress,
        ea.SamAccountName,
        ou.SkypeForBusinessUserPlanID,
        lp.SkypeForBusinessUserPlanName,
        ea.OrganizationLocationId
    FROM ExchangeAccountsDecrypted ea
    INNER JOIN SkypeForBusinessUsers ou
    INNER JOIN SkypeForBusinessUserPlans lp
    ON ou.SkypeForBusinessUserPlanID = lp.SkypeForBusinessUserPlanID
    ON ea.AccountID = ou.AccountID
    WHERE ea.ItemID = @ItemID ' + @condition

EXEC sp_executesql @sql, N'@ItemID int', @ItemID

DECLARE @RetCount int
SELECT @RetCount = COUNT(ID) FROM #TempSfBUsers

IF (@SortDirection = 'ASC')
BEGIN
    SELECT * FROM #TempSfBUsers WHERE ID > @StartRow AND ID <= (@StartRow + @Count)
END
ELSE
BEGIN
    IF @SortColumn <> '' AND @SortColumn IS NOT NULL
    BEGIN
        IF (@SortColumn = 'DisplayName')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY DisplayName DESC
        IF (@SortColumn = 'UserPrincipalName')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY UserPrincipalName DESC
        IF (@SortColumn = 'SipAddress')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY SipAddress DESC
        IF (@SortColumn = 'SkypeForBusinessUserPlanName')
            SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY SkypeForBusinessUserPlanName DESC
    END
    ELSE
        SELECT * FROM #TempSfBUsers WHERE ID > @RetCount-@Count-@StartRow AND ID <= @RetCount-@StartRow ORDER BY UserPrincipalName DESC
END

DROP TABLE #TempSfBUsers
EXEC CloseCYNEDEXKey
GO
");
            // The Users join finds a row only when the actor is a peer limited to listed
            // locations, so a NULL Users.UserID lets every account through. Otherwise an account
            // counts when its type, with NULL read as -1, is outside 1, 7, 21 and 11, or when its
            // location is in the actor's PeerUserLocations.
            Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetSkypeForBusinessUsersCount]
(
    @ActorId    int,
    @ItemID     int
)
AS
SELECT COUNT(ea.AccountID)
FROM ExchangeAccounts ea
INNER JOIN SkypeForBusinessUsers ou ON ea.AccountID = ou.AccountID
LEFT JOIN Users ON Users.UserID = @ActorId AND Users.IsPeer = 1 AND ISNULL(Users.PeerAllLocations, CAST(1 AS bit)) = 0
LEFT JOIN PeerUserLocations ON PeerUserLocations.LocationId = ea.OrganizationLocationId AND PeerUserLocations.UserId = @ActorId
WHERE ea.ItemID = @ItemID
    AND (Users.UserID IS NULL OR ISNULL(ea.AccountType, -1) NOT IN (1, 7, 21, 11) OR PeerUserLocations.LocationId IS NOT NULL)
GO
");
        }

        public override void Down()
        {
        }
    }
}
