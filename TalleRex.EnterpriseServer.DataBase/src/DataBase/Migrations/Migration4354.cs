/*
 * Creates three tables that record check-in changes. A CheckInHistory row holds one change: the
 * account it concerns, before and after duration and site values, a timestamp and an optional
 * editor. Two child tables attach customer ids and ticket ids to a history row, each with a
 * boolean flag. Down drops all three tables.
 */
using System.Data;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4354, "#12577, [Checkin/out] Tracking History of CheckIn changes")]
    public class Migration4354 : Migration
    {
        public override void Up()
        {
            // Each table is created only when it is missing, so a table that already exists is
            // left as it is, even if its columns differ.
            if (!this.Schema.Table("CheckInHistory").Exists())
            {
                Create.Table("CheckInHistory")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("CheckInUserId").AsInt32().NotNullable().ForeignKey("ExchangeAccounts", "AccountID")
                    .WithColumn("ChangeType").AsInt32().NotNullable()
                    .WithColumn("DurationBefore").AsInt32().Nullable()
                    .WithColumn("DurationAfter").AsInt32().Nullable()
                    .WithColumn("SiteBefore").AsInt32().Nullable()
                    .WithColumn("SiteAfter").AsInt32().Nullable()
                    .WithColumn("Date").AsDateTime().NotNullable()
                    .WithColumn("EditorId").AsInt32().Nullable().ForeignKey("Users", "UserID")
                ;
            }

            if (!this.Schema.Table("CheckInHistoryCustomers").Exists())
            {
                // Both foreign keys cascade, so deleting a CheckInHistory row or a Users row also
                // deletes its linked rows here. CheckInHistory must already exist when this table
                // is created.
                Create.Table("CheckInHistoryCustomers")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("CheckInHistoryId").AsInt32().NotNullable().ForeignKey("CheckInHistory", "Id").OnDelete(Rule.Cascade)
                    .WithColumn("CustomerId").AsInt32().NotNullable().ForeignKey("Users", "UserID").OnDelete(Rule.Cascade)
                    .WithColumn("BeforeAfterFlag").AsBoolean().NotNullable()
                ;
            }

            if (!this.Schema.Table("CheckInHistoryTickets").Exists())
            {
                // TicketId has no foreign key, so the database does not check that the ticket id
                // exists.
                Create.Table("CheckInHistoryTickets")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("CheckInHistoryId").AsInt32().NotNullable().ForeignKey("CheckInHistory", "Id").OnDelete(Rule.Cascade)
                    .WithColumn("TicketId").AsInt32().NotNullable()
                    .WithColumn("BeforeAfterFlag").AsBoolean().NotNullable()
                ;
            }
        }

        public override void Down()
        {
            // The child tables are dropped first because their foreign keys point at
            // CheckInHistory. Unlike Up, these drops have no existence check.
            Delete.Table("CheckInHistoryTickets");
            Delete.Table("CheckInHistoryCustomers");
            Delete.Table("CheckInHistory");
        }
    }
}
