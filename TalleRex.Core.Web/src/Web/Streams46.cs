/*
 * Exposes a parameterless Setup hook, which ServicesExtensions.Init calls once during
 * initialization.
 */
namespace TalleRex.Core.Web {
  public static class Streams46 {
    public static void Setup() {
    }
    
  }
}
