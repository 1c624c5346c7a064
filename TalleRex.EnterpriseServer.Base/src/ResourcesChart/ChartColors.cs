/*
 * A fixed palette of 47 colour strings in CSS rgb() functional notation, held on each ChartColors
 * instance.
 */
namespace TalleRex.EnterpriseServer.Base.ResourcesChart

{
    /// <summary>
    /// Carries no behaviour. Callers pick entries from Colors by index, so the order of the array
    /// is the order in which colours are handed out.
    /// </summary>
    public class ChartColors
    {
        /// <summary>
        /// The readonly modifier stops the reference from being replaced, but it does not stop
        /// entries from being changed. Each new ChartColors gets its own array.
        /// </summary>
        public readonly string[] Colors =
{
            "rgb(0,255,0)",
            "rgb(0,0,255)",
            "rgb(255,255,0)",
            "rgb(0,255,255)",
            "rgb(255,0,255)",
            "rgb(192,192,192)",
            "rgb(128,128,128)",
            "rgb(128,0,0)",
            "rgb(128,128,0)",
            "rgb(0,128,0)",
            "rgb(128,0,128)",
            "rgb(0,128,128)",
            "rgb(0,0,128)",
            "rgb(255,0,0)",
            "rgb(178,34,34)",
            "rgb(205,92,92)",
            "rgb(240,128,128)",
            "rgb(255,69,0)",
            "rgb(255,140,0)",
            "rgb(255,215,0)",
            "rgb(184,134,11)",
            "rgb(238,232,170)",
            "rgb(189,183,107)",
            "rgb(240,230,140)",
            "rgb(128,128,0)",
            "rgb(255,255,0)",
            "rgb(154,205,50)",
            "rgb(173,255,47)",
            "rgb(0,100,0)",
            "rgb(50,205,50)",
            "rgb(102,205,170)",
            "rgb(0,128,128)",
            "rgb(0,255,255)",
            "rgb(64,224,208)",
            "rgb(127,255,212)",
            "rgb(100,149,237)",
            "rgb(135,206,250)",
            "rgb(0,0,128)",
            "rgb(65,105,225)",
            "rgb(138,43,226)",
            "rgb(75,0,130)",
            "rgb(106,90,205)",
            "rgb(147,112,219)",
            "rgb(139,0,139)",
            "rgb(153,50,204)",
            "rgb(238,130,238)",
            "rgb(255,0,255)"
        };
    }
}
