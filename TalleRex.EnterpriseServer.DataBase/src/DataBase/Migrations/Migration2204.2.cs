/*
 * Creates the VmTemplates table, tied to a HostingPlans row through HostingAddonId. Also creates
 * VmTemplateValues, which holds per-template values keyed by an integer key id, each with a
 * nullable AllowUserControl flag.
 */
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    using FluentMigrator;
    
    [Migration(2204, "#1606 HyperV - VM Template")]
    public class Migration2204 : Migration
    {
        public override void Up()
        {
            // Both tables are created in one block that checks only whether VmTemplates is absent.
            // VmTemplateValues allows one value per TemplateId and KeyId pair, and each row must
            // reference an existing template.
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
            throw new NotImplementedException();
        }
    }
}
