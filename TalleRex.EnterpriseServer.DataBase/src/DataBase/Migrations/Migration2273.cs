/*
 * Redefines GetEnterpriseFoldersFast, which lists StorageSpaceFolders rows with Path and UncPath
 * decrypted through dbo.NewFieldDecrypt between OpenCYNEDEXKey and CloseCYNEDEXKey.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2273, "Storage Space for Package Folder")]
    public class Migration2273 : Migration
    {
        public override void Up()
        {
            // SELECT 0 sends a one-value result set before the folder rows, so readers receive two
            // result sets. A NULL or 0 @ItemID matches every item and a NULL @FolderType matches
            // every type. For example, @ItemID = 0 with @FolderType = 1 returns type-1 folders of
            // all items.
            Execute.Sql("\r\n" +
						"\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetEnterpriseFoldersFast')\r\n" +
						"DROP PROCEDURE GetEnterpriseFoldersFast\r\n" +
						"GO\r\n" +
						"\r\n" +
						"CREATE PROCEDURE [dbo].[GetEnterpriseFoldersFast]\r\n" +
						"(\r\n" +
						"\t@ItemID INT,\r\n" +
						"\t@FolderType int\r\n" +
						")\r\n" +
						"AS\r\n" +
						"EXEC OpenCYNEDEXKey\r\n" +
						"\r\n" +
						"SELECT 0\r\n" +
						"\r\n" +
						"SELECT\r\n" +
						"\tssf.ID,\r\n" +
						"\tssf.StorageSpaceId,\r\n" +
						"\tssf.ItemID,\r\n" +
						"\tssf.Name,\r\n" +
						"\t[Path] = dbo.NewFieldDecrypt(ssf.Path),\r\n" +
						"\tUncPath = dbo.NewFieldDecrypt(ssf.UncPath),\r\n" +
						"\tssf.FsrmQuotaType,\r\n" +
						"\tssf.FsrmQuotaSizeBytes,\r\n" +
						"\tssf.Domain,\r\n" +
						"\tssf.AccountID,\r\n" +
						"\tssf.FolderType,\r\n" +
						"\tssf.AdministratorEmail,\r\n" +
						"\tssf.LimitPercent\r\n" +
						"FROM StorageSpaceFolders as ssf\r\n" +
						"WHERE (isnull(@ItemID, 0) = 0 OR ssf.ItemID = @ItemID) AND (@FolderType IS NULL OR ssf.FolderType = @FolderType)\r\n" +
						"\r\n" +
						"EXEC CloseCYNEDEXKey\r\n" +
						"GO\r\n" +
						"\r\n");
        }

        /// <summary>
        /// Calling Down throws, so this step cannot be rolled back.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
