/*
 * Replaces the SiteSurveyCategories and SiteSurveySections tables with AssetManagerSections and
 * AssetManagerCategories. Each new table has an identity Id, a Name and an IsActive flag. A
 * category points to a section through a nullable SectionId foreign key, so a category may belong
 * to no section.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// AssetManagers: categories management, section management
    /// </summary>
    [Migration(3273, "#7087: AssetManagers: categories management, section management")]
    public class Migration3273 : Migration
    {
        public override void Up()
        {
            // Every step checks sys.tables first, so a rerun skips work already done. Rows in the
            // old tables are dropped, not copied. Sections are created before categories because
            // the foreign key needs the referenced table to exist.
            Execute.Sql(@"

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'SiteSurveyCategories')
BEGIN
	DROP TABLE [dbo].[SiteSurveyCategories];
END
GO

IF EXISTS (SELECT * FROM sys.tables WHERE name = 'SiteSurveySections')
BEGIN
	DROP TABLE [dbo].[SiteSurveySections];
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerSections')
BEGIN
	CREATE TABLE [dbo].[AssetManagerSections](
		[Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[Name] nvarchar(256) NOT NULL,
		[Description] varchar(MAX) NULL,
		[IsActive] bit NOT NULL
	)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'AssetManagerCategories')
BEGIN
	CREATE TABLE [dbo].[AssetManagerCategories](
		[Id] [int] PRIMARY KEY IDENTITY(1,1) NOT NULL,
		[Name] nvarchar(256) NOT NULL,
		[IsActive] bit NOT NULL,
		[SectionId] int NULL,
		FOREIGN KEY (SectionId) REFERENCES dbo.AssetManagerSections(Id)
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
