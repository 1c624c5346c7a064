/*
 * Stores the static map image endpoint URL as a SystemSettings row with settings name AzureMapsAPI
 * and property AzureMapsAPIUrl, but only when that pair is not already present.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3008, "#2300. Geolocation - map and more info in Notifications. Add url for azure maps API")]
    public class Migration3008 : Migration
    {
        public override void Up()
        {
            // The INSERT lists no columns, so its four values must match the table's column order.
            // The last value is stored as NULL.
            Execute.Sql("IF NOT EXISTS (SELECT * FROM SystemSettings WHERE SettingsName='AzureMapsAPI' AND PropertyName = 'AzureMapsAPIUrl')\r\nBEGIN\r\n\tINSERT INTO SystemSettings\r\n\tVALUES('AzureMapsAPI', 'AzureMapsAPIUrl', 'https://atlas.microsoft.com/map/static/png?api-version=1.0', NULL)\r\nEND\r\nGO");
        }

        public override void Down()
        {
        }
    }
}
