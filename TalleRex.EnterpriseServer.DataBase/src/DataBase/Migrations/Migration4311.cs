/*
 * Adds two columns to SchedulingGroups: RestrictedConnectWiseBoardsIds as nullable ntext, and
 * PreferSameOwnerForContactTickets as a non-null bit whose default of 0 fills existing rows. Each
 * column is added only if an information_schema check finds it missing, so a rerun leaves existing
 * columns alone.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4311, "#12516: [Scheduling Groups]  Ticket Routing , Implement Board Restriction Logic.")]
    public class Migration4311 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'RestrictedConnectWiseBoardsIds')
BEGIN
	ALTER TABLE SchedulingGroups ADD RestrictedConnectWiseBoardsIds ntext NULL
END
GO
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'PreferSameOwnerForContactTickets')
BEGIN
    ALTER TABLE SchedulingGroups ADD PreferSameOwnerForContactTickets BIT NOT NULL DEFAULT 0;
END
GO
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }

    }
}
