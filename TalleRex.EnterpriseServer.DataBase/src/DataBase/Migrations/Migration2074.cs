/*
 * Adds a VirtualNetworks table of IP ranges and links NVConfig rows to it through a nullable
 * VirtualNetworkId foreign key. It also recreates AddNVConfig to store that link and GetVNetList
 * to return each network's range. The table and column are added only when absent, and both
 * procedures are dropped before being created again, so Up can run against a database that already
 * has them.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(2074, "#680 Hyper-V - IP addresses")]
    public class Migration2074 : Migration
    {
        public override void Up()
        {
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VirtualNetworks')
BEGIN
	CREATE TABLE [dbo].VirtualNetworks(
		[Id] int PRIMARY KEY NOT NULL IDENTITY(1,1),
		[Ip] nvarchar(256) NOT NULL,
		[Comment] nvarchar(256) NULL
	)
END
GO
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND 
	OBJS.name='NVConfig' AND COLS.name='VirtualNetworkId')
BEGIN
	ALTER TABLE NVConfig ADD [VirtualNetworkId] int NULL;
    ALTER TABLE NVConfig ADD FOREIGN KEY (VirtualNetworkId) REFERENCES VirtualNetworks(Id);
END
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddNVConfig')
DROP PROCEDURE AddNVConfig
GO
CREATE PROCEDURE [dbo].[AddNVConfig]
(@nv_clusterName nvarchar(50),
           @fk_service_ID int,
           @clusterHost nvarchar(50),
           @Nic_Name nvarchar(50),
           @Nic_Mac nvarchar(50),
           @Nic_Desc nvarchar(max),
           @Nic_Index int,
           @VMnet_ID nchar(10),
		   @UserID int,
           @nv_par1 nvarchar(50),
           @nv_par2 nvarchar(50),
           @virtualNetworkId int)
AS
BEGIN
	INSERT INTO [dbo].[NVConfig]
	([nv_clusterName]
           ,[fk_service_ID]
           ,[clusterHost]
           ,[Nic_Name]
           ,[Nic_Mac]
           ,[Nic_Desc]
           ,[Nic_Index]
           ,[DateOfCU]
           ,[VMnet_ID]
		   ,[UserID]
           ,[nv_par1]
           ,[nv_par2]
           ,[VirtualNetworkId])
	VALUES
	(@nv_clusterName
           ,@fk_service_ID
           ,@clusterHost
           ,@Nic_Name
           ,@Nic_Mac
           ,@Nic_Desc
           ,@Nic_Index
           ,GETDATE()
           ,@VMnet_ID
		   ,@UserID
           ,@nv_par1
           ,@nv_par2
           ,@virtualNetworkId)
END
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetVNetList')
DROP PROCEDURE GetVNetList
GO
CREATE PROCEDURE [dbo].[GetVNetList]
(
	@serviceID int,
	@UserID int
)
AS
IF @UserID = 0
	BEGIN
		SELECT VMnet_ID, MAX(DateOfCU) as dtCreated, MAX(nv_clusterName) as clusterName, MAX(fk_service_ID) as serviceID, MAX(ISNULL(VirtualNetworks.Ip, '10.0.0.0/24')) as Ip
		FROM NVConfig
        LEFT JOIN VirtualNetworks ON VirtualNetworks.Id=NVConfig.VirtualNetworkId
		WHERE fk_service_ID = @serviceID
		group by VMnet_ID
	END
ELSE
	BEGIN
		SELECT VMnet_ID, MAX(DateOfCU) as dtCreated, MAX(nv_clusterName) as clusterName, MAX(fk_service_ID) as serviceID, MAX(ISNULL(VirtualNetworks.Ip, '10.0.0.0/24')) as Ip
		FROM NVConfig
        LEFT JOIN VirtualNetworks ON VirtualNetworks.Id=NVConfig.VirtualNetworkId
		WHERE fk_service_ID = @serviceID and UserID=@UserID
		group by VMnet_ID
	END
GO
");
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the table, column and procedures in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
