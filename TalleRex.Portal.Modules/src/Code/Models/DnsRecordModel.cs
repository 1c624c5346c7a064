/*
 * Pairs an O365Record with a NetRecord and compares their formatted record data. Each pair can
 * then report whether the NetRecord has any data and whether both values match exactly.
 */
using TalleRex.Providers.DNS;

namespace TalleRex.Portal.Code.Models
{
    public class DnsRecordModel
    {
        public DnsRecord O365Record { get; set; }
        public DnsRecord NetRecord { get; set; }

        public string O365Value
        {
            get { return O365Record?.FormatedRecordData; }
        }

        public string NetValue
        {
            get { return NetRecord?.FormatedRecordData; }
        }

        public bool IsExist
        {
            get { return !string.IsNullOrEmpty(NetValue); }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison. When both records are null, both values are null and
        /// this returns true.
        /// </summary>
        public bool IsEqual
        {
            get
            {
                return string.Equals(O365Value, NetValue);
            }
        }

        public int Index { get; set; }

    }
}
