/*
 * Drops the FK_Notes_TaggedItems constraint from TaggedItems when it exists.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2013, "Remove taggeditems - notes fk")]
    public class Migration2013 : Migration
    {
        public override void Up()
        {
            // TYPE='F' limits the match to foreign keys, and the guard makes a rerun do nothing.
            this.Execute.Sql(
                @"
IF EXISTS (SELECT 1 FROM SYS.OBJECTS WHERE NAME = 'FK_Notes_TaggedItems' AND TYPE='F')
BEGIN
ALTER TABLE TaggedItems DROP CONSTRAINT  FK_Notes_TaggedItems
END
GO
");
        }

        public override void Down()
        {
            // The constraint is not recreated on rollback.
            throw new NotSupportedException();
        }
    }
}
