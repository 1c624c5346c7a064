/*
 * Adds a nullable Ownership text column of up to 20 characters to ManagedDevice when it is absent.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4561, "#13504, [Devices] Add Ownership Column to Agentless Devices Grid and Intune Policy Count to Security Compliance Report")]
    public class Migration4561 : Migration
    {

        public override void Up()
        {
            
        // There is no default, so existing device rows hold NULL until a value is written.
        Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'Ownership' AND Object_ID = Object_ID(N'dbo.ManagedDevice'))
BEGIN
    ALTER TABLE dbo.ManagedDevice 
        ADD Ownership NVARCHAR(20) NULL;
END
GO
");

        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
