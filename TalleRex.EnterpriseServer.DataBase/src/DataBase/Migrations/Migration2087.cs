#if NETCOREAPP
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

// Remove unnecessary quotas
[Migration(2087, "#960 Remove unnecessary quotas")]
public class Migration2087 : Migration
{
    public override void Up()
    {
        Execute.Sql(@"
                   DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT  QuotaID FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DriveMaps')
                   GO
                   DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT  QuotaID FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DiskStorageSpace')
                   GO
                   DELETE FROM HostingPlanQuotas WHERE QuotaID IN (SELECT  QuotaID FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.Folders')
                   GO
                   DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DriveMaps'
                   GO          
                   DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.DiskStorageSpace'
                   GO 
                   DELETE FROM [dbo].[Quotas] WHERE [QuotaName] = 'EnterpriseStorage2016.Folders'
                   GO ");
    }

    public override void Down()
    {
    }
}
#endif
