/*
 * Holds a text-to-speech prompt and an audio file prompt.
 */
using System;

namespace TalleRex.Providers.Base.HostedSolution.Skype
{
    [Serializable]
    public class RgsPrompt
    {
        public string TextToSpeechPrompt { get; set; }
        public RgsAudioFile AudioFilePrompt { get; set; }
    }
}
