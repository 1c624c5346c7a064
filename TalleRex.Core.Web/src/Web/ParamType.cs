/*
 * Where a web parameter is carried: path, query string, or body.
 */
using System;

namespace TalleRex.Core.Web
{
    [Serializable]
    public enum ParamType
    {
        Path,
        Query,
        Body,
    }
}
