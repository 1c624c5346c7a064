using System.Text.RegularExpressions;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// Display text of a Defender security recommendation for the EMS report and the ConnectWise
    /// tickets: the API's PascalCase values ("SecurityControls", "ConfigurationChange") as words.
    /// </summary>
    public static class WindowsDefenderRecommendationHelper
    {
        /// <summary>The category, with its subcategory after a colon when there is one.</summary>
        public static string FormatSecurityRecommendationCategory(WindowsDefenderRecommendation recommendation)
        {
            if (recommendation == null || string.IsNullOrEmpty(recommendation.RecommendationCategory))
            {
                return string.Empty;
            }

            var category = SplitWords(recommendation.RecommendationCategory);
            return string.IsNullOrEmpty(recommendation.SubCategory) ? category : $"{category}: {recommendation.SubCategory}";
        }

        public static string FormatSecurityRecommendationRemediationType(string remediationType)
        {
            return string.IsNullOrEmpty(remediationType) ? string.Empty : SplitWords(remediationType);
        }

        private static string SplitWords(string value)
        {
            return Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])", " ");
        }
    }
}
