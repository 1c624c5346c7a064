/*
 * Replaces GetArchiveWizardOrgs with CREATE OR ALTER, so Up works whether or not the procedure
 * already exists. The procedure runs OpenCYNEDEXKey, then copies each archived account's decrypted
 * ArchivePath into a temp table. It returns one row per StorageSpaceFolders row with FolderType =
 * 2, along with its organization, user and package. It then drops the temp table and runs
 * CloseCYNEDEXKey.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// GetArchiveWizardOrgs no longer builds its filter and sort expression as a string.
	/// The filter is matched as a parameter and the sort column is checked against the columns
	/// the result holds, falling back to OrganizationName. The rest of the procedure is unchanged.
	/// </summary>
	[Migration(4953, "GetArchiveWizardOrgs: static SQL, no dynamic filter or sort")]
	public class Migration4953 : Migration
	{
		/// <summary>
		/// The sort text is trimmed, marked descending when it ends in ' desc' in any letter case,
		/// and cut at its first space. Appending a space keeps CHARINDEX from returning 0 when the
		/// text has no space. For example, 'UserID DESC' sorts by UserID descending, while 'Bogus'
		/// or '' sorts by OrganizationName ascending.
		/// </summary>
		public override void Up()
		{
			// In the ORDER BY, every CASE except the matching one yields NULL, so only one key
			// orders the rows. Each column needs both an ASC and a DESC entry because the
			// direction cannot be a variable. StepsDone is 0 for a folder in another storage
			// space. Otherwise it is 1 when some archive of that item does not begin with the
			// folder's decrypted UncPath, and 2 if none does. A NULL or empty filter returns every
			// row; any other value is matched with LIKE, so wildcards come from the caller.
			Execute.Sql(@"
CREATE OR ALTER PROCEDURE [dbo].[GetArchiveWizardOrgs]
(
	@StorageSpaceId int,
	@FilterValue nvarchar(50) = N'',
	@SortColumn nvarchar(50) = N''
)
AS
BEGIN
SET NOCOUNT ON

DECLARE @Sort nvarchar(50) = LTRIM(RTRIM(ISNULL(@SortColumn, N'')))
DECLARE @Desc bit = CASE WHEN LOWER(@Sort) LIKE N'% desc' THEN 1 ELSE 0 END
DECLARE @Col nvarchar(50) = LEFT(@Sort, CHARINDEX(N' ', @Sort + N' ') - 1)

IF @Col NOT IN (N'ItemId', N'OrganizationID', N'OrganizationName', N'UserID', N'PackageID', N'StorageSpaceId', N'StepsDone')
	SET @Col = N'OrganizationName'

EXEC OpenCYNEDEXKey

SELECT
	EA.AccountID,
	E.ItemID,
	ArchivePath = dbo.CYNEDEXDecryptString(EA.ArchivePath)
INTO #AccountArchivesDecrypted
FROM ExchangeAccountsArchives EA
JOIN ExchangeAccounts E ON E.AccountID = EA.AccountID

SELECT * FROM (
	SELECT
		O.ItemId,
		O.OrganizationID,
		OrganizationName = SI.ItemName,
		P.UserID,
		SI.PackageID,
		SSF.StorageSpaceId,
		StepsDone = CASE WHEN SSF.StorageSpaceId <> @StorageSpaceId THEN
						0
					ELSE
						ISNULL((SELECT TOP 1 1
								FROM #AccountArchivesDecrypted EAD
								WHERE EAD.ItemID = SSF.ItemID AND CHARINDEX(dbo.CYNEDEXDecryptString(SSF.UncPath), EAD.ArchivePath) <> 1), 2)
					END
	FROM StorageSpaceFolders SSF
	JOIN StorageSpaces SS ON SS.ID = SSF.StorageSpaceId
	JOIN ExchangeOrganizations O ON O.ItemID = SSF.ItemId
	JOIN ServiceItems SI ON SI.ItemID = O.ItemID
	JOIN Packages P ON P.PackageID = SI.PackageID
	WHERE SSF.FolderType = 2
		AND (@FilterValue IS NULL OR @FilterValue = N'' OR SI.ItemName LIKE @FilterValue)
) S1
ORDER BY
	CASE WHEN @Desc = 0 AND @Col = N'OrganizationName' THEN S1.OrganizationName END ASC,
	CASE WHEN @Desc = 1 AND @Col = N'OrganizationName' THEN S1.OrganizationName END DESC,
	CASE WHEN @Desc = 0 AND @Col = N'OrganizationID' THEN S1.OrganizationID END ASC,
	CASE WHEN @Desc = 1 AND @Col = N'OrganizationID' THEN S1.OrganizationID END DESC,
	CASE WHEN @Desc = 0 AND @Col = N'ItemId' THEN S1.ItemId END ASC,
	CASE WHEN @Desc = 1 AND @Col = N'ItemId' THEN S1.ItemId END DESC,
	CASE WHEN @Desc = 0 AND @Col = N'UserID' THEN S1.UserID END ASC,
	CASE WHEN @Desc = 1 AND @Col = N'UserID' THEN S1.UserID END DESC,
	CASE WHEN @Desc = 0 AND @Col = N'PackageID' THEN S1.PackageID END ASC,
	CASE WHEN @Desc = 1 AND @Col = N'PackageID' THEN S1.PackageID END DESC,
	CASE WHEN @Desc = 0 AND @Col = N'StorageSpaceId' THEN S1.StorageSpaceId END ASC,
	CASE WHEN @Desc = 1 AND @Col = N'StorageSpaceId' THEN S1.StorageSpaceId END DESC,
	CASE WHEN @Desc = 0 AND @Col = N'StepsDone' THEN S1.StepsDone END ASC,
	CASE WHEN @Desc = 1 AND @Col = N'StepsDone' THEN S1.StepsDone END DESC

DROP TABLE #AccountArchivesDecrypted

EXEC CloseCYNEDEXKey
END
");
		}

		public override void Down()
		{
		}
	}
}
