using System.IO;

namespace TalleRex.Core.SevenZip
{
    /// <summary>
    /// IWriteCoderProperties interface can be used to write decoder properties.
    /// If coder just copies input data to ouput as parameter, it's not necessary to write properties.
    /// This operation can executed any time, but usually it's better to call it after coder use.
    /// </summary>
    public interface IWriteCoderProperties
    {
        /// <summary>
        /// WriteCoderProperties can be called any time, probably, after encoding finishing.
        /// </summary>
        void WriteCoderProperties( Stream outStream );
    }
}
