/*
 * Creates the IntuneSettingsCatalogDependency table if it is absent, linking each row to one
 * IntuneSettingsCatalog row with three optional string fields and two flags that default to 0.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4576, "#13400: [Device Settings] Intune Agentless Devices – Device Profile Assignment")]
	public class Migration4576 : Migration
	{
		public override void Up()
		{
			CreateIntuneSettingsCatalogDependencyTable();
		}

		private void CreateIntuneSettingsCatalogDependencyTable()
		{
			// The INFORMATION_SCHEMA check makes a repeat run a no-op, and the foreign key sits
			// inside the same BEGIN block, so it is added only when the table itself is new; ON
			// DELETE CASCADE removes dependency rows when their catalog row is deleted.
			Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'IntuneSettingsCatalogDependency')
BEGIN
	CREATE TABLE [dbo].[IntuneSettingsCatalogDependency](
		[Id] INT IDENTITY(1,1) NOT NULL,
		[IntuneSettingCatalogId] INT NOT NULL,
        [DependentOn] NVARCHAR(255) NULL,
		[ParentSettingId] NVARCHAR(255) NULL,
        [DependedOnBy] NVARCHAR(255) NULL,
        [Required] BIT NOT NULL DEFAULT 0,
        [IsOption] BIT NOT NULL DEFAULT 0
	CONSTRAINT [PK_IntuneSettingsCatalogDependency] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY]
	
	ALTER TABLE [dbo].[IntuneSettingsCatalogDependency]  WITH CHECK ADD CONSTRAINT [FK_IntuneSettingsCatalogDependency_IntuneSettingsCatalog] FOREIGN KEY([IntuneSettingCatalogId])
	REFERENCES [dbo].[IntuneSettingsCatalog] ([Id])
	ON DELETE CASCADE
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
