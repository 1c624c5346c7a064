namespace TalleRex.EnterpriseServer.Base.ConnectWise;

/// <summary>
/// A ticket type, sub-type and item combination with the number of tickets that use it.
/// </summary>
public sealed class ConnectWiseTicketType
{
    /// <summary>
    /// It is a service ticket type, e.g. Type_123|SubType_999|Item_998
    /// </summary>
    public string Type { get; set; }

    /// <summary>
    /// It is a service ticket sub-type, e.g. Type_123|SubType_999|Item_998
    /// </summary>
    public string SubType { get; set; }

    /// <summary>
    /// It is a service ticket item, e.g. Type_123|SubType_999|Item_998
    /// </summary>
    public string Item { get; set; }

    /// <summary>
    /// Indicates how many service tickets are associated with ticket type/subtype/item
    /// </summary>
    public int Count { get; set; }
}
