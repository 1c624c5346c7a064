/*
 * Gives every asset category without a section the first row returned from AssetManagerSections,
 * then makes SectionId NOT NULL.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(3345, "#9671: Assets: link with other entities - fix")]
public class Migration3345 : Migration
{
	public override void Up()
	{
		// The update must run first, because the ALTER fails while any NULL remains. If
		// AssetManagerSections is empty, the subquery yields NULL and the ALTER fails as well.
		Execute.Sql(@"
UPDATE AssetManagerCategories set SectionId = (SELECT TOP 1 Id FROM AssetManagerSections) WHERE SectionId IS NULL;
GO

ALTER TABLE AssetManagerCategories ALTER COLUMN SectionId int NOT NULL;
GO
            ");
	}

	public override void Down()
	{
		throw new System.NotSupportedException();
	}
}
