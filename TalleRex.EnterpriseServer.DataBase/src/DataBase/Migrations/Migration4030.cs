/*
 * Changes GetPackageServiceIDs so that the cluster path returns services only for resources
 * allocated to the package. The procedure finds the virtual group that matches the package's
 * server and the group name. When that group is a cluster, or the caller forces cluster handling
 * and a server was found, it checks package rights and lists the server's services for that group.
 * Any other case delegates to GetPackageServiceID and returns its single output value.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4030, "#11065 Can't create second Org")]
public class Migration4030 : Migration
{
    public override void Up()
    {
        // For the group named 'Service Levels', allocation is read through
        // GetPackageServiceLevelResource, and for all other groups through
        // GetPackageAllocatedResource. When that check is not 1, the result is one row with
        // ServiceID 0. A failed rights check raises an error and returns before any row set.
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetPackageServiceIDs]
(
	@ActorID int,
	@PackageID int,
	@GroupName nvarchar(100),
	@ForceTreatAsCluster bit
)
AS
DECLARE @IsClusterGroup int, @GroupID int, @ServerID int

SELECT 
	@IsClusterGroup = VG.IsClusterGroup,
	@GroupID = VG.GroupID,
	@ServerID = VG.ServerID
FROM VirtualGroups VG
JOIN ResourceGroups RG on RG.GroupID = VG.GroupID
JOIN Packages P on P.ServerID = VG.ServerID
WHERE RG.GroupName = @GroupName AND P.PackageID = @PackageID

If @IsClusterGroup = 1 OR (@ForceTreatAsCluster = 1 AND @ServerID > 0) BEGIN
	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	BEGIN
		RAISERROR('You are not allowed to access this package', 16, 1)
		RETURN
	END

	IF ((dbo.GetPackageAllocatedResource(@PackageID, @GroupID, 0) = 1 AND @GroupName <> 'Service Levels') OR 
	(dbo.GetPackageServiceLevelResource(@PackageID, @GroupID, 0) = 1 AND @GroupName = 'Service Levels'))
		SELECT VS.ServiceID
		FROM VirtualServices AS VS
		INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
		INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
		WHERE VS.ServerID = @ServerID AND P.GroupID = @GroupID
	ELSE 
		Select 0 as 'ServiceID'
END
ELSE
BEGIN
	DECLARE	@ServiceID int
	
	EXEC	[GetPackageServiceID]
			@ActorID = @ActorID,
			@PackageID = @PackageID,
			@GroupName = @GroupName,
			@ServiceID = @ServiceID OUTPUT

	SELECT	@ServiceID as 'ServiceID'
END
RETURN
");
    }

    public override void Down()
    {
        // Down puts back the earlier body, whose cluster path lists services without any
        // allocation check and never returns the 0 row.
        Execute.Sql(@"
ALTER PROCEDURE [dbo].[GetPackageServiceIDs]
(
	@ActorID int,
	@PackageID int,
	@GroupName nvarchar(100),
	@ForceTreatAsCluster bit
)
AS
DECLARE @IsClusterGroup int, @GroupID int, @ServerID int

SELECT 
	@IsClusterGroup = VG.IsClusterGroup,
	@GroupID = VG.GroupID,
	@ServerID = VG.ServerID
FROM VirtualGroups VG
JOIN ResourceGroups RG on RG.GroupID = VG.GroupID
JOIN Packages P on P.ServerID = VG.ServerID
WHERE RG.GroupName = @GroupName AND P.PackageID = @PackageID

If @IsClusterGroup = 1 OR (@ForceTreatAsCluster = 1 AND @ServerID > 0) BEGIN
	IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
	RAISERROR('You are not allowed to access this package', 16, 1)

	SELECT VS.ServiceID
	FROM VirtualServices AS VS
	INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	WHERE VS.ServerID = @ServerID AND P.GroupID = @GroupID
END
ELSE
BEGIN
	DECLARE	@ServiceID int
	
	EXEC	[GetPackageServiceID]
			@ActorID = @ActorID,
			@PackageID = @PackageID,
			@GroupName = @GroupName,
			@ServiceID = @ServiceID OUTPUT

	SELECT	@ServiceID as 'ServiceID'
END
RETURN
");
    }
}
