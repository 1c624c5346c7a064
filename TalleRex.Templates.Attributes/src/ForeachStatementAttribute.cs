using System;

namespace TalleRex.Templates.Attributes
{
    /// <summary>
    /// Represents a for each statement
    /// </summary>
    public class ForeachStatementAttribute : StatementLogicAttribute
    {
        /// <summary>
        /// Gets the type of the attribute
        /// </summary>
        public TokenType Type { get { return TokenType.Foreach; } }

        /// <summary>
        /// Gets or sets the variable name
        /// </summary>
        public string Variable { get; set; }

        /// <summary>
        /// Gets or sets the property name of the index (This is usefull for grids and nested groups)
        /// </summary>
        public string Index { get; set; }

        /// <summary>
        /// Gets or sets the property name of the inner index (This is useful for nested groups)
        /// </summary>
        public string InnerIndex { get; set; }

        /// <summary>
        /// Gets or sets the property name of the getter property, used internally
        /// </summary>
        public string DependencyProperty { get; set; }
    }
}
