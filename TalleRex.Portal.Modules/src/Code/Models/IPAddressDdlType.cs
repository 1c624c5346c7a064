/*
 * IP address list kinds, each carrying its display text in a Description attribute.
 */
using System.ComponentModel;

namespace TalleRex.Portal.Code.Models
{
    public enum IPAddressDdlType
    {
        [Description("IP Addresses")]
        Default = 0,
        [Description("Devices IP Addresses")]
        Device = 1,
        [Description("Custom IP Addresses")]
        Custom = 2,
    }
}
