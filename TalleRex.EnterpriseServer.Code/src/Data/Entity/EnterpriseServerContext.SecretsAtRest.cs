using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Data.Entity
{
    /// <summary>
    /// Tables SecretsAtRestConverter converts (service settings, schedule parameters, invitations, registrar domains), and the
    /// database functions the audit log uses.
    /// </summary>
    public partial class EnterpriseServerContext
    {
        public DbSet<ServicePropertiesEntity> ServiceProperties { get; set; }
        public DbSet<ScheduleTaskParametersEntity> ScheduleTaskParameters { get; set; }
        public DbSet<ScheduleParametersEntity> ScheduleParameters { get; set; }
        public DbSet<PeerInvitationsEntity> PeerInvitations { get; set; }
        public DbSet<DomainRegistrarDomainsEntity> DomainRegistrarDomains { get; set; }
        public DbSet<ServiceItemTypesEntity> ServiceItemTypes { get; set; }

        /// <summary>
        /// The database function dbo.UsersTree, for queries: the owner and, when recursive, every user below it
        /// (the audit log's access filter).
        /// </summary>
        [DbFunction("UsersTree", "dbo")]
        public IQueryable<UsersTreeEntity> UsersTree(int ownerId, bool recursive) => FromExpression(() => UsersTree(ownerId, recursive));

        /// <summary>
        /// The text encrypted by dbo.CYNEDEXEncryptBigStringToBinary (Migration 4581) under the open symmetric key, as
        /// the audit log stores its execution logs.
        /// </summary>
        public byte[] ExecCYNEDEXEncryptBigStringToBinary(string text)
        {
            return OpenCryptoKey(db => db.Database
                .SqlQuery<byte[]>($"SELECT dbo.CYNEDEXEncryptBigStringToBinary({text}) AS [Value]")
                .AsEnumerable()
                .First());
        }
    }
}
