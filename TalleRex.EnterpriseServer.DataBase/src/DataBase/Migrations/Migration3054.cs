/*
 * Creates two tables: emergency call routing policies and the emergency numbers that belong to
 * them. Each table is guarded by a name check, so an existing table is left alone. The routing
 * policy table is created first because the numbers table references it.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3054, "#2693: TeamsEmergencyCallRoutingPolicies")]
    public class Migration3054 : Migration
    {
        public override void Up()
        {
            // Each user plan may own at most one routing policy, enforced by UNIQUE on
            // TeamsUserPlanId, and a policy may own many numbers. Deleting a plan cascades to its
            // policy, and from there to that policy's numbers.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TeamsEmergencyCallRoutingPolicies')
BEGIN
	CREATE TABLE [dbo].[TeamsEmergencyCallRoutingPolicies](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[Description] nvarchar(256) NULL,
		AllowEnhancedEmergencyServices bit NOT NULL,
		TeamsUserPlanId int NOT NULL,
		UseDefault bit NOT NULL,
		CONSTRAINT [PK_TeamsEmergencyCallRoutingPolicies] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
		CONSTRAINT [FK_TeamsEmergencyCallRoutingPolicies] FOREIGN KEY (TeamsUserPlanId) REFERENCES [TeamsUserPlans] ([Id]) ON DELETE CASCADE
	)

	ALTER TABLE TeamsEmergencyCallRoutingPolicies ADD CONSTRAINT [AK_TeamsEmergencyCallRoutingPolicies] UNIQUE (TeamsUserPlanId)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TeamsEmergencyNumbers')
BEGIN
	CREATE TABLE [dbo].[TeamsEmergencyNumbers](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		EmergencyDialString nvarchar(50) NOT NULL,
		EmergencyDialMask nvarchar(50) NOT NULL,
		OnlinePstnUsage nvarchar(128) NOT NULL,
		EmergencyCallRoutingPolicyId int NOT NULL,

	    CONSTRAINT [PK_TeamsEmergencyNumbers] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
		CONSTRAINT [FK_TeamsEmergencyNumbers] FOREIGN KEY (EmergencyCallRoutingPolicyId) REFERENCES TeamsEmergencyCallRoutingPolicies ([Id]) ON DELETE CASCADE
	)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
