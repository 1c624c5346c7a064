namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One operating-system group whose computers a WSUS server puts into the feature-update group
    /// (the WsusOsForFeatureUpdateGroup setting holds an array of these; the WSUS sync sends them and
    /// the policy report lists them by name). The group is
    /// held by its name as stored in the setting.
    /// </summary>
    public class WsusOsGroup
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
