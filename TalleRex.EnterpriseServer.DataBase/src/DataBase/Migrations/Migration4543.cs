/*
 * Creates the PublicLinksHistory table, with one row per visit to a public link holding the visit
 * time and an optional client IP address, and ties each row to PublicLinks by a cascading foreign
 * key. Both steps check for existing objects first, so a rerun adds nothing.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4543, "[#13261] Public Links History")]
public class Migration4543: Migration
{
    public override void Up()
    {
        if (!Schema.Table("PublicLinksHistory").Exists())
        {
            // 45 characters fits the longest textual IPv6 form, an IPv4-mapped address.
            Create.Table("PublicLinksHistory")
                .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                .WithColumn("PublicLinkId").AsInt32().NotNullable()
                .WithColumn("VisitTime").AsDateTime().NotNullable()
                .WithColumn("IpAddress").AsString(45).Nullable(); 
        }
        
        if (!Schema.Table("PublicLinksHistory").Constraint("FK_PublicLinksHistory_PublicLinks").Exists())
        {
            // Because of the cascade, deleting a public link also removes its visit history, and a
            // changed Id is carried into the history rows.
            Create.ForeignKey("FK_PublicLinksHistory_PublicLinks")
                .FromTable("PublicLinksHistory")
                .ForeignColumn("PublicLinkId")
                .ToTable("PublicLinks")
                .PrimaryColumn("Id")
                .OnDeleteOrUpdate(System.Data.Rule.Cascade);        
        }
    }

    public override void Down()
    {
    }
}
