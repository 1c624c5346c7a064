using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using IlCode = Mono.Cecil.Cil.Code;

namespace TalleRex.EnterpriseServer.Database.Tests.Analysis
{
    /// <summary>A string the code hands to a call that schedules a task or reads a task's parameter.</summary>
    public sealed class ScheduleTaskUse
    {
        public string Text;
        /// <summary>The call it reaches in the end (CreateOneTimeTask, ScheduleInfo.set_TaskId, GetIntParameter, GetParamValue ...).</summary>
        public string Call;
        public MethodDefinition Caller;
        public string CallerName => Caller.DeclaringType.FullName + "." + Caller.Name;
    }

    /// <summary>
    /// What TalleRex.EnterpriseServer.Code's IL does with task ids and parameter names: the ids it schedules (CreateOneTimeTask*, ScheduleInfo.TaskId)
    /// and the parameters each method reads (BackgroundTask.GetParamValue, ScheduleTaskParametersHelper.Get*Parameter),
    /// also through methods that hand their own argument on to such a call (AddScheduleTask, a helper taking the name).
    /// A readonly string field set from one constant counts as that constant, an enum constant's ToString as its name.
    /// </summary>
    public sealed class ScheduleTaskCode
    {
        public readonly ModuleDefinition Module;
        public readonly List<ScheduleTaskUse> Scheduled = new List<ScheduleTaskUse>();
        public readonly Dictionary<MethodDefinition, List<ScheduleTaskUse>> Reads = new Dictionary<MethodDefinition, List<ScheduleTaskUse>>();

        const string TasksNamespace = "TalleRex.EnterpriseServer.Code.SchedulerTasks";

        /// <summary>By method (its owner, an interface without its I, so that a call through the interface finds the class's
        /// method; its name and parameter types): the argument that names the task or parameter, and whether it schedules.</summary>
        readonly Dictionary<string, (int Argument, bool Schedules, string Call)> _sinks = new Dictionary<string, (int, bool, string)>();

        readonly Dictionary<string, string> _constants;

        public ScheduleTaskCode(string directory)
        {
            var resolver = new DefaultAssemblyResolver();
            resolver.AddSearchDirectory(directory);
            var parameters = new ReaderParameters { AssemblyResolver = resolver };
            Module = ModuleDefinition.ReadModule(Path.Combine(directory, "TalleRex.EnterpriseServer.Code.dll"), parameters);
            var modelModule = ModuleDefinition.ReadModule(Path.Combine(directory, "TalleRex.EnterpriseServer.Base.dll"), parameters);
            _constants = ConstantFields(new[] { Module, modelModule });

            _sinks[Key("SchedulerController", "CreateOneTimeTask", "Int32,String,String,ScheduleTaskParameterInfo[],Int32,Int32")] = (2, true, "CreateOneTimeTask");
            _sinks[Key("SchedulerController", "CreateOneTimeTaskAtTime", "Int32,String,String,ScheduleTaskParameterInfo[],DateTime,Int32")] = (2, true, "CreateOneTimeTaskAtTime");
            _sinks[Key("ScheduleInfo", "set_TaskId", "String")] = (1, true, "ScheduleInfo.TaskId");
            _sinks[Key("BackgroundTask", "GetParamValue", "String")] = (1, false, "GetParamValue");

            var methods = Module.GetTypes().SelectMany(t => t.Methods).Where(m => m.HasBody).ToList();
            var helper = Module.GetTypes().Single(t => t.Name == "ScheduleTaskParametersHelper");
            foreach (var m in helper.Methods.Where(m => m.Name.StartsWith("Get") && m.Name.EndsWith("Parameter")))
                _sinks[Key(m)] = (1, false, m.Name);

            // Until no method is found to hand its argument on to a sink.
            int known;
            do
            {
                known = _sinks.Count;
                Scheduled.Clear();
                Reads.Clear();
                foreach (var method in methods)
                    Follow(method);
            } while (_sinks.Count != known);
        }

        static string Key(string owner, string name, string parameters) => owner + "." + name + "(" + parameters + ")";

        static string Key(MethodReference m)
        {
            var owner = m.DeclaringType.Name;
            var definition = m.DeclaringType.Resolve();
            if (definition != null && definition.IsInterface && owner.Length > 1 && owner[0] == 'I' && char.IsUpper(owner[1]))
                owner = owner.Substring(1);
            return Key(owner, m.Name, string.Join(",", m.Parameters.Select(p => p.ParameterType.Name)));
        }

        /// <summary>Readonly string fields that their type's constructors set from one constant only (ldstr; stfld or
        /// stsfld), as TalleRex.EnterpriseServer.Base's ScheduleTaskParamters and a task's own field names hold them.</summary>
        static Dictionary<string, string> ConstantFields(IEnumerable<ModuleDefinition> modules)
        {
            var values = new Dictionary<string, string>();
            var varying = new HashSet<string>();
            foreach (var method in modules.SelectMany(m => m.GetTypes()).SelectMany(t => t.Methods).Where(m => m.HasBody))
            {
                var instructions = method.Body.Instructions;
                for (int i = 0; i < instructions.Count; i++)
                {
                    if (!(instructions[i].Operand is FieldReference field) || instructions[i].OpCode.Code != IlCode.Stsfld && instructions[i].OpCode.Code != IlCode.Stfld)
                        continue;
                    var text = method.IsConstructor && i > 0 && instructions[i - 1].OpCode.Code == IlCode.Ldstr ? (string)instructions[i - 1].Operand : null;
                    if (text == null || values.TryGetValue(field.FullName, out var known) && known != text)
                        varying.Add(field.FullName);
                    else
                        values[field.FullName] = text;
                }
            }
            return values.Where(v => !varying.Contains(v.Key)).ToDictionary(v => v.Key, v => v.Value);
        }

        void Follow(MethodDefinition method)
        {
            int count = method.Parameters.Count + (method.HasThis ? 1 : 0);
            var arguments = new Value[count];
            for (int i = 0; i < count; i++)
                arguments[i] = new Value(null);
            var interpreter = new IlInterpreter
            {
                OnField = f => _constants.TryGetValue(f.FullName, out var text) ? new StrValue(text, f.FieldType) : null,
            };
            interpreter.OnCall = (m, ins, callee, args, result) =>
            {
                // An enum member's name (Enum.ToString on a constant).
                if (callee.Name == "ToString" && args.Length == 1 && args[0] is IntValue member)
                {
                    var type = (ins.Previous?.OpCode.Code == IlCode.Constrained ? (TypeReference)ins.Previous.Operand : member.Type)?.Resolve();
                    var name = type != null && type.IsEnum ? type.Fields.FirstOrDefault(f => f.HasConstant && Convert.ToInt64(f.Constant) == member.Number)?.Name : null;
                    return name == null ? null : new StrValue(name, callee.ReturnType);
                }
                if (!_sinks.TryGetValue(Key(callee), out var sink) || sink.Argument >= args.Length)
                    return null;
                var value = args[sink.Argument];
                int own = Array.IndexOf(arguments, value);
                if (value is StrValue text)
                {
                    var use = new ScheduleTaskUse { Text = text.Text, Call = sink.Call, Caller = method };
                    if (sink.Schedules)
                        Scheduled.Add(use);
                    else
                        (Reads.TryGetValue(method, out var list) ? list : Reads[method] = new List<ScheduleTaskUse>()).Add(use);
                }
                else if (own >= 0 && !_sinks.ContainsKey(Key(method)))
                    _sinks[Key(method)] = (own, sink.Schedules, sink.Call);
                return null;
            };
            interpreter.Run(method, arguments);
        }

        /// <summary>The parameters a task type reads: in its own methods, its nested types (async bodies, lambdas), its base
        /// types, and the methods of the scheduler tasks' namespace these call.</summary>
        public List<ScheduleTaskUse> ReadsOf(TypeDefinition task)
        {
            var seen = new HashSet<MethodDefinition>();
            var queue = new Queue<MethodDefinition>();
            for (var t = task; t != null && t.Module == Module; t = t.BaseType?.Resolve())
                foreach (var m in AllMethods(t))
                    queue.Enqueue(m);
            while (queue.Count > 0)
            {
                var m = queue.Dequeue();
                if (!seen.Add(m) || !m.HasBody)
                    continue;
                foreach (var ins in m.Body.Instructions)
                    if (ins.Operand is MethodReference called && Outermost(called.DeclaringType).Namespace.StartsWith(TasksNamespace, StringComparison.Ordinal)
                        && called.Resolve() is MethodDefinition d && d.Module == Module)
                        queue.Enqueue(d);
            }
            return seen.Where(Reads.ContainsKey).SelectMany(m => Reads[m]).ToList();
        }

        static TypeReference Outermost(TypeReference type) => type.DeclaringType == null ? type : Outermost(type.DeclaringType);

        static IEnumerable<MethodDefinition> AllMethods(TypeDefinition type) =>
            type.Methods.Concat(type.NestedTypes.SelectMany(AllMethods));
    }
}
