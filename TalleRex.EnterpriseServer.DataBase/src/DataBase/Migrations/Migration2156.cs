/*
 * Recreates GetArchiveWizardOrgs, which lists organizations that have storage folders of type 2
 * and gives a StepsDone value for each folder relative to one storage space. It first decrypts
 * archive paths into a temp table. It then builds and runs a dynamic query with a checked sort
 * column and a parameterized name filter.
 */
using FluentMigrator;
using FluentMigrator.Runner.Processors.SqlServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2156, "#1348 Cloud Folders - Share Permissions fix.")]
    public class Migration2156 : Migration
    {
        public override void Up()
        {
            // The sort value is replaced by 'OrganizationName ASC' in three cases: it is empty, it
            // holds a character other than a letter, digit, underscore or space, or it has two or
            // more spaces. So 'ItemId DESC' is kept. StepsDone is 0 for folders of another storage
            // space. It is 1 when some archive path of the item does not start with the folder's
            // decrypted UNC path, and 2 otherwise.
            this.Execute.Sql(
	@"	

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetArchiveWizardOrgs')
DROP PROCEDURE GetArchiveWizardOrgs
GO
CREATE PROCEDURE [dbo].GetArchiveWizardOrgs
(
	@StorageSpaceId int,
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50) = ''
)
AS
EXEC OpenCYNEDEXKey

DECLARE @FilterCondition nvarchar(100) = ''

IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	SET @FilterCondition = 'AND ItemName LIKE @FilterValue'
END

IF @SortColumn IS NULL OR @SortColumn = '' OR @SortColumn LIKE '%[^A-Za-z0-9_ ]%' OR @SortColumn LIKE '% % %'
	SET @SortColumn = 'OrganizationName ASC'
	
Select 
	EA.AccountID,
	E.ItemID, 
	ArchivePath = dbo.CYNEDEXDecryptString(EA.ArchivePath)
Into #AccountArchivesDecrypted
From ExchangeAccountsArchives EA 
Join ExchangeAccounts E on E.AccountID = EA.AccountID

DECLARE @sql nvarchar(3500)
set @sql = '
Select * From (

Select 
	O.ItemId,
	O.OrganizationID,
	OrganizationName = SI.ItemName,
	P.UserID,
	SI.PackageID,
	StorageSpaceId,
	StepsDone = CASE WHEN SSF.StorageSpaceId <> ' + CAST(@storageSpaceId as nvarchar) + ' THEN 
					0
				ELSE
					isnull((Select TOP 1 1 
							From #AccountArchivesDecrypted EAD 
							Where EAD.ItemID = SSF.ItemID AND charindex(dbo.CYNEDEXDecryptString(SSF.UncPath), EAD.ArchivePath)<>1), 2)
				END
FROM StorageSpaceFolders SSF 
JOIN StorageSpaces SS on SS.ID = SSF.StorageSpaceId
JOIN ExchangeOrganizations O on O.ItemID = SSF.ItemId
JOIN ServiceItems SI on SI.ItemID = O.ItemID
JOIN Packages P on P.PackageID = SI.PackageID
WHERE SSF.FolderType = 2 ' + @FilterCondition + '

) S1
ORDER BY ' + @SortColumn

PRINT @sql

exec sp_executesql @sql, N'@FilterValue nvarchar(50)', @FilterValue

DROP TABLE #AccountArchivesDecrypted

EXEC CloseCYNEDEXKey
RETURN
GO
"
);
        }

        /// <summary>
        /// Down is empty, so rollback keeps this procedure body.
        /// </summary>
        public override void Down()
        {
        }
    }
}
