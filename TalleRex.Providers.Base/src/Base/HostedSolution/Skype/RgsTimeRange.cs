/*
 * Holds open and close times as strings, with no parsing.
 */
using System;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsTimeRange
    {
        public string OpenTime { get; set; }
        public string CloseTime { get; set; }
    }
}
