namespace TalleRex.Core.SevenZip
{
    /// <summary>
    /// Takes the raw property bytes, in the form written by IWriteCoderProperties, rather than
    /// typed values.
    /// </summary>
    public interface ISetDecoderProperties
    {
        /// <summary>
        /// If coder just copies input data to ouput as parameter, it's not necessary to set properties.
        /// or that coder suports encryption.
        /// Call ISetDecoderProperties after coder creating.
        /// </summary>
        /// <param name="properties">Pointer to array of property values for decoder to set.</param>
        void SetDecoderProperties( byte[] properties );
    }
}
