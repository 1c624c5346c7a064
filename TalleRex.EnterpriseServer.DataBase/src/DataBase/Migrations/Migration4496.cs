/*
 * Creates SupportServiceLevelsLicenses, which links a support service level to an offer by LevelId
 * and OfferId, with an index on that pair.
 */
using FluentMigrator;
using TalleRex.EnterpriseServer.DataBase.Extensions;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4496L, "#13306: Active User Creation – Service Level Defaults & Form Enhancements")]
    public class Migration4496 : Migration
    {

        public override void Up()
        {
            // A table with any columns counts as existing, so reruns skip the whole block. Both
            // foreign keys cascade, so deleting a service level or an O365 offer also deletes its
            // link rows.
            Execute.Sql(@"
IF NOT EXISTS (SELECT * FROM information_schema.columns WHERE TABLE_NAME = 'SupportServiceLevelsLicenses')
BEGIN
	CREATE TABLE SupportServiceLevelsLicenses (
			Id int not null identity PRIMARY KEY,
			LevelId int not null,
			OfferId nvarchar(200) not null
		);

	CREATE INDEX SupportServiceLevelsLicenses_IX on SupportServiceLevelsLicenses (LevelId, OfferId);

	ALTER TABLE [dbo].[SupportServiceLevelsLicenses] WITH CHECK ADD  CONSTRAINT [FK_SupportServiceLevelsLicenses_ServiceLevels] FOREIGN KEY([LevelId])
			REFERENCES [dbo].[SupportServiceLevels] ([LevelId])
			ON DELETE CASCADE;

	ALTER TABLE [dbo].[SupportServiceLevelsLicenses] WITH CHECK ADD  CONSTRAINT [FK_SupportServiceLevelsLicenses_Offers] FOREIGN KEY([OfferId])
			REFERENCES [dbo].[O365Offers] ([OfferId])
			ON DELETE CASCADE;

END
GO
            ");
        }

        public override void Down()
        {
        }


    }
}
