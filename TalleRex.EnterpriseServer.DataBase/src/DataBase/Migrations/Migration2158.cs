/*
 * Adds quota 1048, named DNS.EditSOAzoneInformation, to group 7. The existence check is by name,
 * so a rerun inserts nothing once that name exists.
 */
using FluentMigrator;
using FluentMigrator.Runner.Processors.SqlServer;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{ 
    [Migration(2158, "Edit SOA Zone Information Quota")]
    public class Migration2158 : Migration
    {
        public override void Up()
        {
            this.Execute.Sql(
	@"
IF NOT EXISTS (SELECT * FROM [dbo].[Quotas] WHERE [QuotaName] = 'DNS.EditSOAzoneInformation')
	BEGIN
		INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
		VALUES (1048, 7, 2, N'DNS.EditSOAzoneInformation', N'Edit SOA Zone Information', 1, 0, NULL, NULL)
	END
GO
"
);
        }

        /// <summary>
        /// Down leaves the quota row in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
