/*
 * Adds the DNS.DisableRegistrarInfo quota (QuotaID 102680, GroupID 7, QuotaOrder 6) with
 * ItemTypeID and HideQuota left NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4778, "Add DNS.DisableRegistrarInfo quota to hide registrar name in domain tooltip for non-admin users")]
	public class Migration4778 : Migration
	{
		public override void Up()
		{
			// The guard matches on QuotaName only, not QuotaID, so a rerun adds nothing once the
			// name exists.
			Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM [dbo].[Quotas] WHERE [QuotaName] = N'DNS.DisableRegistrarInfo')
    INSERT INTO [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota])
    VALUES (102680, 7, 6, N'DNS.DisableRegistrarInfo', N'Disable Registrar Info in Domain Tooltip', 1, 0, NULL, NULL)
");
		}

		public override void Down()
		{
			throw new System.NotSupportedException();
		}
	}
}
