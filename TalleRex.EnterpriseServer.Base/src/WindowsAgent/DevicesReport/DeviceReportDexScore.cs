/*
 * Carries a device's DEX result. Overall is a nullable int, so a missing score stays null, while
 * the band, reasons and timestamp are text.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;

public class DeviceReportDexScore
{
    [DisplayName("DEX score")]
    public int? Overall { get; set; }

    [DisplayName("DEX band")]
    public string Band { get; set; }

    [DisplayName("DEX issues")]
    public string Reasons { get; set; }

    [DisplayName("DEX generated")]
    public string GeneratedUtc { get; set; }
}
