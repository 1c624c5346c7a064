/*
 * Creates OrganizationServiceLevels with an identity integer key, a required Name of up to 255
 * characters and an optional Description sized with int.MaxValue. The table is created only when
 * it does not already exist.
 */
using FluentMigrator;
using System;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4588, "#13586: [Organization] Organization Service Level")]
    public class Migration4588 : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("OrganizationServiceLevels").Exists())
            {
                Create.Table("OrganizationServiceLevels")
                    .WithColumn("Id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("Name").AsString(255).NotNullable()
                    .WithColumn("Description").AsString(int.MaxValue).Nullable();
            }
        }

        public override void Down()
        {
        }
    }
}
