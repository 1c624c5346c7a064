/*
 * Stores and resolves shareable public links whose text is kept encrypted in the PublicLinks
 * table, next to a SHA-256 hex hash used for lookups. Creating a link encrypts it and records its
 * hash. Lookups by link text hash the input and go through FindByLink, which can also resolve rows
 * that were saved without a hash. Visits by link are logged to PublicLinksHistory, and misses are
 * written as warnings through the task manager. Each public method opens its own context from the
 * factory and disposes it before returning, and TData payloads are stored as JSON and rebuilt on
 * read.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

namespace TalleRex.EnterpriseServer.Code.PublicLinks
{
    public class PublicLinksController : IPublicLinksController
    {
        private IDbContextFactory dbContextFactory;
        private ISystemController systemController;
        private ITaskManager taskManager;

        /// <summary>
        /// Upper bound on the accepted length of link text. Longer input, for example 300
        /// characters, is rejected by CouldBeALink before any hashing or database query.
        /// </summary>
        private const int MaxLinkLength = 256;

        public PublicLinksController(
            IDbContextFactory dbContext,
            ISystemController systemController,
            ITaskManager taskManager)
        {
            dbContextFactory = dbContext;
            this.systemController = systemController;
            this.taskManager = taskManager;
        }

        /// <summary>
        /// Gate used by both lookup entry points. Null, empty or whitespace-only input, and
        /// anything over MaxLinkLength, counts as not a link, so callers return an empty result
        /// without touching the database or logging a miss.
        /// </summary>
        private static bool CouldBeALink(string? link)
        {
            return !string.IsNullOrWhiteSpace(link) && link.Length <= MaxLinkLength;
        }

        /// <summary>
        /// Logs the client address and UTC time of a failed lookup, but only the link's length, so
        /// the link text itself is not written to the log. A null link is reported as length 0.
        /// </summary>
        private void NoteMiss(string? ipAddress, string? link)
        {
            taskManager.WriteWarning(
                "Attempt to access non-existing public link. " +
                $"IP Address: {ipAddress}, Time: {DateTime.UtcNow}, Link length: {link?.Length ?? 0}.");
        }

        /// <summary>
        /// Hashes the UTF-16 (Encoding.Unicode) bytes of the link with SHA-256 and renders the
        /// 32-byte digest as 64 uppercase hex characters. Storing and looking up must use the same
        /// encoding, or stored hashes will not match. Null or empty input yields null.
        /// </summary>
        internal static string? LinkHash(string? link)
        {
            if (string.IsNullOrEmpty(link))
            {
                return null;
            }
            return Convert.ToHexString(SHA256.HashData(Encoding.Unicode.GetBytes(link)));
        }

        /// <summary>
        /// Resolves link text to its row in two stages. It first tries an equality match on
        /// LinkHash, then, only if some rows still lack a hash, runs a decrypting scan limited to
        /// those rows. It returns null for empty input, when nothing matches, and when no unhashed
        /// rows exist.
        /// </summary>
        private static PublicLinksEntity? FindByLink(EnterpriseServerContext context, string? link)
        {
            var hash = LinkHash(link);
            if (hash == null)
            {
                return null;
            }
            var hit = context.PublicLinks.FirstOrDefault(x => x.LinkHash == hash);
            if (hit != null)
            {
                return hit;
            }
            // When every row already has a hash, the more costly decrypting query is skipped
            // entirely.
            if (!context.PublicLinks.Any(x => x.LinkHash == null))
            {
                return null;
            }
            // Rows without a stored hash are decrypted to inspect them; once matched, the hash
            // is back-filled so every later lookup for that link goes through the fast path.
            hit = context.OpenCryptoKey(
                () => context.PublicLinks.FirstOrDefault(x => x.LinkHash == null
                    && EnterpriseServerContext.NewFieldDecrypt(x.Link) == link));
            if (hit != null)
            {
                // Writes the hash onto the matched row and saves it at once, so even a read-only
                // lookup can modify the database here.
                hit.LinkHash = hash;
                context.SaveChanges();
            }
            return hit;
        }

        /// <summary>
        /// Encrypts the link for storage and hashes the plain text in the same step, keeping Link
        /// and LinkHash consistent. Data is serialized to JSON or left null. Returns the
        /// database-generated Id, which is available after SaveChanges.
        /// </summary>
        public int CreatePublicLink<TData>(PublicLink<TData> publicLink) where TData : class
        {
            using (var context = dbContextFactory.Create())
            {
                var entity = new PublicLinksEntity
                {
                    UserId = publicLink.UserId,
                    Link = CryptoUtils.Encrypt(publicLink.Link, systemController),
                    LinkHash = LinkHash(publicLink.Link),
                    LinkType = (int)publicLink.LinkType,
                    CreatedDate = publicLink.CreatedDate,
                    ExpirationDate = publicLink.ExpirationDate,
                    DataJson = publicLink.Data != null ? JsonConvert.SerializeObject(publicLink.Data) : null
                };
                context.PublicLinks.Add(entity);
                context.SaveChanges();
                return entity.Id;
            }
        }

        /// <summary>
        /// Overwrites the owner, type, dates and payload of an existing row found by Id. Link and
        /// LinkHash are kept as stored, so a row's link text does not change here. Throws
        /// KeyNotFoundException for an unknown Id.
        /// </summary>
        public void UpdatePublicLink<TData>(PublicLink<TData> publicLink) where TData : class
        {
            using (var context = dbContextFactory.Create())
            {
                var entity = context.PublicLinks.FirstOrDefault(x => x.Id == publicLink.Id);
                if (entity == null)
                {
                    throw new KeyNotFoundException($"Public link with Id {publicLink.Id} not found.");
                }
                entity.UserId = publicLink.UserId;
                entity.LinkType = (int)publicLink.LinkType;
                entity.CreatedDate = publicLink.CreatedDate;
                entity.ExpirationDate = publicLink.ExpirationDate;
                entity.DataJson = publicLink.Data != null ? JsonConvert.SerializeObject(publicLink.Data) : null;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Looks up a link by its text, records a history row with the visit time and caller
        /// address on a hit, and returns the stored data. Expiration is not checked here; callers
        /// receive ExpirationDate to judge that. Returns null both for malformed input and for
        /// unknown links, but only unknown links are logged.
        /// </summary>
        public PublicLink<TData>? GetPublicLinkDataByLink<TData>(string? link, string? ipAddress)
            where TData : class
        {
            using (taskManager.StartTask("PUBLIC_LINK", "GetPublicLinkData"))
            {
                if (!CouldBeALink(link))
                {
                    return null;
                }
                // The context is created inside the task scope and disposed in the finally block,
                // which also covers the early null return below.
                EnterpriseServerContext? context = dbContextFactory.Create();
                try
                {
                    var entity = FindByLink(context, link);
                    if (entity != null)
                    {
                        context.PublicLinksHistory.Add(new PublicLinksHistoryEntity
                        {
                            PublicLinkId = entity.Id,
                            VisitTime = DateTime.UtcNow,
                            IpAddress = ipAddress
                        });
                        // History is saved before the result is built, so a visit is recorded even
                        // if deserializing DataJson then throws.
                        context.SaveChanges();
                    }
                    else
                    {
                        NoteMiss(ipAddress, link);
                        return null;
                    }

                    return new PublicLink<TData>
                    {
                        Id = entity.Id,
                        UserId = entity.UserId,
                        Link = link, // known to be the value in the row via LinkHash match above
                        LinkType = (PublicLinkType)entity.LinkType,
                        CreatedDate = entity.CreatedDate,
                        ExpirationDate = entity.ExpirationDate,
                        Data = string.IsNullOrEmpty(entity.DataJson) ? default(TData) : JsonConvert.DeserializeObject<TData>(entity.DataJson)!
                    };
                }
                finally
                {
                    context?.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads a row by primary key and decrypts its stored link. Unlike the by-link lookup, this
        /// records no visit, and for an unknown Id it logs nothing and returns null.
        /// </summary>
        public PublicLink<TData>? GetPublicLinkDataById<TData>(int id) where TData : class
        {
            using (var context = dbContextFactory.Create())
            {
                var entity = context.PublicLinks.FirstOrDefault(x => x.Id == id);
                if (entity == null)
                {
                    return null;
                }
                var link = CryptoUtils.Decrypt(entity.Link, systemController);
                return new PublicLink<TData>
                {
                    Id = entity.Id,
                    UserId = entity.UserId,
                    Link = link,
                    LinkType = (PublicLinkType)entity.LinkType,
                    CreatedDate = entity.CreatedDate,
                    ExpirationDate = entity.ExpirationDate,
                    Data = string.IsNullOrEmpty(entity.DataJson) ? default(TData) : JsonConvert.DeserializeObject<TData>(entity.DataJson)!
                };
            }
        }

        /// <summary>
        /// Lists one user's links of a given type, decrypting each one. By default only rows whose
        /// ExpirationDate is at or after the current UTC time are included, so a link expiring
        /// exactly now still counts. Setting includeExpired drops that filter.
        /// </summary>
        public List<PublicLink<TData>> GetPublicLinksDataByType<TData>(int userId, PublicLinkType linkType, bool includeExpired = false)
            where TData : class
        {
            using (var context = dbContextFactory.Create())
            {
                var now = DateTimeOffset.UtcNow;
                var entities = context.PublicLinks.Where(c => c.UserId == userId
                    && c.LinkType == (int)linkType
                    && (includeExpired || c.ExpirationDate >= now)).ToList();
                if (entities == null || !entities.Any())
                {
                    return new List<PublicLink<TData>>();
                }
                return entities.Select(entity =>
                {
                    var link = CryptoUtils.Decrypt(entity.Link, systemController);
                    return new PublicLink<TData>
                    {
                        Id = entity.Id,
                        UserId = entity.UserId,
                        Link = link,
                        LinkType = (PublicLinkType)entity.LinkType,
                        CreatedDate = entity.CreatedDate,
                        ExpirationDate = entity.ExpirationDate,
                        Data = string.IsNullOrEmpty(entity.DataJson) ? default(TData) : JsonConvert.DeserializeObject<TData>(entity.DataJson)!
                    };
                }).ToList();
            }
        }

        /// <summary>
        /// Searches links of one type across all users. The type and expiry filters run in the
        /// query, but match is applied in memory after each row's JSON is deserialized, so every
        /// active row of that type is loaded. Rows with empty DataJson, or JSON that deserializes
        /// to null, are skipped, and only matching rows have their link decrypted.
        /// </summary>
        public List<PublicLink<TData>> GetActivePublicLinksDataByType<TData>(PublicLinkType linkType, Func<TData, bool> match)
             where TData : class
        {
            using (var context = dbContextFactory.Create())
            {
                var now = DateTimeOffset.UtcNow;
                var entities = context.PublicLinks.Where(c => c.LinkType == (int)linkType
                    && c.ExpirationDate >= now).ToList();

                var result = new List<PublicLink<TData>>();
                foreach (var entity in entities)
                {
                    var data = string.IsNullOrEmpty(entity.DataJson) ? null : JsonConvert.DeserializeObject<TData>(entity.DataJson);
                    if (data != null && match(data))
                    {
                        result.Add(new PublicLink<TData>
                        {
                            Id = entity.Id,
                            UserId = entity.UserId,
                            Link = CryptoUtils.Decrypt(entity.Link, systemController),
                            LinkType = (PublicLinkType)entity.LinkType,
                            CreatedDate = entity.CreatedDate,
                            ExpirationDate = entity.ExpirationDate,
                            Data = data
                        });
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Cancels a link by setting its ExpirationDate to now rather than deleting it, so the row
        /// and its history remain and later lookups report it as expired. Throws
        /// KeyNotFoundException for an unknown Id, and UnauthorizedAccessException when userId is
        /// not the owner; the existence check runs first.
        /// </summary>
        public async Task CancelPublicLink(int id, int userId)
        {
            using (var context = dbContextFactory.Create())
            {
                var entity = await context.PublicLinks.FirstOrDefaultAsync(x => x.Id == id);
                if (entity == null)
                {
                    throw new KeyNotFoundException($"Public link with Id {id} not found.");
                }
                if (entity.UserId != userId)
                {
                    throw new UnauthorizedAccessException("User is not allowed to cancel this public link.");
                }
                entity.ExpirationDate = DateTimeOffset.UtcNow;
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Removes the row whose link text matches, using the same hash-then-decrypt resolution as
        /// lookups, which may first back-fill the hash. A missing link throws
        /// InvalidOperationException, and its message contains the link text.
        /// </summary>
        public async Task DeletePublicLink(string? link)
        {
            using (var context = dbContextFactory.Create())
            {
                var entity = FindByLink(context, link)
                    ?? throw new InvalidOperationException($"Public link with link '{link}' not found.");
                context.PublicLinks.Remove(entity);
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Removes every link owned by the user, and by users marked IsPeer whose OwnerID is that
        /// user, together with their history rows. Both removals are committed by the same
        /// SaveChanges. Nothing is saved when no links are found.
        /// </summary>
        public void DeleteAllUserPublicLinks(int userId)
        {
            using (var context = dbContextFactory.Create())
            {
                // Peer ids are loaded into a list first so the next query can filter with Contains
                // against them.
                var peerIds = context.Users.Where(u => u.IsPeer && u.OwnerID == userId).Select(u => u.UserID).ToList();
                var entities = context.PublicLinks.Where(x => x.UserId == userId || peerIds.Contains(x.UserId)).ToList();

                if (entities.Count > 0)
                {
                    var linkIds = entities.Select(l => l.Id).ToList();
                    var historyEntities = context.PublicLinksHistory.Where(h => linkIds.Contains(h.PublicLinkId)).ToList();
                    if (historyEntities.Count > 0)
                    {
                        context.PublicLinksHistory.RemoveRange(historyEntities);
                    }
                    context.PublicLinks.RemoveRange(entities);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Reports only the link's type and whether it has expired, without returning its data or
        /// recording a visit. A default response, with Succeeded not set, is returned for both
        /// malformed input and unknown links; only unknown links are logged. Unlike the data
        /// lookup, the length check here runs before the task scope is opened.
        /// </summary>
        public PublicLinkTypeResponse GetPublicLinkType(string? link, string? ipAddress)
        {
            if (!CouldBeALink(link))
            {
                return new PublicLinkTypeResponse();
            }
            using (var context = dbContextFactory.Create())
            {
                using (taskManager.StartTask("PUBLIC_LINK", "GetPublicLinkType"))
                {
                    var entity = FindByLink(context, link);
                    if (entity == null)
                    {
                        NoteMiss(ipAddress, link);
                        return new PublicLinkTypeResponse();
                    }
                    // IsExpired uses a strict comparison, so a link whose ExpirationDate equals
                    // the current time is not yet expired here. This agrees with the >= filter
                    // used when listing active links.
                    return new PublicLinkTypeResponse
                    {
                        Succeeded = true,
                        PublicLinkType = (PublicLinkType)entity.LinkType,
                        IsExpired = entity.ExpirationDate < DateTimeOffset.UtcNow
                    };
                }
            }
        }
    }
}
