/*
 * Enforces method-level access for peer users. It resolves the current HTTP request to a web
 * service type and method name, reflects on that method for a MethodAccessAttribute and throws
 * PeerRoleException when that attribute's CheckAccess fails. If the request, type, method or
 * attribute can't be resolved, the call goes through, and every such case except a missing
 * attribute writes a warning through a short TaskManager task.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;

namespace TalleRex.EnterpriseServer
{
    public class PeerRolesSecurityModule
    {
        /// <summary>
        /// Проверяет, может ли текущий пир получить доступ к текущему методу вебсервиса
        /// </summary>
        public void CheckPeerRoleAccess()
        {
            // Users who are not peers are never checked here.
            if (!SecurityContext.User.IsPeer)
            {
                return;
            }
            MethodAccessRequest methodRequest = new MethodAccessRequest(HttpContext.Current.Request);
            // A request that can't be parsed is let through after the warning.
            if (!methodRequest.IsLoadedCorrectly)
            {
                WriteWarning(string.Format("Can't get method in PeerRolesSecurityModule for url '{0}'", HttpContext.Current.Request.Url) +
                     " and content type '" + HttpContext.Current.Request.ContentType + "'");
                return;
            }
            MethodAccessAttribute accessAttr = GetCurrentMethodAccessAttribute(methodRequest);
            // Methods without MethodAccess are open to every peer; GetApplications is one example.
            if (accessAttr == null)
            {
                return;
            }
            if (accessAttr.CheckAccess())
            {
                return;
            }
            else
            {
                throw new PeerRoleException("Access Denied for Peer: " + SecurityContext.User.Identity?.Name +
                    ", Method: " + methodRequest.ServiceTypeName + "." + methodRequest.MethodName +
                     ", Page: " + accessAttr.PageName + "." + accessAttr.ControlName);
            }
        }

        /// <summary>
        /// возвращает информацию о текущем методе 
        /// </summary>
        private MethodAccessAttribute GetCurrentMethodAccessAttribute(MethodAccessRequest methodRequest)
        {
            try
            {
                // The type name is joined to the WebServices namespace without an assembly name.
                // Type.GetType then searches only the calling assembly and the core library.
                Type type = Type.GetType("TalleRex.EnterpriseServer.WebServices." + methodRequest.ServiceTypeName);
                if (type == null)
                {
                    WriteWarning("Type can not be found: " + methodRequest.ServiceTypeName);
                    return null;
                }
                // GetMethod by name alone throws AmbiguousMatchException for overloaded methods.
                // The catch below turns that into null, so the call is allowed.
                MethodInfo method = type.GetMethod(methodRequest.MethodName);
                if (method == null)
                {
                    WriteWarning("Method can not be found: " + methodRequest.ServiceTypeName + "." + methodRequest.MethodName);
                    return null;
                }
                // Inherited attributes are ignored, and when several are found, only the first is
                // used.
                object[] attrs = method.GetCustomAttributes(typeof(MethodAccessAttribute), false);
                if (attrs.Length == 0)
                {
                    return null;
                }
                return (MethodAccessAttribute)attrs[0];
            }
            catch (Exception ex)
            {
                WriteWarning(ex.Message + " " + ex.StackTrace);
                return null;
            }
        }

        private void WriteWarning(string text)
        {
            // Each warning is written as its own task under source "USER" and task
            // "CHECK_PEERROLE_ACCESS". The task is started before the write and completed after
            // it.
            TaskManager.StartTask("USER", "CHECK_PEERROLE_ACCESS");
            TaskManager.WriteWarning(text);
            TaskManager.CompleteTask();
        }
    }
}
