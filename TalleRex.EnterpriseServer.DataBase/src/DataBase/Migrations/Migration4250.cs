using System;
using System.Data;
using System.Runtime.InteropServices.ComTypes;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4250, "#11900 [Settings > Policies > Asset Manager] Cannot remove Asset")]
    public class Migration4250 : FluentMigrator.Migration
    {
        /// <summary>
        /// After this runs, deleting a row in AssetManagerSections also deletes its
        /// AssetManagerCategories rows instead of being blocked by them. The old key must be
        /// dropped first.
        /// </summary>
        public override void Up()
        {
			//Drop existing constraint on SectionId, because it has wrong behavior.
			Execute.Sql(@"EXEC dbo.DropFk @table='AssetManagerCategories', @column='SectionId';");

			//Add correct constraint on SectionId with cascade behavior on delete.
			Create
				.ForeignKey("FK_AssetManagerSections_AssetManagerCategories")
				.FromTable("AssetManagerCategories").InSchema("dbo").ForeignColumn("SectionId")
				.ToTable("AssetManagerSections").InSchema("dbo").PrimaryColumn("Id")
				.OnDelete(Rule.Cascade);
				
		}

		public override void Down()
        {
            throw new NotSupportedException();
        }
	}
}
