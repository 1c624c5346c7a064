using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3168, "Add Wordpress Quota")]
    public class Migration3168 : Migration
    {
        public override void Up()
        {
            // The guard tests QuotaName only. The row is inserted with an explicit QuotaID of
            // 102620, QuotaOrder 1076 and QuotaTypeID 1.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Web.Wordpress')
BEGIN
	INSERT [dbo].[Quotas] 
	([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (102620, 2, 1076, N'Web.Wordpress', N'Wordpress', 1, 0, NULL, NULL)   
END
GO
");
        }
        public override void Down()
        {
        }
    }
}
