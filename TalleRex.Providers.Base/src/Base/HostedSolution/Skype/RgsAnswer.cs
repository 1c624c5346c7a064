/*
 * Links a DTMF response and a list of voice responses to the call action an answer triggers.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsAnswer
    {
        public string Name { get; set; }
        public RgsCallAction Action { get; set; }
        public string DtmfResponse { get; set; }
        public List<string> VoiceResponseList { get; set; }
    }
}
