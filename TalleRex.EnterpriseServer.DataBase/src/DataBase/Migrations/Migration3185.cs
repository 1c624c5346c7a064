/*
 * For GeneralSettings rows of ExchangeOrganizationSettings whose decrypted Xml has
 * EnableEMSComplianceMonitoring set to false, switches
 * EmsSettingsDoNotSendMfaComplianceEmailToUsers from false to true and stores the Xml encrypted
 * again.
 */
using FluentMigrator;

namespace TalleRex.EnterpriseServer.DataBase.Migrations
{
    [Migration(3185, "#4261: EMS Settings - Removing of option Enable EMS Compliance Monitoring. Support existing data")]
    public class Migration3185 : Migration
    {
        public override void Up()
        {
            // OpenCYNEDEXKey runs before and CloseCYNEDEXKey after every NewBigFieldDecrypt and
            // NewBigFieldEncrypt call. LIKE and REPLACE match the exact tag text, so rows with
            // other spacing or a true value are left as they are.
            Execute.Sql(
@"EXEC OpenCYNEDEXKey

IF EXISTS(SELECT * FROM ExchangeOrganizationSettings WHERE SettingsName = 'GeneralSettings'
AND dbo.NewBigFieldDecrypt(Xml) like '%<EnableEMSComplianceMonitoring>false</EnableEMSComplianceMonitoring>%')
BEGIN
	UPDATE ExchangeOrganizationSettings 
	SET [Xml] = dbo.NewBigFieldEncrypt(REPLACE(dbo.NewBigFieldDecrypt(Xml),'<EmsSettingsDoNotSendMfaComplianceEmailToUsers>false</EmsSettingsDoNotSendMfaComplianceEmailToUsers>', '<EmsSettingsDoNotSendMfaComplianceEmailToUsers>true</EmsSettingsDoNotSendMfaComplianceEmailToUsers>'))
	WHERE SettingsName = 'GeneralSettings'
	AND dbo.NewBigFieldDecrypt(Xml) like '%<EnableEMSComplianceMonitoring>false</EnableEMSComplianceMonitoring>%'
END

EXEC CloseCYNEDEXKey");
        }

        public override void Down()
        {
        }
    }
}
