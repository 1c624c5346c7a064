/*
 * Makes PublicLinks.Link a required string of up to 2048 characters, but only where that column
 * already exists, so databases without it pass through unchanged.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4492L, "#13256 [Public Links] Create db tables + Move Password View to Public Links")]
    public class Migration4492 : Migration
    {
        public override void Up()
        {
            if (Schema.Table("PublicLinks").Column("Link").Exists())
            {
                // Any existing null values in Link would block the NOT NULL change.
                Alter.Column("Link")
                .OnTable("PublicLinks")
                    .AsString(2048)
                    .NotNullable();
            }


        }


        public override void Down()
        {
        }


    }
}
