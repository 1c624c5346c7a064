/*
 * Adds a SendMessageToAffectedTechs flag to SchedulingGroups when it is missing. As BIT NOT NULL
 * DEFAULT 0 it sets 0 on every existing row, and the existence check lets the step run again.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4401, "#12896: [Telrivan] Add Agent Model Selector to Scheduling Group Processor in Service Tickets Policy")]
    public class Migration4401 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SchedulingGroups' AND COLUMN_NAME = 'SendMessageToAffectedTechs')
BEGIN
    ALTER TABLE SchedulingGroups ADD SendMessageToAffectedTechs BIT NOT NULL DEFAULT 0
END
GO
");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
