/*
 * Recreates the database function GetPackageGroupAllocatedQuota, which turns the quotas a package
 * is allocated for one resource group into a disk space limit in whole gigabytes, or -1 for
 * unlimited. Up runs a single SQL script that drops any function of that name and creates the new
 * body, while Down does nothing. The function reads each quota through
 * dbo.GetPackageAllocatedQuota and combines them per group. GetPackagesDiskspacePaged from
 * migration 2077 calls it once per package and group, and sums the results with -1 counted as 0.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so this script runs once. It runs after migration 2077 has created the paged report
    /// that calls the function. The description string is stored next to the version number once
    /// the migration is applied.
    /// </summary>
    [Migration(2078, "Disk Space Report - Added SQL 2019")]
    public class Migration2078 : Migration
    {
        /// <summary>
        /// The script is one string with GO lines between batches, and the SQL Server processor of
        /// FluentMigrator splits on GO and runs each batch in turn. The split matters because
        /// CREATE FUNCTION must be the first statement of its batch, so the conditional DROP has to
        /// finish in an earlier batch. The drop first checks sys.objects for a scalar function
        /// ('FN') of that name, so running the script again replaces the function instead of
        /// failing. The ANSI_NULLS and QUOTED_IDENTIFIER settings in effect at CREATE time are
        /// stored with the function.
        /// </summary>
        public override void Up()
        {
            // Each group branch yields megabytes, and the final step divides by 1024 and rounds.
            // SQL Server groups give (size + log size) × count: (1000 + 500) × 3 = 4500, and 4500
            // / 1024 = 4.39 is returned as 4, while 1536 gives 1.5 and returns 2. VPS groups read
            // gigabytes and multiply by 1024 first, so 50 becomes 51200 and comes back as 50. A -1
            // that reaches the end is returned unchanged, a group with no branch keeps the
            // starting -1, a NULL becomes 0, and int products past the int range raise an overflow
            // error.
            Execute.Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'GetPackageGroupAllocatedQuota')
DROP FUNCTION GetPackageGroupAllocatedQuota
GO

/****** Object:  UserDefinedFunction [dbo].[GetPackageGroupAllocatedQuota]    Script Date: 1/16/2019 11:27:42 AM ******/
SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE  FUNCTION [dbo].[GetPackageGroupAllocatedQuota]
(
	@PackageID int,
	@ResourceGroupId int
)
RETURNS int
AS
BEGIN
	DECLARE @Result int=-1

	--variables
	DECLARE @DBSize int,
		@DBLogSize int,
		@DBCount int,
		@UnixDBCount int,
		@UnixDBSize int


	IF @ResourceGroupId=1 -- OS
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,52) --OS.Diskspace
	END

	IF @ResourceGroupId=2 -- WEB (WebSites)
	BEGIN
		SET @Result=0 -- Should be null. Because it's already exist on the OS, so it's already calculated
	END

	IF @ResourceGroupId=3 -- FTP
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=4 -- Mail
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,40) -- Mail.MaxBoxSize 
	END

	ELSE IF @ResourceGroupId=5 -- MsSQL2000
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,41)  --  MsSQL2000.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,204) -- MsSQL2000.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,3) --MsSQL2000.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=6 -- MySQL4
	BEGIN
		SET @UnixDBCount=dbo.GetPackageAllocatedQuota(@PackageID,1010)  --  MySQL4Unix.Databases  
		SET @UnixDBSize=dbo.GetPackageAllocatedQuota(@PackageID,204) -- MySQL4Unix.MaxDatabaseSize 
		SET @DBCount=dbo.GetPackageAllocatedQuota(@PackageID,2)  --  MySQL4.Databases  
		SET @DBSize=dbo.GetPackageAllocatedQuota(@PackageID,103) -- MySQL4.MaxDatabaseSize 

		IF(
			((@DBSize=-1 OR @DBCount=-1) AND @UnixDBSize=0 AND @UnixDBCount=0) OR 
			((@UnixDBSize=-1 OR @UnixDBCount=-1) AND @DBSize=0 AND @DBCount=0) )
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize*@DBCount)+(@UnixDBSize*@UnixDBCount)
	END

	IF @ResourceGroupId=7 -- DNS
	BEGIN
		SET @Result=0 --unknown
	END

	IF @ResourceGroupId=8 -- Statistics
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=10 -- MsSQL2005
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,64)  --  MsSQL2005.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,203) -- MsSQL2005.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,62) --MsSQL2005.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=11 -- MySQL5
	BEGIN
		SET @UnixDBCount=dbo.GetPackageAllocatedQuota(@PackageID,1013)  --  MySQL5Unix.Databases  
		SET @UnixDBSize=dbo.GetPackageAllocatedQuota(@PackageID,106) -- MySQL5Unix.MaxDatabaseSize 
		SET @DBCount=dbo.GetPackageAllocatedQuota(@PackageID,68)  --  MySQL5.Databases  
		SET @DBSize=dbo.GetPackageAllocatedQuota(@PackageID,1019) -- MySQL5.MaxDatabaseSize 

		IF(
			((@DBSize=-1 OR @DBCount=-1) AND @UnixDBSize=0 AND @UnixDBCount=0) OR 
			((@UnixDBSize=-1 OR @UnixDBCount=-1) AND @DBSize=0 AND @DBCount=0) )
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize*@DBCount)+(@UnixDBSize*@UnixDBCount)
	END

	ELSE IF @ResourceGroupId=12 -- Exchange
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,77) -- Exchange2007.DiskSpace
	END

	ELSE IF @ResourceGroupId=13 -- Hosted Organizations. using Exchange2007.DiskSpace because of C# code. Maybe need to refactoring
	BEGIN
		DECLARE @ExchangeDiskSpace int = dbo.GetPackageAllocatedQuota(@PackageID,77) --Exhange diskspace
		DECLARE @SharepoitSpace int =dbo.GetPackageAllocatedQuota(@PackageID,208) -- SharePoint Server
		DECLARE @HostedSharePointEnterprise int=dbo.GetPackageAllocatedQuota(@PackageID,551) -- HostedSharePointEnterprise.MaxStorage

		IF(@ExchangeDiskSpace>0)
			SET @Result =@Result + @ExchangeDiskSpace

		IF(@ExchangeDiskSpace>0)
			SET @Result =@Result + @SharepoitSpace

		IF(@ExchangeDiskSpace>0)
			SET @Result =@Result + @HostedSharePointEnterprise
	END
		
	ELSE IF @ResourceGroupId=20 -- Sharepoint  Server
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,208) -- HostedSharePoint.MaxStorage
	END

	ELSE IF @ResourceGroupId=21 -- Hosted CRM
	BEGIN
		SET  @Result=dbo.GetPackageAllocatedQuota(@PackageID,460) -- HostedCRM.MaxDatabaseSize
	END

	ELSE IF @ResourceGroupId=22 -- MsSQL2008
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,213)  --  MsSQL2008.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,217) -- MsSQL2008.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,211) --MsSQL2008.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=23 -- MsSQL2012
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,218)  --  MsSQL2012.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,221) -- MsSQL2012.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,225) --MsSQL2012.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=24 -- Hosted CRM2013
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,464) -- HostedCRM2013.MaxDatabaseSize
	END

	ELSE IF @ResourceGroupId=30 -- VPS
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,306) -- VPS.Hdd (Hard Drive size, GB)

		IF @Result>0
		SET @Result=@Result*1024 --convert to megabytes
	END

	ELSE IF @ResourceGroupId=31 -- BlackBerry
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=32 -- OCS
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=33 -- VPS2012
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,559) -- VPS2012.Hdd (Hard Drive size, GB) 
		
		IF @Result>0
		SET @Result=@Result*1024 --convert to megabytes
	END

	ELSE IF @ResourceGroupId=34 -- VPS2016
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,775) -- VPS2016.Hdd (Hard Drive size, GB) 
		
		IF @Result>0
		SET @Result=@Result*1024 --convert to megabytes
	END

	ELSE IF @ResourceGroupId=40 -- VPSForPC
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,351) -- VPSForPC.Hdd(Hard Drive size, GB) 
		
		IF @Result>0
		SET @Result=@Result*1024 --convert to megabytes
	END

	ELSE IF @ResourceGroupId=41 -- Lync
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=41 -- Lync
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=42 -- HeliconZoo
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=44 -- EnterpriseStorage
	BEGIN
		--my variant
		DECLARE @EnterpriseStorage int  =dbo.GetPackageAllocatedQuota(@PackageID,430)  --  EnterpriseStorage.DiskStorageSpace
		DECLARE @EnterpriseStorage2016 int  =dbo.GetPackageAllocatedQuota(@PackageID,432)  --  EnterpriseStorage2016.DiskStorageSpace

		IF((@EnterpriseStorage=-1 AND @EnterpriseStorage2016=0) OR (@EnterpriseStorage=0 AND @EnterpriseStorage2016=-1))
		SET @Result = -1 -- unlimited
		ELSE
		SET @Result=@EnterpriseStorage + @EnterpriseStorage2016
	END

	ELSE IF @ResourceGroupId=45 -- RDS
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=46 -- MsSQL2014
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,472)  --  MsSQL2014.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,476) -- MsSQL2014.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,470) --MsSQL2014.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=47 -- Service Levels
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=49 -- StorageSpaceServices
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=50 -- MicrosoftOnlineServices
	BEGIN
		SET @Result=0 --unknown
	END

	ELSE IF @ResourceGroupId=51 -- MsSQL2016
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,682)  --  MsSQL2016.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,686) -- MsSQL2016.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,680) --MsSQL2016.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=53 -- MySQL8
	BEGIN
		SET @UnixDBCount=dbo.GetPackageAllocatedQuota(@PackageID,1022)  --  MySQL8Unix.Databases  
		SET @UnixDBSize=dbo.GetPackageAllocatedQuota(@PackageID,1028) -- MySQL8Unix.MaxDatabaseSize 
		SET @DBCount=dbo.GetPackageAllocatedQuota(@PackageID,1025)  --  MySQL8.Databases  
		SET @DBSize=dbo.GetPackageAllocatedQuota(@PackageID,1031) -- MySQL8.MaxDatabaseSize 

		IF(
			((@DBSize=-1 OR @DBCount=-1) AND @UnixDBSize=0 AND @UnixDBCount=0) OR 
			((@UnixDBSize=-1 OR @UnixDBCount=-1) AND @DBSize=0 AND @DBCount=0) )
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize*@DBCount)+(@UnixDBSize*@UnixDBCount)
	END

	ELSE IF @ResourceGroupId=54 -- MsSQL2017
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,782)  --  MsSQL2017.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,786) -- MsSQL2017.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,780) --MsSQL2017.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=55 -- MsSQL2019
	BEGIN
		SET @DBSize =dbo.GetPackageAllocatedQuota(@PackageID,792)  --  MsSQL2019.MaxDatabaseSize 
		SET @DBLogSize =dbo.GetPackageAllocatedQuota(@PackageID,796) -- MsSQL2019.MaxLogSize
		SET @DBCount  = dbo.GetPackageAllocatedQuota(@PackageID,790) --MsSQL2019.Databases

		IF(@DBCount=-1 OR @DBLogSize=-1 OR @DBSize=-1)
		SET @Result=-1 --unlimited
		ELSE
		SET @Result=(@DBSize+@DBLogSize)*@DBCount
	END

	ELSE IF @ResourceGroupId=52 --Sharepoint Enterprise Server
	BEGIN
		SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,551) -- HostedSharePointEnterprise.MaxStorage
	END



	--convert to gygabatys
	IF @Result=-1 
		RETURN -1  --unlimited

	SET @Result =ROUND(CONVERT(float, ISNULL(@Result, 0))/ 1024, 0)

	RETURN @Result
END 
	
	
GO");
        }
        /// <summary>
        /// Down is empty, so rolling back version 2078 only removes its version record. The
        /// function keeps the body created by Up, and no earlier body is restored.
        /// </summary>
        public override void Down()
        {
        }
    }
}
