/*
 * Renames peer accounts whose usernames have the form peer_<digits>_<digits> to names built by
 * PeerUsernameGenerator from the peer's first and last name and its owner's alias. Peers are read
 * through a decrypted user view and filtered in memory, each owner is looked up separately, and
 * the new name is either only reported (dry run) or applied through IUserController. Exceptions
 * are caught and recorded in the returned PeerUsernameMigrationResult.
 */
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Base.Users;
using System.Text.RegularExpressions;

namespace TalleRex.EnterpriseServer.Code.Users
{
    public class PeerUsernameMigrationService : IPeerUsernameMigrationService
    {
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IUserController _userController;
        private readonly PeerUsernameGenerator _usernameGenerator;

        /// <summary>
        /// Matches names such as "peer_12_345" in any letter case; extra text before or after fails
        /// the match.
        /// </summary>
        private static readonly Regex OldFormatRegex = new Regex(@"^peer_\d+_\d+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public PeerUsernameMigrationService(IDbContextFactory dbContextFactory, IUserController userController, PeerUsernameGenerator usernameGenerator)
        {
            _dbContextFactory = dbContextFactory;
            _userController = userController;
            _usernameGenerator = usernameGenerator;
        }

        /// <summary>
        /// In a dry run nothing is written, so a name proposed for one peer is not taken before the
        /// next peer is checked, and two peers can be shown the same proposed name.
        /// </summary>
        public async Task<PeerUsernameMigrationResult> MigratePeerUsernamesAsync(bool dryRun)
        {
            var result = new PeerUsernameMigrationResult
            {
                Success = true,
                Details = new List<PeerMigrationDetail>()
            };

            try
            {
                await using var db = _dbContextFactory.Create();

                // Get decrypted data
                var peers = db.OpenCryptoKey(() =>
                    db.UsersDecrypted
                      .Where(u => u.IsPeer && u.Username != null)
                      .ToList());

                // Filter peers in old format
                peers = peers.Where(u => u.Username != null && OldFormatRegex.IsMatch(u.Username)).ToList();

                // Counts every matched peer, whether or not its rename later succeeds.
                result.TotalProcessed = peers.Count;

                foreach (var peer in peers)
                {
                    var detail = new PeerMigrationDetail
                    {
                        UserId = peer.UserID,
                        OldUsername = peer.Username,
                        Success = false
                    };

                    // A failure on one peer is recorded in its detail and the loop moves on to the
                    // next peer.
                    try
                    {
                        // A null name becomes "user"; the generator also maps blank names to
                        // "user".
                        string firstName = peer.FirstName ?? "user";
                        string lastName = peer.LastName ?? "user";

                        // Get customer for the alias
                        int customerId = peer.OwnerID ?? 1;
                        // The owner record is loaded with the same decrypted view so its company
                        // name can be read.
                        var customer = db.OpenCryptoKey(() =>
                            db.UsersDecrypted
                              .FirstOrDefault(u => u.UserID == customerId));

                        // An empty CompanyName is not null, so it is kept; the generator then
                        // treats it as blank and falls back to "cust" plus the id.
                        string customerAlias = customer?.CompanyName ?? customer?.Username ?? $"cust{customerId}";

                        // Generate new username
                        string newUsername = await _usernameGenerator.GenerateUniqueUsernameAsync(
                            firstName, lastName, customerAlias, customerId);

                        detail.NewUsername = newUsername;

                        if (!dryRun)
                        {
                            // Change username using UserController
                            int changeResult = _userController.ChangeUserUsername(peer.UserID, newUsername, 1);

                            // A negative result counts as failure; the detail is added here, and
                            // continue skips the add at the loop end, so each peer appears once.
                            if (changeResult < 0)
                            {
                                detail.Error = $"Error changing username: code {changeResult}";
                                detail.Success = false;
                                result.ErrorCount++;
                                result.Details.Add(detail);
                                continue;
                            }
                        }

                        detail.Success = true;
                        result.SuccessCount++;
                    }
                    catch (Exception ex)
                    {
                        detail.Error = ex.Message;
                        detail.Success = false;
                        result.ErrorCount++;
                    }

                    result.Details.Add(detail);
                }

                // A dry-run message reports only the number found, since no rename is tried.
                result.Message = dryRun
                    ? $"Migration preview: found {result.TotalProcessed} peers for migration"
                    : $"Migration completed: success - {result.SuccessCount}, errors - {result.ErrorCount}";
            }
            catch (Exception ex)
            {
                // Reached when loading the peers or opening the context fails; details already
                // gathered stay in the result.
                result.Success = false;
                result.Message = $"Error during migration: {ex.Message}";
            }

            return result;
        }
    }
}
