/*
 * Creates a table that links a pending active-user request to an external ticket ID, with one link
 * per request. Each step has an existence check, so a partly applied run can be repeated.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4802, "#13233 Add PendingActiveUserRequestConnectWiseTickets table")]
    public class Migration4802 : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("PendingActiveUserRequestConnectWiseTickets").Exists())
            {
                // TicketId is text of up to 50 characters; CreatedDate defaults to the current UTC
                // time and IsTicketClosed to false when an insert omits them.
                Create.Table("PendingActiveUserRequestConnectWiseTickets")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("ItemId").AsInt32().NotNullable()           // PendingActiveUserRequests.Id
                    .WithColumn("TicketId").AsString(50).NotNullable()      // CW ticket Id (varchar)
                    .WithColumn("CreatedDate").AsDateTimeOffset().NotNullable().WithDefaultValue(SystemMethods.CurrentUTCDateTime) // UTC at insert
                    .WithColumn("IsTicketClosed").AsBoolean().NotNullable().WithDefaultValue(false);
            }

            if (!Schema.Table("PendingActiveUserRequestConnectWiseTickets").Constraint("FK_PendingActiveUserRequestConnectWiseTickets_UserRequest").Exists())
            {
                // Cascade delete removes a request's ticket link along with the request.
                Create.ForeignKey("FK_PendingActiveUserRequestConnectWiseTickets_UserRequest")
                    .FromTable("PendingActiveUserRequestConnectWiseTickets").ForeignColumn("ItemId")
                    .ToTable("PendingActiveUserRequests").PrimaryColumn("Id")
                    .OnDelete(System.Data.Rule.Cascade);
            }

            // The unique index on ItemId allows at most one ticket row per request, so a second
            // insert for the same request fails.
            Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM sys.indexes WHERE [object_id] = OBJECT_ID(N'[dbo].[PendingActiveUserRequestConnectWiseTickets]') AND [name] = N'UX_PendingActiveUserRequestConnectWiseTickets_ItemId')
    CREATE UNIQUE INDEX [UX_PendingActiveUserRequestConnectWiseTickets_ItemId]
        ON [dbo].[PendingActiveUserRequestConnectWiseTickets] ([ItemId])
");
        }

        public override void Down() { }
    }
}
