/*
 * Pairs a call action type with the prompt, question, queue name or URI it may use.
 */
using System;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsCallAction
    {
        public CallActionType Action { get; set; }
        public RgsPrompt Prompt { get; set; }
        public RgsQuestion Question { get; set; }
        public string QueueName { get; set; }
        public string Uri { get; set; }
    }
}
