using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Only UserID 1 rows, the global defaults, are removed. Other users' customised texts stay.
	/// </summary>
	[Migration(4956, "#13557 Reset the Repair OneDrive Shortcuts letter subject and body to the per-organization table default")]
	public class Migration4956 : Migration
	{
		/// <summary>
		/// Once the rows are deleted, reads fall back to the defaults held elsewhere. The LIKE
		/// filters only match text still in the outdated form, so edited defaults survive.
		/// </summary>
		public override void Up()
		{
			// Remove the global default bodies that carry the single-result tokens
			// (#Result#, #Comment#...) and no #Rows#, and the global default subject
			// without #OrganizationName#.
			Execute.Sql(@"
DECLARE @settings NVARCHAR(64) = N'RepairOneDriveShortcutsLetter';

DELETE FROM dbo.UserSettings
WHERE UserID = 1
  AND SettingsName = @settings
  AND PropertyName IN (N'HtmlBody', N'TextBody')
  AND PropertyValue LIKE N'%#Result#%'
  AND PropertyValue NOT LIKE N'%#Rows#%';

DELETE FROM dbo.UserSettings
WHERE UserID = 1
  AND SettingsName = @settings
  AND PropertyName = N'Subject'
  AND PropertyValue LIKE N'Repair OneDrive Shortcuts Report%'
  AND PropertyValue NOT LIKE N'%#OrganizationName#%';
GO
");
		}

		public override void Down() => throw new NotImplementedException();
	}
}
