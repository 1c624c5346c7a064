/*
 * Replaces the stored procedure DistributePackageServices, which links a package to services on
 * the server it is placed on. It first reads the package's server, its primary group ID and
 * whether the server is virtual, then collects the resource groups the plan allocates to the
 * package that have no linked service yet. On a physical server it links every service of the
 * server in those groups. On a virtual server it walks the groups one at a time, chooses one
 * service per group, and finally gives rows of cluster groups a ClusterServiceId picked at random
 * from that group's services.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	/// <summary>
	/// Version 2150 sets this migration's place in the run order; FluentMigrator runs Up once per
	/// database and records the version.
	/// </summary>
	[Migration(2150, "Cluster Service Distribution fix")]
	public class Migration2150 : Migration
	{
		public override void Up()
		{
			// The groups cursor is ordered with PrimaryGroup DESC so the primary group's service
			// is inserted first. A bound group looks up @PrimaryServerID from that row and only
			// takes a service on the same server. @BestServices is filled once with each
			// candidate's item count and a random key. DistributionType 1 takes the service with
			// the fewest items: with A holding 3 items and B holding 1, TOP 1 in ascending order
			// gives B. Any other type takes the service with the lowest random key. The cluster
			// UPDATE picks its own random service, which can differ from the ServiceID linked.
			Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DistributePackageServices')
	DROP PROCEDURE [dbo].[DistributePackageServices]
GO

CREATE PROCEDURE [dbo].[DistributePackageServices]
(
	@ActorID int,
	@PackageID int
)
AS

-- get primary distribution group
DECLARE @PrimaryGroupID int
DECLARE @VirtualServer bit
DECLARE @PlanID int
DECLARE @ServerID int
SELECT
	@PrimaryGroupID = ISNULL(S.PrimaryGroupID, 0),
	@VirtualServer = S.VirtualServer,
	@PlanID = P.PlanID,
	@ServerID = P.ServerID
FROM Packages AS P
INNER JOIN Servers AS S ON P.ServerID = S.ServerID
WHERE P.PackageID = @PackageID

IF @ServerID is NULL
	RETURN -- RAISERROR('Can''t find specified Package', 16, 1)

-- get the list of available groups from hosting plan
DECLARE @Groups TABLE
(
	GroupID int,
	PrimaryGroup bit
)

INSERT INTO @Groups (GroupID, PrimaryGroup)
SELECT
	RG.GroupID,
	CASE WHEN RG.GroupID = @PrimaryGroupID THEN 1 -- mark primary group
	ELSE 0
	END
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
	-- PHYSICAL SERVER
	-- just return the list of services based on the plan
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
	-- VIRTUAL SERVER

	DECLARE @GroupID int, @PrimaryGroup int
	DECLARE GroupsCursor CURSOR FOR
	SELECT GroupID, PrimaryGroup FROM @Groups
	ORDER BY PrimaryGroup DESC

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
		INTO @GroupID, @PrimaryGroup

		IF (@@fetch_status <> 0)
		BEGIN
			DEALLOCATE GroupsCursor
			BREAK
		END

		-- read group information
		DECLARE @DistributionType int, @BindDistributionToPrimary int, @IsClusterGroup bit
		SELECT
			@DistributionType = DistributionType,
			@BindDistributionToPrimary = BindDistributionToPrimary,
			@IsClusterGroup = IsClusterGroup
		FROM VirtualGroups
		WHERE ServerID = @ServerID AND GroupID = @GroupID

		-- bind distribution to primary
		IF @BindDistributionToPrimary = 1 AND @PrimaryGroup = 0 AND @PrimaryGroupID <> 0
		BEGIN
			-- if only one service found just use it and do not distribute
			IF (SELECT COUNT(*) FROM VirtualServices AS VS
				INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
				INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
				WHERE VS.ServerID = @ServerID AND P.GroupID = @GroupID) = 1
				BEGIN
					INSERT INTO PackageServices (PackageID, ServiceID)
					SELECT
						@PackageID,
						VS.ServiceID
					FROM VirtualServices AS VS
					INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
					INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
					WHERE VS.ServerID = @ServerID AND P.GroupID = @GroupID
				END
			ELSE
				BEGIN
					DECLARE @PrimaryServerID int
					-- try to get primary distribution server
					SELECT
						@PrimaryServerID = S.ServerID
					FROM PackageServices AS PS
					INNER JOIN Services AS S ON PS.ServiceID = S.ServiceID
					INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
					WHERE PS.PackageID = @PackageID AND P.GroupID = @PrimaryGroupID

					INSERT INTO PackageServices (PackageID, ServiceID)
					SELECT
						@PackageID,
						VS.ServiceID
					FROM VirtualServices AS VS
					INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
					INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
					WHERE VS.ServerID = @ServerID AND P.GroupID = @GroupID AND S.ServerID = @PrimaryServerID
				END
		END
		ELSE
		BEGIN

			-- DISTRIBUTION
			DECLARE @BestServiceId int = (SELECT TOP 1 ServiceID 
										  FROM @BestServices BS 
										  WHERE BS.GroupID = @GroupID 
										  ORDER BY CASE WHEN @DistributionType = 1 THEN ItemsNumber ELSE RandomNumber END)
			
			INSERT INTO PackageServices (PackageID, ServiceID, ClusterServiceId)
			VALUES (@PackageID, @BestServiceId, NULL)
		END

		IF @PrimaryGroup = 1
		SET @PrimaryGroupID = @GroupID

	END -- while groups

	-- CLUSTER SERVICE GROUPS
	UPDATE PackageServices
	SET ClusterServiceId = (CASE WHEN VG.IsClusterGroup = 1 THEN 
								(SELECT TOP 1 ServiceID FROM @BestServices BS WHERE BS.GroupID = P.GroupID ORDER BY CRYPT_GEN_RANDOM(4))
							ELSE NULL END)
	FROM PackageServices AS PS
	INNER JOIN Services AS S ON S.ServiceID = PS.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	INNER JOIN VirtualGroups AS VG ON VG.GroupID = P.GroupID
	WHERE PackageID = @PackageID AND VG.ServerID = @ServerID

END -- end virtual server

RETURN
GO
");
		}

		/// <summary>
		/// Down makes no change, so rolling back past 2150 leaves the procedure as Up created it.
		/// </summary>
		public override void Down()
		{
		}
	}
}
