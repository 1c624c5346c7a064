/*
 * Adds six parameters to the SCHEDULE_TASK_DELETE_USER scheduled task, each with its type and
 * default, numbering them after the task's current highest ParameterOrder.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	[Migration(2238, "#1623. Optimize User Deleting. Add new parameters for scheduler")]
	public class Migration2238 : Migration
	{
		public override void Up()
		{
			// @ParameterOrder starts at the task's maximum plus one and advances only when a row
			// is actually inserted, so the new parameters get consecutive numbers with no gaps;
			// e.g. with a current maximum of 4 and DELETE_FROM_REMOTE_AD already present, the
			// other five get 5 through 9. The INSERTs list no columns, so they rely on the table's
			// columns being in the order TaskID, ParameterID, DataTypeID, DefaultValue,
			// ParameterOrder. Boolean defaults are stored as the strings 'true' or 'false', and
			// the drive-letter and reassign parameters default to an empty string.
			base.Execute.Sql("DECLARE \n\t@TaskId nvarchar(100) = 'SCHEDULE_TASK_DELETE_USER',\n\t@DeleteFromRemoteAdParam nvarchar(100) = 'DELETE_FROM_REMOTE_AD',\n    @IgnoreDeletePersonalFolderSettingsParam nvarchar(100) = 'IGNORE_DELETE_PERSONAL_FOLDER_SETTINGS',\n    @IsDeletePersonalFolderParam nvarchar(100) = 'IS_DELETE_PERSONAL_FOLDER',\n    @PFDriveLetterParam nvarchar(100) = 'PF_DRIVE_LETTER',\n    @PFReassignToNewAccountIdParam nvarchar(100) = 'PF_REASSIGN_TO_NEW_ACCOUNT_ID',\n    @IsArchiveUserParam nvarchar(100) = 'IS_ARCHIVE_USER'\n\nDECLARE @ParameterOrder int = (SELECT MAX(ParameterOrder) FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId) + 1\n\nIF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @DeleteFromRemoteAdParam)\nBEGIN\n\tINSERT INTO [dbo].[ScheduleTaskParameters]\n\tVALUES(@TaskId, @DeleteFromRemoteAdParam, 'Boolean', 'true', @ParameterOrder)\n\n\tSET @ParameterOrder = @ParameterOrder + 1\nEND\n\nIF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @IgnoreDeletePersonalFolderSettingsParam)\nBEGIN\n\tINSERT INTO [dbo].[ScheduleTaskParameters]\n\tVALUES(@TaskId, @IgnoreDeletePersonalFolderSettingsParam, 'Boolean', 'false', @ParameterOrder)\n\n\tSET @ParameterOrder = @ParameterOrder + 1\nEND\n\nIF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @IsDeletePersonalFolderParam)\nBEGIN\n\tINSERT INTO [dbo].[ScheduleTaskParameters]\n\tVALUES(@TaskId, @IsDeletePersonalFolderParam, 'Boolean', 'false', @ParameterOrder)\n\n\tSET @ParameterOrder = @ParameterOrder + 1\nEND\n\nIF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @PFDriveLetterParam)\nBEGIN\n\tINSERT INTO [dbo].[ScheduleTaskParameters]\n\tVALUES(@TaskId, @PFDriveLetterParam, 'String', '', @ParameterOrder)\n\n\tSET @ParameterOrder = @ParameterOrder + 1\nEND\n\nIF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @PFReassignToNewAccountIdParam)\nBEGIN\n\tINSERT INTO [dbo].[ScheduleTaskParameters]\n\tVALUES(@TaskId, @PFReassignToNewAccountIdParam, 'String', '', @ParameterOrder)\n\n\tSET @ParameterOrder = @ParameterOrder + 1\nEND\n\nIF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @IsArchiveUserParam)\nBEGIN\n\tINSERT INTO [dbo].[ScheduleTaskParameters]\n\tVALUES(@TaskId, @IsArchiveUserParam, 'Boolean', 'true', @ParameterOrder)\n\n\tSET @ParameterOrder = @ParameterOrder + 1\nEND");
		}

		public override void Down()
		{
			throw new System.NotImplementedException();
		}
	}
}
