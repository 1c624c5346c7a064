/*
 * Handles password-change notifications and password validation. Each call is routed by its key: a
 * key starting with "DesktopAgent." goes to the Windows agent controller, together with the GUID
 * parsed from the second dot-separated segment. Any other key, including null, goes to the
 * organization controller. Every exception is caught, recorded as an error task under the source
 * "PASSWORD_FILTER" with the username as item, and turned into a false result.
 */
using TalleRex.EnterpriseServer;
using System;

namespace TalleRex.CoreEnterpriseServer.Code.WebDavControllers
{
    public class PasswordFilterController : IPasswordFilterController
    {
        private readonly IWindowsAgentController _windowsAgentController;
        private readonly IOrganizationController _organizationController;
        private readonly ITaskManager _taskManager;

        public PasswordFilterController(IWindowsAgentController windowsAgentController, IOrganizationController organizationController, ITaskManager taskManager)
        {
            _windowsAgentController = windowsAgentController;
            _organizationController = organizationController;
            _taskManager = taskManager;
        }

        public bool PasswordChangeNotify(string username, string password, string key)
        {
            try
            {
                // The null-conditional compared with true sends a null key to the organization
                // branch. A second segment that is missing or not a valid GUID throws, and ends up
                // in the catch.
                if (key?.StartsWith("DesktopAgent.") == true)
                {
                    _windowsAgentController.PasswordChangeNotify(new Guid(key.Split('.')[1]), username, password);
                }
                else
                {
                    _organizationController.PasswordChangeNotify(username, password, true);
                }

                return true;
            }
            catch (Exception e)
            {
                // The error gets its own task, named after the method, so it is logged even though
                // no task was open before.
                _taskManager.StartTask("PASSWORD_FILTER", "PasswordChangeNotify", username);
                _taskManager.WriteError(e);
                _taskManager.CompleteTask();
                return false;
            }
        }

        public bool PasswordFilter(string username, string password, string key)
        {
            try
            {
                if (key?.StartsWith("DesktopAgent.") == true)
                {
                    // The validity result is returned directly. An exception gives false, which
                    // the caller cannot tell apart from an invalid password.
                    return _windowsAgentController.UserPasswordIsValid(new Guid(key.Split('.')[1]), username, password);
                }
                else
                {
                    return _organizationController.UserPasswordIsValid(username, password);
                }
            }
            catch (Exception e)
            {
                _taskManager.StartTask("PASSWORD_FILTER", "PasswordFilter", username);
                _taskManager.WriteError(e);
                _taskManager.CompleteTask();
                return false;
            }
        }
    }
}
