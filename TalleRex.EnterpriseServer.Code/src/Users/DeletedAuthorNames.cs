using TalleRex.EnterpriseServer.Code.Data.Entity;

namespace TalleRex.EnterpriseServer.Code.Users
{
    // Formatting helper for the "Deleted user" label shown in place of the identity
    // of an author that was deleted.
    public static class DeletedAuthorNames
    {
        public const string DeletedUser = "Deleted user";

        public static string Format(string identifier, string firstName, string lastName)
        {
            // Trimming strips the trailing " /" left when both names are empty, so "jdoe" with no
            // names becomes "jdoe (Deleted)", not "jdoe / (Deleted)".
            return $"{identifier} / {firstName} {lastName}".Trim().TrimEnd('/').Trim() + " (Deleted)";
        }

        // Resolves display names for user ids from the deleted peer records. Ids without
        // a record (or without an identifier) fall back to the plain "Deleted user" label.
        public static Dictionary<int, string> Get(EnterpriseServerContext context, IEnumerable<int> userIds)
        {
            // Duplicate ids collapse here, so ToDictionary below cannot throw on a repeated key.
            int[] ids = userIds.Distinct().ToArray();

            var result = ids.ToDictionary(id => id, _ => DeletedUser);

            // With no ids the database query is skipped and an empty dictionary comes back.
            if (ids.Length == 0)
                return result;

            var records = context.DeletedPeers.Where(dp => ids.Contains(dp.PeerId))
                .Select(dp => new
                {
                    dp.PeerId,
                    dp.Identifier,
                    FirstName = EnterpriseServerContext.CYNEDEXDecryptString(dp.FirstName),
                    LastName = EnterpriseServerContext.CYNEDEXDecryptString(dp.LastName)
                })
                .ToList();

            // Records with an empty identifier keep the plain "Deleted user" label even when names
            // exist.
            foreach (var p in records.Where(p => !string.IsNullOrEmpty(p.Identifier)))
                result[p.PeerId] = Format(p.Identifier, p.FirstName, p.LastName);

            return result;
        }
    }
}
