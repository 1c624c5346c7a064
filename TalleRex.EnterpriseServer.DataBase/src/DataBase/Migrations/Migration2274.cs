/*
 * Creates a table of free-text comments keyed by an identity ID and stored per ItemID and
 * ExternalIP. It then defines procedures that add a comment, change its text and last-seen time,
 * change only the last-seen time, list one item's comments and fetch a single comment. It also
 * registers a schedule task type with an empty view control, and defines a lookup of a package's
 * assigned IP rows by organization and external IP. The table and the task rows are created only
 * when missing, and each procedure is dropped and recreated, so the script can run again without
 * errors.
 */
using FluentMigrator;
using System;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Version 2274 orders this step after 2273; FluentMigrator runs Up once per database and
    /// records the version.
    /// </summary>
    [Migration(2274, "#2051. Location IP Addresses - Abillity to add comments for unallocated(devices) ips")]
    public class Migration2274 : Migration
    {
        public override void Up()
        {
            // The schedule task rows are inserted with VALUES and no column list, so they depend
            // on the column order of ScheduleTasks and ScheduleTaskViewConfiguration. Each insert
            // is skipped when its TaskID already exists. The DECLAREd values live only until the
            // next GO. GetLocationIPAddressByExternalIP joins PackageIPAddresses to IPAddresses
            // and returns every row that matches the package, the organization and the exact
            // ExternalIP, with OrgID renamed to ItemId, so it can yield several rows or none.
            Execute.Sql("--add new table\r\n" +
						"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'dbo' AND TABLE_NAME = 'UnallocatedIPAddressComment')\r\n" +
						"BEGIN\r\n" +
						"\tSET ANSI_NULLS ON\r\n" +
						"\tSET QUOTED_IDENTIFIER ON\r\n\r\n" +
						"\tCREATE TABLE [dbo].[UnallocatedIPAddressComment](\r\n" +
						"\t\t[ID] [int] IDENTITY(1,1) NOT NULL,\r\n" +
						"\t\t[ItemID] [int] NOT NULL,\r\n" +
						"\t\t[ExternalIP] [varchar](50) NOT NULL,\r\n" +
						"\t\t[Comments] [ntext] NOT NULL,\r\n" +
						"\t\t[LastSeen] [datetime] NULL,\r\n" +
						"\t\t[CreatedDate] [datetime] NOT NULL\r\n" +
						"\t CONSTRAINT [PK_UnallocatedIPAddresses] PRIMARY KEY CLUSTERED \r\n" +
						"\t(\r\n" +
						"\t\t[ID] ASC\r\n" +
						"\t)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]\r\n" +
						"\t) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]\r\n\r\n" +
						"\tALTER TABLE [dbo].[UnallocatedIPAddressComment] ADD  CONSTRAINT [DF_UnallocatedIPAddressComment_CreatedDate]  DEFAULT (getdate()) FOR [CreatedDate]\r\n" +
						"END\r\n\r\n\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddUnallocatedIPAddressComment')\r\n" +
						"DROP PROCEDURE [dbo].[AddUnallocatedIPAddressComment]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER OFF\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[AddUnallocatedIPAddressComment]\r\n" +
						"(\r\n" +
						"\t@ItemID int,\r\n" +
						"\t@ExternalIP varchar(50),\r\n" +
						"\t@Comments ntext,\r\n" +
						"\t@LastSeen datetime\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n" +
						"\tINSERT INTO [dbo].[UnallocatedIPAddressComment]\r\n" +
						"           ([ItemID]\r\n" +
						"           ,[ExternalIP]\r\n" +
						"           ,[Comments]\r\n" +
						"           ,[LastSeen]\r\n" +
						"           ,[CreatedDate])\r\n" +
						"     VALUES\r\n" +
						"           (@ItemID\r\n" +
						"           ,@ExternalIP\r\n" +
						"           ,@Comments\r\n" +
						"           ,@LastSeen\r\n" +
						"           ,GETDATE())\r\n" +
						"END\r\n" +
						"GO\r\n\r\n\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUnallocatedIPAddressComment')\r\n" +
						"DROP PROCEDURE [dbo].[UpdateUnallocatedIPAddressComment]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER OFF\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[UpdateUnallocatedIPAddressComment]\r\n" +
						"(\r\n" +
						"\t@ID int,\r\n" +
						"\t@Comments ntext,\r\n" +
						"\t@LastSeen datetime\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n" +
						"\tUPDATE [dbo].[UnallocatedIPAddressComment]\r\n" +
						"    SET [Comments] = @Comments,\r\n" +
						"\t\t[LastSeen] = @LastSeen\r\n" +
						"    WHERE ID = @ID\r\n" +
						"END\r\n" +
						"GO\r\n\r\n\r\n\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateUnallocatedIPAddressCommentLastSeen')\r\n" +
						"DROP PROCEDURE [dbo].[UpdateUnallocatedIPAddressCommentLastSeen]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER OFF\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[UpdateUnallocatedIPAddressCommentLastSeen]\r\n" +
						"(\r\n" +
						"\t@ID int,\r\n" +
						"\t@LastSeen datetime\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n" +
						"\tUPDATE [dbo].[UnallocatedIPAddressComment]\r\n" +
						"    SET [LastSeen] = @LastSeen\r\n" +
						"    WHERE ID = @ID\r\n" +
						"END\r\n" +
						"GO\r\n\r\n\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUnallocatedIPAddressComment')\r\n" +
						"DROP PROCEDURE [dbo].[GetUnallocatedIPAddressComment]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER OFF\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[GetUnallocatedIPAddressComment]\r\n" +
						"(\r\n" +
						"\t@ItemID int\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n" +
						"\tSELECT [ID]\r\n" +
						"      ,[ItemID]\r\n" +
						"      ,[ExternalIP]\r\n" +
						"      ,[Comments]\r\n" +
						"      ,[LastSeen]\r\n" +
						"      ,[CreatedDate]\r\n" +
						"\tFROM [dbo].[UnallocatedIPAddressComment]\r\n" +
						"    WHERE [ItemID] = @ItemID\r\n" +
						"END\r\n" +
						"GO\r\n\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetUnallocatedIPAddressCommentById')\r\n" +
						"DROP PROCEDURE [dbo].[GetUnallocatedIPAddressCommentById]\r\n" +
						"GO\r\n\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER OFF\r\n" +
						"GO\r\n" +
						"CREATE PROCEDURE [dbo].[GetUnallocatedIPAddressCommentById]\r\n" +
						"(\r\n" +
						"\t@ItemID int,\r\n" +
						"\t@ID int,\r\n" +
						"\t@ExternalIP varchar(50)\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n" +
						"\tSELECT TOP 1 [ID]\r\n" +
						"      ,[ItemID]\r\n" +
						"      ,[ExternalIP]\r\n" +
						"      ,[Comments]\r\n" +
						"      ,[LastSeen]\r\n" +
						"      ,[CreatedDate]\r\n" +
						"\tFROM [dbo].[UnallocatedIPAddressComment]\r\n" +
						"    WHERE \r\n" +
						"\t\t[ItemID] = @ItemID AND\r\n" +
						"\t\t(@ID = 0 OR [ID] = @ID) AND\r\n" +
						"\t\t((@ExternalIP IS NULL OR @ExternalIP = '') OR [ExternalIP] = @ExternalIP)\r\n" +
						"END\r\n" +
						"GO\r\n\r\n\r\n\r\n" +
						"--default paramters\r\n" +
						"DECLARE \r\n" +
						"\t--send report\r\n" +
						"\t@TaskId nvarchar(100) = 'SCHEDULE_TASK_MAINTENANCE_IP_ADDRESSES',\r\n" +
						"\t@TaskType nvarchar(500) = 'TalleRex.EnterpriseServer.MaintenanceIPAddressesTask, TalleRex.EnterpriseServer.Code',\r\n" +
						"\t@TaskViewConfiguration nvarchar(100) = '~/DesktopModules/TalleRex/ScheduleTaskControls/EmptyView.ascx',\r\n\r\n" +
						"\t--general for schedules\r\n" +
						"\t@RoleId int = 1, --RoleId=1 only for administrators\r\n" +
						"\t@ConfigurationID nvarchar(100) = 'ASP_NET',\r\n" +
						"\t@Environment nvarchar(100) = 'ASP.NET'\r\n\r\n\r\n" +
						"--insert new task types\r\n" +
						"IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTasks] WHERE TaskID = @TaskId)\r\n" +
						"BEGIN\r\n" +
						"\tINSERT INTO [dbo].[ScheduleTasks] \r\n" +
						"\tVALUES(@TaskId, @TaskType, @RoleId)\r\n" +
						"END\r\n\r\n" +
						"--insert new views configuration\r\n" +
						"IF NOT EXISTS (SELECT TOP 1 TaskID FROM [dbo].[ScheduleTaskViewConfiguration] WHERE TaskID = @TaskId)\r\n" +
						"BEGIN\r\n" +
						"\tINSERT INTO [dbo].[ScheduleTaskViewConfiguration] \r\n" +
						"\tVALUES(@TaskId, @ConfigurationID, @Environment, @TaskViewConfiguration)\r\n" +
						"END\r\n" +
						"GO\r\n\r\n" +
						"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetLocationIPAddressByExternalIP')\r\n" +
						"DROP PROCEDURE [dbo].[GetLocationIPAddressByExternalIP]\r\n" +
						"GO\r\n" +
						"SET ANSI_NULLS ON\r\n" +
						"GO\r\n" +
						"SET QUOTED_IDENTIFIER ON\r\n" +
						"GO\r\n\r\n" +
						"CREATE PROCEDURE [dbo].[GetLocationIPAddressByExternalIP]\r\n" +
						"(\r\n" +
						"\t@PackageID int,\r\n" +
						"\t@OrgID int,\r\n" +
						"\t@ExternalIP [varchar](50)\r\n" +
						")\r\n" +
						"AS\r\n" +
						"BEGIN\r\n\r\n" +
						"\tSELECT\r\n" +
						"\t\tPA.PackageAddressID,\r\n" +
						"\t\tPA.AddressID,\r\n" +
						"\t\tIP.ExternalIP,\r\n" +
						"\t\tIP.InternalIP,\r\n" +
						"\t\tIP.SubnetMask,\r\n" +
						"\t\tIP.DefaultGateway,\r\n" +
						"\t\tIP.Comments,\r\n" +
						"\t\tPA.OrgID AS [ItemId],\r\n" +
						"\t\tPA.PackageID,\r\n" +
						"\t\tPA.IsPrimary,\r\n" +
						"\t\tPA.LocationID\r\n" +
						"\tFROM dbo.PackageIPAddresses AS PA\r\n" +
						"\tINNER JOIN dbo.IPAddresses AS IP ON PA.AddressID = IP.AddressID\r\n" +
						"\tWHERE PA.PackageID = @PackageID AND\r\n" +
						"\t\tPA.OrgID = @OrgID AND \r\n" +
						"\t\tIP.ExternalIP = @ExternalIP\r\n\r\n" +
						"END\r\n" +
						"GO\r\n");
        }
        /// <summary>
        /// Down throws before running any SQL, so rolling back past 2274 fails and leaves the
        /// table, the procedures and the task rows in place.
        /// </summary>
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
