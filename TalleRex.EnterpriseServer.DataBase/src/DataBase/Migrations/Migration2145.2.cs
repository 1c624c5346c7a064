/*
 * Sets up a mailbox space report as two schedule tasks, a table and two stored procedures. A
 * report task and a calculation task are registered with their view pages, and the report task
 * gets three ordered parameters; each row is inserted only when missing.
 * UpdateExchangeMailboxesSpaceReport writes one usage and limit pair per Exchange account into the
 * new table. GetExchangeMailboxesSpaceReport reads those pairs back for one organization, joined
 * with account and organization details, and a default letter setting is added for the report
 * mail.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// Version 2145 fixes this migration's place in FluentMigrator's run order; the text is only a
	/// description.
	/// </summary>
	[Migration(2145, "#911. Both Exchanges - Mailbox Space Scheduled Report.")]
	public class Migration2145 : Migration
	{
		public override void Up()
		{
			// The report task gets role 3 and the calculation task role 2, and the report
			// parameters take orders 1 to 3. ON DELETE CASCADE removes an account's report row
			// together with the account. The update procedure checks before inserting, so a second
			// call for the same account overwrites both sizes instead of adding a row. The read
			// procedure runs between EXEC OpenCYNEDEXKey and CloseCYNEDEXKey and reads with
			// NOLOCK. Its inner joins leave out report rows that have no matching account and
			// organization, and it returns eo.OrganizationID under the name OrganizationName.
			Execute.Sql(@"	--default paramters
	DECLARE 
		--send report
		@TaskId nvarchar(100) = 'SCHEDULE_TASK_MAILBOXES_SPACE_REPORT',
		@TaskType nvarchar(500) = 'TalleRex.EnterpriseServer.MailboxesSpaceReportTask, TalleRex.EnterpriseServer.Code',
		@TaskViewConfiguration nvarchar(100) = '~/DesktopModules/TalleRex/ScheduleTaskControls/MailboxesSpaceReport.ascx',
		@TaskParameter_EmailAddressToNotify nvarchar(100) = 'EMAIL_ADDRESS_TO_NOTIFY',
		@TaskParameter_UsageTreshold nvarchar(100) = 'USAGE_THRESHOLD',
		@TaskParameter_IncludeAllMailboxes nvarchar(100) = 'INCLUDE_ALL_MAILBOXES',

		--calculation report
		@CalculationTaskId nvarchar(100) = 'SCHEDULE_TASK_CALCULATE_MAILBOXES_SPACE_REPORT',
		@CalculationTaskType nvarchar(500) = 'TalleRex.EnterpriseServer.CalculateMailboxesSpaceReportTask, TalleRex.EnterpriseServer.Code',
		@CalculationTaskViewConfiguration nvarchar(100) = '~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyView.ascx',

		--general for schedules
		@RoleId int = 3,
		@CalculationRoleId int = 2,
		@ConfigurationID nvarchar(100) = 'ASP_NET',
		@Environment nvarchar(100) = 'ASP.NET'


	--insert new task types
	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @TaskId)
	BEGIN
		INSERT INTO [dbo].[ScheduleTasks] 
		VALUES(@TaskId, @TaskType, @RoleId)
	END

	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @CalculationTaskId)
	BEGIN
		INSERT INTO [dbo].[ScheduleTasks] 
		VALUES(@CalculationTaskId, @CalculationTaskType, @CalculationRoleId)
	END


	--insert new views configuration
	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskViewConfiguration] WHERE TaskID = @TaskId)
	BEGIN
		INSERT INTO [dbo].[ScheduleTaskViewConfiguration] 
		VALUES(@TaskId, @ConfigurationID, @Environment, @TaskViewConfiguration)
	END

		IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskViewConfiguration] WHERE TaskID = @CalculationTaskId)
	BEGIN
		INSERT INTO [dbo].[ScheduleTaskViewConfiguration] 
		VALUES(@CalculationTaskId, @ConfigurationID, @Environment, @CalculationTaskViewConfiguration)
	END


	--insert new task parameters
	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_EmailAddressToNotify)
	BEGIN
		INSERT INTO [dbo].[ScheduleTaskParameters]
		VALUES(@TaskId, @TaskParameter_EmailAddressToNotify, 'String', '', 1)
	END

	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_UsageTreshold)
	BEGIN
		INSERT INTO [dbo].[ScheduleTaskParameters]
		VALUES(@TaskId, @TaskParameter_UsageTreshold, 'String', '', 2)
	END

	IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = @TaskId AND ParameterID = @TaskParameter_IncludeAllMailboxes)
	BEGIN
		INSERT INTO [dbo].[ScheduleTaskParameters]
		VALUES(@TaskId, @TaskParameter_IncludeAllMailboxes, 'Boolean', 'false', 3)
	END

	--create table for storing mailboxes space
	IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = N'ExchangeMailboxesSpaceReport')
	BEGIN
		CREATE TABLE [dbo].[ExchangeMailboxesSpaceReport](
			[ID] [int] IDENTITY(1,1) NOT NULL,
			[ExchangeAccountId] [int] NOT NULL,
			[UsageSizeInBytes] [bigint] NOT NULL,
			[LimitSizeInBytes] [bigint] NOT NULL,
		 CONSTRAINT [PK_ExchangeMailboxesSpaceReport] PRIMARY KEY CLUSTERED 
		(
			[ID] ASC
		)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
		) ON [PRIMARY]

		ALTER TABLE [dbo].[ExchangeMailboxesSpaceReport]  WITH CHECK ADD  CONSTRAINT [FK_ExchangeMailboxesSpaceReport_ExchangeAccounts] FOREIGN KEY([ExchangeAccountId])
		REFERENCES [dbo].[ExchangeAccounts] ([AccountID])
		ON DELETE CASCADE

		ALTER TABLE [dbo].[ExchangeMailboxesSpaceReport] CHECK CONSTRAINT [FK_ExchangeMailboxesSpaceReport_ExchangeAccounts]
	END
	

	-- added stored procedure for update mailboxes space report table
	IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'UpdateExchangeMailboxesSpaceReport')
		DROP PROCEDURE UpdateExchangeMailboxesSpaceReport
	GO

	SET ANSI_NULLS ON
	GO
	SET QUOTED_IDENTIFIER ON
	GO

	CREATE PROCEDURE [dbo].[UpdateExchangeMailboxesSpaceReport]
	(
		@ExchangeAccountId int,
		@UsageSizeInBytes bigint,
		@LimitSizeInBytes bigint
	)
	AS

	BEGIN
		SET NOCOUNT ON;

		IF NOT EXISTS (SELECT TOP 1 Id FROM [dbo].[ExchangeMailboxesSpaceReport] WHERE [ExchangeAccountId] = @ExchangeAccountId)
		BEGIN
			INSERT INTO [dbo].[ExchangeMailboxesSpaceReport]
			   ([ExchangeAccountId]
			   ,[UsageSizeInBytes]
			   ,[LimitSizeInBytes])
			VALUES
				(@ExchangeAccountId
				,@UsageSizeInBytes
				,@LimitSizeInBytes)
		END
		ELSE
		BEGIN
			UPDATE [dbo].[ExchangeMailboxesSpaceReport]
			SET 
				[UsageSizeInBytes] = @UsageSizeInBytes,
				[LimitSizeInBytes] = @LimitSizeInBytes
			WHERE [ExchangeAccountId] = @ExchangeAccountId
		END
	END
	GO

	--insert new mail settings
	DECLARE @SettingsName nvarchar(50)='MailboxesSpaceReportLetter'
	IF NOT EXISTS (select * from dbo.UserSettings where UserID=1 AND SettingsName=@SettingsName)
	BEGIN
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'CC', '');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'From', 'support@HostingCompany.com');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'HtmlBody', '<h3><strong>Mailboxes Space Report attached to message.</strong></h3>');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'Priority', 'Normal');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'Subject', 'Mailboxes Space Report');
		  INSERT INTO dbo.UserSettings (UserID, SettingsName, PropertyName, PropertyValue) VALUES (1, @SettingsName, 'TextBody', 'Mailboxes Space Report attached to message.');
	END
	GO
	
	-- added stored procedure for get mailboxes space report table
	IF EXISTS (SELECT * FROM sys.objects  WHERE type = 'P' AND name = 'GetExchangeMailboxesSpaceReport')
		DROP PROCEDURE GetExchangeMailboxesSpaceReport
	GO

	SET ANSI_NULLS ON
	GO
	SET QUOTED_IDENTIFIER ON
	GO

	CREATE PROCEDURE [dbo].[GetExchangeMailboxesSpaceReport]
	(
		@OrganizationId int 
	)
	AS

	BEGIN
		SET NOCOUNT ON;

		EXEC OpenCYNEDEXKey

		SELECT 
		   em.[ExchangeAccountId]
		  ,em.[UsageSizeInBytes]
		  ,em.[LimitSizeInBytes]
		  ,ea.DisplayName
		  ,ea.PrimaryEmailAddress
		  ,ea.IsO365Account
		  ,eo.OrganizationID AS OrganizationName
		FROM [dbo].[ExchangeMailboxesSpaceReport] em with(nolock)
		INNER JOIN ExchangeAccountsDecrypted ea with(nolock) ON em.ExchangeAccountId = ea.AccountID
		INNER JOIN ExchangeOrganizations eo with(nolock) ON ea.ItemID = eo.ItemID
		WHERE ea.ItemID = @OrganizationId 

		EXEC CloseCYNEDEXKey
	END
	GO");
		}

		/// <summary>
		/// Empty, so rolling back version 2145 leaves the tasks, table, procedures and settings in
		/// place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
