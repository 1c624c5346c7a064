/*
 * Enumerations for the data types of asset properties and for asset disposition state. Disposition
 * values start at one, so zero matches no named status.
 */
namespace TalleRex.EnterpriseServer.Base.AssetManager
{
    public enum AssetManagerDataType
    {
        TextField = 0,
        Number = 1,
        CheckBox = 2,
        DropDown = 3,
        IpAddress = 4,
        PhoneNumber = 5,
        /// <summary>
        /// The data type that MultiSelectListMetaData is bound to.
        /// </summary>
        MultipleChoiceQuestions = 6,
        MultiLineTextField = 7,
        Date = 8,
        Image = 9,
        Email = 10
    }

    public enum AssetDispositionStatus
    {
        Issued = 1,
        Unissued = 2,
        Uncollected = 3,
        Unrecoverable = 4,
        Decommissioned = 5
    }

    public enum AssetDispositionSubStatus
    {
        Lost = 1,
        Stolen = 2,
        AccidentalDestruction = 3,
        Abandoned = 4,
        Destroyed = 5,
        DisposedOf = 6,
        Donated = 7
    }
}
