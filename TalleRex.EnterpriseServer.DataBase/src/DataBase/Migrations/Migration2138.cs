/*
 * Adds a nullable VlanId column to NVConfig and recreates the AddNVConfig stored procedure so that
 * each insert can store a VLAN value with the existing NIC and virtual network fields. Existence
 * checks guard both steps, so running Up again on a database that already has the column does not
 * fail.
 */
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// The version number fixes where this migration runs relative to the others, and the
    /// description is recorded with that version once it has been applied.
    /// </summary>
    [Migration(2138L, "#679 Hyper-V - VLAN")]
    public class Migration2138 : Migration
    {
        public override void Up()
        {
            // The column check joins sys.columns to user tables (type 'U') by name, so the ALTER
            // runs at most once. The procedure is dropped and recreated, and GO puts CREATE
            // PROCEDURE at the start of its own batch, as SQL Server requires. DateOfCU comes from
            // GETDATE() on the server, not from a parameter.
            Execute.Sql(@"
IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='NVConfig' AND COLS.name='VlanId')
BEGIN
	ALTER TABLE [dbo].NVConfig ADD [VlanId] int NULL;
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
           @virtualNetworkId int,
           @vlanId smallint)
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
           ,[VirtualNetworkId]
           ,[VlanId])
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
           ,@virtualNetworkId
           ,@vlanId)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
