/*
 * Adds custom-term support to EcProductPrices with two boolean flags, Disabled and Custom, and a
 * nullable ParentPlanId linked to HostingPlans. Each column is created only when ColumnExists
 * reports it absent. When ParentPlanId is new, Up also backfills it and recreates
 * DeleteHostingPlan to clear prices tied to a plan.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;
using System.Data;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(25, "EcProductPrices: Custom terms")]
    public class Migration0025 : Migration
    {
        public override void Up()
        {
            if (!this.ColumnExists("EcProductPrices", "Disabled", "dbo"))
            {
                // SetExistingRowsTo(false) fills the current rows, which lets a NOT NULL column be
                // added to a table that already holds data.
                Create.Column("Disabled").OnTable("EcProductPrices").InSchema("dbo").AsBoolean().SetExistingRowsTo(false).WithDefaultValue(false).NotNullable();
            }

            if (!this.ColumnExists("EcProductPrices", "Custom", "dbo"))
            {
                Create.Column("Custom").OnTable("EcProductPrices").InSchema("dbo").AsBoolean().SetExistingRowsTo(false).WithDefaultValue(false).NotNullable();
            }

            if (!this.ColumnExists("EcProductPrices", "ParentPlanId", "dbo"))
            {
                Create.Column("ParentPlanId").OnTable("EcProductPrices").InSchema("dbo").AsInt32()
                    .Nullable()
                    .ForeignKey("HostingPlans", "PlanID").OnDelete(Rule.None);

                // Each child price takes its parent price's PlanId. For example, a row with
                // ParentPriceId 5, where price 5 has PlanId 10, gets ParentPlanId 10. This runs
                // only in the same step that creates the column.
                Execute.Sql(@"
UPDATE EcProductPrices
SET ParentPlanId = (SELECT PlanId
	FROM EcProductPrices pr2
	WHERE EcProductPrices.ParentPriceId = pr2.PriceId
   ) 
WHERE ParentPriceId IS NOT NULL
");

                // Prices are deleted before the HostingPlans row because ParentPlanId references
                // PlanID with no delete rule, so the plan delete would fail while any price still
                // points at it. @Result is 0 when the plan is deleted, -1 when a package uses it,
                // and -2 when an add-on uses it.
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
WHERE ParentPlanId = @PlanID OR ParentPriceId in 
	(SELECT PriceId FROM EcProductPrices WHERE PlanId = @PlanID)

-- delete hosting plan
DELETE FROM HostingPlans
WHERE PlanID = @PlanID

RETURN
");
            }
        }

        public override void Down()
        {
        }
    }
}
