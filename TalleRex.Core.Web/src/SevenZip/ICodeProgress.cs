using System;

namespace TalleRex.Core.SevenZip
{
    /// <summary>
    /// Both values are running totals since coding began, not increments.
    /// </summary>
    public interface ICodeProgress
    {
        /// <summary>
        /// Callback progress function.
        /// </summary>
        /// <param name="inSize">Size of the already processed part of the input data.</param>
        /// <param name="outSize">Size of the already produced part of the output data.</param>
        void SetProgress( Int64 inSize, Int64 outSize );
    }
}
