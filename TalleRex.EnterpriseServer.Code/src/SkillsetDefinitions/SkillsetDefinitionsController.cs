/*
 * Stores and reads skillset definitions and the skill assignments that refer to them, each method
 * opening and disposing its own database context from the factory. Every query is filtered by the
 * owning userId, so a definition or assignment held under another userId is treated as absent.
 * Reads use no-tracking queries projected straight into lite or extended result objects, with null
 * description text turned into empty strings. Writes create or load a tracked entity and save it
 * in the same context, and deleting a definition is refused while any assignment still points at
 * it. Assignments come back with the description text that matches their level.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Users;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Common;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.CheckIn;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Documentation.Documents;
using TalleRex.Base.Defer;

using TalleRex.EnterpriseServer.Base.SkillsetDefinitions;

namespace TalleRex.EnterpriseServer.Code.SkillsetDefinitions
{

    public partial class SkillsetDefinitionsController: ISkillsetDefinitionsController
    {
        /// <summary>
        /// Source of the short-lived contexts: no context outlives the call that created it, so
        /// nothing tracked leaks between methods.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IUserController _userController;
        private readonly IExchangeServerController _exchangeServerController;
        private readonly IConnectWiseController _connectWiseController;
        private readonly SecurityContext _securityContext;
        private readonly IMailHelper _mailHelper;
        private readonly IPackageController _packageController;
        private readonly IOrganizationController _organizationController;
        private readonly ICheckInApprovalService _checkInApprovalService;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IDocumentsController> _documentsController;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;

        private const string ReviewPageRoute = "/settings/policies/skillset-definition-policy/update-request-review";
        private const string SelfAssessPageRoute = "/account/peers/self-assess";

        /// <summary>
        /// Internal constants are visible to any code in this assembly, not only to this class.
        /// </summary>
        internal const string ProofRootFolderName = "SkillsetUpdateRequests";
        internal const string NotIncludedRefusal = "Skillset self-assessment is not enabled for you. Ask an administrator to tick \"Include In Skillset Self-Assessment\" on your peer page.";
        internal const string OtherAccountRefusal = "A skillset self-assessment can only be made for your own account.";

        /// <summary>
        /// Stores each argument unchanged with no checks, so a null dependency only shows up when
        /// something dereferences it.
        /// </summary>
        public SkillsetDefinitionsController(
            IDbContextFactory dbContextFactory,
            IConnectWiseController connectWiseController,
            IUserController userController,
            IExchangeServerController exchangeServerController,
            SecurityContext securityContext,
            IMailHelper mailHelper,
            IPackageController packageController,
            IOrganizationController organizationController,
            ICheckInApprovalService checkInApprovalService,
            ITaskManager taskManager,
            Defer<IDocumentsController> documentsController,
            Defer<IConnectWisePolicy> connectWisePolicy)
        {
            _documentsController = documentsController;
            _connectWisePolicy = connectWisePolicy;
            _dbContextFactory = dbContextFactory;
            _exchangeServerController = exchangeServerController;
            _userController = userController;
            _connectWiseController = connectWiseController;
            _securityContext = securityContext;
            _mailHelper = mailHelper;
            _packageController = packageController;
            _organizationController = organizationController;
            _checkInApprovalService = checkInApprovalService;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Runs synchronously despite the async methods around it, returning an empty list when the
        /// user owns no definitions; the projection runs in the query, so only the three listed
        /// columns are read.
        /// </summary>
        public List<SkillsetDefinitionLite> GetSkillsetDefinitions(int userId)
        {
            using var dbContext = _dbContextFactory.Create();
            return dbContext.SkillsetDefinitions
                .AsNoTracking()
                .Where(x => x.UserID == userId)
                .Select(c => new SkillsetDefinitionLite
                {
                    Name = c.Name,
                    SkillsetDefinitionId = c.SkillsetDefinitionId,
                    Description = c.Description ?? string.Empty,
                })
                .ToList();
        }

        /// <summary>
        /// A missing id and an id owned by a different userId both end in the same
        /// KeyNotFoundException, so callers cannot tell the two apart.
        /// </summary>
        public async Task<SkillsetDefinitionExt> GetSkillsetDefinition(int userId, int skillsetDefinitionId)
        {
            using var dbContext = _dbContextFactory.Create();
            var skillsetDefinitionEntity = await dbContext.SkillsetDefinitions.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.UserID == userId && x.SkillsetDefinitionId == skillsetDefinitionId);
            if (skillsetDefinitionEntity == null)
            {
                throw new KeyNotFoundException("Skillset Definition not found.");
            }

            return new SkillsetDefinitionExt
            {
                SkillsetDefinitionId = skillsetDefinitionEntity.SkillsetDefinitionId,
                Name = skillsetDefinitionEntity.Name,
                Description = skillsetDefinitionEntity.Description ?? string.Empty,
                BeginnerDescription = skillsetDefinitionEntity.BeginnerDescription ?? string.Empty,
                IntermediateDescription = skillsetDefinitionEntity.IntermediateDescription ?? string.Empty,
                AdvancedDescription = skillsetDefinitionEntity.AdvancedDescription ?? string.Empty,
                ExpertDescription = skillsetDefinitionEntity.ExpertDescription ?? string.Empty
            };
        }

        /// <summary>
        /// Values are saved exactly as supplied, nulls included; only the Description in the
        /// returned object is coalesced to an empty string.
        /// </summary>
        public async Task<SkillsetDefinitionLite> AddSkillsetDefinition(int userId, SkillsetDefinitionExt skillsetDefinition)
        {
            using var dbContext = _dbContextFactory.Create();
            var entity = new SkillsetDefinitionsEntity
            {
                UserID = userId,
                Name = skillsetDefinition.Name,
                Description = skillsetDefinition.Description,
                BeginnerDescription = skillsetDefinition.BeginnerDescription,
                IntermediateDescription = skillsetDefinition.IntermediateDescription,
                AdvancedDescription = skillsetDefinition.AdvancedDescription,
                ExpertDescription = skillsetDefinition.ExpertDescription
            };

            // AddAsync only marks the entity as Added; no row exists until SaveChangesAsync runs
            // on the next line.
            await dbContext.SkillsetDefinitions.AddAsync(entity);
            await dbContext.SaveChangesAsync();
            // The id is read after saving, because a store-generated key is only filled into the
            // entity by SaveChangesAsync and would still be its default value before that.
            return new SkillsetDefinitionLite
            {
                SkillsetDefinitionId = entity.SkillsetDefinitionId,
                Name = entity.Name,
                Description = entity.Description ?? string.Empty
            };
        }

        /// <summary>
        /// The owner comes from the userId argument and never from the incoming object, so an
        /// update can neither move a definition to another user nor reach one it does not own.
        /// </summary>
        public async Task UpdateSkillsetDefinition(int userId, SkillsetDefinitionExt skillsetDefinition)
        {
            using var dbContext = _dbContextFactory.Create();
            // Loaded with tracking, unlike the read methods, so the change tracker sees the
            // property assignments below and SaveChangesAsync writes them.
            var entity = await dbContext.SkillsetDefinitions.FirstOrDefaultAsync(
                        x => x.SkillsetDefinitionId == skillsetDefinition.SkillsetDefinitionId && x.UserID == userId);
            if (entity == null)
            {
                throw new KeyNotFoundException("Skillset Definition not found.");
            }

            // Every field is overwritten, so a null or empty value in the input clears the stored
            // text rather than keeping the old one.
            entity.Name = skillsetDefinition.Name;
            entity.Description = skillsetDefinition.Description;
            entity.BeginnerDescription = skillsetDefinition.BeginnerDescription;
            entity.IntermediateDescription = skillsetDefinition.IntermediateDescription;
            entity.AdvancedDescription = skillsetDefinition.AdvancedDescription;
            entity.ExpertDescription = skillsetDefinition.ExpertDescription;

            await dbContext.SaveChangesAsync();
        }

        public async Task DeleteSkillsetDefinition(int userId, int skillsetDefinitionId)
        {
            using var dbContext = _dbContextFactory.Create();
            // Ownership is checked first, so a definition that is missing or belongs to someone
            // else raises KeyNotFoundException before assignments are looked at.
            var entity = dbContext.SkillsetDefinitions.FirstOrDefault(
                        x => x.SkillsetDefinitionId == skillsetDefinitionId && x.UserID == userId);
            if (entity == null)
            {
                throw new KeyNotFoundException("Skillset Definition not found.");
            }

            // Check if skillset definition has any skill assignments
            var hasSkillAssignments = await dbContext.UserSkillAssignments
                .AnyAsync(x => x.SkillsetDefinitionId == skillsetDefinitionId);
            if (hasSkillAssignments)
            {
                throw new InvalidOperationException("Cannot delete skillset definition because it has existing skill assignments. Please remove all skill assignments first.");
            }

            // Remove only marks the tracked entity as Deleted; the row goes when the save below
            // succeeds.
            dbContext.SkillsetDefinitions.Remove(entity);
            await dbContext.SaveChangesAsync();
        }

        /// <summary>
        /// Returns one entry per distinct UserIdentifier among this user's assignments; for example
        /// three assignments, two under "a" and one under "b", give two entries holding two and one
        /// skills. Email and name fields are left empty here.
        /// </summary>
        public async Task<List<UserSkills>> GetUserSkillsAsync(int userId)
        {
            using var dbContext = _dbContextFactory.Create();
            // The Include calls add nothing to a projected query; the joins come from the
            // navigation properties read inside Select.
            var skillAssignments = await dbContext.UserSkillAssignments
                .AsNoTracking()
                .Include(x => x.SkillsetDefinition)
                .Include(x => x.Certification)
                .Where(x => x.UserID == userId)
                .GroupBy(x => x.UserIdentifier)
                .Select(g => new UserSkills
                {
                    Identifier = g.Key,
                    Email = "",
                    FirstName = "",
                    LastName = "",
                    Skills = g.Select(s => new UserSkillAssignment()
                    {
                        UserIdentifier = s.UserIdentifier,
                        SkillsetDefinitionId = s.SkillsetDefinitionId,
                        SkillsetName = s.SkillsetDefinition.Name,
                        SkillsetDescription = s.SkillsetDefinition.Description,
                        Level = (SkillLevel)s.Level,
                        Source = (SkillSource)s.Source,
                        CertificationId = s.CertificationId,
                        CertificationName = s.Certification != null ? s.Certification.Name : null,
                        LevelDescription = s.Level == (byte)SkillLevel.Beginner ? s.SkillsetDefinition.BeginnerDescription ?? string.Empty :
                        s.Level == (byte)SkillLevel.Intermediate ? s.SkillsetDefinition.IntermediateDescription ?? string.Empty :
                        s.Level == (byte)SkillLevel.Advanced ? s.SkillsetDefinition.AdvancedDescription ?? string.Empty :
                        s.Level == (byte)SkillLevel.Expert ? s.SkillsetDefinition.ExpertDescription ?? string.Empty : string.Empty
                    }).ToArray()
                })
                .ToListAsync();

            return skillAssignments ?? new List<UserSkills>();
        }

        /// <summary>
        /// Always returns an object, even when nothing matches, with Identifier copied from the
        /// argument and Skills as an empty array in that case.
        /// </summary>
        public async Task<UserSkills> GetUserSkillsAsync(int userId, string userIdentifier)
        {
            using var dbContext = _dbContextFactory.Create();
            // Unlike the grouped overload, this projection also fills IsCertificateOverrided.
            var skillsInDb = await dbContext.UserSkillAssignments
                .AsNoTracking()
                .Include(x => x.SkillsetDefinition)
                .Include(x => x.Certification)
                .Where(x => x.UserID == userId && x.UserIdentifier == userIdentifier)
                .Select(s => new UserSkillAssignment()
                {
                    UserIdentifier = s.UserIdentifier,
                    SkillsetDefinitionId = s.SkillsetDefinitionId,
                    SkillsetName = s.SkillsetDefinition.Name,
                    SkillsetDescription = s.SkillsetDefinition.Description,
                    Level = (SkillLevel)s.Level,
                    Source = (SkillSource)s.Source,
                    CertificationId = s.CertificationId,
                    CertificationName = s.Certification != null ? s.Certification.Name : null,
                    IsCertificateOverrided = s.IsCertificateOverrided,
                    LevelDescription = s.Level == (byte)SkillLevel.Beginner ? s.SkillsetDefinition.BeginnerDescription ?? string.Empty :
                        s.Level == (byte)SkillLevel.Intermediate ? s.SkillsetDefinition.IntermediateDescription ?? string.Empty :
                        s.Level == (byte)SkillLevel.Advanced ? s.SkillsetDefinition.AdvancedDescription ?? string.Empty :
                        s.Level == (byte)SkillLevel.Expert ? s.SkillsetDefinition.ExpertDescription ?? string.Empty : string.Empty
                })
                .ToArrayAsync();
            return new UserSkills()
            {
                Identifier = userIdentifier,
                Email = "",
                FirstName = "",
                LastName = "",
                Skills = skillsInDb
            };
        }
    }
}
