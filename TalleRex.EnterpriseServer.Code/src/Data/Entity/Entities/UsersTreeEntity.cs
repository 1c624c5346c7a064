using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of the database function dbo.UsersTree(@OwnerID, @Recursive): a user at or below the owner
    /// (EnterpriseServerContext.UsersTree).
    /// </summary>
    [Keyless]
    public class UsersTreeEntity
    {
        public int UserID { get; set; }
    }
}
