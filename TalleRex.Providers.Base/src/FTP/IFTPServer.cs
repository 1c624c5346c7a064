/*
 * Declares FTP server operations in two parallel sets: sites keyed by a string siteId, with state
 * control and existence checks, and accounts keyed by accountName. Each set offers exists, list,
 * get, create, update and delete calls.
 */
using TalleRex.Providers.Base.FTP;
namespace TalleRex.Providers.FTP
{
    public interface IFtpServer
    {
        #region "SITE"
        // site
        void ChangeSiteState(string siteId, ServerState state);
        ServerState GetSiteState(string siteId);
        bool SiteExists(string siteId);


        FtpSite[] GetSites();
        FtpSite GetSite(string siteId);
        string CreateSite(FtpSite site);
        void UpdateSite(FtpSite site);
        void DeleteSite(string siteId);

        bool AccountExists(string accountName);
        FtpAccount[] GetAccounts();
        FtpAccount GetAccount(string accountName);      
        void CreateAccount(FtpAccount account);
        void UpdateAccount(FtpAccount account);
        void DeleteAccount(string accountName);
        #endregion
    }
}
