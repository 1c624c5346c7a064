/*
 * Changes QuotaDescription for quota 759 in group 30 from "Number of Snaphots" to "Number of
 * Snapshots". The row is touched only while all conditions, including the old text, still match,
 * so a rerun changes nothing.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration((long)ReleaseDbVersion.Release3134, "Fix Quotas typo Snaphots changed to Snapshots")]
	public class Migration3134 : Migration
	{

		public override void Up()
		{
			Execute.Sql(@"
IF EXISTS (SELECT * FROM [dbo].[Quotas] WHERE QuotaID=759 AND GroupID=30 AND QuotaName='VPS2016.SnapshotsNumber' AND QuotaDescription = 'Number of Snaphots')
	BEGIN
		UPDATE [dbo].[Quotas] SET [QuotaDescription] = N'Number of Snapshots' WHERE QuotaID=759 AND GroupID=30 AND QuotaName='VPS2016.SnapshotsNumber' AND QuotaDescription = 'Number of Snaphots'
	END
GO
");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}
	}
}
