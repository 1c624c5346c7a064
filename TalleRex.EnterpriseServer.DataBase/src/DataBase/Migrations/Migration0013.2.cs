/*
 * Adds quota 713, Mos.AzureCreditInterval, to group 50 at order 6 with QuotaTypeID 2. The insert
 * is skipped when a quota with that name already exists.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;
using FluentMigrator.SqlAnywhere;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(13, "Azure Credit Interval Quota")]
    public class Migration0013 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'Mos.AzureCreditInterval')
BEGIN
	INSERT [dbo].[Quotas]  ([QuotaID], [GroupID],[QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (713, 50, 6, N'Mos.AzureCreditInterval', N'Azure Credit Interval', 2, 0, NULL, NULL)
END
GO
");
        }

        /// <summary>
        /// Rolling back past version 13 fails with NotSupportedException.
        /// </summary>
        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
