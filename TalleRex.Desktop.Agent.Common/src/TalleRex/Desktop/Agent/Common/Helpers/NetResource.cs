/*
 * Describes a network resource; a C# struct is laid out sequentially by default, so these fields
 * must keep their order.
 */
namespace TalleRex.Desktop.Agent.Common.Helpers
{
    public struct NetResource
    {
        public uint dwScope;
        public uint dwType;
        public uint dwDisplayType;
        public uint dwUsage;
        public string lpLocalName;
        public string lpRemoteName;
        public string lpComment;

        public string lpProvider;
    }
}
