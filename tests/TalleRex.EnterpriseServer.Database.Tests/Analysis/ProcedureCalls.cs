using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace TalleRex.EnterpriseServer.Database.Tests.Analysis
{
    public sealed class ProcedureParameter
    {
        public string Name;
        public int Direction;
        public string ValueType;
        public string DbType;
        public long? Size;

        public string DirectionName => Direction switch { 2 => "output", 3 => "input/output", 6 => "return value", _ => "input" };
    }

    public sealed class ProcedureCall
    {
        public string Procedure;
        /// <summary>The SqlHelper method (ExecuteReader, ExecuteDataset, ...), or the command's execution.</summary>
        public string Kind;
        public MethodDefinition Caller;
        public Instruction At;
        public string File;
        public int Line;
        public List<ProcedureParameter> Parameters = new List<ProcedureParameter>();

        public string CallerName => Caller.DeclaringType.Name + "." + Caller.Name;
    }

    /// <summary>
    /// The stored procedures that built code calls: SqlHelper's Execute* with CommandType.StoredProcedure,
    /// and SqlCommands or SqlCommandBuilder commands of that type, read from the IL of the assemblies.
    /// </summary>
    public static class ProcedureCalls
    {
        const long StoredProcedure = 4;

        public static List<ProcedureCall> Read(IEnumerable<string> assemblyPaths)
        {
            var calls = new List<ProcedureCall>();
            foreach (var path in assemblyPaths)
            {
                var resolver = new DefaultAssemblyResolver();
                resolver.AddSearchDirectory(Path.GetDirectoryName(path));
                bool symbols = File.Exists(Path.ChangeExtension(path, ".pdb"));
                var module = ModuleDefinition.ReadModule(path, new ReaderParameters { AssemblyResolver = resolver, ReadSymbols = symbols });
                foreach (var type in module.GetTypes())
                    foreach (var method in type.Methods.Where(m => m.HasBody))
                        calls.AddRange(Read(method));
            }
            return calls;
        }

        public static List<ProcedureCall> Read(MethodDefinition method, Action<IlInterpreter> configure = null)
        {
            var found = new List<ProcedureCall>();
            var interpreter = new IlInterpreter();
            configure?.Invoke(interpreter);
            var next = interpreter.OnCall;
            interpreter.OnCall = (m, ins, callee, args, result) =>
            {
                var call = Recognize(m, ins, callee, args, result);
                if (call != null)
                {
                    found.Add(call);
                    result ??= new Value(callee.ReturnType);
                    result.Origin ??= call;
                }
                return next?.Invoke(m, ins, callee, args, result) ?? result;
            };
            interpreter.Run(method);
            return found;
        }

        static ProcedureCall Recognize(MethodDefinition method, Instruction ins, MethodReference callee, Value[] args, Value result)
        {
            if (callee.DeclaringType.FullName == "Microsoft.ApplicationBlocks.Data.SqlHelper" && callee.Name.StartsWith("Execute"))
            {
                int typeAt = callee.Parameters.ToList().FindIndex(p => p.ParameterType.Name == "CommandType");
                if (typeAt < 0 || !(args[typeAt] is IntValue t) || t.Number != StoredProcedure)
                    return null;
                var call = NewCall(method, ins, callee.Name, args[typeAt + 1] as StrValue);
                for (int i = typeAt + 2; i < args.Length; i++)
                {
                    if (args[i] is ListValue list)
                        Add(call, list.Items);
                    else if (args[i] is ParamValue p)
                        Add(call, new[] { p });
                }
                return call;
            }
            // A command of type StoredProcedure, at the first call that runs it.
            var command = args.OfType<CommandValue>().FirstOrDefault(c => c.CommandType == StoredProcedure && !c.Reported && c.Text != null);
            if (command == null || callee.Name.StartsWith("get_") || callee.Name.StartsWith("set_") || callee.Name == "Dispose"
                || callee.DeclaringType.Name == "SqlParameterCollection" || callee.DeclaringType.Name == "SqlCommandBuilder")
                return null;
            command.Reported = true;
            var commandCall = NewCall(method, ins, callee.Name, new StrValue(command.Text, null));
            Add(commandCall, command.Parameters.Items);
            return commandCall;
        }

        static ProcedureCall NewCall(MethodDefinition method, Instruction ins, string kind, StrValue name)
        {
            var call = new ProcedureCall { Procedure = name?.Text, Kind = kind, Caller = method, At = ins };
            var points = method.DebugInformation?.SequencePoints;
            var point = points?.LastOrDefault(p => p.Offset <= ins.Offset && !p.IsHidden) ?? points?.FirstOrDefault(p => !p.IsHidden);
            if (point != null)
            {
                call.File = point.Document.Url;
                call.Line = point.StartLine;
            }
            return call;
        }

        static void Add(ProcedureCall call, IEnumerable<Value> items)
        {
            foreach (var p in items.OfType<ParamValue>())
            {
                if (p.Name == null || call.Parameters.Any(x => string.Equals(x.Name, p.Name, StringComparison.OrdinalIgnoreCase)))
                    continue;
                call.Parameters.Add(new ProcedureParameter { Name = p.Name, Direction = p.Direction, ValueType = p.ValueType, DbType = p.DbType, Size = p.Size });
            }
        }
    }
}
