using System;

namespace TalleRex.Providers.HeliconZoo
{
    /// <summary>A web engine of Helicon Zoo; named by IHeliconZooServer.</summary>
    [Serializable]
    public class HeliconZooEngine
    {
    }
}
