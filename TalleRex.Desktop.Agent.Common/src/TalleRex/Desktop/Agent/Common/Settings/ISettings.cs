/*
 * Adds a writable indexer, which hides the read-only one through new, plus an Enabled flag.
 */
using TalleRex.Desktop.Agent.Common.Settings.Local;
using System;

namespace TalleRex.Desktop.Agent.Common.Settings
{
    public interface ISettings<T> : IReadOnlySettings<T>
        where T : struct, IConvertible
    {
        new string this[T key] { get; set; }
        bool Enabled { get; }
    }
}
