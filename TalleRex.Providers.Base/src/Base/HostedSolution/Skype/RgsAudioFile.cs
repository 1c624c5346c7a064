/*
 * Holds audio file bytes with the file name and a unique name.
 */
using System;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsAudioFile
    {
        public byte[] Content { get; set; }
        public string FileName { get; set; }
        public string UniqueName { get; set; }
    }
}
