/*
 * Defines a FluentMigrator schema migration that replaces three SQL Server objects used for disk
 * space reporting. Up sends one T-SQL script. The script recreates a procedure that records a
 * package's disk use per resource group, a function that turns a package's quotas for one resource
 * group into gigabytes, and a paged report procedure that calls that function for every group it
 * sums. Each object is dropped when it exists and then recreated, so the script runs whether or
 * not earlier versions are present. Down is empty.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
#pragma warning disable CS1591

  /// <summary>
  /// FluentMigrator orders migrations by the version number 2019 and records which versions it has
  /// applied, so Up runs once per database unless that record is removed.
  /// </summary>
  [Migration(2019, "Diskspace Report Quotas Calculations 2")]
  public class Migration2019 : Migration
  {
    /// <summary>
    /// InsertPackageDiskSpace adds a row only when none exists for the PackageID and GroupID pair;
    /// an existing row keeps its old Diskspace. GetPackagesDiskspacePaged opens CYNEDEXKey first
    /// and closes it on both exits: after a failed CheckActorPackageRights call, where RAISERROR
    /// severity 16 ends the call, and at the end. UsagePercentage is Diskspace*100/QuotaValue, and
    /// 0 when the quota is 0. For example, 3 GB used of 12 GB gives 25. Quotas of -1 count as 0 in
    /// each package's sum. Group 2 is left out of the report.
    /// </summary>
    public override void Up()
    {
      // In GetPackageGroupAllocatedQuota, at most one branch matches a group id; an unlisted id
      // keeps @Result at -1, which is returned as unlimited. SQL Server groups combine size
      // quotas: (MaxDatabaseSize+MaxLogSize)*Databases, so (1000+500)*2 is 3000 MB, and 3000/1024
      // rounds to 3. MySQL groups add the two products, and give -1 only when one family is
      // unlimited and the other family's quotas are both 0. Hosted organizations add only positive
      // parts, so 2048, -1 and 0 give 2048, which becomes 2. VPS sizes in GB are multiplied by
      // 1024 first, so 50 GB returns 50. The report fills @Report with INSERT…ORDER BY, so
      // ItemPosition, which starts at 0, follows the sort order. StartRow 0 with MaximumRows 10
      // selects positions 0 through 9. @SortColumn is the only text joined into @sql. It falls
      // back to UsagePercentage DESC when it is empty, contains a character other than letters,
      // digits, underscore, dot, comma or space, or when the text from its first space is anything
      // other than ' ASC' or ' DESC'.
      this.Execute.
      Sql(@"IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'InsertPackageDiskSpace')
DROP PROCEDURE InsertPackageDiskSpace
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO

CREATE PROCEDURE [dbo].[InsertPackageDiskSpace]
(
	@PackageID int,
	@GroupID int,
	@DiskSpace bigint
)
AS

IF((SELECT TOP 1 1 FROM PackagesDiskspace WHERE PackageID=@PackageID AND GroupID = @GroupID) is null)
BEGIN
	INSERT INTO PackagesDiskspace (PackageID, GroupID, Diskspace)
	VALUES(@PackageID,@GroupID,@DiskSpace)
END

RETURN
GO

IF EXISTS (SELECT * FROM sys.objects WHERE type = 'FN' AND name = 'GetPackageGroupAllocatedQuota')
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

			SET @Result=0

			IF(@ExchangeDiskSpace>0)
				SET @Result =@Result + @ExchangeDiskSpace

			IF(@SharepoitSpace>0)
				SET @Result =@Result + @SharepoitSpace

			IF(@HostedSharePointEnterprise>0)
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

			IF((@EnterpriseStorage=-1) OR (@EnterpriseStorage=0))
			SET @Result = -1 -- unlimited
			ELSE
			SET @Result=@EnterpriseStorage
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

		ELSE IF @ResourceGroupId=55 --Sharepoint Enterprise Server
		BEGIN
			SET @Result=dbo.GetPackageAllocatedQuota(@PackageID,551) -- HostedSharePointEnterprise.MaxStorage
		END



		--convert to gygabatys
		IF @Result=-1 
			RETURN -1  --unlimited

		SET @Result =ROUND(CONVERT(float, ISNULL(@Result, 0))/ 1024, 0)

		RETURN @Result
	END 
	
	
	GO
    IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackagesDiskspacePaged')
DROP PROCEDURE GetPackagesDiskspacePaged
GO

CREATE PROCEDURE [dbo].[GetPackagesDiskspacePaged]
    (
	    @ActorID int,
	    @UserID int,
	    @PackageID int,
	    @SortColumn nvarchar(50),
	    @StartRow int,
	    @MaximumRows int
    )
    AS
    EXEC OpenCYNEDEXKey

    IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
    BEGIN
    RAISERROR('You are not allowed to access this package', 16, 1)
    EXEC CloseCYNEDEXKey
    RETURN
    END

    DECLARE @sql nvarchar(4000)

    SET @sql = '
    DECLARE @EndRow int
    SET @EndRow = @StartRow + @MaximumRows - 1

    DECLARE @Report TABLE
    (
	    ItemPosition int IDENTITY(0,1),
	    PackageID int,
	    QuotaValue int,
	    Diskspace int,
	    UsagePercentage int,
	    PackagesNumber int
    )

    INSERT INTO @Report (PackageID, QuotaValue, Diskspace, UsagePercentage, PackagesNumber)
		        SELECT
	    P.PackageID,
	    PD.QuotaValue,
	    PD.Diskspace,
	    UsagePercentage = 	CASE
							    WHEN PD.QuotaValue <> 0 THEN PD.Diskspace * 100 / PD.QuotaValue
							    ELSE 0
						    END,
	    (SELECT COUNT(NP.PackageID) FROM Packages AS NP WHERE NP.ParentPackageID = P.PackageID) AS PackagesNumber
    FROM Packages AS P
    LEFT OUTER JOIN
    (
	    SELECT 
		    PackageID,
		    SUM(CASE WHEN QuotaValue=-1 THEN 0 ELSE QuotaValue END) AS QuotaValue,
		    SUM(DiskSpace)  as DiskSpace
	    FROM 
	    (
		    SELECT
			    P.PackageID,
			    HPR.GroupID,
			    QuotaValue = dbo.GetPackageGroupAllocatedQuota(P.PackageID, HPR.GroupID),
			    ROUND(CONVERT(float, SUM(ISNULL(PD.DiskSpace, 0))) / 1024/1024/1024, 0) AS Diskspace -- in gigabytes
		    FROM Packages AS P
		    INNER JOIN PackagesTreeCache AS PT ON P.PackageID = PT.ParentPackageID
		    INNER JOIN Packages AS PC ON PT.PackageID = PC.PackageID
		    INNER JOIN PackagesDiskspace AS PD ON PT.PackageID = PD.PackageID
		    INNER JOIN HostingPlanResources AS HPR ON PD.GroupID = HPR.GroupID
			    AND HPR.PlanID = PC.PlanID
		    WHERE HPR.CalculateDiskSpace = 1  AND HPR.GroupID<>2 -- exclude websites because it''s already calculated with files
		    GROUP BY P.PackageID, HPR.GroupID
	    ) AS GroupsQuotas
	    GROUP BY PackageID

    ) AS PD ON P.PackageID = PD.PackageID
    WHERE (@PackageID = -1 AND P.UserID = @UserID) OR
	    (@PackageID <> -1 AND P.ParentPackageID = @PackageID)
    '

    IF @SortColumn = '' OR @SortColumn IS NULL
    SET @SortColumn = 'UsagePercentage DESC'

    IF @SortColumn LIKE '%[^a-zA-Z0-9_., ]%'
    OR (CHARINDEX(' ', @SortColumn) > 0
	    AND SUBSTRING(@SortColumn, CHARINDEX(' ', @SortColumn), 50) NOT IN (' ASC', ' DESC'))
    SET @SortColumn = 'UsagePercentage DESC'

    SET @sql = @sql + ' ORDER BY ' + @SortColumn + ' '

    SET @sql = @sql + '
    SELECT COUNT(PackageID) FROM @Report

    SELECT
	    R.PackageID,
	    ISNULL(R.QuotaValue, 0) AS QuotaValue,
	    ISNULL(R.Diskspace, 0) AS Diskspace,
	    ISNULL(R.UsagePercentage, 0) AS UsagePercentage,

	    -- package
	    P.PackageName,
	    ISNULL(R.PackagesNumber, 0) AS PackagesNumber,
	    P.StatusID,

	    -- user
	    P.UserID,
	    U.Username,
	    U.FirstName,
	    U.LastName,
	    U.FullName,
	    U.RoleID,
	    U.Email,
	    dbo.GetItemComments(U.UserID, ''USER'', @ActorID) AS UserComments
    FROM @Report AS R
    INNER JOIN Packages AS P ON R.PackageID = P.PackageID
    INNER JOIN UsersDecrypted AS U ON P.UserID = U.UserID
    WHERE R.ItemPosition BETWEEN @StartRow AND @EndRow
    '

    exec sp_executesql @sql, N'@ActorID int, @UserID int, @PackageID int, @StartRow int, @MaximumRows int',
    @ActorID, @UserID, @PackageID, @StartRow, @MaximumRows

    EXEC CloseCYNEDEXKey
    RETURN
GO
");

    }

    /// <summary>
    /// Nothing is undone on rollback, so the procedures and function stay as Up created them.
    /// </summary>
    public override void Down()
    {
    }
  }
#pragma warning restore CS1591

}
