using TalleRex.CoreEnterpriseServer.Base.WindowsAgent.ScreenConnect;
using System;
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.ScreenConnect
{
    // Represents a grouping of host sessions
    public class SCHostCategory
    {
        /// <summary>
        /// Fields are internal so that code in the same assembly can fill them. The constructor
        /// sets only type and interface, which leaves name null and count at zero until they are
        /// assigned.
        /// </summary>
        internal int _count;
        internal SCHostInterface _interface;
        internal string _name;
        internal int _type;

        // Type of grouping
        public int categoryType { get => _type; }

        // Number of sessions in this category
        public int count { get => _count; }

        // Name of category
        public string name { get => _name; }

        // List of sessions in this category
        public List<SCHostSession> sessions { get => _interface.getSessions(this.name, this.categoryType); }
        /// <summary>
        /// sessions is not stored. Each read asks the interface again, using name and type, so name
        /// must be set before sessions is read.
        /// </summary>
        internal SCHostCategory(SCHostInterface hostinterface, int type)
        {
            _type = type;
            _interface = hostinterface;
        }

    }
}
