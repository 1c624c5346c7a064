/*
 * Builds RDS group names from a collection name with the pattern rds-{name}-{kind}; the kind is
 * lowercased but the collection name is not.
 */
using System;

namespace TalleRex.Providers.Base.HostedSolution.RDS
{
    public class RdsAdUtils
    {
        private const string RdsGroupFormat = "rds-{0}-{1}";
        private const string Computers = "Computers";
        private const string Users = "users";
        private const string Admins = "Admins";

        public static string GetComputersGroupName(string collectionName)
        {
            // Collection "Sales" gives "rds-Sales-computers", and a null name gives
            // "rds--computers".
            return string.Format(RdsGroupFormat, collectionName, Computers.ToLowerInvariant());
        }

        public static string GetUsersGroupName(string collectionName)
        {
            return string.Format(RdsGroupFormat, collectionName, Users.ToLowerInvariant());
        }

        public static string GetLocalAdminsGroupName(string collectionName)
        {
            return string.Format(RdsGroupFormat, collectionName, Admins.ToLowerInvariant());
        }
    }
}
