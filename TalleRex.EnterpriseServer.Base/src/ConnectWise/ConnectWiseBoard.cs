using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// A service board: its identifier, name and whether it is a project board.
    /// </summary>
    public class ConnectWiseBoard
    {
        public int Identifier { get; set; }

        public string Name { get; set; }

        public bool IsProjectBoard { get; set; }
    }
}
