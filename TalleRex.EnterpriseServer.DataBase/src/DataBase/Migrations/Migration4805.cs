/*
 * Adds the MailboxLicenseOpportunities table, which ties an account and an opportunity to an
 * Exchange organization item. Each step checks first, so the migration also succeeds where the
 * table, key or index already exists.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations;

[Migration(4805, "#13454 Add MailboxLicenseOpportunities table")]
public class Migration4805 : Migration
{
    public override void Up()
    {
        if (!Schema.Table("MailboxLicenseOpportunities").Exists())
        {
            Create.Table("MailboxLicenseOpportunities")
                .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                .WithColumn("AccountId").AsInt32().NotNullable()
                .WithColumn("OpportunityId").AsInt32().NotNullable()
                .WithColumn("OrgItemId").AsInt32().NotNullable();
        }

        // The foreign key cascades deletes, so removing an ExchangeOrganizations row also removes
        // its rows here.
        if (!Schema.Table("MailboxLicenseOpportunities").Constraint("FK_MailboxLicenseOpportunities_Orgs").Exists())
        {
            Create.ForeignKey("FK_MailboxLicenseOpportunities_Orgs")
                .FromTable("MailboxLicenseOpportunities").ForeignColumn("OrgItemId")
                .ToTable("ExchangeOrganizations").PrimaryColumn("ItemID")
                .OnDelete(System.Data.Rule.Cascade);
        }

        // The unique index on AccountId allows at most one row per account, and creating it fails
        // if duplicate AccountId values are already present.
        Execute.Sql(@"
IF NOT EXISTS (SELECT NULL FROM sys.indexes WHERE [object_id] = OBJECT_ID(N'[dbo].[MailboxLicenseOpportunities]') AND [name] = N'MailboxLicenseOpportunities_IX')
    CREATE UNIQUE INDEX [MailboxLicenseOpportunities_IX]
        ON [dbo].[MailboxLicenseOpportunities] ([AccountId])
");
    }

    public override void Down()
    {
        throw new NotSupportedException();
    }
}
