namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class EmailSignaturesEntity
    {
        // EmailSignatures.Name (018's AddEmailSignature inserts it): the signature's name the UserRoles texts show.
        public string Name { get; set; }
    }
}
