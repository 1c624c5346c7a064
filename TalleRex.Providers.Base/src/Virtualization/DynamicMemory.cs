using System;

namespace TalleRex.Providers.Virtualization
{
    /// <summary>A machine's dynamic memory: on/off, minimum and maximum
    /// in MB, buffer percentage and priority, as TalleRex.Portal.Modules's create-by-template wizard sets them.</summary>
    [Serializable]
    public class DynamicMemory
    {
        public bool Enabled { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Buffer { get; set; }
        public int Priority { get; set; }
    }
}
