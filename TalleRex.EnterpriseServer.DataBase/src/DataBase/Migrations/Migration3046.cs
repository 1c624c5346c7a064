/*
 * Adds Teams dial plans and their number-normalization rules, and makes each existing Teams policy
 * table hold at most one row per user plan. TeamsDialPlans gets a unique key on TeamsUserPlanId,
 * so every user plan has zero or one dial plan. TeamsNormalizationRules holds any number of rules
 * per dial plan. Cascading deletes chain through both links: deleting a TeamsUserPlans row removes
 * its dial plan, which removes its rules. Each block is guarded by an existence check, so a partly
 * applied schema is completed rather than failing.
 */
using System.Linq;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3046, "#2693: DialPlans")]
    public class Migration3046 : Migration
    {
        public override void Up()
        {
            // The constraint checks look up the constraint name in sys.objects, where SQL Server
            // lists key and unique constraints. Adding a UNIQUE constraint fails if a table
            // already holds two rows with the same TeamsUserPlanId, so those tables must carry one
            // row per user plan before this runs. TeamsDialPlans is created before
            // TeamsNormalizationRules because the rules table's foreign key references it.
            Execute.Sql(
            @"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TeamsDialPlans')
BEGIN
	CREATE TABLE [dbo].[TeamsDialPlans](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[Description] nvarchar(256) NULL,
		ExternalAccessPrefix nvarchar(10) NOT NULL,
		OptimizeDeviceDialing bit NOT NULL,
		TeamsUserPlanId int NOT NULL,
		UseDefault bit NOT NULL,
		CONSTRAINT [PK_TeamsDialPlans] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
		CONSTRAINT [FK_TeamsDialPlans] FOREIGN KEY (TeamsUserPlanId) REFERENCES [TeamsUserPlans] ([Id]) ON DELETE CASCADE
	)

	ALTER TABLE TeamsDialPlans ADD CONSTRAINT [AK_TeamsDialPlans] UNIQUE (TeamsUserPlanId)
END
GO

IF NOT EXISTS (select * from sys.objects where name='AK_TeamsCallerIdPolicies')
BEGIN
	ALTER TABLE TeamsCallerIdPolicies ADD CONSTRAINT [AK_TeamsCallerIdPolicies] UNIQUE (TeamsUserPlanId)
END
GO
IF NOT EXISTS (select * from sys.objects where name='AK_TeamsCallingPolicies')
BEGIN
	ALTER TABLE TeamsCallingPolicies ADD CONSTRAINT [AK_TeamsCallingPolicies] UNIQUE (TeamsUserPlanId)
END
GO
IF NOT EXISTS (select * from sys.objects where name='AK_TeamsCallParkPolicies')
BEGIN
	ALTER TABLE TeamsCallParkPolicies ADD CONSTRAINT [AK_TeamsCallParkPolicies] UNIQUE (TeamsUserPlanId)
END
GO
IF NOT EXISTS (select * from sys.objects where name='AK_TeamsChannelsPolicies')
BEGIN
	ALTER TABLE TeamsChannelsPolicies ADD CONSTRAINT [AK_TeamsChannelsPolicies] UNIQUE (TeamsUserPlanId)
END
GO
IF NOT EXISTS (select * from sys.objects where name='AK_TeamsMeetingBroadcastPolicies')
BEGIN
	ALTER TABLE TeamsMeetingBroadcastPolicies ADD CONSTRAINT [AK_TeamsMeetingBroadcastPolicies] UNIQUE (TeamsUserPlanId)
END
GO
IF NOT EXISTS (select * from sys.objects where name='AK_TeamsMeetingPolicies')
BEGIN
	ALTER TABLE TeamsMeetingPolicies ADD CONSTRAINT [AK_TeamsMeetingPolicies] UNIQUE (TeamsUserPlanId)
END
GO
IF NOT EXISTS (select * from sys.objects where name='AK_TeamsMessagingPolicies')
BEGIN
	ALTER TABLE TeamsMessagingPolicies ADD CONSTRAINT [AK_TeamsMessagingPolicies] UNIQUE (TeamsUserPlanId)
END
GO
IF NOT EXISTS (select * from sys.objects where name='AK_TeamsUpdateManagementPolicies')
BEGIN
	ALTER TABLE TeamsUpdateManagementPolicies ADD CONSTRAINT [AK_TeamsUpdateManagementPolicies] UNIQUE (TeamsUserPlanId)
END
GO


IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TeamsNormalizationRules')
BEGIN
	CREATE TABLE [dbo].[TeamsNormalizationRules](
		[Id] [int] IDENTITY(1,1) NOT NULL,
		[Description] nvarchar(256) NULL,
		Pattern nvarchar(50) NOT NULL,
		Translation nvarchar(50) NOT NULL,
		IsInternalExtension bit NOT NULL,
		DialPlanId int NOT NULL,

		BeginWith int NULL,
		[Length] int NULL,
		LengthExactly bit NOT NULL,
		RemoveFromStart int NULL,
		AddToBegin nvarchar(50) NULL,

	    CONSTRAINT [PK_TeamsNormalizationRules] PRIMARY KEY CLUSTERED 
		(
			[Id] ASC
		),
		CONSTRAINT [FK_TeamsNormalizationRules] FOREIGN KEY (DialPlanId) REFERENCES TeamsDialPlans ([Id]) ON DELETE CASCADE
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
