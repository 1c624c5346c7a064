/*
 * Wraps Exchange PowerShell cmdlets to read RMS templates, OME configurations, data
 * classifications and outbound connectors, to make sure a per-organization dynamic distribution
 * group for transport rules exists, and to report organization disk space. Each list method
 * follows the same steps: open a runspace, run one parameterless cmdlet, map each returned
 * object's Identity and Name into a DTO, then close the runspace in finally. Errors are logged and
 * swallowed, so callers get a list, possibly empty or partial, rather than an exception. The group
 * helper uses two separate runspaces, one for the lookup and one for the creation.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Security;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.Common;
using TalleRex.Core;

namespace TalleRex.Providers.HostedSolution
{
    public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
    {
        #region Organization

        #region RMS
        /// <summary>
        /// Returns one ExchangeRMSTemplate per object that Get-RMSTemplate emits, keeping only
        /// Identity and Name.
        /// </summary>
        public List<ExchangeRMSTemplate> GetRMSTemplate()
        {
            var retval = new List<ExchangeRMSTemplate>();
            // Declared outside the try so the finally block can reach it; it is still null if
            // OpenRunspace itself throws.
            Runspace path = null;
            try
            {
                path = OpenRunspace();
                // create command
                var cmd = new Command("Get-RMSTemplate");
                // run command
                var result = ExecuteShellCommand(path, cmd);
                // A null result is treated as no rows, leaving the list empty.
                if (result != null)
                {
                    foreach (var psObject in result)
                    {
                        retval.Add(new ExchangeRMSTemplate
                        {
                            Identity = psObject.GetString("Identity", ""),
                            Name = psObject.GetString("Name", "")
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown partway through the loop, is logged and not
                // rethrown, so the caller receives whatever items were added before the failure.
                ExchangeLog.LogError(string.Format(
                     "GetRMSTemplate. Message:'{0}'", ex), ex);
            }
            finally
            {
                CloseRunspace(path);
            }
            return retval;
        }

        /// <summary>
        /// Same open, run, map and close steps as GetRMSTemplate, applied to Get-OMEConfiguration.
        /// </summary>
        public List<ExchangeOMEConfiguration> GetOMEConfiguration()
        {
            var retval = new List<ExchangeOMEConfiguration>();
            Runspace path = null;
            try
            {
                path = OpenRunspace();
                // create command
                var cmd = new Command("Get-OMEConfiguration");
                // run command
                var result = ExecuteShellCommand(path, cmd);
                if (result != null)
                {
                    foreach (var psObject in result)
                    {
                        retval.Add(new ExchangeOMEConfiguration
                        {
                            Identity = psObject.GetString("Identity", ""),
                            Name = psObject.GetString("Name", "")
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(string.Format(
                        "GetOMEConfiguration. Message:'{0}'", ex), ex);
            }
            finally
            {
                CloseRunspace(path);
            }
            return retval;
        }

        /// <summary>
        /// Same steps as GetRMSTemplate, applied to Get-DataClassification.
        /// </summary>
        public List<ExchangeDataClassification> GetDataClassification()
        {
            var retval = new List<ExchangeDataClassification>();
            Runspace path = null;
            try
            {
                path = OpenRunspace();
                // create command
                var cmd = new Command("Get-DataClassification");
                // run command
                var result = ExecuteShellCommand(path, cmd);
                if (result != null)
                {
                    foreach (var psObject in result)
                    {
                        retval.Add(new ExchangeDataClassification
                        {
                            Identity = psObject.GetString("Identity", ""),
                            Name = psObject.GetString("Name", "")
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(string.Format(
                        "GetDataClassification. Message:'{0}'", ex), ex);
            }
            finally
            {
                CloseRunspace(path);
            }
            return retval;
        }
        #endregion

        #region OutgoingMailConnector
        /// <summary>
        /// Same steps as GetRMSTemplate, applied to Get-OutboundConnector.
        /// </summary>
        public List<ExchangeOutboundConnector> GetOutboundConnector()
        {
            var retval = new List<ExchangeOutboundConnector>();
            Runspace path = null;
            try
            {
                path = OpenRunspace();
                // create command
                var cmd = new Command("Get-OutboundConnector");
                // run command
                var result = ExecuteShellCommand(path, cmd);
                if (result != null)
                {
                    foreach (var psObject in result)
                    {
                        retval.Add(new ExchangeOutboundConnector
                        {
                            Identity = psObject.GetString("Identity", ""),
                            Name = psObject.GetString("Name", "")
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                ExchangeLog.LogError(string.Format(
                        "GetOutboundConnector. Message:'{0}'", ex), ex);
            }
            finally
            {
                CloseRunspace(path);
            }
            return retval;
        }
        #endregion

        #region Disclaimers

        /// <summary>
        /// Looks the group up first and creates it only when the lookup yields no object; both
        /// phases log their own failures and never throw to the caller.
        /// </summary>
        private void AddCommonDynamicDistributionGroupForTransportRulesIfNotExist(
                 string organizationId, string organizationDistinguishedName, string groupName)
        {
            // Runs before either try block, so an exception from the conversion reaches the caller
            // instead of being logged.
            var organizationDistinguishedNameForPS = ConvertADPathToCanonicalName(organizationDistinguishedName);
            Runspace path = null;
            try
            {
                // open runspace
                path = OpenRunspace();
                // create command
                var cmd = new Command("Get-DynamicDistributionGroup");
                // add parameters
                cmd.Parameters.Add("Identity", groupName);
                // Scoping the lookup to the organization's unit lets each organization have its
                // own group under the same name.
                cmd.Parameters.Add("OrganizationalUnit", organizationDistinguishedNameForPS);
                // run command
                var distributionGroup = ExecuteShellCommand(path, cmd).FirstOrDefault();
                if (distributionGroup != null)
                {
                    // Returning from inside the try still runs the finally block, so the lookup
                    // runspace is closed before the method exits.
                    return;
                }
            }
            catch (Exception ex)
            {
                // A failed lookup is only logged, and execution continues into the creation
                // attempt below.
                ExchangeLog.LogError(string.Format(
                        "AddCommonDynamicDistributionGroupForTransportRulesIfNotExist. Organization id:'{0}'. Message:'{1}'",
                        organizationId, ex), ex);
            }
            finally
            {
                CloseRunspace(path);
            }

            // Runs when the lookup found nothing or threw; a fresh runspace is opened because the
            // first one was closed in the previous finally.
            try
            {
                // open runspace
                path = OpenRunspace();
                // create command
                var cmd = new Command("New-DynamicDistributionGroup");
                // add parameters
                cmd.Parameters.Add("Name", groupName);
                // Enum ToString yields the member name, which is passed as the cmdlet's
                // IncludedRecipients value.
                cmd.Parameters.Add("IncludedRecipients", ExchangeDynamicDistributionGroupRecipientsType.AllRecipients.ToString());
                // Suppresses PowerShell's confirmation prompt, which a non-interactive runspace
                // could not answer.
                cmd.Parameters.Add("Confirm", false);
                // The same converted path is used as both the recipient filter scope and the unit
                // where the group is stored, so the group only covers recipients of this
                // organization.
                cmd.Parameters.Add("RecipientContainer", organizationDistinguishedNameForPS);
                cmd.Parameters.Add("OrganizationalUnit", organizationDistinguishedNameForPS);
                // run command
                var distributionGroup = ExecuteShellCommand(path, cmd).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Creation failures are logged and swallowed, so the caller cannot tell whether
                // the group now exists.
                ExchangeLog.LogError(string.Format(
                        "AddCommonDynamicDistributionGroupForTransportRulesIfNotExist. Organization id:'{0}'. Message:'{1}'",
                        organizationId, ex), ex);
            }
            finally
            {
                CloseRunspace(path);
            }
        }
        #endregion

        #region Stats
        public ExchangeDiskspaceStatistics GetExchangeDiskSpaceWithMailboxesInfo(string organizationId, string distinguishedName)
        {
            var retval = new ExchangeDiskspaceStatistics();
            try
            {
                Log.WriteStart(string.Format("Calculating '{0}' disk space. With mailboxes Info.", organizationId));
                retval = CalculateOrganizationDiskSpace(organizationId, distinguishedName);
                Log.WriteEnd(string.Format("Calculating '{0}' disk space. With mailboxes Info.", organizationId));
            }
            catch (Exception ex)
            {
                // On failure the caller gets the default-constructed statistics object created
                // above, and the end entry is never written.
                Log.WriteError(string.Format("Error calculating '{0}' Exchange organization disk space. With mailboxes Info.", organizationId), ex);
            }
            return retval;
        }
        #endregion


        #endregion

    }

}
