// Stands in for ReactiveUI.Fody (its weaver): rewrites [Reactive] setters and [ObservableAsProperty] getters.
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace ReactiveUI.Fody;

/// <summary>
/// Rewrites every type in the module. A property marked [Reactive] gets a setter that calls
/// RaiseAndSetIfChanged on the compiler's backing field with the property name. A property marked
/// [ObservableAsProperty], on itself or its getter, gets a new private "$Name" helper field, and
/// its getter returns the helper's Value, or the backing field while the helper is null. A property
/// without the matching auto-property accessor, or a static [ObservableAsProperty], is reported
/// through WriteError and left unchanged.
/// </summary>
public sealed class ModuleWeaver : BaseModuleWeaver
{
    private const string ReactiveAttribute = "ReactiveUI.Fody.Helpers.ReactiveAttribute";
    private const string ObservableAsPropertyAttribute = "ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute";

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    public override void Execute()
    {
        foreach (var type in ModuleDefinition.GetTypes().ToList())
        {
            foreach (var property in type.Properties)
            {
                if (HasAttribute(property, ReactiveAttribute))
                {
                    WeaveReactive(type, property);
                }

                if (HasAttribute(property, ObservableAsPropertyAttribute)
                    || (property.GetMethod != null && HasAttribute(property.GetMethod, ObservableAsPropertyAttribute)))
                {
                    WeaveObservableAsProperty(type, property);
                }
            }
        }
    }

    private static bool HasAttribute(ICustomAttributeProvider provider, string fullName) =>
        provider.CustomAttributes.Any(a => a.AttributeType.FullName == fullName);

    /// <summary>set => this.RaiseAndSetIfChanged(ref backingField, value, "Name");</summary>
    private void WeaveReactive(TypeDefinition type, PropertyDefinition property)
    {
        var setter = property.SetMethod;
        var backing = setter == null ? null : FindBackingField(setter, OpCodes.Stfld);
        if (setter == null || backing == null)
        {
            WriteError($"[Reactive] needs an auto-property with a setter: {type.FullName}.{property.Name}");
            return;
        }

        var extensions = FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions");
        var raiseAndSet = new GenericInstanceMethod(ModuleDefinition.ImportReference(
            extensions.Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4)));
        raiseAndSet.GenericArguments.Add(SelfType(type));
        raiseAndSet.GenericArguments.Add(backing.FieldType);

        ReplaceBody(setter, il =>
        {
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, FieldOnSelf(type, backing));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, raiseAndSet);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        });
    }

    /// <summary>get => $Name != null ? $Name.Value : backingField; ToPropertyEx sets $Name.</summary>
    private void WeaveObservableAsProperty(TypeDefinition type, PropertyDefinition property)
    {
        var getter = property.GetMethod;
        var backing = getter == null ? null : FindBackingField(getter, OpCodes.Ldfld);
        if (getter == null || backing == null || getter.IsStatic)
        {
            WriteError($"[ObservableAsProperty] needs an instance auto-property: {type.FullName}.{property.Name}");
            return;
        }

        var helperDefinition = FindTypeDefinition("ReactiveUI.ObservableAsPropertyHelper`1");
        var helperType = new GenericInstanceType(ModuleDefinition.ImportReference(helperDefinition));
        helperType.GenericArguments.Add(property.PropertyType);

        var helperField = new FieldDefinition("$" + property.Name, FieldAttributes.Private, helperType);
        type.Fields.Add(helperField);
        var helperFieldRef = FieldOnSelf(type, helperField);

        var getValue = new MethodReference("get_Value", helperDefinition.GenericParameters[0], helperType) { HasThis = true };
        var getValueRef = ModuleDefinition.ImportReference(getValue);

        ReplaceBody(getter, il =>
        {
            var readBacking = il.Create(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, helperFieldRef);
            il.Emit(OpCodes.Brfalse_S, readBacking);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, helperFieldRef);
            il.Emit(OpCodes.Callvirt, getValueRef);
            il.Emit(OpCodes.Ret);
            il.Append(readBacking);
            il.Emit(OpCodes.Ldfld, FieldOnSelf(type, backing));
            il.Emit(OpCodes.Ret);
        });
    }

    /// <summary>The compiler-generated field an auto-property accessor reads or writes.</summary>
    private static FieldDefinition? FindBackingField(MethodDefinition accessor, OpCode opCode) =>
        accessor.Body.Instructions
            .Where(i => i.OpCode == opCode)
            .Select(i => (i.Operand as FieldReference)?.Resolve())
            .FirstOrDefault(f => f != null && f.Name.EndsWith(">k__BackingField"));

    private static void ReplaceBody(MethodDefinition method, System.Action<ILProcessor> emit)
    {
        method.Body.Instructions.Clear();
        method.Body.Variables.Clear();
        method.Body.ExceptionHandlers.Clear();
        method.DebugInformation.SequencePoints.Clear();
        emit(method.Body.GetILProcessor());
        method.Body.InitLocals = false;
    }

    /// <summary>The declaring type as seen from inside itself (T&lt;A&gt; for generic types).</summary>
    private static TypeReference SelfType(TypeDefinition type)
    {
        if (!type.HasGenericParameters)
        {
            return type;
        }

        var self = new GenericInstanceType(type);
        foreach (var parameter in type.GenericParameters)
        {
            self.GenericArguments.Add(parameter);
        }

        return self;
    }

    private static FieldReference FieldOnSelf(TypeDefinition type, FieldDefinition field) =>
        type.HasGenericParameters ? new FieldReference(field.Name, field.FieldType, SelfType(type)) : field;
}
