using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// Rerunning this migration is harmless because every procedure is dropped if it exists and
    /// then recreated, so the script always leaves the latest definition in place.
    /// </summary>
    [Migration(2153L, "#1348 Cloud Folders - Share Permissions fix")]
    public class Migration2153 : Migration
    {
        /// <summary>
        /// Down is empty, so rolling back leaves both procedures in the database.
        /// </summary>
        public override void Down()
        {
        }

        public override void Up()
        {
            // The script depends on OpenCYNEDEXKey and CloseCYNEDEXKey and on the CYNEDEX string functions
            // already existing. Each archive path keeps its file name and gets a new folder
            // prefix, so @SpacePath must end with a backslash. For example, with a stored path of
            // \\old\a\box.pst and @SpacePath \\new\, the result is \\new\box.pst.
            // GetArchiveWizardOrgs passes the filter as a bound parameter, not as text in the SQL
            // string. The sort column is split on a trailing ASC or DESC and bracketed through
            // QUOTENAME, so "OrganizationName DESC" becomes [OrganizationName] DESC. StepsDone is
            // 0 when the folder is on a different storage space, 1 when any archive path does not
            // begin with the folder's UNC path, and 2 otherwise.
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

DECLARE @SortDirection nvarchar(5) = ''
DECLARE @OrderBy nvarchar(300)
SET @SortColumn = LTRIM(RTRIM(@SortColumn))
IF UPPER(RIGHT(@SortColumn, 5)) = ' DESC'
BEGIN
	SET @SortDirection = ' DESC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 5))
END
ELSE IF UPPER(RIGHT(@SortColumn, 4)) = ' ASC'
BEGIN
	SET @SortDirection = ' ASC'
	SET @SortColumn = RTRIM(LEFT(@SortColumn, LEN(@SortColumn) - 4))
END
SET @OrderBy = ISNULL(QUOTENAME(PARSENAME(@SortColumn, 2)) + '.', '') + QUOTENAME(PARSENAME(@SortColumn, 1)) + @SortDirection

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
ORDER BY ' + @OrderBy

PRINT @sql

exec sp_executesql @sql, N'@FilterValue nvarchar(50)', @FilterValue

EXEC CloseCYNEDEXKey
RETURN
GO

");
        }
    }
}
