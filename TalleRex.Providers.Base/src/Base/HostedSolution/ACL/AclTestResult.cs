/*
 * Holds one ACL check result, which is correct exactly when its Issues list, empty at
 * construction, holds nothing.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.Providers.Base.HostedSolution.ACL
{
    public class AclTestResult
    {
        public string Name { get; set; }

        public bool IsCorrect => !Issues.Any();

        public List<AclTestIssues> Issues { get; set; } = new List<AclTestIssues>();

        public string OuPath { get; set; }
    }
}
