namespace TalleRex.EnterpriseServer.Code.ConnectWise.Models.Exceptions;

/// <summary>
/// Exception thrown when a merged ticket is detected during processing.
/// </summary>
public class MergedTicketException : Exception
{
    /// <summary>
    /// Standard exception constructors so it can be thrown with or without a message or inner
    /// cause.
    /// </summary>
    public MergedTicketException()
    {
    }

    public MergedTicketException(string message) : base(message)
    {
    }

    public MergedTicketException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
