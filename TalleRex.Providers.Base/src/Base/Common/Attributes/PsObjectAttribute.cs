/*
 * Marker attribute with no members; no AttributeUsage limits where it can be applied.
 */
using System;

namespace TalleRex.Providers.Base.Common.Attributes
{
    public class PsObjectAttribute : Attribute
    {
    }
}
