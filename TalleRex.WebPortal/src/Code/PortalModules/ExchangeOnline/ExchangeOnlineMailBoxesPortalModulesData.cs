/*
 * Returns pages of Exchange Online mailboxes by invoking GetMailboxesPaged on the inherited Type
 * through reflection, caching the MethodInfo and the instance on first use. Failures pass through
 * PageDataTableModelWithWarning, which other Exchange Online wrappers also call. It turns one
 * known "account not found" error into a page carrying a warning and rethrows all other errors.
 */
using System;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters.ExchangeOnline;

namespace TalleRex.WebPortal.Code.PortalModules.ExchangeOnline
{
    public class ExchangeOnlineMailBoxesPortalModulesData : BasePortalModulesData
    {
        public ExchangeOnlineMailBoxesPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.Code.DataTableData.ExchangeOnline.ExchangeOnlineMailBoxesDataTable")
        {
        }

        MethodInfo _getMethod;
        object _classObject;
        readonly string _getMethodName = "GetMailboxesPaged";
        protected MethodInfo GetMethod => _getMethod ?? (_getMethod = Type.GetMethod(_getMethodName));

        protected object ClassObject => _classObject ?? (_classObject = Activator.CreateInstance(Type));


        /// <summary>
        /// Get Exchange Online Mailboxes.
        /// </summary>
        /// <param name="filter">Filter.</param>
        public PageDataTableModel GetMailboxesPaged(ExchangeOnlineMailBoxesFilter filter)
        {
            try
            {
                var toReturn = GetMethod.Invoke(ClassObject, new object[] { filter });
                return (PageDataTableModel)toReturn;
            }
            catch (Exception e)
            {
                return PageDataTableModelWithWarning(e);
            }
        }

        /// <summary>
        /// Reads only e.InnerException, because Invoke wraps the target's error in a
        /// TargetInvocationException. When there is no inner exception, e itself is rethrown.
        /// </summary>
        internal static PageDataTableModel PageDataTableModelWithWarning(Exception e)
        {
            if (e.InnerException == null)
                throw e;

            var message = e.InnerException.Message;
            // Contains is ordinal and case-sensitive, so the sentence must appear exactly, and the
            // IndexOf below then finds where it starts. For example, "Error: Exchange account is
            // not found. ... organization.\n at ..." gives a description that runs from "Exchange"
            // to the end of that first line.
            if (message.Contains(
                "Exchange account is not found. This is possible if no mailbox has been created yet or the default domain is incorrect for organization."))
            {
                int ind = message.IndexOf(
                    "Exchange account is not found. This is possible if no mailbox has been created yet or the default domain is incorrect for organization.",
                    StringComparison.InvariantCultureIgnoreCase);
                return new PageDataTableModel(null, null)
                {
                    MessageBox = new MessageBox
                    {
                        Type = MessageBoxType.Warning,
                        Title = "Warning:",
                        Description = message.Substring(ind).Split('\n')[0]
                    }
                };
            }
            // Any other inner error is thrown in place of the wrapper, so callers see the target's
            // own exception type.
            throw e.InnerException;
        }
    }
}
