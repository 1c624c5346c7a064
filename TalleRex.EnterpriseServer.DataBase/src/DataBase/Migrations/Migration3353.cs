/*
 * Writes the default RequestForItemViewLetter mail template, as text and as HTML, into
 * UserSettings for user 1. The templates come from resources embedded in the assembly that holds
 * the Letter type. Up makes one upsert per body, and each upsert reads its resource through
 * GetMailTemplate and runs as its own SQL statement. Down throws, so this step cannot be rolled
 * back.
 */
using System;
using System.IO;
using System.Reflection;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(3353, "Update the RequestForItemViewLetter mail template")]
	public class Migration3353 : Migration
	{
		public override void Up()
		{
			UpdateMailTemplate("TextBody", "RequestForItemViewLetter.txt");
			UpdateMailTemplate("HtmlBody", "RequestForItemViewLetter.html");
		}

		public override void Down()
		{
			throw new NotSupportedException();
		}

		private void UpdateMailTemplate(string propertyName, string fileName)
        {
			var mailTemplate = GetMailTemplate(fileName);

			// Doubling each single quote lets the template sit inside the N'...' literal, so It's
			// becomes It''s; propertyName is inserted as is. The IF picks INSERT or UPDATE, so a
			// rerun overwrites the row instead of duplicating it.
			var sql = $@"  DECLARE @MailTemplate NVARCHAR(MAX) = N'{mailTemplate.Replace("'", "''")}';

  IF NOT EXISTS (
      SELECT *
      FROM dbo.UserSettings
      WHERE UserId = 1 AND SettingsName = 'RequestForItemViewLetter' AND PropertyName = '{propertyName}'
  )
  BEGIN
      INSERT INTO dbo.UserSettings (UserId, SettingsName, PropertyName, PropertyValue)
      VALUES (1, 'RequestForItemViewLetter', '{propertyName}', @MailTemplate)
  END
  ELSE
  BEGIN
      UPDATE dbo.UserSettings
      SET PropertyValue = @MailTemplate
      WHERE UserId = 1 AND SettingsName = 'RequestForItemViewLetter' AND PropertyName = '{propertyName}';
  END
                          ";

			Execute.Sql(sql);
		}

		/// <summary>
		/// The resource name is the DefaultTemplate namespace plus the file name, e.g.
		/// RequestForItemViewLetter.txt becomes
		/// TalleRex.EnterpriseServer.Code.MailTemplate.DefaultTemplate.RequestForItemViewLetter.txt.
		/// A missing resource stops the migration with InvalidOperationException.
		/// </summary>
		private static string GetMailTemplate(string fileName)
		{
            var assembly = typeof(TalleRex.EnterpriseServer.Code.MailTemplate.Letter).Assembly;
            var resourceName = "TalleRex.EnterpriseServer.Code.MailTemplate.DefaultTemplate." + fileName;

            using var stream = assembly.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                throw new InvalidOperationException("Resource not found: " + resourceName);
            }

            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
