/*
 * Reads the currently selected user id from a public static property of a type found through
 * reflection, caching the PropertyInfo after its first lookup.
 */
using System;
using System.Web;
using System.Reflection;
using TalleRex.WebPortal.Models;
using TalleRex.WebPortal.Models.Filters;

namespace TalleRex.WebPortal.Code.PortalModules
{
    public class PanelSecurityPortalModulesData : BasePortalModulesData
    {
        private readonly string _selectedUserIdPropertyName = "SelectedUserId";

        private PropertyInfo _selectedUserIdProperty;

        public PanelSecurityPortalModulesData() : base("TalleRex.Portal.Modules", "TalleRex.Portal.PanelSecurity")
        {
        }

        protected PropertyInfo SelectedUserIdProperty
        {
            get { return _selectedUserIdProperty ?? (_selectedUserIdProperty = Type.GetProperty(_selectedUserIdPropertyName, BindingFlags.Public | BindingFlags.Static)); }
        }

        public int SelectedUserId
        {
            // A null target suits a static property. The unboxing cast requires a boxed int, and a
            // null value throws NullReferenceException.
            get { return (int)SelectedUserIdProperty.GetValue(null, null); }
        }
    }
}
