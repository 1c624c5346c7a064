namespace TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor
{
    /// <summary>
    /// Pure decision logic of the SharePoint Online storage episode: when a monitoring iteration
    /// reaches the notification threshold without an active episode an opportunity is created, and
    /// once usage drops back below it the active episode is ended.
    /// </summary>
    public static class SharePointOnlineStorageEpisodeRules
    {
        /// <summary>
        /// Example with threshold 80: usage 85 and no episode gives CreateOpportunity; 85 with an
        /// episode gives None; 70 with an episode gives EndEpisode. Missing data never opens or
        /// ends an episode.
        /// </summary>
        public static SharePointOnlineStorageEpisodeAction Decide(bool dataAvailable, double usagePercent, int notificationPercentage, bool hasActiveEpisode)
        {
            if (!dataAvailable)
            {
                return SharePointOnlineStorageEpisodeAction.None;
            }

            if (usagePercent >= notificationPercentage)
            {
                return hasActiveEpisode ? SharePointOnlineStorageEpisodeAction.None : SharePointOnlineStorageEpisodeAction.CreateOpportunity;
            }

            return hasActiveEpisode ? SharePointOnlineStorageEpisodeAction.EndEpisode : SharePointOnlineStorageEpisodeAction.None;
        }
    }
}
