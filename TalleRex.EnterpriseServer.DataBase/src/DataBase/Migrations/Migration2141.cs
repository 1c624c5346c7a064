/*
 * Adds a nullable ClusterServiceId column to PackageServices and a nullable IsClusterGroup flag to
 * VirtualGroups, then replaces five stored procedures so they read and write these columns. Up
 * hands a single T-SQL script to FluentMigrator's Execute.Sql, and GO lines split it into separate
 * batches. The group editing procedures now load and save the cluster flag for each virtual
 * server. The lookup procedures now report isnull(ClusterServiceId, ServiceID), so a shared
 * cluster service is returned in place of the row's own service. Distribution on virtual servers
 * fills ClusterServiceId for flagged groups after it assigns services.
 */
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    /// <summary>
    /// Lets a resource group on a virtual server be flagged as a cluster group. Lets a space's
    /// service row carry a shared cluster service that takes precedence over its own service.
    /// </summary>
    [Migration(2141L, "#1290 Service Group")]
    public class Migration2141 : Migration
    {
        /// <summary>
        /// The column and its foreign key share one guarded block, so the key is added only when
        /// this script creates the column. Procedures are dropped and recreated, each in its own
        /// batch.
        /// </summary>
        public override void Up()
        {
            // In the distribution procedure, groups are walked primary first, so a group bound to
            // the primary can find the primary group's server among the rows already inserted. The
            // final UPDATE covers every row of the space whose group has a VirtualGroups row for
            // this server. A flagged group gets the candidate service with the fewest service
            // items, and any other group gets NULL. For example, if the candidates are service 5
            // with three items and service 7 with one, ClusterServiceId becomes 7, and later
            // lookups report 7 even though the row's ServiceID is 5.
            Execute.Sql(@"IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='PackageServices' AND COLS.name='ClusterServiceId')
BEGIN
	ALTER TABLE [dbo].PackageServices ADD ClusterServiceId int NULL;
	
	ALTER TABLE [dbo].PackageServices WITH CHECK ADD CONSTRAINT FK_PackageServices_ClusterServiceId
	FOREIGN KEY(ClusterServiceId) REFERENCES [dbo].[Services] ([ServiceId]);
END
GO

IF NOT EXISTS(select 1 from sys.columns COLS INNER JOIN sys.objects OBJS ON OBJS.object_id=COLS.object_id and OBJS.type='U' AND OBJS.name='VirtualGroups' AND COLS.name='IsClusterGroup')
BEGIN
	ALTER TABLE [dbo].VirtualGroups ADD IsClusterGroup bit NULL;
END
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetVirtualServices')
	DROP PROCEDURE [dbo].[GetVirtualServices]
GO
CREATE PROCEDURE [dbo].[GetVirtualServices]
(
	@ActorID int,
	@ServerID int
)
AS

-- check rights
DECLARE @IsAdmin bit
SET @IsAdmin = dbo.CheckIsUserAdmin(@ActorID)

-- virtual groups
SELECT
	VRG.VirtualGroupID,
	RG.GroupID,
	RG.GroupName,
	ISNULL(VRG.DistributionType, 1) AS DistributionType,
	ISNULL(VRG.BindDistributionToPrimary, 1) AS BindDistributionToPrimary,
	ISNULL(VRG.IsClusterGroup, 0) AS IsClusterGroup
FROM ResourceGroups AS RG
LEFT OUTER JOIN VirtualGroups AS VRG ON RG.GroupID = VRG.GroupID AND VRG.ServerID = @ServerID
WHERE
	@IsAdmin = 1 AND (ShowGroup = 1)
ORDER BY RG.GroupOrder

-- services
SELECT
	VS.ServiceID,
	S.ServiceName,
	S.Comments,
	P.GroupID,
	P.DisplayName,
	SRV.ServerName
FROM VirtualServices AS VS
INNER JOIN Services AS S ON VS.ServiceID = S.ServiceID
INNER JOIN Servers AS SRV ON S.ServerID = SRV.ServerID
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
WHERE
	VS.ServerID = @ServerID
	AND @IsAdmin = 1

RETURN
GO


IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'UpdateVirtualGroups')
	DROP PROCEDURE [dbo].UpdateVirtualGroups
GO
CREATE PROCEDURE UpdateVirtualGroups
(
	@ServerID int,
	@Xml ntext
)
AS

BEGIN TRAN
DECLARE @idoc int
--Create an internal representation of the Xml document.
EXEC sp_xml_preparedocument @idoc OUTPUT, @Xml

-- delete old virtual groups
DELETE FROM VirtualGroups
WHERE ServerID = @ServerID

-- update HP resources
INSERT INTO VirtualGroups
(
	ServerID,
	GroupID,
	DistributionType,
	BindDistributionToPrimary,
	IsClusterGroup
)
SELECT
	@ServerID,
	GroupID,
	DistributionType,
	BindDistributionToPrimary,
	IsClusterGroup
FROM OPENXML(@idoc, '/groups/group',1) WITH
(
	GroupID int '@id',
	DistributionType int '@distributionType',
	BindDistributionToPrimary bit '@bindDistributionToPrimary',
	IsClusterGroup bit '@isClusterGroup'
) as XRG

-- remove document
exec sp_xml_removedocument @idoc

COMMIT TRAN
RETURN
GO



IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageServiceIDByParentPackageIdAndGroupName')
	DROP PROCEDURE [dbo].[GetPackageServiceIDByParentPackageIdAndGroupName]
GO

CREATE PROCEDURE [dbo].[GetPackageServiceIDByParentPackageIdAndGroupName]
(
	@ActorID int,
	@ParentPackageID int,
	@GroupName nvarchar(100),
	@ServiceID int OUTPUT
)
AS
	IF dbo.CheckActorPackageRights(@ActorID, @ParentPackageID) = 0
	RAISERROR('You are not allowed to access this package', 16, 1)
		
	SET @ServiceID = 0

	DECLARE @GroupID int
	SELECT @GroupID = GroupID FROM ResourceGroups
	WHERE GroupName = @GroupName

	SELECT TOP 1
		@ServiceID = isnull(PS.ClusterServiceId, PS.ServiceID) 
	FROM PackageServices AS PS
	INNER JOIN PackagesTreeCache PTC ON PTC.PackageID = PS.PackageID
	INNER JOIN Services AS S ON isnull(PS.ClusterServiceId, PS.ServiceID) = S.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	WHERE PTC.ParentPackageID = @ParentPackageID AND P.GroupID = @GroupID
RETURN
GO









IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetPackageServiceID')
	DROP PROCEDURE [dbo].GetPackageServiceID
GO

CREATE PROCEDURE GetPackageServiceID
(
	@ActorID int,
	@PackageID int,
	@GroupName nvarchar(100),
	@ServiceID int OUTPUT
)
AS

-- check rights
IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

SET @ServiceID = 0

-- load group info
DECLARE @GroupID int
SELECT @GroupID = GroupID FROM ResourceGroups
WHERE GroupName = @GroupName

-- check if user has this resource enabled
IF dbo.GetPackageAllocatedResource(@PackageID, @GroupID, NULL) = 0
BEGIN
	-- remove all resource services from the space
	DELETE FROM PackageServices FROM PackageServices AS PS
	INNER JOIN Services AS S ON PS.ServiceID = S.ServiceID OR PS.ClusterServiceId = S.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	WHERE P.GroupID = @GroupID AND PS.PackageID = @PackageID
	RETURN
END

-- check if the service is already distributed
SELECT
	@ServiceID = isnull(PS.ClusterServiceId, PS.ServiceID)
FROM PackageServices AS PS
INNER JOIN Services AS S ON isnull(PS.ClusterServiceId, PS.ServiceID) = S.ServiceID
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
WHERE PS.PackageID = @PackageID AND P.GroupID = @GroupID

IF @ServiceID <> 0
RETURN

-- distribute services
EXEC DistributePackageServices @ActorID, @PackageID

-- get distributed service again
SELECT
	@ServiceID = isnull(PS.ClusterServiceId, PS.ServiceID)
FROM PackageServices AS PS
INNER JOIN Services AS S ON isnull(PS.ClusterServiceId, PS.ServiceID) = S.ServiceID
INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
WHERE PS.PackageID = @PackageID AND P.GroupID = @GroupID

RETURN
GO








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
								(SELECT TOP 1 ServiceID FROM @BestServices BS WHERE BS.GroupID = P.GroupID ORDER BY ItemsNumber)
							ELSE NULL END)
	FROM PackageServices AS PS
	INNER JOIN Services AS S ON S.ServiceID = PS.ServiceID
	INNER JOIN Providers AS P ON S.ProviderID = P.ProviderID
	INNER JOIN VirtualGroups AS VG ON VG.GroupID = P.GroupID
	WHERE PackageID = @PackageID AND VG.ServerID = @ServerID

END -- end virtual server

RETURN
GO");
        }

        /// <summary>
        /// Rollback leaves the new columns, the foreign key and the recreated procedures in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
