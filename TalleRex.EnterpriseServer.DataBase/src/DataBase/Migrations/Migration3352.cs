/*
 * Moves the Web.ForceEnableDns quota into group 7 at order 4 under the name DNS.ForceEnableDns.
 * When neither name exists, it inserts that quota with ID 102621, so a second run changes nothing.
 * Down is not supported.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3352, "Rename Web.ForceEnableDns to DNS.ForceEnableDns")]
	public class Migration3352 : Migration
	{
		public override void Up()
		{
			// The outer IF prefers renaming to inserting, so an existing quota keeps its ID and
			// only its group, order and name change. The inner IF stops a duplicate insert.
			Execute.Sql(@"    -- Check if 'Web.ForceEnableDns' exists
    IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Web.ForceEnableDns')
    BEGIN
        -- Update 'Web.ForceEnableDns' to 'Dns.ForceEnableDns'
        UPDATE [dbo].[Quotas]
        SET [GroupID] = 7,
            [QuotaOrder] = 4,
            [QuotaName] = 'DNS.ForceEnableDns'
        WHERE [QuotaName] = 'Web.ForceEnableDns'
    END
    ELSE
    BEGIN
        -- Insert 'Dns.ForceEnableDns' if it doesn't exist
        IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'DNS.ForceEnableDns')
        BEGIN
            INSERT [dbo].[Quotas]
            ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota])
            VALUES (102621, 7, 4, N'DNS.ForceEnableDns', N'Force Enable DNS', 1, 0, NULL, NULL)
        END
    END
    GO");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
