/*
 * Rewrites three country names in dbo.Countries using HTML character references, such as &ccedil;
 * in place of the accented letter, matching each row by its country code.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(4287, "#10495, Error Displayed When Changing Country to 'United States Minor Outlying Islands'")]
    public class Migration4287 : Migration
    {
        /// <summary>
        /// Matching on Code rather than Name finds each row whatever its current spelling, and a
        /// rerun sets the same values again.
        /// </summary>
        public override void Up()
        {
            // The doubled quote in C&ocirc;te d''Ivoire is the SQL escape for one apostrophe.
            Execute.Sql(@"
UPDATE dbo.Countries SET Name = 'Cura&ccedil;ao' WHERE Code = 'CW'
UPDATE dbo.Countries SET Name = 'C&ocirc;te d''Ivoire' WHERE Code = 'CI'
UPDATE dbo.Countries SET Name = 'S&atilde;o Tom&eacute; and Pr&iacute;ncipe' WHERE Code = 'ST'
");
        }

        public override void Down()
        {
            throw new System.NotSupportedException();
        }
    }
}
