using System.Reflection;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    /// The enterprise server's business error codes: the negative numbers its checks return
    /// (e.g. SecurityContext.CheckAccount's -103 for a cancelled account), declared as int
    /// constants named ERROR_*.
    /// </summary>
    public static partial class BusinessErrorCodes
    {
        /// <summary>
        /// The name of the constant declared with this code, for a ResultObject's ErrorCodes; the
        /// number itself when no constant has it.
        /// </summary>
        public static string GetName(int code)
        {
            foreach (var field in typeof(BusinessErrorCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (field.IsLiteral && field.FieldType == typeof(int) && (int)field.GetRawConstantValue() == code)
                    return field.Name;
            }
            return code.ToString();
        }
    }
}
