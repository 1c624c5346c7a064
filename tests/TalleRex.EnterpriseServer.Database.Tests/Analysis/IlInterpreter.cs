using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using IlCode = Mono.Cecil.Cil.Code;

namespace TalleRex.EnterpriseServer.Database.Tests.Analysis
{
    /// <summary>A value on the evaluation stack, as far as the interpreter follows it.</summary>
    public class Value
    {
        public TypeReference Type;
        /// <summary>The value this one was read from (a call's result, a row of a table, ...), for a caller following results.</summary>
        public object Origin;
        public Value(TypeReference type, object origin = null) { Type = type; Origin = origin; }
    }

    public sealed class StrValue : Value
    {
        public readonly string Text;
        public StrValue(string text, TypeReference type) : base(type) { Text = text; }
    }

    public sealed class IntValue : Value
    {
        public readonly long Number;
        public IntValue(long number, TypeReference type) : base(type) { Number = number; }
    }

    public sealed class FnValue : Value
    {
        public readonly MethodReference Method;
        public FnValue(MethodReference method) : base(null) { Method = method; }
    }

    /// <summary>A SqlParameter built in the method.</summary>
    public sealed class ParamValue : Value
    {
        public string Name;
        public int Direction = 1;
        public string ValueType;
        public string DbType;
        public long? Size;
        public ParamValue(TypeReference type) : base(type) { }
    }

    /// <summary>An array or list; for SqlParameter collections its items are the parameters.</summary>
    public sealed class ListValue : Value
    {
        public readonly List<Value> Items = new List<Value>();
        public ListValue(TypeReference type) : base(type) { }
    }

    /// <summary>A SqlCommand, or the project's SqlCommandBuilder and the command it builds.</summary>
    public sealed class CommandValue : Value
    {
        public string Text;
        public long CommandType = 1;
        public readonly ListValue Parameters = new ListValue(null);
        public bool Reported;
        public CommandValue(TypeReference type) : base(type) { }
    }

    /// <summary>
    /// Runs a method body over abstract values: string and integer constants, SqlParameters and their
    /// collections, commands and delegates are followed; everything else is a typed unknown. Branches are
    /// taken one after the other, a label's stack comes from the first branch to it.
    /// </summary>
    public class IlInterpreter
    {
        /// <summary>Called for each call with its arguments ('this' first) and the result the interpreter made;
        /// returns the value to push (or null to keep the result).</summary>
        public Func<MethodDefinition, Instruction, MethodReference, Value[], Value, Value> OnCall;
        /// <summary>The value of a field the method has not set itself (a known constant), or null for an unknown.</summary>
        public Func<FieldReference, Value> OnField;
        /// <summary>Called for each return of a value.</summary>
        public Action<MethodDefinition, Instruction, Value> OnReturn;
        int _depth;

        public void Run(MethodDefinition method, Value[] arguments = null)
        {
            if (!method.HasBody)
                return;
            var body = method.Body;
            int argCount = method.Parameters.Count + (method.HasThis ? 1 : 0);
            var args = new Value[argCount];
            for (int i = 0; i < argCount; i++)
            {
                if (arguments != null && i < arguments.Length && arguments[i] != null)
                    args[i] = arguments[i];
                else
                    args[i] = new Value(method.HasThis ? (i == 0 ? method.DeclaringType : method.Parameters[i - 1].ParameterType) : method.Parameters[i].ParameterType);
            }
            var locals = new Value[body.Variables.Count];
            var fields = new Dictionary<string, Value>();
            var labels = new Dictionary<Instruction, Value[]>();
            foreach (var handler in body.ExceptionHandlers)
            {
                if (handler.HandlerType == ExceptionHandlerType.Catch)
                    labels[handler.HandlerStart] = new[] { new Value(handler.CatchType) };
                else if (handler.HandlerType == ExceptionHandlerType.Filter)
                {
                    labels[handler.FilterStart] = new[] { new Value(null) };
                    labels[handler.HandlerStart] = new[] { new Value(null) };
                }
                else
                    labels[handler.HandlerStart] = new Value[0];
            }

            var stack = new Stack<Value>();
            bool reachable = true;
            foreach (var ins in body.Instructions)
            {
                if (labels.TryGetValue(ins, out var saved) && (!reachable || saved.Length != stack.Count))
                    stack = new Stack<Value>(saved);
                else if (saved != null && reachable)
                {
                    // Both paths meet (x ?? DBNull.Value, a ? b : c): keep what the value is where one path knows more.
                    var current = stack.ToArray().Reverse().ToArray();
                    for (int i = 0; i < current.Length; i++)
                        if (Weak(current[i]) && !Weak(saved[i]))
                            current[i] = saved[i];
                    stack = new Stack<Value>(current);
                }
                else if (!reachable)
                    stack = new Stack<Value>();
                reachable = true;
                try
                {
                    reachable = Step(method, ins, stack, args, locals, fields, labels);
                }
                catch (InvalidOperationException)
                {
                    // An empty stack where the analysis lost track (a path it did not follow): start afresh.
                    stack = new Stack<Value>();
                }
            }
        }

        static bool Weak(Value v) => v == null || v.GetType() == typeof(Value) && (v.Type == null || v.Type.Name == "DBNull");

        static Value Pop(Stack<Value> stack) => stack.Count > 0 ? stack.Pop() : new Value(null);

        static void Branch(Instruction target, Stack<Value> stack, Dictionary<Instruction, Value[]> labels)
        {
            if (!labels.ContainsKey(target))
                labels[target] = stack.ToArray().Reverse().ToArray();
        }

        bool Step(MethodDefinition method, Instruction ins, Stack<Value> stack, Value[] args, Value[] locals,
            Dictionary<string, Value> fields, Dictionary<Instruction, Value[]> labels)
        {
            var module = method.Module;
            var code = ins.OpCode.Code;
            switch (code)
            {
                case IlCode.Nop: case IlCode.Volatile: case IlCode.Constrained: case IlCode.Readonly: case IlCode.Tail: case IlCode.Unaligned:
                    return true;
                case IlCode.Ldstr:
                    stack.Push(new StrValue((string)ins.Operand, module.TypeSystem.String));
                    return true;
                case IlCode.Ldc_I4: case IlCode.Ldc_I4_S: case IlCode.Ldc_I4_0: case IlCode.Ldc_I4_1: case IlCode.Ldc_I4_2: case IlCode.Ldc_I4_3:
                case IlCode.Ldc_I4_4: case IlCode.Ldc_I4_5: case IlCode.Ldc_I4_6: case IlCode.Ldc_I4_7: case IlCode.Ldc_I4_8: case IlCode.Ldc_I4_M1:
                    stack.Push(new IntValue(IntConstant(ins), module.TypeSystem.Int32));
                    return true;
                case IlCode.Ldc_I8:
                    stack.Push(new IntValue((long)ins.Operand, module.TypeSystem.Int64));
                    return true;
                case IlCode.Ldnull:
                    stack.Push(new Value(null));
                    return true;
                case IlCode.Ldarg: case IlCode.Ldarg_S: case IlCode.Ldarg_0: case IlCode.Ldarg_1: case IlCode.Ldarg_2: case IlCode.Ldarg_3:
                case IlCode.Ldarga: case IlCode.Ldarga_S:
                    stack.Push(args[ArgIndex(method, ins)]);
                    return true;
                case IlCode.Starg: case IlCode.Starg_S:
                    args[ArgIndex(method, ins)] = Pop(stack);
                    return true;
                case IlCode.Ldloc: case IlCode.Ldloc_S: case IlCode.Ldloc_0: case IlCode.Ldloc_1: case IlCode.Ldloc_2: case IlCode.Ldloc_3:
                case IlCode.Ldloca: case IlCode.Ldloca_S:
                {
                    int i = LocalIndex(ins);
                    stack.Push(locals[i] ?? (locals[i] = new Value(method.Body.Variables[i].VariableType)));
                    return true;
                }
                case IlCode.Stloc: case IlCode.Stloc_S: case IlCode.Stloc_0: case IlCode.Stloc_1: case IlCode.Stloc_2: case IlCode.Stloc_3:
                    locals[LocalIndex(ins)] = Pop(stack);
                    return true;
                case IlCode.Ldfld: case IlCode.Ldflda:
                {
                    var owner = Pop(stack);
                    var field = (FieldReference)ins.Operand;
                    stack.Push(fields.TryGetValue(field.FullName, out var v) ? v : OnField?.Invoke(field) ?? new Value(field.FieldType, owner.Origin));
                    return true;
                }
                case IlCode.Ldsfld: case IlCode.Ldsflda:
                {
                    var field = (FieldReference)ins.Operand;
                    stack.Push(fields.TryGetValue(field.FullName, out var v) ? v : OnField?.Invoke(field) ?? new Value(field.FieldType));
                    return true;
                }
                case IlCode.Stfld:
                {
                    var v = Pop(stack);
                    Pop(stack);
                    fields[((FieldReference)ins.Operand).FullName] = v;
                    return true;
                }
                case IlCode.Stsfld:
                    fields[((FieldReference)ins.Operand).FullName] = Pop(stack);
                    return true;
                case IlCode.Dup:
                {
                    var v = Pop(stack);
                    stack.Push(v);
                    stack.Push(v);
                    return true;
                }
                case IlCode.Pop:
                    Pop(stack);
                    return true;
                case IlCode.Box:
                {
                    var v = Pop(stack);
                    var type = (TypeReference)ins.Operand;
                    stack.Push(v is IntValue n ? new IntValue(n.Number, type) { Origin = v.Origin } : new Value(type, v.Origin));
                    return true;
                }
                case IlCode.Castclass: case IlCode.Isinst: case IlCode.Unbox: case IlCode.Unbox_Any:
                {
                    var v = Pop(stack);
                    stack.Push(v is ParamValue || v is ListValue || v is CommandValue || v is StrValue || v is FnValue ? v : new Value((TypeReference)ins.Operand, v.Origin));
                    return true;
                }
                case IlCode.Newarr:
                    Pop(stack);
                    stack.Push(new ListValue(new ArrayType((TypeReference)ins.Operand)));
                    return true;
                case IlCode.Stelem_Any: case IlCode.Stelem_Ref: case IlCode.Stelem_I: case IlCode.Stelem_I1: case IlCode.Stelem_I2: case IlCode.Stelem_I4:
                case IlCode.Stelem_I8: case IlCode.Stelem_R4: case IlCode.Stelem_R8:
                {
                    var v = Pop(stack);
                    Pop(stack);
                    if (Pop(stack) is ListValue list)
                        list.Items.Add(v);
                    return true;
                }
                case IlCode.Ldelem_Any: case IlCode.Ldelem_Ref: case IlCode.Ldelema:
                {
                    Pop(stack);
                    var array = Pop(stack);
                    stack.Push(new Value((array.Type as ArrayType)?.ElementType, array.Origin));
                    return true;
                }
                case IlCode.Ldftn:
                    stack.Push(new FnValue((MethodReference)ins.Operand));
                    return true;
                case IlCode.Ldvirtftn:
                    Pop(stack);
                    stack.Push(new FnValue((MethodReference)ins.Operand));
                    return true;
                case IlCode.Call: case IlCode.Callvirt: case IlCode.Newobj:
                    Call(method, ins, stack);
                    return true;
                case IlCode.Ret:
                    if (method.ReturnType.MetadataType != MetadataType.Void)
                        OnReturn?.Invoke(method, ins, Pop(stack));
                    return false;
                case IlCode.Throw:
                    Pop(stack);
                    return false;
                case IlCode.Rethrow: case IlCode.Endfinally: case IlCode.Endfilter:
                    return false;
                case IlCode.Leave: case IlCode.Leave_S:
                    stack.Clear();
                    Branch((Instruction)ins.Operand, stack, labels);
                    return false;
                case IlCode.Br: case IlCode.Br_S:
                    Branch((Instruction)ins.Operand, stack, labels);
                    return false;
                case IlCode.Switch:
                    Pop(stack);
                    foreach (var target in (Instruction[])ins.Operand)
                        Branch(target, stack, labels);
                    return true;
            }

            // Everything else by its declared stack behaviour.
            int pops = PopCount(ins.OpCode.StackBehaviourPop);
            var popped = new List<Value>();
            for (int i = 0; i < pops; i++)
                popped.Add(Pop(stack));
            if (ins.OpCode.FlowControl == FlowControl.Cond_Branch)
                Branch((Instruction)ins.Operand, stack, labels);
            int pushes = ins.OpCode.StackBehaviourPush switch
            {
                StackBehaviour.Push0 => 0,
                StackBehaviour.Push1_push1 => 2,
                _ => 1,
            };
            var origin = popped.Select(p => p.Origin).FirstOrDefault(o => o != null);
            for (int i = 0; i < pushes; i++)
                stack.Push(popped.Count == 1 && popped[0] is IntValue && code.ToString().StartsWith("Conv") ? popped[0] : new Value(null, origin));
            return true;
        }

        static int PopCount(StackBehaviour behaviour) => behaviour switch
        {
            StackBehaviour.Pop0 => 0,
            StackBehaviour.Pop1 or StackBehaviour.Popi or StackBehaviour.Popref => 1,
            StackBehaviour.Pop1_pop1 or StackBehaviour.Popi_pop1 or StackBehaviour.Popi_popi or StackBehaviour.Popi_popi8
                or StackBehaviour.Popi_popr4 or StackBehaviour.Popi_popr8 or StackBehaviour.Popref_pop1 or StackBehaviour.Popref_popi => 2,
            StackBehaviour.Popi_popi_popi or StackBehaviour.Popref_popi_popi or StackBehaviour.Popref_popi_popi8
                or StackBehaviour.Popref_popi_popr4 or StackBehaviour.Popref_popi_popr8 or StackBehaviour.Popref_popi_popref => 3,
            _ => 0,
        };

        static long IntConstant(Instruction ins) => ins.OpCode.Code switch
        {
            IlCode.Ldc_I4_M1 => -1,
            IlCode.Ldc_I4_0 => 0, IlCode.Ldc_I4_1 => 1, IlCode.Ldc_I4_2 => 2, IlCode.Ldc_I4_3 => 3, IlCode.Ldc_I4_4 => 4,
            IlCode.Ldc_I4_5 => 5, IlCode.Ldc_I4_6 => 6, IlCode.Ldc_I4_7 => 7, IlCode.Ldc_I4_8 => 8,
            IlCode.Ldc_I4_S => (sbyte)ins.Operand,
            _ => (int)ins.Operand,
        };

        static int ArgIndex(MethodDefinition method, Instruction ins)
        {
            switch (ins.OpCode.Code)
            {
                case IlCode.Ldarg_0: return 0;
                case IlCode.Ldarg_1: return 1;
                case IlCode.Ldarg_2: return 2;
                case IlCode.Ldarg_3: return 3;
            }
            var p = (ParameterDefinition)ins.Operand;
            return p.Index + (method.HasThis ? 1 : 0);
        }

        static int LocalIndex(Instruction ins)
        {
            switch (ins.OpCode.Code)
            {
                case IlCode.Ldloc_0: case IlCode.Stloc_0: return 0;
                case IlCode.Ldloc_1: case IlCode.Stloc_1: return 1;
                case IlCode.Ldloc_2: case IlCode.Stloc_2: return 2;
                case IlCode.Ldloc_3: case IlCode.Stloc_3: return 3;
            }
            return ((VariableDefinition)ins.Operand).Index;
        }

        void Call(MethodDefinition method, Instruction ins, Stack<Value> stack)
        {
            var callee = (MethodReference)ins.Operand;
            bool isNew = ins.OpCode.Code == IlCode.Newobj;
            int count = callee.Parameters.Count + (callee.HasThis && !isNew ? 1 : 0);
            var args = new Value[count];
            for (int i = count - 1; i >= 0; i--)
                args[i] = Pop(stack);
            var result = Model(callee, isNew, args);
            // A helper of the same assembly that builds parameters: the list it returns.
            if (!(result is ListValue) && HoldsParameters(callee.ReturnType) && _depth < 2 && callee.Resolve() is MethodDefinition helper
                && helper.HasBody && helper.Module == method.Module)
            {
                ListValue returned = null;
                new IlInterpreter { _depth = _depth + 1, OnReturn = (m, i, v) => returned ??= v as ListValue }.Run(helper, args);
                result = returned ?? result;
            }
            if (OnCall != null)
                result = OnCall(method, ins, callee, args, result) ?? result;
            if (isNew || callee.ReturnType.MetadataType != MetadataType.Void)
                stack.Push(result ?? new Value(callee.ReturnType));
        }

        static bool IsSqlParameter(TypeReference t) => t != null && t.Name == "SqlParameter";

        static bool HoldsParameters(TypeReference t) =>
            t is GenericInstanceType g && g.GenericArguments.Count == 1 && IsSqlParameter(g.GenericArguments[0])
            || t is ArrayType a && IsSqlParameter(a.ElementType)
            || t?.Name == "SqlParameterCollection";

        static string TypeName(Value v)
        {
            var t = v?.Type;
            if (t == null)
                return null;
            if (t is GenericInstanceType g && g.ElementType.FullName == "System.Nullable`1")
                return g.GenericArguments[0].Name + "?";
            return t.Name;
        }

        static string DbTypeName(Value v) => v is IntValue n && n.Number >= 0
            ? ((System.Data.SqlDbType)n.Number).ToString()
            : null;

        /// <summary>What a call makes of the values the interpreter follows.</summary>
        static Value Model(MethodReference callee, bool isNew, Value[] args)
        {
            string type = callee.DeclaringType.Name;
            string name = callee.Name;
            var origin = args.Select(a => a?.Origin).FirstOrDefault(o => o != null);

            if (isNew)
            {
                // A delegate over a method (object, IntPtr): the method.
                if (args.Length == 2 && args[1] is FnValue fn)
                    return fn;
                if (type == "SqlParameter")
                {
                    var p = new ParamValue(callee.DeclaringType);
                    if (args.Length > 0 && args[0] is StrValue s)
                        p.Name = s.Text;
                    if (args.Length > 1)
                    {
                        if (callee.Parameters[1].ParameterType.Name == "SqlDbType")
                        {
                            p.DbType = DbTypeName(args[1]);
                            if (args.Length > 2 && callee.Parameters[2].ParameterType.Name == "Int32" && args[2] is IntValue size)
                                p.Size = size.Number;
                        }
                        else
                            p.ValueType = TypeName(args[1]);
                    }
                    return p;
                }
                if (HoldsParameters(callee.DeclaringType) || type == "List`1")
                {
                    var list = new ListValue(callee.DeclaringType);
                    if (args.Length == 1 && args[0] is ListValue from)
                        list.Items.AddRange(from.Items);
                    return list;
                }
                if (type == "SqlCommand" || type == "SqlCommandBuilder" || type == "Command")
                {
                    var c = new CommandValue(callee.DeclaringType);
                    if (args.Length > 0 && args[0] is StrValue text)
                        c.Text = text.Text;
                    return c;
                }
                return new Value(callee.DeclaringType, origin);
            }

            if (name == "get_ObjectQualifier")
                return new StrValue("", callee.ReturnType);
            if (type == "String" && name == "Concat")
            {
                var parts = args.Length == 1 && args[0] is ListValue l ? l.Items.ToArray() : args;
                if (parts.All(a => a is StrValue))
                    return new StrValue(string.Concat(parts.Select(a => ((StrValue)a).Text)), callee.ReturnType);
                return new Value(callee.ReturnType);
            }

            var self = args.Length > 0 ? args[0] : null;
            if (self is ParamValue param && callee.HasThis)
            {
                switch (name)
                {
                    case "set_Direction": if (args[1] is IntValue d) param.Direction = (int)d.Number; break;
                    case "set_Size": if (args[1] is IntValue n) param.Size = n.Number; break;
                    case "set_SqlDbType": param.DbType = DbTypeName(args[1]) ?? param.DbType; break;
                    case "set_Value": param.ValueType = TypeName(args[1]) ?? param.ValueType; break;
                    case "set_ParameterName": if (args[1] is StrValue s) param.Name = s.Text; break;
                }
                return null;
            }
            if (self is ListValue list2 && callee.HasThis)
            {
                switch (name)
                {
                    case "Add":
                        if (args.Length == 2)
                        {
                            list2.Items.Add(args[1]);
                            return args[1];
                        }
                        if (args.Length >= 3 && args[1] is StrValue pn && type == "SqlParameterCollection")
                        {
                            var p = new ParamValue(callee.ReturnType) { Name = pn.Text, DbType = DbTypeName(args[2]) };
                            if (args.Length > 3 && args[3] is IntValue size)
                                p.Size = size.Number;
                            list2.Items.Add(p);
                            return p;
                        }
                        break;
                    case "AddWithValue":
                    {
                        var p = new ParamValue(callee.ReturnType) { Name = (args[1] as StrValue)?.Text, ValueType = TypeName(args[2]) };
                        list2.Items.Add(p);
                        return p;
                    }
                    case "AddRange":
                        if (args[1] is ListValue more)
                            list2.Items.AddRange(more.Items);
                        return null;
                    case "ToArray": case "ToList":
                        return list2;
                }
            }
            // Enumerable.ToArray/ToList over a parameter list.
            if (!callee.HasThis && (name == "ToArray" || name == "ToList" || name == "Select") && args.Length >= 1 && args[0] is ListValue l2)
                return l2;
            if (self is CommandValue cmd)
            {
                switch (name)
                {
                    case "set_CommandText": if (args[1] is StrValue t) cmd.Text = t.Text; return null;
                    case "set_CommandType": if (args[1] is IntValue ct) cmd.CommandType = ct.Number; return null;
                    case "get_Parameters": return cmd.Parameters;
                    case "GetProcedureCommand": case "GetCommand":
                    {
                        var built = new CommandValue(callee.ReturnType) { Text = (args[1] as StrValue)?.Text, CommandType = name == "GetProcedureCommand" ? 4 : 1 };
                        built.Parameters.Items.AddRange(cmd.Parameters.Items);
                        return built;
                    }
                    case "AddObject": case "AddObjectIf":
                        if (callee is GenericInstanceMethod g)
                        {
                            var exclude = args.OfType<ListValue>().SelectMany(l => l.Items.OfType<StrValue>()).Select(x => x.Text).ToList();
                            cmd.Parameters.Items.AddRange(ObjectParameters(g.GenericArguments[0], callee.Parameters[0].ParameterType.FullName == "System.String" ? (args[1] as StrValue)?.Text : null)
                                .Where(p => !exclude.Any(x => string.Equals("@" + x, ((ParamValue)p).Name, StringComparison.OrdinalIgnoreCase))));
                        }
                        return cmd;
                }
                if (callee.ReturnType.Name == "SqlCommandBuilder")
                    return cmd;
            }
            // DataProvider.AddObjectParameters(parameters, obj, names): a parameter for each public property of the
            // object's type, or for those the names list.
            if (name == "AddObjectParameters" && !callee.HasThis && args.Length == 3 && args[0] is ListValue target && args[1]?.Type != null)
            {
                var names = (args[2] as ListValue)?.Items.OfType<StrValue>().Select(x => "@" + x.Text).ToList();
                target.Items.AddRange(ObjectParameters(args[1].Type, "")
                    .Where(p => names == null || names.Any(x => string.Equals(x, ((ParamValue)p).Name, StringComparison.OrdinalIgnoreCase))));
                return null;
            }
            if (name == "CreateCommand" && callee.ReturnType.Name.EndsWith("Command"))
                return new CommandValue(callee.ReturnType);
            // The item type of an instantiated generic (IEnumerator<T>.Current).
            var returns = callee.ReturnType is GenericParameter gp && gp.Type == GenericParameterType.Type && callee.DeclaringType is GenericInstanceType owner
                && gp.Position < owner.GenericArguments.Count ? owner.GenericArguments[gp.Position] : callee.ReturnType;
            return new Value(returns, origin);
        }

        /// <summary>The parameters SqlCommandBuilder.AddObject makes of a type's public properties (value types, strings, DBNull, nullable enums).</summary>
        static IEnumerable<Value> ObjectParameters(TypeReference type, string prefix)
        {
            var def = type.Resolve();
            if (def == null)
                yield break;
            for (var t = def; t != null; t = t.BaseType?.Resolve())
            {
                foreach (var prop in t.Properties)
                {
                    if (prop.GetMethod == null || !prop.GetMethod.IsPublic || prop.GetMethod.IsStatic)
                        continue;
                    var pt = prop.PropertyType;
                    if (pt is GenericParameter gp && type is GenericInstanceType owner && gp.Position < owner.GenericArguments.Count)
                        pt = owner.GenericArguments[gp.Position];
                    bool accepted = pt.IsValueType || pt.IsGenericParameter || pt.FullName == "System.String" || pt.Name == "DBNull" || pt.Name == "DBNotNull"
                        || pt.Resolve()?.IsValueType == true;
                    if (!accepted)
                        continue;
                    yield return new ParamValue(null) { Name = "@" + prefix + prop.Name, ValueType = pt is GenericInstanceType g && g.ElementType.Name == "Nullable`1" ? g.GenericArguments[0].Name + "?" : pt.Name };
                }
            }
        }
    }
}
