/*
 * A three-level tree for a board, going from types to subtypes to operation-type names. Every list
 * starts empty, so a node with no children has an empty list rather than null.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api.TypeHierarchy
{
    public class BoardTypeHierarchy
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<TypeHierarchy> Types { get; set; } = [];
    }

    public class SubTypeHierarchy
    {
        public string Name { get; set; }

        public List<string> OperationTypes { get; set; } = [];
    }

    public class TypeHierarchy
    {
        public string Name { get; set; }

        public List<SubTypeHierarchy> SubTypes { get; set; } = [];
    }
}
