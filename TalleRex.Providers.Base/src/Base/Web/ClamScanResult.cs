using System;
using System.Collections.Generic;

namespace TalleRex.Providers.Web
{
    public enum ClamScanResults
    {
        Unknown, Clean, VirusDetected, Error, Skipped
    }

    /// <summary>
    /// Records one detection: the file, the virus name and the time it was added.
    /// </summary>
    [AutoDataContract]
    public class ClamScanInfectedFile
    {
        public string FileName { get; set; }
        public string VirusName { get; set; }
        public DateTime AddedTime { get; set; }
    }

    [AutoDataContract]
    public class ClamScanResult
    {
        /// <summary>
        /// Raw scanner output, kept next to the parsed fields.
        /// </summary>
        public string RawResult { get; set; }

        /// <summary>
        /// Lower-case property name, which is used as is when serialized.
        /// </summary>
        public string siteName { get; set; }
        public ClamScanResults Result { get; set; }
        /// <summary>
        /// Not initialized, so it is null until it is set.
        /// </summary>
        public List<ClamScanInfectedFile> InfectedFiles { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int ScanId { get; set; }
    }
}
