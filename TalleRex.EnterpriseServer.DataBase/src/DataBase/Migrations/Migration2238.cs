/*
 * Registers six more parameters, each with a type and a default value, for the scheduled
 * user-deletion task. It does this by inserting rows into ScheduleTaskParameters, and adds each
 * row only when no row with that parameter id exists yet.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator runs this after every lower-numbered migration and records the version so
    /// that Up runs once per database.
    /// </summary>
    [Migration(2238, "#1623. Optimize User Deleting. Add new parameters for scheduler")]
    public class Migration2238 : Migration
    {
        public override void Up()
        {
            // @ParameterOrder starts one above the task's current highest order and grows only
            // after an insert, so the added rows get consecutive orders. For example, if the
            // highest order is 4 and the first parameter already exists, the next one added gets
            // 5. The existence checks match on ParameterID alone, across every task. The INSERTs
            // name no columns, so each VALUES list follows the table's column order.
            Execute.Sql(@"DECLARE 
	@TaskId nvarchar(100) = 'SCHEDULE_TASK_DELETE_USER',
	@DeleteFromRemoteAdParam nvarchar(100) = 'DELETE_FROM_REMOTE_AD',
    @IgnoreDeletePersonalFolderSettingsParam nvarchar(100) = 'IGNORE_DELETE_PERSONAL_FOLDER_SETTINGS',
    @IsDeletePersonalFolderParam nvarchar(100) = 'IS_DELETE_PERSONAL_FOLDER',
    @PFDriveLetterParam nvarchar(100) = 'PF_DRIVE_LETTER',
    @PFReassignToNewAccountIdParam nvarchar(100) = 'PF_REASSIGN_TO_NEW_ACCOUNT_ID',
    @IsArchiveUserParam nvarchar(100) = 'IS_ARCHIVE_USER'

DECLARE @ParameterOrder int = (SELECT MAX(ParameterOrder) FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId) + 1

IF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @DeleteFromRemoteAdParam)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, @DeleteFromRemoteAdParam, 'Boolean', 'true', @ParameterOrder)

	SET @ParameterOrder = @ParameterOrder + 1
END

IF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @IgnoreDeletePersonalFolderSettingsParam)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, @IgnoreDeletePersonalFolderSettingsParam, 'Boolean', 'false', @ParameterOrder)

	SET @ParameterOrder = @ParameterOrder + 1
END

IF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @IsDeletePersonalFolderParam)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, @IsDeletePersonalFolderParam, 'Boolean', 'false', @ParameterOrder)

	SET @ParameterOrder = @ParameterOrder + 1
END

IF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @PFDriveLetterParam)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, @PFDriveLetterParam, 'String', '', @ParameterOrder)

	SET @ParameterOrder = @ParameterOrder + 1
END

IF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @PFReassignToNewAccountIdParam)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, @PFReassignToNewAccountIdParam, 'String', '', @ParameterOrder)

	SET @ParameterOrder = @ParameterOrder + 1
END

IF NOT EXISTS (SELECT TOP 1 ParameterID FROM [dbo].[ScheduleTaskParameters] WHERE ParameterID = @IsArchiveUserParam)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES(@TaskId, @IsArchiveUserParam, 'Boolean', 'true', @ParameterOrder)

	SET @ParameterOrder = @ParameterOrder + 1
END");
        }
        /// <summary>
        /// Down always throws NotSupportedException, so a rollback stops at this version and the
        /// inserted parameter rows remain.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
