/*
 * Widens DeletedPeers.Email to NVARCHAR(MAX). The ALTER runs only when the DeletedPeers table
 * exists and its Email column is nvarchar with a reported length, so databases without the table
 * are left unchanged.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4525, "[#13428]: Increase Email column size in DeletedPeers table to NVARCHAR(MAX)")]
    public class Migration4525 : Migration
    {
        /// <summary>
        /// The ALTER restates NOT NULL, so it fails if any existing row holds a NULL Email.
        /// </summary>
        public override void Up()
        {
            // Change to NVARCHAR(MAX) to avoid truncation errors
            Execute.Sql(@"
IF EXISTS (SELECT * FROM information_schema.tables WHERE TABLE_NAME = 'DeletedPeers')
BEGIN
    -- Check if Email column exists and is not already NVARCHAR(MAX)
    IF EXISTS (
        SELECT 1 
        FROM INFORMATION_SCHEMA.COLUMNS 
        WHERE TABLE_NAME = 'DeletedPeers' 
          AND COLUMN_NAME = 'Email' 
          AND DATA_TYPE = 'nvarchar'
          AND CHARACTER_MAXIMUM_LENGTH IS NOT NULL
    )
    BEGIN
        ALTER TABLE [dbo].[DeletedPeers] ALTER COLUMN [Email] NVARCHAR(MAX) NOT NULL;
    END
END
");
        }

        public override void Down()
        {
        }
    }
    
}
