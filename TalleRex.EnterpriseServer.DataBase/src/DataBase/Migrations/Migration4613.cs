/*
 * Corrects the wording of one stored message in UserSettings. Only values that exactly equal the
 * old text are changed.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(4613, "#13666 [Domains] Incorrect grammar in expired link message (\"You link has been expired\")")]
	public class Migration4613 : Migration
	{
		public override void Up()
		{
			// CONVERT makes the comparison run on NVARCHAR(MAX), whatever type the column is
			// stored as.
			Execute.Sql(@"
                UPDATE [UserSettings]
                SET [PropertyValue] = N'Your link has been expired. Please contact customer service.'
                WHERE CONVERT(NVARCHAR(MAX), [PropertyValue]) =
                      N'You link has been expired. Please contact customer service.'
            ");
		}

		public override void Down()
		{
		}
	}
}
