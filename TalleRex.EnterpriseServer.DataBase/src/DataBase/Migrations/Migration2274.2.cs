/*
 * Creates storage and stored procedures for comments on IP addresses that are not allocated, keyed
 * by item and external IP, registers a maintenance scheduled task, and recreates a lookup of
 * package-assigned location IPs by external IP. All of it is one SQL script run from Up. Each part
 * checks for existing objects first, so a rerun against a partly upgraded database neither fails
 * on the table nor duplicates the task rows. Down does nothing, so rolling back leaves every
 * object in place.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// FluentMigrator orders migrations by this version number and records it once applied, so Up
	/// runs only once per database unless that record is removed.
	/// </summary>
	[Migration(2274, "#2051. Location IP Addresses - Abillity to add comments for unallocated(devices) ips")]
	public class Migration2274 : Migration
    {
        /// <summary>
        /// Runs the whole script as a single Execute.Sql call. The GO lines split it into batches,
        /// which matters because SQL Server requires each CREATE PROCEDURE to be the first
        /// statement of its batch, and DECLAREd variables last only until the next GO.
        /// </summary>
        public override void Up()
        {
            // Procedures are dropped and recreated rather than altered, so repeated runs replace
            // them. In GetUnallocatedIPAddressCommentById, an @ID of 0 and a NULL or empty
            // @ExternalIP each mean any value. For example, ItemID 5, ID 0 and a given ExternalIP
            // find a row for that item and address whatever its ID, and TOP 1 returns only one row
            // even if several match. The ScheduleTasks and ScheduleTaskViewConfiguration inserts
            // give no column list, so their values must match those tables' column order and
            // count. GetLocationIPAddressByExternalIP returns OrgID under the name ItemId.
            this.Execute.Sql(@"--add new table
IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'UnallocatedIPAddressComment')
BEGIN
	SET ANSI_NULLS ON
	SET QUOTED_IDENTIFIER ON

	CREATE TABLE [dbo].[UnallocatedIPAddressComment](
		[ID] [int] IDENTITY(1,1) NOT NULL,
		[ItemID] [int] NOT NULL,
		[ExternalIP] [varchar](50) NOT NULL,
		[Comments] [ntext] NOT NULL,
		[LastSeen] [datetime] NULL,
		[CreatedDate] [datetime] NOT NULL
	 CONSTRAINT [PK_UnallocatedIPAddresses] PRIMARY KEY CLUSTERED 
	(
		[ID] ASC
	)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
	) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]

	ALTER TABLE [dbo].[UnallocatedIPAddressComment] ADD  CONSTRAINT [DF_UnallocatedIPAddressComment_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]
END


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddUnallocatedIPAddressComment')
DROP PROCEDURE [dbo].[AddUnallocatedIPAddressComment]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[AddUnallocatedIPAddressComment]
(
	@ItemID int,
	@ExternalIP varchar(50),
	@Comments ntext,
	@LastSeen datetime
)
AS
BEGIN
	INSERT INTO [dbo].[UnallocatedIPAddressComment]
           ([ItemID]
           ,[ExternalIP]
           ,[Comments]
           ,[LastSeen]
           ,[CreatedDate])
     VALUES
           (@ItemID
           ,@ExternalIP
           ,@Comments
           ,@LastSeen
           ,GETDATE())
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUnallocatedIPAddressComment')
DROP PROCEDURE [dbo].[UpdateUnallocatedIPAddressComment]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateUnallocatedIPAddressComment]
(
	@ID int,
	@Comments ntext,
	@LastSeen datetime
)
AS
BEGIN
	UPDATE [dbo].[UnallocatedIPAddressComment]
    SET [Comments] = @Comments,
		[LastSeen] = @LastSeen
    WHERE ID = @ID
END
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUnallocatedIPAddressCommentLastSeen')
DROP PROCEDURE [dbo].[UpdateUnallocatedIPAddressCommentLastSeen]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[UpdateUnallocatedIPAddressCommentLastSeen]
(
	@ID int,
	@LastSeen datetime
)
AS
BEGIN
	UPDATE [dbo].[UnallocatedIPAddressComment]
    SET [LastSeen] = @LastSeen
    WHERE ID = @ID
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUnallocatedIPAddressComment')
DROP PROCEDURE [dbo].[GetUnallocatedIPAddressComment]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetUnallocatedIPAddressComment]
(
	@ItemID int
)
AS
BEGIN
	SELECT [ID]
      ,[ItemID]
      ,[ExternalIP]
      ,[Comments]
      ,[LastSeen]
      ,[CreatedDate]
	FROM [dbo].[UnallocatedIPAddressComment]
    WHERE [ItemID] = @ItemID
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUnallocatedIPAddressCommentById')
DROP PROCEDURE [dbo].[GetUnallocatedIPAddressCommentById]
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER OFF
GO
CREATE PROCEDURE [dbo].[GetUnallocatedIPAddressCommentById]
(
	@ItemID int,
	@ID int,
	@ExternalIP varchar(50)
)
AS
BEGIN
	SELECT TOP 1 [ID]
      ,[ItemID]
      ,[ExternalIP]
      ,[Comments]
      ,[LastSeen]
      ,[CreatedDate]
	FROM [dbo].[UnallocatedIPAddressComment]
    WHERE 
		[ItemID] = @ItemID AND
		(@ID = 0 OR [ID] = @ID) AND
		((@ExternalIP IS NULL OR @ExternalIP = '') OR [ExternalIP] = @ExternalIP)
END
GO



--default paramters
DECLARE 
	--send report
	@TaskId nvarchar(100) = 'SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES',
	@TaskType nvarchar(500) = 'TalleRex.EnterpriseServer.MaintenanceIPAddressesTask, TalleRex.EnterpriseServer.Code',
	@TaskViewConfiguration nvarchar(100) = '~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyView.ascx',

	--general for schedules
	@RoleId int = 1, --RoleId=1 only for administrators
	@ConfigurationID nvarchar(100) = 'ASP_NET',
	@Environment nvarchar(100) = 'ASP.NET'


--insert new task types
IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @TaskId)
BEGIN
	INSERT INTO [dbo].[ScheduleTasks] 
	VALUES(@TaskId, @TaskType, @RoleId)
END

--insert new views configuration
IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskViewConfiguration] WHERE TaskID = @TaskId)
BEGIN
	INSERT INTO [dbo].[ScheduleTaskViewConfiguration] 
	VALUES(@TaskId, @ConfigurationID, @Environment, @TaskViewConfiguration)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddressByExternalIP')
DROP PROCEDURE [dbo].[GetLocationIPAddressByExternalIP]
GO
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[GetLocationIPAddressByExternalIP]
(
	@PackageID int,
	@OrgID int,
	@ExternalIP [varchar](50)
)
AS
BEGIN

	SELECT
		PA.PackageAddressID,
		PA.AddressID,
		IP.ExternalIP,
		IP.InternalIP,
		IP.SubnetMask,
		IP.DefaultGateway,
		IP.Comments,
		PA.OrgID AS [ItemId],
		PA.PackageID,
		PA.IsPrimary,
		PA.LocationID
	FROM dbo.PackageIPAddresses AS PA
	INNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID
	WHERE PA.PackageID = @PackageID AND
		PA.OrgID = @OrgID AND 
		IP.ExternalIP = @ExternalIP

END
GO
");
		}

        /// <summary>
        /// Left empty, so rolling back this version removes neither the table, the procedures nor
        /// the task rows.
        /// </summary>
        public override void Down()
        {
        }
    }
}
