/*
 * Adds the Mail.AccountsForwardingAddresses quota with the fixed QuotaID 15 in group 4 and
 * QuotaTypeID 2, skipping the insert when a quota of that name is already present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3226, "#4771: Smarter Mail - unlimited forwarding")]
	public class Migration3226 : Migration
	{

		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Mail.AccountsForwardingAddresses')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (15, 4, 2, N'Mail.AccountsForwardingAddresses', N'Account Forwarding Addresses Count', 2, 0, NULL, NULL)
END
GO");
		}

		public override void Down()
		{
		}
	}
}
