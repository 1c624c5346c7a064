/*
 * Recreates two procedures that work on Exchange archive paths and storage space folders.
 * RewriteArchiveFolderPaths moves every archive of an organization item under a new base path and
 * keeps each file name. GetArchiveWizardOrgs lists organizations that have folders of FolderType
 * 2, each with a StepsDone value.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(2153, "#1348 Cloud Folders - Share Permissions fix")]
	public class Migration2153 : Migration
	{
		public override void Down()
		{
		}

		public override void Up()
		{
			// StepsDone is 0 when the folder belongs to another storage space, and 1 when any
			// archive of the item lies outside the folder's UncPath. It is 2 otherwise, including
			// when the item has no archives. The sort defaults to OrganizationName ASC.
			Execute.Sql(@"

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'RewriteArchiveFolderPaths')
DROP PROCEDURE RewriteArchiveFolderPaths
GO
CREATE PROCEDURE [dbo].RewriteArchiveFolderPaths
(
	@ItemId int,
	@SpacePath nvarchar(255)
)
AS
EXEC OpenCYNEDEXKey

Update EA
SET EA.ArchivePath = dbo.CYNEDEXEncryptString(@SpacePath + -- Next code will just get the file name from the path
	SUBSTRING(dbo.CYNEDEXDecryptString([ArchivePath]), LEN(dbo.CYNEDEXDecryptString([ArchivePath])) - CHARINDEX('\', REVERSE(dbo.CYNEDEXDecryptString([ArchivePath]))) + 2, LEN(dbo.CYNEDEXDecryptString([ArchivePath]))) 
)
From ExchangeAccountsArchives EA 
Join ExchangeAccounts E on E.AccountID = EA.AccountID
Where E.ItemID = @ItemId

EXEC CloseCYNEDEXKey
RETURN
GO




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

DECLARE @FilterSql nvarchar(100) = ''
IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	SET @FilterSql = 'AND ItemName LIKE @FilterValue'
END

IF @SortColumn IS NULL OR @SortColumn = ''
	SET @SortColumn = 'OrganizationName ASC'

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
	StepsDone = Cast(CASE WHEN SSF.StorageSpaceId <> ' + CAST(@storageSpaceId as nvarchar) + ' THEN 
					0
				ELSE
					isnull((Select TOP 1 1 
							From ExchangeAccountsArchives EA 
							Join ExchangeAccounts E on E.AccountID = EA.AccountID
							Where E.ItemID = SSF.ItemID AND charindex(dbo.CYNEDEXDecryptString(SSF.UncPath), dbo.CYNEDEXDecryptString(EA.ArchivePath))<>1), 2)
				END as int)
FROM StorageSpaceFolders SSF 
JOIN StorageSpaces SS on SS.ID = SSF.StorageSpaceId
JOIN ExchangeOrganizations O on O.ItemID = SSF.ItemId
JOIN ServiceItems SI on SI.ItemID = O.ItemID
JOIN Packages P on P.PackageID = SI.PackageID
WHERE SSF.FolderType = 2 ' + @FilterSql + '

) S1
ORDER BY ' + @SortColumn

PRINT @sql

exec sp_executesql @sql, N'@FilterValue nvarchar(50)', @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO

");
		}
	}
}
