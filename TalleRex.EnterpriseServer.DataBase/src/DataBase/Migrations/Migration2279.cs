/*
 * Creates two stored procedures that read rows from UnallocatedIPAddressComment: one returns every
 * row for an item, the other at most one row for an item, optionally narrowed by row ID and
 * external IP. Up drops each procedure if it exists and then recreates it.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2279, "#2051. Location IP Addresses - Abillity to add comments for unallocated(devices) ips. Removed DB names")]
    public class Migration2279 : Migration
    {
        public override void Up()
        {
            // The GO separators are needed because CREATE PROCEDURE must start its own batch. In
            // the ById procedure, @ID = 0 or an empty or null @ExternalIP turns that filter off,
            // so ItemID 7, ID 0, ExternalIP '' returns one row for item 7.
            string sql = @"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUnallocatedIPAddressComment')
DROP PROCEDURE [dbo].[GetUnallocatedIPAddressComment]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetUnallocatedIPAddressComment]
(
	@ItemID int
)
AS
BEGIN
	SELECT [ID]
      ,[ItemID]
      ,[ExternalIP]
      ,[Comments]
      ,[LastSeen]
      ,[CreatedDate]
	FROM [dbo].[UnallocatedIPAddressComment]
    WHERE [ItemID] = @ItemID
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUnallocatedIPAddressCommentById')
DROP PROCEDURE [dbo].[GetUnallocatedIPAddressCommentById]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetUnallocatedIPAddressCommentById]
(
	@ItemID int,
	@ID int,
	@ExternalIP varchar(50)
)
AS
BEGIN
	SELECT TOP 1 [ID]
      ,[ItemID]
      ,[ExternalIP]
      ,[Comments]
      ,[LastSeen]
      ,[CreatedDate]
	FROM [dbo].[UnallocatedIPAddressComment]
    WHERE 
		[ItemID] = @ItemID AND
		(@ID = 0 OR [ID] = @ID) AND
		((@ExternalIP IS NULL OR @ExternalIP = '') OR [ExternalIP] = @ExternalIP)
END
GO";
            base.Execute.Sql(sql);
        }

        /// <summary>
        /// Left empty, so rolling this migration back keeps both procedures in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
