/*
 * Inserts the DomainRegistrar.AllowTransferExistingDomain row into Quotas only when no quota of
 * that name exists, so running the script again adds no duplicate; Down is empty, so a rollback
 * keeps the row.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(2018, "Godaddy: AllowTransferExistingDomain Quota")]
    public class Migration2018 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(
@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'DomainRegistrar.AllowTransferExistingDomain')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) VALUES (102212, 100, 3, N'DomainRegistrar.AllowTransferExistingDomain', N'Allow Transfer of Existing Domain', 1, 0, NULL, NULL)
END
GO
");



        }

        public override void Down()
        {
        }
    }
}
