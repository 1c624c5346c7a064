/*
 * Version 4480 adds the PublicLinks table with a foreign key to Users, then removes two stored
 * procedures and the PasswordsAccessTokens table. Every step checks for existence first, so
 * running Up against a database that already has part of this applied skips those parts instead of
 * failing.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using FluentMigrator.Runner;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4480, "#13256 [Public Links] Create db tables + Move Password View to Public Links")]
    public class Migration4480 : Migration
    {
        public override void Up()
        {
            // The table and its foreign key are created together inside this check, so the key is
            // never added to a PublicLinks table that already exists.
            if (!Schema.Table("PublicLinks").Exists())
            {
                Create.Table("PublicLinks")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("UserId").AsInt32().NotNullable()
                    .WithColumn("Link").AsString(512).NotNullable()
                    .WithColumn("LinkType").AsInt32().NotNullable()
                    .WithColumn("CreatedDate").AsDateTimeOffset().NotNullable()
                    .WithColumn("ExpirationDate").AsDateTimeOffset().NotNullable()
                    .WithColumn("DataJson").AsString(int.MaxValue).Nullable();

                Create.ForeignKey("FK_PublicLinks_Users")
                    .FromTable("PublicLinks").ForeignColumn("UserId")
                    .ToTable("Users").PrimaryColumn("UserId");
            }

            // OBJECT_ID with type 'P' returns NULL unless a stored procedure of that name exists,
            // so the DROP runs only when there is one.
            Execute.Sql(@"IF OBJECT_ID('dbo.GetPasswordsInfoByGeneralAccessTokenId', 'P') IS NOT NULL
                      DROP PROCEDURE dbo.GetPasswordsInfoByGeneralAccessTokenId;");

            Execute.Sql(@"IF OBJECT_ID('dbo.AddPasswordsAccessTokens', 'P') IS NOT NULL
                      DROP PROCEDURE dbo.AddPasswordsAccessTokens;");

            if (Schema.Table("PasswordsAccessTokens").Exists())
            {
                Delete.Table("PasswordsAccessTokens");
            }
        }

        public override void Down()
        {
        }
    }
}
