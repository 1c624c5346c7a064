/*
 * Drops a cached history table if it exists as a user table.
 */
using System;
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4416, $"Remove SmileBackDataHistory table - Remove SmileBack caching to ensure real-time data")]
    public class Migration4416: Migration
    {
        public override void Up()
        {
            // The type 'U' filter limits the drop to user tables; the data is lost.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[SmileBackDataHistory]') AND type in (N'U')) DROP TABLE [dbo].[SmileBackDataHistory]");
        }

        public override void Down()
        {
            // The dropped table cannot be restored by rolling back.
            throw new NotSupportedException();
        }
    }
}
