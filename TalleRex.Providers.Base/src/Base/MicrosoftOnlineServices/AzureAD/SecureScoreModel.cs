/*
 * Holds one secure score snapshot: overall and identity-only current, maximum and comparison
 * scores as doubles, plus active and licensed user counts.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class SecureScoreModel
    {
        public string Id { get; set; }

        public int ActiveUserCount { get; set; }

        public double CurrentScore { get; set; }

        public int LicensedUserCount { get; set; }

        public double MaxScore { get; set; }

        public double IdentityCurrentScore { get; set; }

        public double IdentityMaxScore { get; set; }

        public double ComparisonScore { get; set; }

        public double IdentityComparisonScore { get; set; }
    }
}
