/*
 * Moves the HidePoliciesMenuForResellers and HideHostingPlansForResellers rows of UserSettings
 * from the TalleRexPolicy group to ResellerAccountProfilePolicy. Each property gets the same pair
 * of statements: first a delete of existing target rows, then a rename of the source rows. This
 * order means old target rows are never left beside the moved ones.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4494L, "#13280, [Account > Hosting Plan] Reseller Account Profile Policy: Option to Hide Hosting Plans for Resellers")]
    public class Migration4494 : Migration
    {

        public override void Up()
        {
            Execute.Sql(@"
                DELETE FROM [dbo].[UserSettings]
                WHERE [SettingsName] = 'ResellerAccountProfilePolicy'
                  AND [PropertyName] = 'HidePoliciesMenuForResellers';
            ");

            // The rename moves the value from TalleRexPolicy; running after the delete means the
            // moved value replaces any earlier one.
            Execute.Sql(@"
                UPDATE [dbo].[UserSettings]
                SET [SettingsName] = 'ResellerAccountProfilePolicy'
                WHERE [SettingsName] = 'TalleRexPolicy'
                  AND [PropertyName] = 'HidePoliciesMenuForResellers';
            ");


            // Second property, same order. Where no TalleRexPolicy row exists for it, the delete
            // alone removes any earlier ResellerAccountProfilePolicy value and leaves none.
            Execute.Sql(@"
                DELETE FROM [dbo].[UserSettings]
                WHERE [SettingsName] = 'ResellerAccountProfilePolicy'
                  AND [PropertyName] = 'HideHostingPlansForResellers';
            ");

            Execute.Sql(@"
                UPDATE [dbo].[UserSettings]
                SET [SettingsName] = 'ResellerAccountProfilePolicy'
                WHERE [SettingsName] = 'TalleRexPolicy'
                  AND [PropertyName] = 'HideHostingPlansForResellers';
            ");
        }

        public override void Down()
        {
        }


    }
}
