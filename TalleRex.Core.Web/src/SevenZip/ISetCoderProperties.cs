namespace TalleRex.Core.SevenZip
{
    /// <summary>
    /// propIDs and properties are parallel arrays: properties[i] is the value for propIDs[i], so
    /// their lengths must match.
    /// </summary>
    public interface ISetCoderProperties
    {
        /// <summary>
        /// if coder just copies input data to ouput as parameter, it's not necessary to set properties.
        /// or that coder suports encryption.
        /// Call ISetCoderProperties just after coder creating.
        /// </summary>
        /// <param name="propIDs">Array of propIDs.</param>
        /// <param name="properties">Pointer to array of property values for encoder to set.</param>
        void SetCoderProperties( CoderPropID[] propIDs, object[] properties );
    }
}
