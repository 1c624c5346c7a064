/*
 * Adds a nullable BIT WuPolicyGpoManaged column to DeviceInfo and three columns to Device, each
 * behind its own sys.columns check so reruns skip any column that already exists.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4832, "Add license eligibility/readiness columns to Device and WuPolicyGpoManaged to DeviceInfo (#14966)")]
    public class Migration4832 : Migration
    {
        public override void Up()
        {
            // LicenseEligibility and DeviceReadinessReasons are NOT NULL INT columns defaulting to
            // 0, so every existing device reads 0 for both; the DATETIME evaluation column is
            // nullable and stays NULL until written.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'DeviceInfo') AND name = 'WuPolicyGpoManaged')
BEGIN
    ALTER TABLE [dbo].[DeviceInfo] ADD WuPolicyGpoManaged BIT NULL;
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'LicenseEligibility')
BEGIN
    ALTER TABLE [dbo].[Device] ADD LicenseEligibility INT NOT NULL DEFAULT(0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'DeviceReadinessReasons')
BEGIN
    ALTER TABLE [dbo].[Device] ADD DeviceReadinessReasons INT NOT NULL DEFAULT(0);
END
GO

IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID(N'Device') AND name = 'AutopatchEvaluatedUtc')
BEGIN
    ALTER TABLE [dbo].[Device] ADD AutopatchEvaluatedUtc DATETIME NULL;
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
