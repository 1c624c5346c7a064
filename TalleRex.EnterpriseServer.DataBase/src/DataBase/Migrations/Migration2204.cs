/*
 * Creates the VM template tables in one block, guarded only by whether VmTemplates exists.
 * VmTemplates ties each template to a HostingPlans row through HostingAddonId, and
 * VmTemplateValues holds at most one Value per KeyId for each template.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [FluentMigrator.Migration(2204, "#1606 HyperV - VM Template")]
    public class Migration2204 : FluentMigrator.Migration
    {
        public override void Up()
        {
            // VmTemplates is created first because the foreign key on VmTemplateValues refers to
            // it.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VmTemplates')
BEGIN
	CREATE TABLE VmTemplates(
		Id int PRIMARY KEY NOT NULL IDENTITY(1,1),
		Name nvarchar(255) NOT NULL,
		ScvmmTemplaetId nvarchar(128) NULL,
		FileTemplateName nvarchar(128) NULL,
		HostingAddonId int NOT NULL,
		FOREIGN KEY (HostingAddonId) REFERENCES HostingPlans(PlanId)
	)
	CREATE TABLE VmTemplateValues(
		TemplateId int NOT NULL,
		KeyId int NOT NULL,
		Value nvarchar(max) NULL,
		AllowUserControl bit NULL,
		PRIMARY KEY (TemplateId, KeyId),
		FOREIGN KEY (TemplateId) REFERENCES VmTemplates(Id)
	)

END
GO
");

        }

        public override void Down()
        {
        }
    }
}
