/*
 * Recreates GetArchiveWizardOrgs, which lists the organizations that own a type 2 storage folder,
 * each with a StepsDone value relative to the given storage space. Archive paths are decrypted
 * once into a temporary table that the dynamic query reads. The folder path is decrypted inside
 * that query, so the key stays open until the query has run.
 */
using System;
using FluentMigrator;
namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator runs this as version 2156.
    /// </summary>
    [Migration(2156, "#1348 Cloud Folders - Share Permissions fix.")]
    public class Migration2156 : Migration
    {
        /// <summary>
        /// The IF EXISTS guard lets the drop run only when the procedure exists, and GO starts a
        /// new batch so CREATE PROCEDURE comes first in it.
        /// </summary>
        public override void Up()
        {
            // StepsDone is 0 for folders in another storage space. Otherwise it is 1 when some
            // archive of the organization does not begin with the folder path, and 2 when none
            // does. With folder \\fs\a, an archive at \\fs\a\x gives 2 and one at \\fs\b\x gives
            // 1. The filter value reaches sp_executesql as a parameter, not as spliced text.
            Execute.Sql(@"	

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

DECLARE @condition nvarchar(100) = ''
IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	SET @condition = 'AND ItemName LIKE @FilterValue'
END

IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'OrganizationName ASC'

DECLARE @SortName nvarchar(50) = RTRIM(@SortColumn)
IF @SortName LIKE '% ASC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 4))
ELSE IF @SortName LIKE '% DESC'
	SET @SortName = RTRIM(LEFT(@SortName, LEN(@SortName) - 5))
IF @SortName LIKE '%[^A-Za-z0-9_.]%'
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	EXEC CloseCYNEDEXKey
	RETURN
END
	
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
WHERE SSF.FolderType = 2 ' + @condition + '

) S1
ORDER BY ' + @SortColumn

PRINT @sql

exec sp_executesql @sql, N'@FilterValue nvarchar(50)', @FilterValue

DROP TABLE #AccountArchivesDecrypted

EXEC CloseCYNEDEXKey
RETURN
GO
");
        }

        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
