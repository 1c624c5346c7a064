/*
 * Migration 8 drops the DeleteHostingPlan stored procedure, if it exists, and creates it again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(8, "EcProductPricesFix")]
    public class Migration0008 : Migration
    {
        public override void Up()
        {
            // GO splits the script into batches, because CREATE PROCEDURE must start its own
            // batch. The procedure raises an error if the actor has no rights to the plan's
            // package. It sets @Result to -1 when a package uses the plan and to -2 when a package
            // addon does. Otherwise it deletes the prices whose ParentPriceId points at one of the
            // plan's prices, then deletes the plan, and @Result stays 0.
            Execute.Sql(
              @"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'DeleteHostingPlan')
DROP PROCEDURE DeleteHostingPlan
GO

SET ANSI_NULLS ON
GO
SET QUOTED_IDENTIFIER ON
GO
CREATE PROCEDURE [dbo].[DeleteHostingPlan]
(
 @ActorID int,
 @PlanID int,
 @Result int OUTPUT
)
AS
SET @Result = 0

-- check rights
DECLARE @PackageID int
SELECT @PackageID = PackageID FROM HostingPlans
WHERE PlanID = @PlanID

IF dbo.CheckActorPackageRights(@ActorID, @PackageID) = 0
BEGIN
RAISERROR('You are not allowed to access this package', 16, 1)
RETURN
END

-- check if some packages uses this plan
IF EXISTS (SELECT PackageID FROM Packages WHERE PlanID = @PlanID)
BEGIN
 SET @Result = -1
 RETURN
END

-- check if some package addons uses this plan
IF EXISTS (SELECT PackageID FROM PackageAddons WHERE PlanID = @PlanID)
BEGIN
 SET @Result = -2
 RETURN
END

-- delete connected Addons Product Prices
DELETE FROM EcProductPrices
WHERE ParentPriceId in 
	(SELECT PriceId FROM EcProductPrices WHERE PlanId = @PlanID)

-- delete hosting plan
DELETE FROM HostingPlans
WHERE PlanID = @PlanID

RETURN
");
        }

        public override void Down()
        {
            throw new System.NotImplementedException();
        }
    }
}
