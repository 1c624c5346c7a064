/*
 * Deletes the stored PurviewInfoProtectionUrl agent setting values that equal one fixed installer
 * address once they are decrypted and trimmed; any other value of that key stays.
 */
using System;
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(5016, "#12184 Purview Information Protection: remove stored old default installer URL")]
    public class Migration5016 : Migration
    {
        public override void Up()
        {
            // dbo.OpenCYNEDEXKey runs first in the same batch, ahead of the DELETE that decrypts
            // each value, and the filter leaves out NULL and empty values.
            Execute.Sql(@"
EXEC dbo.OpenCYNEDEXKey;

DELETE v
FROM WinAgentSettingsValues v
JOIN WinAgentSettingsKeys k ON k.Id = v.KeyId
WHERE k.Name = 'PurviewInfoProtectionUrl'
  AND v.Value IS NOT NULL AND v.Value <> ''
  AND LTRIM(RTRIM(dbo.CYNEDEXDecryptBigString(v.Value))) = 'https://download.microsoft.com/download/4/9/1/491251F7-46BA-46EC-B2B5-099155DD3C27/PurviewInfoProtection.exe';
");
        }
        public override void Down()
        {
            throw new NotImplementedException();
        }
    }
}
