/*
 * Registers a scheduled task type with RoleId 0 and a single DATA parameter. It also stores two
 * mail templates as settings of user 1: one for a user created successfully and one for a creation
 * that finished with errors. Each group of inserts runs only when its key is not already present,
 * so running the script again adds no duplicates. Each template holds five properties: CC, From,
 * HtmlBody, Priority and Subject. Tokens wrapped in # marks, such as #OrganizationName# and
 * #ErrorsMessage#, are stored as plain text in the body and subject.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator orders migrations by the number 2154 and records it after Up succeeds; the
    /// text after the number is only a description.
    /// </summary>
    [Migration(2154L, "#1224. Migrate Create New User process to scheduled task.")]
    public class Migration2154 : Migration
    {
        public override void Up()
        {
            // The ScheduleTasks and ScheduleTaskParameters inserts list no columns, so their
            // values must match each table's column order and count; a table with a different
            // column count makes the insert fail. The template check looks only at user 1 and the
            // settings name, so a template with any existing row, even a single property, is left
            // as it is and gets no missing properties added. Inside the verbatim C# string each
            // doubled quote becomes a single quote character in the SQL, which gives the HTML its
            // normal quoted attributes.
            Execute.Sql(@"	--default paramters
	DECLARE 
		@TaskId nvarchar(100) = 'SCHEDULE_TASK_CREATE_ORGANIZATION_USER',
		@TaskType nvarchar(500) = 'TalleRex.EnterpriseServer.CreateOrganizationUserTask, TalleRex.EnterpriseServer.Code',
		@TaskParameter_DataParamer nvarchar(100) = 'DATA',
		@RoleId int = 0


	--insert new task type
	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @TaskId)
	BEGIN
		INSERT INTO [dbo].[ScheduleTasks] 
		VALUES(@TaskId, @TaskType, @RoleId)
	END

	--insert new task parameters
	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_DataParamer)
	BEGIN
		INSERT INTO [dbo].[ScheduleTaskParameters]
		VALUES(@TaskId, @TaskParameter_DataParamer, 'String', '', 1)
	END
	
	--insert new mail settings
	DECLARE @SettingsName_CreateUserSuccess nvarchar(50)='CREATE_USER_SUCCESS_LETTER'
	IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName=@SettingsName_CreateUserSuccess)
	BEGIN
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_CreateUserSuccess, 'CC', 'support@HostingCompany.com');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_CreateUserSuccess, 'From', 'support@HostingCompany.com');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_CreateUserSuccess, 'HtmlBody', '<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Create User</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; }
		.Summary.Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary { font - family: Tahoma; font - size: 9pt; }
        .Summary H1 { font - size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
        .Summary H2 { font - size: 1.3em; color: ##1F4978; } 
        .Summary TABLE { border: solid 1px ##e5e5e5; }
        .Summary TH, .Summary TD.Label { padding: 5px; font - size: 8pt; font - weight: bold; background - color: ##f5f5f5; }
        .Summary TD { padding: 8px; font - size: 9pt; }
        .Summary UL LI { font - size: 1.1em; font - weight: bold; }
        .Summary UL UL LI { font - size: 0.9em; font - weight: normal; }
    </style>
</head>
<body>
<div class=""Summary"">
<a name=""top""></a>
<div class=""Header"">
	<p>User #CreatedUserDisplayName# was created successfully in #OrganizationName# by user #CreatedByUserDisplayName#.</p>
</div>
</div>
</body>
');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_CreateUserSuccess, 'Priority', 'Normal');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_CreateUserSuccess, 'Subject', 'User #CreatedUserDisplayName# was created successfully in #OrganizationName#');
	END
	GO
	

	DECLARE @SettingsName_FinishedWithErrors nvarchar(50)='CREATE_USER_FINISHED_WITH_ERRORS_LETTER'
	IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName=@SettingsName_FinishedWithErrors)
	BEGIN
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_FinishedWithErrors, 'CC', 'support@HostingCompany.com');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_FinishedWithErrors, 'From', 'support@HostingCompany.com');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_FinishedWithErrors, 'HtmlBody', '<html xmlns=""http://www.w3.org/1999/xhtml"">
<head>
    <title>Create User</title>
    <style type=""text/css"">
        .Summary { background-color: ##ffffff; padding: 5px; }
		.Summary.Header { padding: 10px 0px 10px 10px; font-size: 16pt; background-color: ##E5F2FF; color: ##1F4978; border-bottom: solid 2px ##86B9F7; }
        .Summary A { color: ##0153A4; }
        .Summary { font - family: Tahoma; font - size: 9pt; }
        .Summary H1 { font - size: 1.7em; color: ##1F4978; border-bottom: dotted 3px ##efefef; }
        .Summary H2 { font - size: 1.3em; color: ##1F4978; } 
        .Summary TABLE { border: solid 1px ##e5e5e5; }
        .Summary TH, .Summary TD.Label { padding: 5px; font - size: 8pt; font - weight: bold; background - color: ##f5f5f5; }
        .Summary TD { padding: 8px; font - size: 9pt; }
        .Summary UL LI { font - size: 1.1em; font - weight: bold; }
        .Summary UL UL LI { font - size: 0.9em; font - weight: normal; }
    </style>
</head>
<body>
<div class=""Summary"">
<a name=""top""></a>
<div class=""Header"">
	<p>User #CreatedUserDisplayName# was created with errors in #OrganizationName# by user #CreatedByUserDisplayName#.</p>
	<br/>
	<p>Errors Details (Steps):</p>
	<p>#ErrorsMessage#</p>
</div>
</div>
</body>
');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_FinishedWithErrors, 'Priority', 'Normal');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName_FinishedWithErrors, 'Subject', 'User #CreatedUserDisplayName# was created with errors in #OrganizationName#');
	END
	GO");
        }

        /// <summary>
        /// Down is empty, so rolling back past 2154 leaves the task, its parameter and both
        /// templates in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
