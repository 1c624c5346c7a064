/*
 * Seeds a default AiSummaryPromptHint value in user 1's settings for two backup report policies,
 * SettingsDeviceBackupReportPolicy and SettingsAzureBackupReportPolicy. Each insert is skipped
 * when a row for that user, settings name and property already exists. An edited hint is therefore
 * never overwritten, and a re-run adds nothing.
 */
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	using FluentMigrator;

	[Migration(4858, "#14980: Seed default AI Summary Prompt Hint for backup report policies")]
	public class Migration4858 : Migration
	{
		public override void Up()
		{
			// The doubled quotes are C# verbatim-string escapes and reach SQL as single
			// double-quote characters. The line breaks inside the literal are stored as part of
			// the value. Both inserts carry the same text, and the N prefix keeps the literals as
			// Unicode.
			this.Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'SettingsDeviceBackupReportPolicy' AND [PropertyName] = N'AiSummaryPromptHint')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'SettingsDeviceBackupReportPolicy', N'AiSummaryPromptHint', N'Reply in plain text only - no markdown, no HTML tags (no #, *, backticks, <, >).
Structure the reply as:
1. First, a list of the affected machines/objects, one line per group. Group together machines
   that share the same (or a very similar) failure reason, e.g.:
   ""SQL01, SQL02, SQL03: backup failed - disk full""
   ""WEB01, WEB02: backup failed - agent unreachable""
   Every item given below must appear in exactly one group; do not omit or invent any.
2. Then a blank line, followed by a short (2-4 sentence) plain-language story a non-technical
   reader can understand, grouping similar issues together instead of repeating every name.
Be concise and professional. Call out any machines that have been failing for several days in a row
as higher priority than one-off/transient failures.')
END

IF NOT EXISTS (SELECT * FROM [dbo].[UserSettings] WHERE [UserID] = 1 AND [SettingsName] = N'SettingsAzureBackupReportPolicy' AND [PropertyName] = N'AiSummaryPromptHint')
BEGIN
	INSERT INTO [dbo].[UserSettings] ([UserID], [SettingsName], [PropertyName], [PropertyValue])
	VALUES (1, N'SettingsAzureBackupReportPolicy', N'AiSummaryPromptHint', N'Reply in plain text only - no markdown, no HTML tags (no #, *, backticks, <, >).
Structure the reply as:
1. First, a list of the affected machines/objects, one line per group. Group together machines
   that share the same (or a very similar) failure reason, e.g.:
   ""SQL01, SQL02, SQL03: backup failed - disk full""
   ""WEB01, WEB02: backup failed - agent unreachable""
   Every item given below must appear in exactly one group; do not omit or invent any.
2. Then a blank line, followed by a short (2-4 sentence) plain-language story a non-technical
   reader can understand, grouping similar issues together instead of repeating every name.
Be concise and professional. Call out any machines that have been failing for several days in a row
as higher priority than one-off/transient failures.')
END
GO
");
		}

		/// <summary>
		/// Empty, so rolling back leaves both seeded settings rows in place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
