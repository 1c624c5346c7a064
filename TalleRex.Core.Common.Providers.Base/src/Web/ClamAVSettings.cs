/*
 * Settings for reaching and running a ClamAV scanner, held as plain settable properties with no
 * checks of their own.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.Web
{
    [AutoDataContract]
    public class ClamAVSettings
    {

        public string ServerAddress { get; set; }

        /// <summary>
        /// Held as text, so callers parse it before use.
        /// </summary>
        public string ServerPort { get; set; }

        public string DBMirror { get; set; }

        public string DatabaseCustomURLs { get; set; }

        public string ExcludePaths { get; set; }

        public string Path { get; set; }

        public bool Enabled { get; set; }
    }
}
