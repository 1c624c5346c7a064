namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    public partial class DocumentsEntity
    {
        /// <summary>A private document is seen by its owner only (DocumentationAccessHelper).</summary>
        public bool IsPrivate { get; set; }
    }
}
