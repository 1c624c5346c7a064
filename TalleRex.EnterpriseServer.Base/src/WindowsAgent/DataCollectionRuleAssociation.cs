/*
 * Carries three string identifiers that link an object to an association.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent;

public class DataCollectionRuleAssociation
{
    public string ObjectId { get; set; }
    public string AssociationId { get; set; }
    public string AssociationName { get; set; }
}
