/*
 * Runtime kinds stored as a short: Unknown 0, NetFX 1, Mono 2, CoreCLR 3.
 */
namespace TalleRex.Providers.Base.Core
{
    public enum Runtimes : short
    {
        Unknown = 0x0000,
        NetFX = 0x0001,
        Mono = 0x0002,
        CoreCLR = 0x0003
    }
}
