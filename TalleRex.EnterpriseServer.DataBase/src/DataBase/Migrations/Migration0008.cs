/*
 * Recreates DeleteHostingPlan so it also removes the EcProductPrices rows whose ParentPriceId is a
 * price of the deleted plan. @Result stays 0 when the plan is deleted. It becomes -1 when a
 * package uses the plan and -2 when a package addon does, and in those two cases nothing is
 * deleted.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
	[Migration(8, "EcProductPricesFix")]
	public class Migration0008 : FluentMigrator.Migration
	{
		public override void Up()
		{
			// ANSI_NULLS and QUOTED_IDENTIFIER are set in their own batches before CREATE, because
			// SQL Server stores both settings with the procedure.
			Execute.Sql(@"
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
RAISERROR('You are not allowed to access this package', 16, 1)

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
		}
	}
}
