/*
 * Extension methods that bring PsObjectReflector's reading and filling onto PSObject and onto
 * sequences of PSObjects, using one shared static reflector. One factory also builds a script
 * command that deletes a directory tree. ConvertTo creates a new target and fills it through
 * FillProperties.
 */
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.Base.Common.Runspace.Actions.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Management.Automation;
using System.Management.Automation.Language;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.Base.Common.Runspace
{
    public static class RunspaceExtensions
    {
        static readonly PsObjectReflector _reflector = new PsObjectReflector();

        public static T GetPropertyValue<T>(this PSObject item, string propertyName)
        {
            return _reflector.GetPropertyValue<T>(item, propertyName);
        }

        public static R GetPropertyValue<T, R>(this PSObject item, Expression<Func<T, R>> func)
        {
            return _reflector.GetPropertyValue(item, func);
        }

        public static object GetPropertyValue(this PSObject obj, string name)
        {
			return _reflector.GetPsObjectProperty(obj, name);
        }

        public static T ConvertTo<T>(this PSObject item) where T : new()
        {
            // A null item gives default(T), which is null for reference types; ConvertToList
            // relies on this to drop such entries.
            if(item == null)
                return default(T);

            var obj = new T();
            return item.FillProperties(obj);
        }

        public static object ConvertTo(this PSObject item, Type type)
        {
            if(item == null)
                return null;

            var obj = Activator.CreateInstance(type);
            return _reflector.FillProperties(item, obj, type);
        }

        public static T FillProperties<T>(this PSObject item, T target)
        {
            return _reflector.FillProperties(item, target);
        }

        public static List<T> ConvertToList<T>(this IEnumerable<PSObject> items) where T : new()
        {
            // The null filter drops results only for reference-type T; value-type defaults are
            // kept.
            return items.Select(x => x.ConvertTo<T>()).Where(x => x != null).ToList();
        }

        public static Command GetRemoveLongPathCommand(string rootPath)
        {
            // The script mirrors a fresh empty temp directory onto the target with robocopy /MIR
            // to empty it, then removes both directories. rootPath is escaped for a single-quoted
            // literal, and null becomes empty.
            string script =
            "function Remove-PathToLongDirectory \r\n" +
            "{\r\n" +
            "    Param(\r\n" +
            "        [string]$directory\r\n" +
            "    )\r\n\r\n" +
            "    # create a temporary (empty) directory\r\n" +
            "    $parent = [System.IO.Path]::GetTempPath()\r\n" +
            "    [string] $name = [System.Guid]::NewGuid()\r\n" +
            "    $tempDirectory = New-Item -ItemType Directory -Path (Join-Path $parent $name)\r\n\r\n" +
            "    robocopy /MIR $tempDirectory.FullName $directory | out-null\r\n" +
            "    Remove-Item $directory -Force | out-null\r\n" +
            "    Remove-Item $tempDirectory -Force | out-null\r\n" +
            "}\r\n" +
            $"Remove-PathToLongDirectory '{CodeGeneration.EscapeSingleQuotedStringContent(rootPath ?? string.Empty)}'\r\n    ";

            // The second argument marks the text as a script rather than a command name.
            return new Command(script, true);
        }
    }
}
