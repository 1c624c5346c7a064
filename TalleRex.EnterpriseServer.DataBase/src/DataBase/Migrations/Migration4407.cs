/*
 * Recreates GetEnterpriseFoldersPaged, which returns one page of StorageSpaceFolders for an item
 * as two result sets: the total count and the page rows. It builds a dynamic query that numbers
 * the matching folder IDs in a table variable and then joins back to the folders for the requested
 * page.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4407, "#12857, [Cloud Folders > Personal Folders]  Add filter for empty folders")]
    public class Migration4407 : Migration
    {
        private const string Sql = @"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEnterpriseFoldersPaged')
    DROP PROCEDURE [dbo].[GetEnterpriseFoldersPaged]
GO

CREATE PROCEDURE [dbo].[GetEnterpriseFoldersPaged]
(
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@ItemID int,
	@FolderType int,
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int
)
AS
EXEC OpenCYNEDEXKey

-- build query and run it to the temporary table
DECLARE @sql nvarchar(2000)

SET @sql = '
DECLARE @EndRow int
SET @EndRow = @StartRow + @MaximumRows

DECLARE @Folders TABLE
(
	ItemPosition int IDENTITY(0,1),
	ID int
)
INSERT INTO @Folders (ID)
SELECT S.ID
FROM StorageSpaceFolders AS S
WHERE @ItemID = S.ItemID AND (@FolderType IS NULL OR S.FolderType = @FolderType)'

IF @FilterColumn <> '' AND @FilterValue <> ''
SET @sql = @sql + ' AND ' + @FilterColumn + ' LIKE @FilterValue '

IF @SortColumn <> '' AND @SortColumn IS NOT NULL
SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

SET @sql = @sql + ' SELECT COUNT(ID) FROM @Folders;
SELECT
	ssf.ID,
	ssf.StorageSpaceId,
	ssf.ItemID,
	ssf.Name,
	[Path] = dbo.NewFieldDecrypt(ssf.Path),
	UncPath = dbo.NewFieldDecrypt(ssf.UncPath),
	ssf.FsrmQuotaType,
	ssf.FsrmQuotaSizeBytes,
	ssf.Domain,
	ssf.AccountID,
	ssf.FolderType,
	ssf.AdministratorEmail,
	ssf.LimitPercent
FROM @Folders AS S
LEFT OUTER JOIN StorageSpaceFolders as ssf on ssf.ID = S.ID
WHERE S.ItemPosition BETWEEN @StartRow AND @EndRow - 1'

exec sp_executesql @sql, N'@StartRow int, @MaximumRows int,  @FilterValue nvarchar(50),  @ItemID int,  @FolderType int',
@StartRow, @MaximumRows,  @FilterValue,  @ItemID,	@FolderType

EXEC CloseCYNEDEXKey
RETURN
GO";

        public override void Up()
        {
            Execute.Sql(Sql);
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
