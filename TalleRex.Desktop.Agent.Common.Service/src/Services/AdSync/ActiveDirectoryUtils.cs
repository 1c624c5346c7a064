using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.Runtime.InteropServices;

namespace TalleRex.Desktop.Agent.Common.Service.Services.AdSync
{
    public class ActiveDirectoryUtils
    {
        private readonly string _userName;
        private readonly string _password;
        private readonly bool _isSsl;
        private readonly AuthenticationTypes _authType;
        private readonly string _domainController;
        public const string OU = "organizationalUnit";
        public const string USER = "user";
        public const string CONTACT = "contact";
        public const string GROUP = "group";

        public ActiveDirectoryUtils(ActiveDirectoryUtilsSettings settings, 
                                    string domainController)
        {
            // The account is written as root domain, backslash, user name. With no user name
            // configured, both credentials stay null and DirectoryEntry binds as the calling
            // process.
            _userName = String.IsNullOrEmpty(settings.ADUsername) ? null : settings.ADRootDomain + "\\" + settings.ADUsername;
            _password = String.IsNullOrEmpty(settings.ADPassword) || String.IsNullOrEmpty(_userName) ? null : settings.ADPassword;

            _isSsl = settings.ADSslEnabled;
            // Enabling SSL replaces the configured authentication type rather than adding to it.
            _authType = _isSsl
                ? AuthenticationTypes.Secure | AuthenticationTypes.Encryption
                : settings.ADAuthenticationType;
            _domainController = domainController;
        }

        public DirectoryEntry GetADObject(string path)
        {
            var authType = _authType;
            if (!String.IsNullOrEmpty(_domainController) && path.StartsWith("LDAP://" + _domainController + "/", true, CultureInfo.InvariantCulture))
            {
                authType |= AuthenticationTypes.ServerBind;
            }
            var localDirectory = new DirectoryEntry(path, _userName, _password, authType);
            // RefreshCache forces the bind now, so a bad path or bad credentials throw here rather
            // than on first use; AdObjectExists relies on this.
            localDirectory.RefreshCache();
            return localDirectory;
        }

        public static void SetADObjectProperty(DirectoryEntry oDE, string name, string value)
        {
            if (name == "telephoneNumber" || name == "facsimileTelephoneNumber" || name == "homePhone" || name == "mobile")
            {
                // The empty phone mask is treated like an empty value and removes the first
                // existing value.
                if (value == "(___)___-____")
                {
                    value = "";
                }
            }
            // A non-empty value overwrites the first value of an existing attribute, or adds it
            // when the attribute is absent. An empty or null value removes only the first value
            // and leaves a missing attribute alone.
            if (!String.IsNullOrEmpty(value))
            {
                if (oDE.Properties.Contains(name))
                {
                    oDE.Properties[name][0] = value;
                }
                else
                {
                    oDE.Properties[name].Add(value);
                }
            }
            else
            {
                if (oDE.Properties.Contains(name))
                {
                    oDE.Properties[name].Remove(oDE.Properties[name][0]);
                }
            }
        }

        public static object GetADObjectProperty(DirectoryEntry entry, string name)
        {
            // A multi-valued attribute yields only its first value, and an absent one gives null,
            // which the string variant turns into an empty string.
            if (!entry.Properties.Contains(name)) return null;
            return entry.Properties[name][0];
        }

        public static string GetADObjectStringProperty(DirectoryEntry entry, string name)
        {
            var propertyValue = GetADObjectProperty(entry, name);
            return propertyValue == null ? string.Empty : propertyValue.ToString();
        }

        public string CreateUser(string path, string upn, string user, string displayName, string password, bool enabled, bool setUpnAttr, string cn)
        {

            var dirRoot = GetADObject(path);

            // The object is committed first because SetPassword and AccountDisabled act on an
            // existing directory object; the second commit then stores the account state.
            var newUser = dirRoot.Children.Add("CN=" + cn, "User");
            newUser.Properties["sAMAccountName"].Add(user);
            SetADObjectProperty(newUser, "displayName", displayName);
            if (setUpnAttr)
            {
                SetADObjectProperty(newUser, "UserPrincipalName", upn);
            }
            newUser.CommitChanges();

            newUser.Invoke("SetPassword", new object[] { password });
            newUser.InvokeSet("AccountDisabled", !enabled);
            newUser.CommitChanges();
            return newUser.Path;
        }

        public bool AdObjectExists(string path)
        {
            if (String.IsNullOrEmpty(path)) return false;
            DirectoryEntry dirEntry = null;
            try
            {
                dirEntry = GetADObject(path);
                return dirEntry.NativeObject != null;
            }
            catch (COMException ex)
            {
                // Only these three COM error codes turn into false; any other COM failure is
                // rethrown.
                if (ex.ErrorCode == -2147016656 || ex.ErrorCode == -2147024893 ||
                    ex.ErrorCode == -2147022676)
                {
                    return false;
                }
                throw;
            }
            finally
            {
                if (dirEntry != null)
                    dirEntry.Dispose();
            }
        }

        public static string RemoveADPrefix(string path)
        {
            var rootPath = path;
            if (rootPath.ToUpper().StartsWith("LDAP://"))
            {
                rootPath = rootPath.Substring(7);
            }
            var index = rootPath.IndexOf("/");
            if (index != -1)
            {
                rootPath = rootPath.Substring(index + 1);
            }
            return rootPath;
        }

        public static string AddADPrefix(string path, string primaryDomainController)
        {
            var rootPath = path;
            if (!rootPath.ToUpper().StartsWith("LDAP://"))
            {
                if (String.IsNullOrEmpty(primaryDomainController))
                {
                    rootPath = string.Format("LDAP://{0}", rootPath);
                }
                else
                {
                    rootPath = string.Format("LDAP://{0}/{1}", primaryDomainController, rootPath);
                }
            }
            return rootPath;
        }

        public static List<DirectoryEntry> GetAllChilds(DirectoryEntry rootOU)
        {
            var ous = new List<DirectoryEntry>();
            foreach (DirectoryEntry oEntry in rootOU.Children)
            {
                // Organizational units are searched into but not returned. Users, contacts and
                // groups are collected, and entries of any other class are skipped along with
                // their children.
                switch (oEntry.SchemaClassName)
                {
                    case OU:
                        ous.AddRange(GetAllChilds(oEntry));
                        break;

                    case USER:

                    case CONTACT:

                    case GROUP:
                        ous.Add(oEntry);
                        break;
                }
            }
            return ous;
        }
    }
}
