/*
 * Drops the VisibleBetaPages table and all its rows when it exists; the sys.tables check lets the
 * step run again without error.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4409, "#12689, [Account > Account Dashboard (Beta)] Switch the beta to replace Account Home")]
    public class Migration4409 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.tables WHERE name = 'VisibleBetaPages')
BEGIN
    DROP TABLE VisibleBetaPages;
END
GO");
        }

        public override void Down()
        { throw new NotImplementedException(); }
    }
}
