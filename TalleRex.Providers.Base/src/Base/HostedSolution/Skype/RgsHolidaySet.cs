/*
 * Identifies a holiday set by identity name and name.
 */
using System;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsHolidaySet
    {
        public string IdentityName { get; set; }
        public string Name { get; set; }
    }
}
