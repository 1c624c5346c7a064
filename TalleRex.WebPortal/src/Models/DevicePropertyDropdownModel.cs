/*
 * Data for a device-property dropdown: its name, selected value and count, the options with their
 * own counts, and a string-keyed count dictionary.
 */
using System.Collections.Generic;

namespace TalleRex.WebPortal.Models
{
    public class DevicePropertyDropdownModel
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public int Count { get; set; }

        public IList<DevicePropertyDropdownModelItem> Items { get; set; }

        public Dictionary<string, int> Counts { get; set; }
    }

    public class DevicePropertyDropdownModelItem
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public int Count { get; set; }
    }
}
