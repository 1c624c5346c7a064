namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class EmailSignaturesEntity
    {
        // EmailSignatures.Name (TalleRex.EnterpriseServer.DataBase's AddEmailSignature inserts it): the signature's name the UserRoles texts show.
        public string Name { get; set; }
    }
}
