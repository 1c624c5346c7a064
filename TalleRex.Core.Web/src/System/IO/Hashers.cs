using System.Diagnostics.Eventing;
using System.IO.Pipes;
using System.Resources;

namespace System.IO
{
    /// <summary>
    /// Lists the hash algorithms that can be chosen, where Default is simply MD5.
    /// </summary>
    public enum Hashers
    {
        None = 0,
        MD5 = 1,
        SHA1 = 2,
        SHA256 = 3,
        /// <summary>
        /// Default has the same value as MD5, so the two compare equal.
        /// </summary>
        Default = MD5,
    }
}
