/*
 * Declares an empty class, internal by default, that has no members.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.Console
{
    class NamespaceDoc
    {
    }
}
