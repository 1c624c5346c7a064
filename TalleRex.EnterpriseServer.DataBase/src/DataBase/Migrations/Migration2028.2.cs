/*
 * Sets up storage for network virtualization: two tables holding per-cluster NIC configuration
 * rows and per-VM network assignments, plus stored procedures to add, look up and delete those
 * rows. It also creates a table of virtual IP addresses per service item, with add and remove
 * procedures. The paged virtual machine listing is altered so each row carries its primary virtual
 * IP. Tables are created only when absent, and each procedure is dropped before being recreated,
 * so the whole script can be applied again. Everything is one SQL string executed by Up.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// CREATE PROCEDURE must be the first statement of its batch, which is why a GO separates each
    /// drop from its create. GetVirtualMachinesPaged2016 is changed with ALTER rather than created,
    /// so that procedure must already exist or its batch fails. The VirtualIPAddresses foreign key
    /// uses ON DELETE CASCADE, so deleting a service item also deletes its virtual IPs. The
    /// following CHECK CONSTRAINT enables the key whether or not it was just added.
    /// </summary>
    [Migration(2028, "HyperV - Network Virtualization")]
    public class Migration2028 : Migration
    {
        /// <summary>
        /// AddNVConfig and AddVMAcc stamp DateOfCU and dateOf with GETDATE(), so callers never pass
        /// a time. GetVMAcc returns one result set per filter given, in the order User_ID not 0,
        /// VNet_ID not NULL, VMID not NULL, and returns the whole table only when none is given.
        /// For example, User_ID 5 with a non-null VMID yields two result sets. GetVNetList groups
        /// NVConfig by VMnet_ID and takes the MAX of the other columns; a UserID of 0 lists every
        /// user's networks for the service. The three NVConfig lookups return every column except
        /// UserID.
        /// </summary>
        public override void Up()
        {
            // In GetVirtualMachinesPaged2016, column names are concatenated into dynamic SQL only
            // after PATINDEX rejects any character other than letters, digits, underscore and dot.
            // The sort column may also contain commas and spaces, as in 'SI.ItemName DESC'. The
            // filter value is passed as an sp_executesql parameter. The first result set is the
            // total count and the second is one page: StartRow 20 with MaximumRows 10 keeps rows
            // 21 to 30. The VirtualIPAddresses joins sit inside the string, so the procedure
            // compiles before that table is created further down. AddItemVirtualIPAddress sets
            // IsPrimary to 1, which the listing's join requires.
            Execute.Sql(@"
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'NVConfig')
BEGIN
CREATE TABLE [dbo].[NVConfig](
	[nv_ID] [int] IDENTITY(1,1) NOT NULL,
	[nv_clusterName] [nvarchar](50) NULL,
	[fk_service_ID] [int] NULL,
	[clusterHost] [nvarchar](50) NULL,
	[Nic_Name] [nvarchar](50) NULL,
	[Nic_Mac] [nvarchar](50) NULL,
	[Nic_Desc] [nvarchar](max) NULL,
	[Nic_Index] [int] NULL,
	[DateOfCU] [datetime] NULL,
	[VMnet_ID] [nchar](10) NULL,
	[UserID] [int] NULL,
	[nv_par1] [nvarchar](50) NULL,
	[nv_par2] [nvarchar](50) NULL,
 CONSTRAINT [PK_NVConfig] PRIMARY KEY CLUSTERED 
(
	[nv_ID] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
End
GO
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'NV_vmacc')
BEGIN
CREATE TABLE [dbo].[NV_vmacc](
	[pkNV_vmacc] [int] IDENTITY(1,1) NOT NULL,
	[vm_name] [nvarchar](50) NULL,
	[vm_ID] [nvarchar](50) NULL,
	[VNet_ID] [nvarchar](50) NULL,
	[User_ID] [int] NULL,
	[Note] [nvarchar](50) NULL,
	[prv_IPAddr] [nvarchar](50) NULL,
	[clusterHost] [nvarchar](50) NULL,
	[prv_Switch] [nvarchar](max) NULL,
	[dateOf] [datetime] NULL,
 CONSTRAINT [PK_NV_vmacc] PRIMARY KEY CLUSTERED 
(
	[pkNV_vmacc] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]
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
           @nv_par2 nvarchar(50))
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
           ,[nv_par2])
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
           ,@nv_par2)
END
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddVMAcc')
DROP PROCEDURE AddVMAcc
GO
CREATE PROCEDURE [dbo].[AddVMAcc]
(@vm_name nvarchar(50),
           @vm_ID nvarchar(50),
           @VNet_ID nvarchar(50),
           @User_ID int,
           @Note nvarchar(50),
           @prv_IPAddr nvarchar(50),
           @clusterHost nvarchar(50),
           @prv_Switch nvarchar(max))
AS
BEGIN
	INSERT INTO [dbo].[NV_vmacc]
	([vm_name]
      ,[vm_ID]
      ,[VNet_ID]
      ,[User_ID]
      ,[Note]
      ,[prv_IPAddr]
      ,[clusterHost]
      ,[prv_Switch]
	  ,[dateOf])
	VALUES
	(@vm_name
      ,@vm_ID
      ,@VNet_ID
      ,@User_ID
      ,@Note
      ,@prv_IPAddr
      ,@clusterHost
      ,@prv_Switch
	  ,GETDATE())
END
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNVConfByClustername')
DROP PROCEDURE GetNVConfByClustername
GO
CREATE PROCEDURE [dbo].[GetNVConfByClustername]
(
@clusterName nvarchar(50)
)
AS
SELECT	[nv_ID]
      ,[nv_clusterName]
      ,[fk_service_ID]
      ,[clusterHost]
      ,[Nic_Name]
      ,[Nic_Mac]
      ,[Nic_Desc]
      ,[Nic_Index]
      ,[DateOfCU]
      ,[VMnet_ID]
      ,[nv_par1]
      ,[nv_par2]
FROM NVConfig
WHERE nv_clusterName = @clusterName
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNVConfByServername')
DROP PROCEDURE GetNVConfByServername
GO
CREATE PROCEDURE [dbo].[GetNVConfByServername]
(
@srvName nvarchar(50)
)
AS
SELECT	[nv_ID]
      ,[nv_clusterName]
      ,[fk_service_ID]
      ,[clusterHost]
      ,[Nic_Name]
      ,[Nic_Mac]
      ,[Nic_Desc]
      ,[Nic_Index]
      ,[DateOfCU]
      ,[VMnet_ID]
      ,[nv_par1]
      ,[nv_par2]
FROM NVConfig
WHERE clusterHost = @srvName
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetNVConfigBySID')
DROP PROCEDURE GetNVConfigBySID
GO
CREATE PROCEDURE [dbo].[GetNVConfigBySID]
(
@serviceID int
)
AS
SELECT	[nv_ID]
      ,[nv_clusterName]
      ,[fk_service_ID]
      ,[clusterHost]
      ,[Nic_Name]
      ,[Nic_Mac]
      ,[Nic_Desc]
      ,[Nic_Index]
      ,[DateOfCU]
      ,[VMnet_ID]
      ,[nv_par1]
      ,[nv_par2]
FROM NVConfig
WHERE fk_service_ID = @serviceID and VMnet_ID='5001'
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetVMAccByUserID')
DROP PROCEDURE GetVMAccByUserID
GO
CREATE PROCEDURE [dbo].[GetVMAccByUserID]
(
           @User_ID int
		   )
AS
BEGIN
	SELECT [vm_name]
      ,[vm_ID]
      ,[VNet_ID]
      ,[User_ID]
      ,[Note]
      ,[prv_IPAddr]
      ,[clusterHost]
      ,[prv_Switch]
	  ,[dateOf]
	FROM dbo.NV_vmacc
	WHERE dbo.NV_vmacc.User_ID = @User_ID
END
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetVMAcc')
DROP PROCEDURE GetVMAcc
GO
CREATE PROCEDURE [dbo].[GetVMAcc]
(
           @User_ID int,
		   @VNet_ID nvarchar(50),
		   @VMID nvarchar(50)
		   )
AS
BEGIN
	IF @User_ID <> 0
	BEGIN 
		SELECT [vm_name]
		  ,[vm_ID]
		  ,[VNet_ID]
		  ,[User_ID]
		  ,[Note]
		  ,[prv_IPAddr]
		  ,[clusterHost]
		  ,[prv_Switch]
		  ,[dateOf]
		FROM dbo.NV_vmacc
		WHERE dbo.NV_vmacc.User_ID = @User_ID
	END
	IF @VNet_ID IS NOT NULL
	BEGIN 
		SELECT [vm_name]
		  ,[vm_ID]
		  ,[VNet_ID]
		  ,[User_ID]
		  ,[Note]
		  ,[prv_IPAddr]
		  ,[clusterHost]
		  ,[prv_Switch]
		  ,[dateOf]
		FROM dbo.NV_vmacc
		WHERE dbo.NV_vmacc.VNet_ID = @VNet_ID
	END
	IF @VMID IS NOT NULL
	BEGIN 
		SELECT [vm_name]
		  ,[vm_ID]
		  ,[VNet_ID]
		  ,[User_ID]
		  ,[Note]
		  ,[prv_IPAddr]
		  ,[clusterHost]
		  ,[prv_Switch]
		  ,[dateOf]
		FROM dbo.NV_vmacc
		WHERE dbo.NV_vmacc.vm_ID = @VMID
	END
	IF @User_ID = 0 and @VMID is null and @VNet_ID is null
	BEGIN 
		SELECT [vm_name]
		  ,[vm_ID]
		  ,[VNet_ID]
		  ,[User_ID]
		  ,[Note]
		  ,[prv_IPAddr]
		  ,[clusterHost]
		  ,[prv_Switch]
		  ,[dateOf]
		FROM dbo.NV_vmacc
	END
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
		SELECT VMnet_ID, MAX(DateOfCU) as dtCreated, MAX(nv_clusterName) as clusterName, MAX(fk_service_ID) as serviceID
		FROM NVConfig
		WHERE fk_service_ID = @serviceID
		group by VMnet_ID
	END
ELSE
	BEGIN
		SELECT VMnet_ID, MAX(DateOfCU) as dtCreated, MAX(nv_clusterName) as clusterName, MAX(fk_service_ID) as serviceID
		FROM NVConfig
		WHERE fk_service_ID = @serviceID and UserID=@UserID
		group by VMnet_ID
	END
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'RemoveVNet')
DROP PROCEDURE RemoveVNet
GO
CREATE PROCEDURE [dbo].[RemoveVNet]
(
 @VNetID int
)
AS
DELETE FROM NVConfig
WHERE VMnet_ID = @VNetID
RETURN
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'RemoveVmAccByVMID')
DROP PROCEDURE RemoveVmAccByVMID
GO
CREATE PROCEDURE [dbo].[RemoveVmAccByVMID]
(
@VMID nvarchar(50)
)
AS
DELETE FROM NV_vmacc
WHERE vm_ID = @VMID
RETURN
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'RemoveVmAccByNetID')
DROP PROCEDURE RemoveVmAccByNetID
GO
CREATE PROCEDURE [dbo].[RemoveVmAccByNetID]
(
@NetID int
)
AS
DELETE FROM NV_vmacc
WHERE VNet_ID = @NetID
RETURN
GO
ALTER PROCEDURE [dbo].[GetVirtualMachinesPaged2016]
(
	@ActorID int,
	@PackageID int,
	@FilterColumn nvarchar(50) = '',
	@FilterValue nvarchar(50) = '',
	@SortColumn nvarchar(50),
	@StartRow int,
	@MaximumRows int,
	@Recursive bit
)
AS
-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
RAISERROR('You are not allowed to access this package', 16, 1)
-- check column names
IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL AND PATINDEX('%[^a-zA-Z0-9_.]%', @FilterColumn) > 0
BEGIN
	RAISERROR('Invalid filter column', 16, 1)
	RETURN
END
IF @SortColumn <> '' AND @SortColumn IS NOT NULL AND PATINDEX('%[^a-zA-Z0-9_., ]%', @SortColumn) > 0
BEGIN
	RAISERROR('Invalid sort column', 16, 1)
	RETURN
END
-- start
DECLARE @condition nvarchar(700)
SET @condition = '
SI.ItemTypeID = 43 -- VPS2016
AND ((@Recursive = 0 AND P.PackageID = @PackageID)
OR (@Recursive = 1 AND dbo.CheckPackageParent(@PackageID, P.PackageID) = 1))
'
IF @FilterValue <> '' AND @FilterValue IS NOT NULL
BEGIN
	IF @FilterColumn <> '' AND @FilterColumn IS NOT NULL
		SET @condition = @condition + ' AND ' + @FilterColumn + ' LIKE @FilterValue'
	ELSE
		SET @condition = @condition + '
			AND (ItemName LIKE @FilterValue
			OR Username LIKE @FilterValue
			OR ExternalIP LIKE @FilterValue
			OR IPAddress LIKE @FilterValue
			OR VirtualIP LIKE @FilterValue)'
END
IF @SortColumn IS NULL OR @SortColumn = ''
SET @SortColumn = 'SI.ItemName ASC'
DECLARE @sql nvarchar(3500)
set @sql = '
SELECT COUNT(SI.ItemID) FROM Packages AS P
INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN (
	SELECT PIP.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIP
	INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
	WHERE PIP.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
) AS EIP ON SI.ItemID = EIP.ItemID
LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
LEFT OUTER JOIN VirtualIPAddresses AS VIP ON VIP.ItemID = SI.ItemID AND VIP.IsPrimary = 1
WHERE ' + @condition + '
DECLARE @Items AS TABLE
(
	ItemID int
);
WITH TempItems AS (
	SELECT ROW_NUMBER() OVER (ORDER BY ' + @SortColumn + ') as Row,
		SI.ItemID
	FROM Packages AS P
	INNER JOIN ServiceItems AS SI ON P.PackageID = SI.PackageID
	INNER JOIN Users AS U ON P.UserID = U.UserID
	LEFT OUTER JOIN (
		SELECT PIP.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIP
		INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
		WHERE PIP.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
	) AS EIP ON SI.ItemID = EIP.ItemID
	LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
	LEFT OUTER JOIN VirtualIPAddresses AS VIP ON VIP.ItemID = SI.ItemID AND VIP.IsPrimary = 1
	WHERE ' + @condition + '
)
INSERT INTO @Items
SELECT ItemID FROM TempItems
WHERE TempItems.Row BETWEEN @StartRow + 1 and @StartRow + @MaximumRows
SELECT
	SI.ItemID,
	SI.ItemName,
	SI.PackageID,
	P.PackageName,
	P.UserID,
	U.Username,
	EIP.ExternalIP,
	PIP.IPAddress,
	VIP.VirtualIP
FROM @Items AS TSI
INNER JOIN ServiceItems AS SI ON TSI.ItemID = SI.ItemID
INNER JOIN Packages AS P ON SI.PackageID = P.PackageID
INNER JOIN Users AS U ON P.UserID = U.UserID
LEFT OUTER JOIN (
	SELECT PIP.ItemID, IP.ExternalIP FROM PackageIPAddresses AS PIP
	INNER JOIN IPAddresses AS IP ON PIP.AddressID = IP.AddressID
	WHERE PIP.IsPrimary = 1 AND IP.PoolID = 3 -- external IP addresses
) AS EIP ON SI.ItemID = EIP.ItemID
LEFT OUTER JOIN PrivateIPAddresses AS PIP ON PIP.ItemID = SI.ItemID AND PIP.IsPrimary = 1
LEFT OUTER JOIN VirtualIPAddresses AS VIP ON VIP.ItemID = SI.ItemID AND VIP.IsPrimary = 1
'
--print @sql
exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @FilterValue nvarchar(50)',
@PackageID, @StartRow, @MaximumRows, @Recursive, @FilterValue
RETURN 
GO
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'VirtualIPAddresses')
BEGIN
CREATE TABLE [dbo].[VirtualIPAddresses](
	[VirtualAddressID] [int] IDENTITY(1,1) NOT NULL,
	[ItemID] [int] NOT NULL,
	[VirtualIP] [varchar](15) NOT NULL,
	[IsPrimary] [bit] NOT NULL,
 CONSTRAINT [PK_VirtualIPAddresses] PRIMARY KEY CLUSTERED 
(
	[VirtualAddressID] ASC
)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
) ON [PRIMARY]
END
GO
IF NOT EXISTS (SELECT * FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS WHERE CONSTRAINT_NAME ='FK_VirtualIPAddresses_ServiceItems')
ALTER TABLE [dbo].[VirtualIPAddresses]  WITH CHECK ADD  CONSTRAINT [FK_VirtualIPAddresses_ServiceItems] FOREIGN KEY([ItemID])
REFERENCES [dbo].[ServiceItems] ([ItemID])
ON DELETE CASCADE
GO
ALTER TABLE [dbo].[VirtualIPAddresses] CHECK CONSTRAINT [FK_VirtualIPAddresses_ServiceItems]
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'RemoveItemVirtualIPAddress')
DROP PROCEDURE RemoveItemVirtualIPAddress
GO
CREATE PROCEDURE [dbo].[RemoveItemVirtualIPAddress]
(
	@ItemID int
)
AS
DELETE FROM VirtualIPAddresses
WHERE ItemID = @ItemID
RETURN
GO
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'AddItemVirtualIPAddress')
DROP PROCEDURE AddItemVirtualIPAddress
GO
CREATE PROCEDURE [dbo].[AddItemVirtualIPAddress]
(
 @ItemID int,
 @IPAddress varchar(15)
)
AS
BEGIN
INSERT INTO VirtualIPAddresses
(
	ItemID,
	VirtualIP,
	IsPrimary
)
VALUES
(
	@ItemID,
	@IPAddress,
	1
)
END
RETURN
GO
");
        }

        public override void Down()
        {
        }
    }
}
