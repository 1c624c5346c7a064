/*
 * Holds a VM template and its parameter values, with an indexer that looks up, creates or replaces
 * a value by parameter key.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer;

public class VmTemplate
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string ScvmmTemplaetId { get; set; }
    public string FileTemplateName { get; set; }

    public int HostingAddonId { get; set; }

    public int ServiceId { get; set; }

    public List<VmTemplateValue> Values { get; set; } = new List<VmTemplateValue>();

    public VmTemplateValue this[VmTemplateParameterKey index]
    {
        get
        {
            var value = this.Values.FirstOrDefault(o => o.KeyId == index);
            // A missing key is added on read, so reading never returns null but grows Values;
            // TemplateId is copied from Id at that moment.
            if (value == null)
                this.Values.Add(value = new VmTemplateValue { KeyId = index, TemplateId = this.Id });
            return value;
        }
        set
        {
            var item = this.Values.FirstOrDefault(o => o.KeyId == index);
            // Only the first match is removed, and the new value is appended as given, without
            // checking that its KeyId equals index.
            if (item != null) this.Values.Remove(item);
            this.Values.Add(value);
        }
    }
}

public class VmTemplateValue
{
    public VmTemplateParameterKey KeyId { get; set; }
    public int TemplateId { get; set; }

    public bool AllowUserControl { get; set; }
    public string Value { get; set; }
}
