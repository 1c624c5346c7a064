using System;

namespace TalleRex.Providers.HeliconZoo
{
    /// <summary>A web engine of Helicon Zoo; named by IHeliconZooServer, no line reads its members.</summary>
    [Serializable]
    public class HeliconZooEngine
    {
    }
}
