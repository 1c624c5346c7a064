/*
 * Registers a database migration whose Up step seeds the VPS2016 quota rows and replaces the
 * GetVirtualMachinesPaged2016 procedure, all through one raw T-SQL script. FluentMigrator finds
 * the class by its Migration attribute, calls Up when the database's recorded version is below
 * 2101, and stores the version once Up succeeds. The quota inserts and the procedure change sit in
 * separate GO batches, so the procedure is altered whether or not the quota rows were inserted.
 * Down does nothing, so nothing this step adds is removed by a downgrade.
 */
using FluentMigrator;
namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Version 2101 sets where this step falls in FluentMigrator's ascending run order and is the
	/// key written to its version table after Up succeeds. Changing the number would make an
	/// already migrated database run the script again, and reusing another migration's number makes
	/// FluentMigrator reject the set as duplicate. The text after it is only a description.
	/// </summary>
	[Migration(2101, "#1087 HyperV: import VM error")]
	public class Migration2101 : Migration
	{
		/// <summary>
		/// The first batch tests only for the name VPS2016.SecureBootAllowed: when no such row
		/// exists, all 24 quota rows are inserted with fixed QuotaIDs; when it exists, none are, so
		/// a rerun adds nothing. The GO after END closes that batch so ALTER PROCEDURE starts a
		/// batch of its own, as SQL Server requires. In the procedure, the derived EIP table keeps
		/// only primary addresses from pool 3, marked as external IP addresses. The private and
		/// virtual address tables are likewise limited to primary rows. All three are LEFT OUTER
		/// JOINs, so a VM lacking any of these addresses is still listed with NULL in that column.
		/// </summary>
		public override void Up()
		{
			// GetVirtualMachinesPaged2016 returns two result sets: the count of matching items
			// with ItemTypeID 33, then one page of them. Rights are checked first through
			// dbo.CheckActorPackageRights. @Recursive 0 keeps only @PackageID; 1 takes every
			// package for which dbo.CheckPackageParent returns 1. An empty @FilterValue means no
			// filter, and a value given without @FilterColumn is matched against five name and
			// address columns. ROW_NUMBER starts at 1, so @StartRow 20 with @MaximumRows 10 keeps
			// rows 21 to 30. Column and sort names pass a character check before being spliced in,
			// and @FilterValue is passed as an sp_executesql parameter.
			base.Execute.Sql(@"
IF NOT EXISTS(SELECT * FROM Quotas WHERE QuotaName LIKE 'VPS2016.SecureBootAllowed')
BEGIN
	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (751, 30, 1, N'VPS2016.ServersNumber', N'Number of VPS', 2, 0, 33, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (752, 30, 2, N'VPS2016.ManagingAllowed', N'Allow user to create VPS', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (753, 30, 3, N'VPS2016.CpuNumber', N'Number of CPU cores', 3, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (754, 30, 4, N'VPS2016.Ram', N'RAM size, MB', 2, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (755, 30, 5, N'VPS2016.Hdd', N'Hard Drive size, GB', 2, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (756, 30, 6, N'VPS2016.DvdEnabled', N'DVD drive', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (757, 30, 7, N'VPS2016.BootCdAllowed', N'Boot from CD allowed', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (758, 30, 8, N'VPS2016.BootCdEnabled', N'Boot from CD', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (759, 30, 9, N'VPS2016.SnapshotsNumber', N'Number of Snaphots', 3, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (760, 30, 10, N'VPS2016.ExternalNetworkEnabled', N'External Network', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (761, 30, 11, N'VPS2016.ExternalIPAddressesNumber', N'Number of External IP addresses', 2, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (762, 30, 12, N'VPS2016.Bandwidth', N'Monthly bandwidth, GB', 2, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (763, 30, 13, N'VPS2016.PrivateNetworkEnabled', N'Private Network', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (764, 30, 14, N'VPS2016.PrivateIPAddressesNumber', N'Number of Private IP addresses per VPS', 3, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (765, 30, 15, N'VPS2016.StartShutdownAllowed', N'Allow user to Start, Turn off and Shutdown VPS', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (766, 30, 16, N'VPS2016.PauseResumeAllowed', N'Allow user to Pause, Resume VPS', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (767, 30, 17, N'VPS2016.RebootAllowed', N'Allow user to Reboot VPS', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (768, 30, 18, N'VPS2016.ResetAlowed', N'Allow user to Reset VPS', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (769, 30, 19, N'VPS2016.ReinstallAllowed', N'Allow user to Re-install VPS', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (770, 30, 20, N'VPS2016.ReplicationEnabled', N'Allow user to Replication', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (772, 30, 22, N'VPS2016.GenerationFirstEnabled', N'GenerationFirstEnabled', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas] ([QuotaID], [GroupID], [QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID], [HideQuota]) 
	VALUES (773, 30, 23, N'VPS2016.GenerationSecondEnabled', N'GenerationSecondEnabled', 1, 0, NULL, NULL)

	INSERT [dbo].[Quotas]  ([QuotaID], [GroupID],[QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID])
	VALUES (774, 30, 24, N'VPS2016.SecureBootDisabled', N'Disable Secure Boot', 1, 0 , NULL);

	INSERT [dbo].[Quotas]  ([QuotaID], [GroupID],[QuotaOrder], [QuotaName], [QuotaDescription], [QuotaTypeID], [ServiceQuota], [ItemTypeID])
	VALUES (775, 30, 24, N'VPS2016.SecureBootAllowed', N'Allow Secure Boot', 1, 0 , NULL);
END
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
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END
IF @FilterColumn LIKE '%[^a-zA-Z0-9_.]%'
BEGIN
RAISERROR('Invalid filter column', 16, 1)
RETURN
END
-- start
DECLARE @condition nvarchar(700)
SET @condition = '
SI.ItemTypeID = 33 -- VPS2016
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
IF @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
BEGIN
RAISERROR('Invalid sort column', 16, 1)
RETURN
END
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
exec sp_executesql @sql, N'@PackageID int, @StartRow int, @MaximumRows int, @Recursive bit, @FilterValue nvarchar(50)',
@PackageID, @StartRow, @MaximumRows, @Recursive, @FilterValue
RETURN 
GO");
		}

		/// <summary>
		/// Down is empty, so migrating below 2101 leaves the quota rows and the altered procedure
		/// in place; reverting them would have to be done by hand.
		/// </summary>
		public override void Down()
		{
		}
	}
}
