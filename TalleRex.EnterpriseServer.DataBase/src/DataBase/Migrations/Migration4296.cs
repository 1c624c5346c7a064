/*
 * Renames the SchedulingGroups column ConnectWiseMemberIds to ConnectWiseMembersData and adds a
 * nullable Description column of up to 1000 characters.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4296, "#12257: [Scheduling Groups] Policy - Groups and Lunch")]
    public class Migration4296 : Migration
    {
        public override void Up()
        {
            // Both steps check sys.columns first: the rename runs only while the old name exists
            // and the add only while Description is missing, so a rerun changes nothing. sp_rename
            // takes the old name qualified by schema and table, and the new name bare.
            Execute.Sql(@"
            IF EXISTS (
                SELECT 1 
                FROM sys.columns 
                WHERE Name = N'ConnectWiseMemberIds' 
                AND Object_ID = Object_ID(N'[dbo].[SchedulingGroups]')
            )
            BEGIN
                EXEC sp_rename 
                    @objname = N'[dbo].[SchedulingGroups].[ConnectWiseMemberIds]',
                    @newname = N'ConnectWiseMembersData',
                    @objtype = N'COLUMN';
            END

            IF NOT EXISTS (
                SELECT 1 
                FROM sys.columns 
                WHERE Name = N'Description' 
                AND Object_ID = Object_ID(N'[dbo].[SchedulingGroups]')
            )
            BEGIN
                ALTER TABLE [dbo].[SchedulingGroups]
                ADD [Description] NVARCHAR(1000) NULL;
            END
            ");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
