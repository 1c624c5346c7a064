/*
 * Matches a SOAP fault to an exception type by comparing the fault code name with the type's
 * simple name.
 */
using System.Web.Services.Protocols;

namespace TalleRex.Core.Web {
  public static class SoapExceptionExtensions {
    public static bool Is<T>(this SoapException ex) where T : SoapException {
      return ex.Code.Name == typeof(T).Name;
    }
  }
}
