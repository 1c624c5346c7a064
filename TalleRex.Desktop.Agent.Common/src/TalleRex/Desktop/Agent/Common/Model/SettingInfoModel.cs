/*
 * One named boolean setting, plus a separate Enabled flag.
 */
namespace TalleRex.Desktop.Agent.Common.Model
{
    public class SettingInfoModel
    {
        public string Name { get; set; }
        public bool Value { get; set; }
        public bool Enabled { get; set; }
    }
}
