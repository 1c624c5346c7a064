/*
 * Adds the DNS.DisableNsLookup quota as QuotaID 102611 in group 7 with QuotaTypeID 1. The check is
 * by name, so running it again inserts nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3224, "#4785: DNS - don't do Whois XML API call when Renewal disabled")]
	public class Migration3224 : Migration
	{

		public override void Up()
		{
			Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'DNS.DisableNsLookup')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (102611, 7, 4, N'DNS.DisableNsLookup', N'Disable DNS Name Server Lookup', 1, 0, NULL, NULL)
END
GO");
		}

		public override void Down()
		{
		}
	}
}
