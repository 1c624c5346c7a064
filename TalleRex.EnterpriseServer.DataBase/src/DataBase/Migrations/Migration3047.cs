/*
 * Creates the Teams online voice routing policy table and a PSTN usage table. A unique key on
 * TeamsUserPlanId allows one policy row per user plan, and each policy can hold any number of
 * named usages. Deletes cascade from TeamsUserPlans to the policy and on to its usages.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3047, "#2693: Voice routing policy")]
    public class Migration3047 : Migration
    {
        public override void Up()
        {
            // The policy table is created first because TeamsOnlinePstnUsages references it. The
            // IF NOT EXISTS guards skip tables that are already present.
            Execute.Sql(
            @"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TeamsOnlineVoiceRoutingPolicies')
BEGIN
	CREATE TABLE [dbo].[TeamsOnlineVoiceRoutingPolicies](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[Description] nvarchar(256) NULL,
		TeamsUserPlanId int NOT NULL,
		UseDefault bit NOT NULL,
		CONSTRAINT [PK_TeamsOnlineVoiceRoutingPolicies] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
		CONSTRAINT [FK_TeamsOnlineVoiceRoutingPolicies] FOREIGN KEY (TeamsUserPlanId) REFERENCES [TeamsUserPlans] ([Id]) ON DELETE CASCADE
	)

	ALTER TABLE TeamsOnlineVoiceRoutingPolicies ADD CONSTRAINT [AK_TeamsOnlineVoiceRoutingPolicies] UNIQUE (TeamsUserPlanId)
END
GO

IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TeamsOnlinePstnUsages')
BEGIN
	CREATE TABLE [dbo].[TeamsOnlinePstnUsages](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[Name] nvarchar(128) NULL,
		OnlineVoiceRoutingPolicyId int NOT NULL,

	    CONSTRAINT [PK_TeamsOnlinePstnUsages] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
		CONSTRAINT [FK_TeamsOnlinePstnUsages] FOREIGN KEY (OnlineVoiceRoutingPolicyId) REFERENCES TeamsOnlineVoiceRoutingPolicies ([Id]) ON DELETE CASCADE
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
