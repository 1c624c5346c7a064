/*
 * Read-only indexer returning string settings by key; keys must be IConvertible value types.
 */
using TalleRex.Desktop.Agent.Common.Settings.Local;
using System;

namespace TalleRex.Desktop.Agent.Common.Settings
{
    public interface IReadOnlySettings<T> where T : struct, IConvertible
    {
        string this[T key] { get; }
    }
}
