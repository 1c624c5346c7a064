/*
 * Finds every control in a control tree that implements IVirtualMachineSettingsControl. Each one
 * can then load from or write into one VirtualMachine, in tree order.
 */
using TalleRex.Portal;
using TalleRex.Providers.Virtualization;
using System.Collections.Generic;
using System.Web.UI;

namespace TalleRex.Portal.Code.Helpers
{
    public static class VirtualMachineSettingExtensions
    {
        public static void BindSettingsControls(this Control page, VirtualMachine vm)
        {
            page.GetSettingsControls().ForEach(s => s.BindItem(vm));
        }

        public static void SaveSettingsControls(this Control page, ref VirtualMachine vm)
        {
            foreach (var c in page.GetSettingsControls())
            {
                // vm is passed by reference, so if a control replaces the instance, the next
                // control and the caller receive the replacement.
                c.SaveItem(ref vm);
            }
        }

        public static List<IVirtualMachineSettingsControl> GetSettingsControls(this Control parent)
        {
            var lst = new List<IVirtualMachineSettingsControl>();

            // Walks depth-first, parent before children. A settings control that has children is
            // added, and its children are searched too.
            foreach (Control c in parent.Controls)
            {
                if (c is IVirtualMachineSettingsControl)
                {
                    lst.Add((IVirtualMachineSettingsControl)c);
                }
                if (c.HasControls())
                {
                    lst.AddRange(GetSettingsControls(c));
                }
            }

            return lst;
        }
    }
}
