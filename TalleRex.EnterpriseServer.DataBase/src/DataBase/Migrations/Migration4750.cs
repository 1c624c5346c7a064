/*
 * Removes one stored procedure by name, and only if sys.objects lists it as a procedure, so
 * running Up when it is already gone does nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    // Drops the legacy GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId stored procedure.
    [Migration(4750, "#13046. Drop legacy GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId stored procedure")]
    public class Migration4750 : Migration
    {
        public override void Up()
        {
            // The existence check on type 'P' lets a database that lacks the procedure pass this
            // step without an error.
            Execute.Sql(@"
IF EXISTS (SELECT * FROM sys.objects WHERE type = 'P' AND name = 'GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId')
    DROP PROCEDURE [dbo].[GetTaggedItemByLinkedItemIdAndTagTypeAndTagTypeId];
");
        }

        public override void Down()
        {
            // No-op: intentional one-way drop.
        }
    }
}
