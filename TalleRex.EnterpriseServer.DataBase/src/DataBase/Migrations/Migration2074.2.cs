/*
 * Adds a VirtualNetworks table of IP ranges with comments and links NVConfig rows to it through a
 * nullable foreign key. AddNVConfig is recreated to accept that link, and GetVNetList is recreated
 * to report each network's IP range. Both procedures depend on the column added earlier in the
 * same script.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
	/// <summary>
	/// Migration version 2074 decides where FluentMigrator runs this in sequence and records it as
	/// applied.
	/// </summary>
	[Migration(2074, "#680 Hyper-V - IP addresses")]
	public class Migration2074 : Migration
	{

		/// <summary>
		/// Each step checks sys.tables, sys.columns or sys.objects first, so a rerun skips the
		/// table and the column and simply recreates both procedures.
		/// </summary>
		public override void Up()
		{
			Execute.Sql("\n" +
				"IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VirtualNetworks')\n" +
				"BEGIN\n" +
				"	CREATE TABLE [dbo].VirtualNetworks(\n" +
				"		[Id] int PRIMARY KEY NOT NULL IDENTITY(1,1),\n" +
				"		[Ip] nvarchar(256) NOT NULL,\n" +
				"		[Comment] nvarchar(256) NULL\n" +
				"	)\n" +
				"END\n" +
				"GO\n" +
				"IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND \n" +
				"	OBJS.name='NVConfig' AND COLS.name='VirtualNetworkId')\n" +
				"BEGIN\n" +
				"	ALTER TABLE NVConfig ADD [VirtualNetworkId] int NULL;\n" +
				"    ALTER TABLE NVConfig ADD FOREIGN KEY (VirtualNetworkId) REFERENCES VirtualNetworks(Id);\n" +
				"END\n" +
				"GO\n" +
				"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddNVConfig')\n" +
				"DROP PROCEDURE AddNVConfig\n" +
				"GO\n" +
				"CREATE PROCEDURE [dbo].[AddNVConfig]\n" +
				"(@nv_clusterName nvarchar(50),\n" +
				"           @fk_service_ID int,\n" +
				"           @clusterHost nvarchar(50),\n" +
				"           @Nic_Name nvarchar(50),\n" +
				"           @Nic_Mac nvarchar(50),\n" +
				"           @Nic_Desc nvarchar(max),\n" +
				"           @Nic_Index int,\n" +
				"           @VMnet_ID nchar(10),\n" +
				"		   @UserID int,\n" +
				"           @nv_par1 nvarchar(50),\n" +
				"           @nv_par2 nvarchar(50),\n" +
				"           @virtualNetworkId int)\n" +
				"AS\n" +
				"BEGIN\n" +
				"	INSERT INTO [dbo].[NVConfig]\n" +
				"	([nv_clusterName]\n" +
				"           ,[fk_service_ID]\n" +
				"           ,[clusterHost]\n" +
				"           ,[Nic_Name]\n" +
				"           ,[Nic_Mac]\n" +
				"           ,[Nic_Desc]\n" +
				"           ,[Nic_Index]\n" +
				"           ,[DateOfCU]\n" +
				"           ,[VMnet_ID]\n" +
				"		   ,[UserID]\n" +
				"           ,[nv_par1]\n" +
				"           ,[nv_par2]\n" +
				"           ,[VirtualNetworkId])\n" +
				"	VALUES\n" +
				"	(@nv_clusterName\n" +
				"           ,@fk_service_ID\n" +
				"           ,@clusterHost\n" +
				"           ,@Nic_Name\n" +
				"           ,@Nic_Mac\n" +
				"           ,@Nic_Desc\n" +
				"           ,@Nic_Index\n" +
				"           ,GETDATE()\n" +
				"           ,@VMnet_ID\n" +
				"		   ,@UserID\n" +
				"           ,@nv_par1\n" +
				"           ,@nv_par2\n" +
				"           ,@virtualNetworkId)\n" +
				"END\n" +
				"GO\n" +
				"\n" +
				"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetVNetList')\n" +
				"DROP PROCEDURE GetVNetList\n" +
				"GO\n" +
				"CREATE PROCEDURE [dbo].[GetVNetList]\n" +
				"(\n" +
				"	@serviceID int,\n" +
				"	@UserID int\n" +
				")\n" +
				"AS\n" +
				"IF @UserID = 0\n" +
				"	BEGIN\n" +
				"		SELECT VMnet_ID, MAX(DateOfCU) as dtCreated, MAX(nv_clusterName) as clusterName, MAX(fk_service_ID) as serviceID, MAX(ISNULL(VirtualNetworks.Ip, '10.0.0.0/24')) as Ip\n" +
				"		FROM NVConfig\n" +
				"        LEFT JOIN VirtualNetworks ON VirtualNetworks.Id=NVConfig.VirtualNetworkId\n" +
				"		WHERE fk_service_ID = @serviceID\n" +
				"		group by VMnet_ID\n" +
				"	END\n" +
				"ELSE\n" +
				"	BEGIN\n" +
				"		SELECT VMnet_ID, MAX(DateOfCU) as dtCreated, MAX(nv_clusterName) as clusterName, MAX(fk_service_ID) as serviceID, MAX(ISNULL(VirtualNetworks.Ip, '10.0.0.0/24')) as Ip\n" +
				"		FROM NVConfig\n" +
				"        LEFT JOIN VirtualNetworks ON VirtualNetworks.Id=NVConfig.VirtualNetworkId\n" +
				"		WHERE fk_service_ID = @serviceID and UserID=@UserID\n" +
				"		group by VMnet_ID\n" +
				"	END\n" +
				"GO\n");
		}

		public override void Down()
		{
			// Rolling back over this version throws NotSupportedException.
			throw new NotSupportedException();
		}
	}
}
