/*
 * Describes an application setting: an id and name, a nullable flag with Enabled, typed int,
 * string and bool values, an installer with parameters, ParentChecker, and PName, PChecker and
 * PEnabled.
 */
namespace TalleRex.Providers.WinAgent
{
    public class AppEntity
    {
        public int SettingID { get; set; }
        public string Name { get; set; }
        public bool? Value { get; set; }
        public bool? Enabled { get; set; }
        public int? IntValue { get; set; }
        public string StringValue { get; set; }
        public bool? BoolValue { get; set; }
        public string Installer { get; set; }
        public string Parameters { get; set; }
        public int ParentChecker { get; set; }
        public string PName { get; set; }
        public bool? PChecker { get; set; }
        public bool? PEnabled { get; set; }
        public string ProgramName { get; set; }
    }
}
