/*
 * Declares two checks, each taking a username, password and key and returning a bool.
 */
namespace TalleRex.CoreEnterpriseServer.Code.WebDavControllers
{
    public interface IPasswordFilterController
    {
        bool PasswordChangeNotify(string username, string password, string key);
        bool PasswordFilter(string username, string password, string key);
    }
}
