// Stand-in for TiktokenSharp's TikToken, which no registry serves: encoding, decoding and counting are handed on to
// the served Tiktoken package (cl100k_base for the GPT-4 / GPT-3.5 / text-embedding models, o200k_base for GPT-4o).
using System;
using System.Collections.Generic;
using System.Linq;
using Tiktoken;

namespace TiktokenSharp
{
    public class TikToken
    {
        private readonly Encoder _encoder;

        private TikToken(Encoder encoder) => _encoder = encoder;

        /// <summary>The encoding the model uses; an unknown model name throws.</summary>
        public static TikToken EncodingForModel(string modelName) => new TikToken(ModelToEncoder.For(modelName));

        /// <summary>The token ids of the text. Special tokens are read as plain text.</summary>
        public List<int> Encode(string text, object allowedSpecial = null, object disallowedSpecial = null) =>
            _encoder.Encode(text ?? string.Empty).ToList();

        public string Decode(List<int> tokens) => _encoder.Decode(tokens);
    }
}
