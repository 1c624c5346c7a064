/*
 * Replaces the stored procedure that lists a package's service IDs with a version that takes a
 * force-cluster flag, and alters the procedure that assigns services to a package. The assignment
 * procedure returns early when the package has no server. Otherwise it gathers the resource groups
 * allocated to the package that have no linked service yet. On a non-virtual server it links every
 * not-yet-linked service on that server in those groups. On a virtual server it links one service
 * per group: the one with the fewest service items when the group's distribution type is 1, so
 * services holding 4 and 0 items yield the 0-item one, and a random one otherwise. It then sets
 * each linked service's cluster service to a random service of the same group when that group is a
 * cluster group on the server, and clears it otherwise.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order and records each applied
    /// version, so this runs after 3187 and only once per database.
    /// </summary>
    [Migration(3190L, "3268 Move Website to Storage Spaces - permissions of File Manager")]
    public class Migration3190 : Migration
    {
        /// <summary>
        /// With the force flag set, a package on a server with a virtual group is treated like a
        /// cluster and gets every matching service on that server; otherwise a single service ID
        /// comes from the other procedure. A rights check raises an error only in the cluster
        /// branch.
        /// </summary>
        public override void Up()
        {
            // Drops and recreates the procedure so the signature with the force flag can be set
            // whether or not it already existed.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageServiceIDs')
	DROP PROCEDURE [dbo].[GetPackageServiceIDs]
GO 

CREATE PROCEDURE [dbo].[GetPackageServiceIDs]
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
GO


ALTER PROCEDURE [DistributePackageServices]
(
	@ActorID int,
	@PackageID int
)
AS

DECLARE @VirtualServer bit
DECLARE @PlanID int
DECLARE @ServerID int
SELECT
	@VirtualServer = S.VirtualServer,
	@PlanID = P.PlanID,
	@ServerID = P.ServerID
FROM Packages AS P
INNER JOIN Servers AS S ON P.ServerID = S.ServerID
WHERE P.PackageID = @PackageID

IF @ServerID is NULL
	RETURN 

DECLARE @Groups TABLE
(
	GroupID int
)

INSERT INTO @Groups (GroupID)
SELECT
	RG.GroupID
FROM ResourceGroups AS RG
WHERE dbo.GetPackageAllocatedResource(@PackageID, RG.GroupID, NULL) = 1
AND RG.GroupID NOT IN
(
	SELECT P.GroupID
	FROM PackageServices AS PS
	INNER JOIN Services AS S ON PS.ServiceID = S.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	WHERE PS.PackageID = @PackageID
)

IF @VirtualServer <> 1
BEGIN
	INSERT INTO PackageServices (PackageID, ServiceID, ClusterServiceId)
	SELECT
		@PackageID,
		S.ServiceID,
		NULL
	FROM Services AS S
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	INNER JOIN @Groups AS G ON P.GroupID = G.GroupID
	WHERE S.ServerID = @ServerID
		AND S.ServiceID NOT IN (SELECT ServiceID FROM PackageServices WHERE PackageID = @PackageID)
END
ELSE
BEGIN
	DECLARE @GroupID int
	DECLARE GroupsCursor CURSOR FOR	SELECT GroupID FROM @Groups

	DECLARE @BestServices TABLE	(ServiceID int,	GroupID int, ItemsNumber int, RandomNumber int)
	INSERT INTO @BestServices (ServiceID, GroupID, ItemsNumber, RandomNumber)
	SELECT
		VS.ServiceID,
		P.GroupID,
		ItemsNumber = (SELECT COUNT(ItemID) FROM ServiceItems WHERE ServiceID = VS.ServiceID),
		RandomNumber = CRYPT_GEN_RANDOM(4)
	FROM VirtualServices AS VS
	INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	WHERE VS.ServerID = @ServerID

	OPEN GroupsCursor

	WHILE (1 = 1)
	BEGIN 
		FETCH NEXT FROM GroupsCursor
		INTO @GroupID

		IF (@@fetch_status <> 0)
		BEGIN
			DEALLOCATE GroupsCursor
			BREAK
		END

		DECLARE @DistributionType int, @IsClusterGroup bit
		SELECT
			@DistributionType = DistributionType,
			@IsClusterGroup = IsClusterGroup
		FROM VirtualGroups
		WHERE ServerID = @ServerID AND GroupID = @GroupID
					
		DECLARE @BestServiceId int = (SELECT TOP 1 ServiceID 
										FROM @BestServices BS 
										WHERE BS.GroupID = @GroupID 
										ORDER BY CASE WHEN @DistributionType = 1 THEN ItemsNumber ELSE RandomNumber END)
			
		INSERT INTO PackageServices (PackageID, ServiceID, ClusterServiceId)
		VALUES (@PackageID, @BestServiceId, NULL)
	END 
	
	UPDATE PackageServices
	SET ClusterServiceId = (CASE WHEN VG.IsClusterGroup = 1 THEN 
								(SELECT TOP 1 ServiceID FROM @BestServices BS WHERE BS.GroupID = P.GroupID ORDER BY CRYPT_GEN_RANDOM(4))
							ELSE NULL END)
	FROM PackageServices AS PS
	INNER JOIN Services AS S ON S.ServiceID = PS.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	INNER JOIN VirtualGroups AS VG ON VG.GroupID = P.GroupID
	WHERE PackageID = @PackageID AND VG.ServerID = @ServerID

END 
RETURN
");
        }

        /// <summary>
        /// Rolling back this migration changes no SQL objects, so both procedures keep the form
        /// that Up gave them.
        /// </summary>
        public override void Down()
        {
        }
    }
}
