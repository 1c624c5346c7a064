using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of MicrosoftProducts (the columns EsMapper copies to and from MicrosoftProduct).
    /// </summary>
    public partial class MicrosoftProductsEntity
    {
        [Key]
        public string Id { get; set; }
        public string Name { get; set; }
        public string StringId { get; set; }
        public string NameCapitalized { get; set; }

        public virtual global::System.Collections.Generic.ICollection<MicrosoftProductsServicePlansEntity> MicrosoftProductServicePlans { get; set; }
    }
}
