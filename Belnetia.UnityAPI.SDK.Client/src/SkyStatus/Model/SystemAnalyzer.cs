/*
 * SystemAnalyzerScore is an int while the three part scores are strings, so this type does no
 * arithmetic linking them.
 */
namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class SystemAnalyzer
    {
        public int SystemAnalyzerScore { get; set; }

        public string HardwareScore { get; set; }

        public string SoftwareScore { get; set; }

        public string ThreatsScore { get; set; }
    }
}
