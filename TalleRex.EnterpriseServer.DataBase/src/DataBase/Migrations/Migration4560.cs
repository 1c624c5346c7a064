/*
 * Adds a BaselinePolicy flag to IntuneDeviceTemplate, unless a column with that name is already
 * there.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{

    [Migration(4560, "#13541, [Intune Device Templates] Baseline Policy Flag on Intune Device Templates + Import All Baseline Policies Action")]
    public class Migration4560 : Migration
    {

        public override void Up()
        {
            
        AddBaselinePolicyColumn();

        }


    /// <summary>
    /// The NOT NULL column has a named default of 0, so every existing template reads as false
    /// after the change.
    /// </summary>
    private void AddBaselinePolicyColumn()
    {
        Execute.Sql(@"
IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE Name = N'BaselinePolicy' AND Object_ID = Object_ID(N'dbo.IntuneDeviceTemplate'))
BEGIN
    ALTER TABLE dbo.IntuneDeviceTemplate 
        ADD BaselinePolicy BIT NOT NULL CONSTRAINT DF_IntuneDeviceTemplate_BaselinePolicy DEFAULT(0);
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
