/*
 * Describes a VM template and its per-parameter values, which are kept in a list that the key
 * indexer reads and writes. The getter creates a missing entry on first access, so reading through
 * the indexer can change Values.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.Virtualization
{
    public class VmTemplate
    {
        public int Id { get; set; }
        public string Name { get; set; }        
        public string ScvmmTemplaetId { get; set; }
        public string FileTemplateName { get; set; }
        public int? HostingAddonId { get; set; }        

        public int ServiceId { get; set; }

        public VmTemplateValue this[VmTemplateParameterKey index]
        {
            get
            {
                // A missing key is appended as a new value stamped with the current Id, so set Id
                // before the first read; later changes to Id do not reach values already created.
                VmTemplateValue item = Values.FirstOrDefault(o => o.KeyId == index);
                if (item == null)
                    Values.Add(item = new VmTemplateValue { KeyId = index, TemplateId = Id });

                return item;
            }
            set
            {
                // Removes only the first entry with this key and then appends the given value at
                // the end, so replacing a key moves it to the end of Values.
                VmTemplateValue item = Values.FirstOrDefault(o => o.KeyId == index);
                if (item != null)
                    Values.Remove(item);

                Values.Add(value);
            }
        }

        public List<VmTemplateValue> Values { get; set; } = new List<VmTemplateValue>();
    }

    public class VmTemplateValue
    {
        public VmTemplateParameterKey KeyId { get; set; }

        public int TemplateId { get; set; }

        public bool AllowUserControl { get; set; }

        public string Value { get; set; }
    }
}
