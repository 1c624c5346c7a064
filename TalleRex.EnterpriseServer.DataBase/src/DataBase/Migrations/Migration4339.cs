/*
 * Adds a nullable ResolvedAt datetime column to DeviceDefenderRecommendation and
 * DeviceDefenderVulnerability, checking information_schema first so a column that already exists
 * is skipped.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4339, "#12363: [Devices] Defender Recommendations and Vulnerability Data")]
    public class Migration4339 : Migration
    {
        public override void Up()
        {
            // Because the column is nullable, it can be added to tables that already hold rows
            // without giving a default, and those rows get NULL.
            Execute.Sql(@"IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'DeviceDefenderRecommendation' AND COLUMN_NAME = 'ResolvedAt')
  BEGIN
      ALTER TABLE DeviceDefenderRecommendation ADD ResolvedAt datetime NULL
  END

  IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'DeviceDefenderVulnerability' AND COLUMN_NAME = 'ResolvedAt')
  BEGIN
      ALTER TABLE DeviceDefenderVulnerability ADD ResolvedAt datetime NULL
  END");
        }
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
