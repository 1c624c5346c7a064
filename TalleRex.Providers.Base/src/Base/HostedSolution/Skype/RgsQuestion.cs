/*
 * Describes a question with its prompt, its possible answers and the prompts used for an invalid
 * answer and for no answer.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsQuestion
    {
        public string Name { get; set; }
        public RgsPrompt Prompt { get; set; }
        public List<RgsAnswer> AnswerList { get; set; }
        public RgsPrompt InvalidAnswerPrompt { get; set; }
        public RgsPrompt NoAnswerPrompt { get; set; }
    }
}
