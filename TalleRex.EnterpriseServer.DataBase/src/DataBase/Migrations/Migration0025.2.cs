/*
 * Migration 25 adds Disabled and Custom flags to EcProductPrices, plus a ParentPlanId link to
 * HostingPlans, and then recreates DeleteHostingPlan to use that link. Each column is added only
 * if it is missing, so a partly applied run can be repeated. The backfill and the procedure change
 * run only in the same pass that creates ParentPlanId.
 */
using System.Data;
using FluentMigrator;
using TalleRex.EnterpriseServer.Database.Extensions;

namespace TalleRex.EnterpriseServer.Database.Migrations
{
    [Migration(25, "EcProductPrices: Custom terms")]
    public class Migration0025 : Migration
    {
        public override void Up()
        {
            // SetExistingRowsTo fills current rows with false, which lets the column be NOT NULL;
            // new rows default to false.
            if (!this.ColumnExists("EcProductPrices", "Disabled", "dbo"))
                Create.Column("Disabled")
                    .OnTable("EcProductPrices").InSchema("dbo")
                    .AsBoolean().SetExistingRowsTo(false).WithDefaultValue(false).NotNullable();

            if (!this.ColumnExists("EcProductPrices", "Custom", "dbo"))
                Create.Column("Custom")
                    .OnTable("EcProductPrices").InSchema("dbo")
                    .AsBoolean().SetExistingRowsTo(false).WithDefaultValue(false).NotNullable();

            if (!this.ColumnExists("EcProductPrices", "ParentPlanId", "dbo"))
            {
                // Rule.None gives the key no delete action, so a plan still referenced through
                // ParentPlanId cannot be deleted. The procedure below removes those rows first.
                Create.Column("ParentPlanId")
                    .OnTable("EcProductPrices").InSchema("dbo")
                    .AsInt32().Nullable()
                    .ForeignKey("HostingPlans", "PlanID").OnDelete(Rule.None);
                // Each row with a parent price gets that parent's plan. For example, a price with
                // ParentPriceId 12, where price 12 has PlanId 5, gets ParentPlanId 5. Rows without
                // a parent stay NULL.
                Execute.Sql(
                    @"
UPDATE EcProductPrices
SET ParentPlanId = (SELECT PlanId
	FROM EcProductPrices pr2
	WHERE EcProductPrices.ParentPriceId = pr2.PriceId
   ) 
WHERE ParentPriceId IS NOT NULL
");
                // This is the procedure from migration 8 with one difference: the addon price
                // cleanup also deletes rows whose ParentPlanId is the plan being removed.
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
            throw new System.NotImplementedException();
        }
    }
}
