/*
 * Receives password-change and password-check calls and routes each to either the organization
 * controller or the Windows agent controller, depending on whether the request key starts with
 * "DesktopAgent.". Both actions run their routing inside SecurityContext.ExecuteBehalf with user
 * id 1. Any exception is caught and logged as an error under a PASSWORD_FILTER task, and the
 * action then returns false. A Guid that cannot be parsed therefore yields false instead of a
 * failed request.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.PasswordFilter;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using System;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Mapped to esPasswordFilterController.cs
    /// </summary>
    [AllowAnonymous]
    [Route("[controller]/[action]")]
    public class esPasswordFilterController : ControllerBase
    {
        private readonly IOrganizationController _organizationController;
        private readonly SecurityContext _securityContext;
        private readonly ITaskManager _taskManager;
        private readonly IWindowsAgentController _windowsAgentController;

        public esPasswordFilterController(IWindowsAgentController windowsAgentController, IOrganizationController organizationController, ITaskManager taskManager, SecurityContext securityContext)
        {
            _windowsAgentController = windowsAgentController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            _securityContext = securityContext;
        }

        /// <summary>
        /// Method notify TalleRex Password that password hes been changed.
        /// </summary>
        [HttpPost, AnonymousAccess]
        public bool PasswordChangeNotify([FromBody] PasswordChangeNotifyRequestModel request)
        {
            try
            {
                // The lambda's bool becomes the action's result. ExecuteBehalf runs it under user
                // id 1, so the routed calls do not depend on a signed-in caller.
                return _securityContext.ExecuteBehalf(
                    userid: 1,
                    () =>
                    {
                        // A null or empty key skips the agent branch entirely. The prefix check is
                        // case-sensitive and ordinal, so "desktopagent.x" goes to the organization
                        // path.
                        if (!string.IsNullOrEmpty(request.Key) && request.Key.StartsWith("DesktopAgent."))
                        {
                            // The key "DesktopAgent.<guid>" splits on '.' into ["DesktopAgent",
                            // "<guid>"], and index 1 is parsed as a Guid. A key of just
                            // "DesktopAgent." leaves index 1 empty, so new Guid throws a
                            // FormatException and the catch below returns false.
                            _windowsAgentController.PasswordChangeNotify(new Guid(request.Key.Split('.')[1]), request.Username, request.Password);
                        }
                        else
                        {
                            _organizationController.PasswordChangeNotify(request.Username, request.Password, true);
                        }

                        // The action reports true once the notification call returns without
                        // throwing; the routed methods return nothing here that could signal
                        // failure.
                        return true;
                    });
            }
            catch (Exception ex)
            {
                // The task is opened with the username as its item, so the logged error can be
                // traced to that user. The using block disposes the task after the error is
                // written.
                using (_taskManager.StartTask("PASSWORD_FILTER", "PasswordChangeNotify", request.Username))
                {
                    _taskManager.WriteError(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Validates PAssword using Password Filter Module.
        /// </summary>
        [HttpPost, AnonymousAccess]
        public bool PasswordFilter([FromBody] PasswordFilterRequestModel request)
        {
            try
            {
                return _securityContext.ExecuteBehalf(
                    userid: 1,
                    () =>
                    {
                        // This uses the same routing rule as PasswordChangeNotify, inverted: no
                        // key, or a key without the prefix, is checked against organization rules.
                        // Otherwise the Guid after the first dot picks the Windows agent check.
                        return string.IsNullOrEmpty(request.Key) || !request.Key.StartsWith("DesktopAgent.")
                            ? _organizationController.UserPasswordIsValid(request.Username, request.Password)
                            : _windowsAgentController.UserPasswordIsValid(new Guid(request.Key.Split('.')[1]), request.Username, request.Password);
                    });
            }
            catch (Exception ex)
            {
                // Any failure, including an unparsable Guid, ends with false, which the caller
                // cannot tell apart from a rejected password.
                using (_taskManager.StartTask("PASSWORD_FILTER", "PasswordFilter", request.Username))
                {
                    _taskManager.WriteError(ex);
                    return false;
                }
            }
        }
    }
}
