namespace TalleRex.EnterpriseServer.Base.CheckIn
{
    /// <summary>
    /// Implicit values from 0; the order is part of the stored meaning.
    /// </summary>
    public enum CheckInType
    {
        CheckInWasChanged,
        CheckInWasDeleted,
        CheckInWasAdded,
        LunchWasChanged,
        LunchWasDeleted,
        LunchWasAdded,
        CheckOut
    }
}
