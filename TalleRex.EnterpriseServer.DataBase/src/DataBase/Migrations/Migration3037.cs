/*
 * Stores a history of add-on changes per package and registers a scheduled task that reads it. The
 * script creates a history table and four stored procedures over it. One procedure appends a row.
 * Two read rows newest first, with an optional filter on the processed flag. One marks a package
 * add-on's unprocessed rows as processed, so the next filtered read skips them. The task row, its
 * view control row and its parameter row are each inserted only when absent.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// The version number sets where this migration falls in FluentMigrator's ascending run order;
	/// the text after it is only a description.
	/// </summary>
	[Migration(3037, "#2650. Customers Space Addons - Notification about changes. New scheduler.")]
	public class Migration3037 : Migration
	{
		public override void Up()
		{
			// Each object is guarded: the table and the three task rows are created only when
			// absent, and each procedure is dropped if present and then recreated, so a rerun ends
			// with one copy of each. The GO lines split batches, since CREATE PROCEDURE must open
			// its batch, and the SET lines before it are stored with the procedure.
			// AddPackageAddonHistory writes ModifiedDate with GETDATE() itself, so the column
			// default only serves other inserts. The update procedure changes only rows still at 0
			// for that package and add-on, so repeating it affects no rows. The task INSERTs have
			// no column list and map values by column order.
			Execute.Sql(
@"IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'PackageAddonsHistory')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[PackageAddonsHistory](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[PackageID] [int] NOT NULL,
		[PackageAddonID] [int] NOT NULL,
		[PlanID] [int] NOT NULL,
		[AddonName] [nvarchar](512) NOT NULL,
		[Quantity] [int] NOT NULL,
		[PurchaseDate] [datetime] NOT NULL,
		[Comments] [ntext] NOT NULL,
		[StatusID] [int] NOT NULL,
		[EcommerceManaged] [bit] NOT NULL,
		[ActionId] [int] NOT NULL,
		[IsNotificationProcessed] [bit] NOT NULL,
		[ModifiedBy] [int] NULL,
		[ModifiedByFullName] [nvarchar](512) NULL,
		[ModifiedDate] [datetime] NOT NULL
	 CONSTRAINT [PK_PackageAddonsHistory] PRIMARY KEY CLUSTERED 
	(
		[Id] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

	ALTER TABLE [dbo].[PackageAddonsHistory] ADD  CONSTRAINT [DF_PackageAddonsHistory_IsNotificationProcessed]  DEFAULT ((0)) FOR [IsNotificationProcessed]
	ALTER TABLE [dbo].[PackageAddonsHistory] ADD  CONSTRAINT [DF_PackageAddonsHistory_CreatedDate]  DEFAULT (getdate()) FOR [ModifiedDate]
END


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddPackageAddonHistory')
DROP PROCEDURE [dbo].[AddPackageAddonHistory]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[AddPackageAddonHistory]
(
	@PackageID int,
    @PackageAddonID int,
	@PlanID int,
    @AddonName nvarchar(512),
    @Quantity int,
    @PurchaseDate datetime,
    @Comments ntext,
    @StatusID int,
    @EcommerceManaged bit,
    @ActionId int,
    @IsNotificationProcessed bit,
    @ModifiedBy int,
    @ModifiedByFullName nvarchar(512)
)
AS
BEGIN
	INSERT INTO [dbo].[PackageAddonsHistory]
           ([PackageID]
           ,[PackageAddonID]
		   ,[PlanID]
           ,[AddonName]
           ,[Quantity]
           ,[PurchaseDate]
           ,[Comments]
           ,[StatusID]
           ,[EcommerceManaged]
           ,[ActionId]
           ,[IsNotificationProcessed]
           ,[ModifiedBy]
           ,[ModifiedByFullName]
           ,[ModifiedDate])
     VALUES
           (@PackageID
			,@PackageAddonID
			,@PlanID
			,@AddonName
			,@Quantity
			,@PurchaseDate
			,@Comments
			,@StatusID
			,@EcommerceManaged
			,@ActionId
			,@IsNotificationProcessed
			,@ModifiedBy
			,@ModifiedByFullName
			,GETDATE())
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageAddonsHistory')
DROP PROCEDURE [dbo].[GetPackageAddonsHistory]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetPackageAddonsHistory]
(
	@PackageID int,
	@IsNotificationProcessed bit
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT p.[Id]
		,p.[PackageID]
		,p.[PackageAddonID]
		,p.[PlanID]
		,CASE 
			WHEN hp.PlanID IS NULL THEN p.[AddonName] COLLATE Latin1_General_CI_AS
			ELSE hp.PlanName
		END AS [AddonName]
		,p.[Quantity]
		,p.[PurchaseDate]
		,p.[Comments]
		,p.[StatusID]
		,p.[EcommerceManaged]
		,p.[ActionId]
		,p.[IsNotificationProcessed]
		,p.[ModifiedBy]
		,CASE 
			WHEN p.ModifiedBy IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			WHEN u.UserID IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			ELSE u.FullName 
		END AS [ModifiedByFullName]
		,p.[ModifiedDate]
	FROM [dbo].[PackageAddonsHistory] p with (NOLOCK)
	LEFT JOIN UsersDecrypted u with (NOLOCK) ON p.ModifiedBy = u.UserID
	LEFT JOIN HostingPlans hp with (NOLOCK) ON p.PlanID = hp.PlanID
	WHERE p.[PackageID] = @PackageID 
	AND (@IsNotificationProcessed IS NULL OR p.IsNotificationProcessed = @IsNotificationProcessed)
	ORDER BY p.[ModifiedDate] DESC, p.[ID] DESC

	EXEC CloseCYNEDEXKey
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdatePackageAddonHistorySetNotificationProcessed')
DROP PROCEDURE [dbo].[UpdatePackageAddonHistorySetNotificationProcessed]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[UpdatePackageAddonHistorySetNotificationProcessed]
(
	@PackageID int,
	@PackageAddonID int
)
AS
BEGIN
	UPDATE [dbo].[PackageAddonsHistory]
	SET IsNotificationProcessed = 1
	WHERE PackageID = @PackageID 
		AND PackageAddonID = @PackageAddonID 
		AND IsNotificationProcessed = 0
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageAddonHistorySingleLatest')
DROP PROCEDURE [dbo].[GetPackageAddonHistorySingleLatest]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetPackageAddonHistorySingleLatest]
(
	@PackageID int,
	@PackageAddonID int,
	@IsNotificationProcessed bit
)
AS
BEGIN
	EXEC OpenCYNEDEXKey

	SELECT TOP 1 p.[Id]
		,p.[PackageID]
		,p.[PackageAddonID]
		,p.[PlanID]
		,CASE 
			WHEN hp.PlanID IS NULL THEN p.[AddonName] COLLATE Latin1_General_CI_AS
			ELSE hp.PlanName
		END AS [AddonName]
		,p.[Quantity]
		,p.[PurchaseDate]
		,p.[Comments]
		,p.[StatusID]
		,p.[EcommerceManaged]
		,p.[ActionId]
		,p.[IsNotificationProcessed]
		,p.[ModifiedBy]
		,CASE 
			WHEN p.ModifiedBy IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			WHEN u.UserID IS NULL THEN p.[ModifiedByFullName] COLLATE Latin1_General_CI_AS
			ELSE u.FullName 
		END AS [ModifiedByFullName]
		,p.[ModifiedDate]
	FROM [dbo].[PackageAddonsHistory] p with (NOLOCK)
	LEFT JOIN UsersDecrypted u with (NOLOCK) ON p.ModifiedBy = u.UserID
	LEFT JOIN HostingPlans hp with (NOLOCK) ON p.PlanID = hp.PlanID
	WHERE p.[PackageID] = @PackageID 
	AND p.[PackageAddonID] = @PackageAddonID
	AND (@IsNotificationProcessed IS NULL OR p.IsNotificationProcessed = @IsNotificationProcessed)
	ORDER BY p.[ModifiedDate] DESC, p.[ID] DESC

	EXEC CloseCYNEDEXKey
END
GO


IF NOT EXISTS (SELECT * FROM ScheduleTasks WHERE TaskId='SCHEDULE_TASK_CHECK_SPACE_ADDONS_CHANGES_AND_NOTIFY_TASK')
BEGIN
	INSERT INTO ScheduleTasks
	VALUES('SCHEDULE_TASK_CHECK_SPACE_ADDONS_CHANGES_AND_NOTIFY_TASK', 'TalleRex.EnterpriseServer.CheckSpaceAddonsChangesAndNotifyTask, TalleRex.EnterpriseServer.Code', 1)
END
GO

IF NOT EXISTS (SELECT * FROM ScheduleTaskViewConfiguration WHERE TaskId='SCHEDULE_TASK_CHECK_SPACE_ADDONS_CHANGES_AND_NOTIFY_TASK')
BEGIN
	INSERT INTO ScheduleTaskViewConfiguration
	VALUES('SCHEDULE_TASK_CHECK_SPACE_ADDONS_CHANGES_AND_NOTIFY_TASK', 'ASP_NET', 'ASP.NET', '~/DesktopModules/TalleRex/ScheduleTaskControls/CheckSpaceAddonsChangesAndNotifyTaskView.ascx')
END
GO

IF NOT EXISTS (SELECT * FROM [dbo].[ScheduleTaskParameters] WHERE TaskID = 'SCHEDULE_TASK_CHECK_SPACE_ADDONS_CHANGES_AND_NOTIFY_TASK' AND ParameterID = 'EMAIL_ADDRESS_TO_NOTIFY')
BEGIN
	INSERT INTO [dbo].[ScheduleTaskParameters]
	VALUES('SCHEDULE_TASK_CHECK_SPACE_ADDONS_CHANGES_AND_NOTIFY_TASK', 'EMAIL_ADDRESS_TO_NOTIFY', 'String', '', 1)
END");
		}

		/// <summary>
		/// Down is empty, so rolling back past this migration leaves the table, procedures and task
		/// rows in place.
		/// </summary>
		public override void Down()
		{
		}
	}
}
