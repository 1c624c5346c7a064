/*
 * Removes what remains of the SkypeOnline user-plan feature: its two tables, its eight stored
 * procedures and the plan column on ExchangeOrganizations.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4285, "Eliminate Remaining SkypeOnlineService")]
    public class Migration4285 : Migration
    {
        public override void Up()
        {
            // SkypeOnlineUserPlans is dropped before SkypeOnlineUsers. None of the drops is
            // guarded, so every object must exist when this runs, and Down cannot bring any of
            // them back.
            Execute.Sql(@"
                drop table [dbo].[SkypeOnlineUserPlans]
                drop table [dbo].[SkypeOnlineUsers]

                drop procedure [dbo].[GetSkypeOnlineUserPlan]
                drop procedure [dbo].[GetSkypeOnlineUserPlanByAccountId]
                drop procedure [dbo].[GetSkypeOnlineUserPlans]
                drop procedure [dbo].[AddSkypeOnlineUserPlan]
                drop procedure [dbo].[UpdateSkypeOnlineUserPlan]
                drop procedure [dbo].[DeleteSkypeOnlineUserPlan]
                drop procedure [dbo].[SetSkypeOnlineUserSkypeOnlineUserPlan]
                drop procedure [dbo].[SetOrganizationDefaultSkypeOnlineUserPlan]

                ALTER TABLE [dbo].[ExchangeOrganizations]
                DROP COLUMN SkypeOnlineUserPlanID;");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
