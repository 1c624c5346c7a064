/*
 * Carries an antivirus product's status and manufacturer as two plain strings.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class DeviceInfo_AntivirusInfo
    {
        public string Status { get; set; }
        public string Manufacturer { get; set; }
    }
}
