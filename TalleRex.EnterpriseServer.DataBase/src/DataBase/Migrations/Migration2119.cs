/*
 * Recreates GetRDSCollectionUsersPaged, which returns the user count for one RDS collection
 * followed by one page of their Exchange account rows. Users not marked for deletion are collected
 * into a table variable, those with NewRecord = 1 first and the rest after. Each row's
 * IsLocalAdmin flag is stored in the IsVIP column. The collected rows are then joined to
 * ExchangeAccountsDecrypted, numbered by the sort column and cut down to the requested page.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2119, "GetRDSCollectionUsersPaged updated")]
    public class Migration2119 : Migration
    {
        public override void Down() => throw new NotImplementedException();

        public override void Up()
        {
            // The returned IsVIP is read from R, so it carries the collection user's IsLocalAdmin
            // value. The two inserts split on NewRecord, so each collection user row is added
            // once. A null @RDSCollectionId matches users whose RDSCollectionId is null. The LIKE
            // filter applies only when both filter inputs are nonempty, and it does not reduce the
            // count, which comes from @RDSUser beforehand. An empty sort column becomes
            // DisplayName ASC. For example, @StartRow 30 with @MaximumRows 10 keeps Rows 31 to 40.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetRDSCollectionUsersPaged')
DROP PROCEDURE GetRDSCollectionUsersPaged
GO

CREATE PROCEDURE [dbo].[GetRDSCollectionUsersPaged]
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@RDSCollectionId int,	
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS

EXEC OpenCYNEDEXKey
DECLARE @sql nvarchar(2000)

SET @sql = '

DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows

DECLARE @RDSUser TABLE
(
	ItemPosition int IDENTITY(0,1),
	AccountId int,
	IsVIP BIT
)
INSERT INTO @RDSUser (AccountId, IsVIP)
SELECT
	S.AccountId,
	S.IsLocalAdmin
FROM RDSCollectionUsers AS S
WHERE 
	((((@RDSCollectionId is Null AND S.RDSCollectionId is null))
		or (@RDSCollectionId is not Null AND S.RDSCollectionId = @RDSCollectionId)))
		AND (MarkedForDeletion IS NULL OR MarkedForDeletion = 0) AND NewRecord = 1;
INSERT INTO @RDSUser (AccountId, IsVIP)
SELECT
	S.AccountId,
	S.IsLocalAdmin
FROM RDSCollectionUsers AS S
WHERE 
	((((@RDSCollectionId is Null AND S.RDSCollectionId is null))
		or (@RDSCollectionId is not Null AND S.RDSCollectionId = @RDSCollectionId)))
		AND (MarkedForDeletion IS NULL OR MarkedForDeletion = 0) AND (NewRecord IS NULL OR NewRecord = 0)'	

DECLARE @condition nvarchar(2000)
SET @condition = ''
IF @FilterColumn <> '' AND @FilterValue <> ''
SET @condition = ' WHERE ' + @FilterColumn + ' LIKE @FilterValue '

IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'DisplayName ASC'

SET @sql = @sql + ' SELECT COUNT(AccountId) FROM @RDSUser;
WITH Accounts AS (
	  SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
	  E.[AccountID],
	  [ItemID],
	  [AccountType],
	  [AccountName],
	  [DisplayName],
	  [PrimaryEmailAddress],
	  [MailEnabledPublicFolder],
	  [MailboxManagerActions],
	  [SamAccountName],
	  [CreatedDate],
	  [MailboxPlanId],
	  [SubscriberNumber],
	  [UserPrincipalName],
	  [ExchangeDisclaimerId],
	  [ArchivingMailboxPlanID],
	  [EnableArchiving],
	  [LevelID],
	  R.[IsVIP]
	FROM ExchangeAccountsDecrypted E
	INNER JOIN @RDSUser R ON R.AccountId = E.AccountId'	+ @condition + ')
SELECT * FROM Accounts
WHERE Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows
'
	
exec sp_executesql @sql, N'@StartRow int, @MaximumRows int,  @FilterValue nvarchar(50),  @RDSCollectionID int',
@StartRow, @MaximumRows,  @FilterValue,  @RDSCollectionID 
EXEC CloseCYNEDEXKey

RETURN
GO
");
        }
    }
}
