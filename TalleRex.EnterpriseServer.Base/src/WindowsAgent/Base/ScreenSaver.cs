/*
 * Screen saver choices; None is 0, so it is the default value.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    public enum ScreenSaver
    {        
        None = 0,

        Text3D = 1,        

        Blank = 2,

        Bubbles = 3,

        Mystify = 4, 

        Photos = 5,
        
        Ribbons = 6
    }
}
