/*
 * Creates a table that holds one emergency calling policy row per Teams user plan, and skips
 * creation when a table of that name already exists.
 */
using FluentMigrator;


namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3052, "#2693 TeamsEmergencyCallingPolicy")]
    public class Migration3052 : Migration
    {
        public override void Up()
        {
            // TeamsUserPlans must already exist. The cascading foreign key deletes a policy when
            // its plan row is deleted. The UNIQUE constraint on TeamsUserPlanId allows at most one
            // policy per plan.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TeamsEmergencyCallingPolicies')
BEGIN
	CREATE TABLE [dbo].[TeamsEmergencyCallingPolicies](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[NotificationGroup] nvarchar(256) NULL,
		[NotificationDialOutNumber] nvarchar(50) NULL,
		[NotificationMode] nvarchar(50) NOT NULL,
		TeamsUserPlanId int NOT NULL,
		UseDefault bit NOT NULL,
		CONSTRAINT [PK_TeamsEmergencyCallingPolicies] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
		CONSTRAINT [FK_TeamsEmergencyCallingPolicies] FOREIGN KEY (TeamsUserPlanId) REFERENCES [TeamsUserPlans] ([Id]) ON DELETE CASCADE
	)

	ALTER TABLE TeamsEmergencyCallingPolicies ADD CONSTRAINT [AK_TeamsEmergencyCallingPolicies] UNIQUE (TeamsUserPlanId)
END
GO
");
        }

        public override void Down()
        {
        }
    }
}
