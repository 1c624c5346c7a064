/*
 * Adds the IsCertificateOverrided bit column to UserSkillAssignments, but only when sys.columns
 * shows it is missing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4611, "#13707 Add IsCertificateOverrided flag to track manually edited certification skills")]
	public class Migration4611 : Migration
	{
		public override void Up()
		{
			// DEFAULT(0) lets a NOT NULL column be added to a table that already has rows; all of
			// those rows start at 0.
			Execute.Sql(@"
-- Add IsCertificateOverrided to track when admin manually edits a certification-based skill
IF NOT EXISTS (SELECT * FROM sys.columns
               WHERE object_id = OBJECT_ID(N'[dbo].[UserSkillAssignments]')
               AND name = 'IsCertificateOverrided')
BEGIN
    ALTER TABLE [dbo].[UserSkillAssignments]
    ADD [IsCertificateOverrided] [bit] NOT NULL DEFAULT(0);
END
GO
");
		}

		public override void Down()
		{
		}
	}
}
