/*
 * Two car-related text patches. The inspector subtitle shows car weight in metric units through
 * Units.FormatQuantity. The mileage text in the company window shows km instead of mi by changing
 * the label and dropping a multiplication.
 */
using System.Linq;
using System.Reflection.Emit;
using Game.State;
using HarmonyLib;
using Model;
using Model.AI;
using Model.Definition.Data;
using SanityInitiative;
using UI.CarInspector;
using UnityEngine;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(CarInspector))]
static class CarInspectorPatches
{
    [HarmonyPatch(nameof(CarInspector.SubtitleForCar))]
    [HarmonyPrefix]
    static bool SubtitleForCar(Car car, ref string __result)
    {
        // Car.Weight goes through the ShortTonUS branch, which multiplies by LbToKg, so it is
        // treated as pounds. The noun is the metadata name, or CarType when that is empty. For
        // example, 70,000 gives 31,746 kg, shown as "31.7t" followed by the spacer and the name.
        __result = Units.FormatQuantity(LoadUnits.ShortTonUS, car.Weight, " ", string.IsNullOrEmpty(car.DefinitionInfo.Metadata.Name) ? car.CarType : car.DefinitionInfo.Metadata.Name);
        return false;
    }
}

[HarmonyPatch]
static class CarInspectorOverhaulTooltipPatch
{
    /// <summary>
    /// Two methods used by AddMileageField are found by name. If either is absent, First or the
    /// lookup makes patching fail.
    /// </summary>
    static System.Collections.Generic.IEnumerable<System.Reflection.MethodInfo> TargetMethods() =>
        new[] {
            AccessTools.InnerTypes(typeof(UI.CompanyWindow.BuilderExtensions)).First(s => s.Name == "<>c__DisplayClass3_0").GetDeclaredMethods().First(s => s.Name == "<AddMileageField>b__3"),
            AccessTools.Method(typeof(UI.CompanyWindow.BuilderExtensions), "<AddMileageField>g__DistanceString|3_0")
        };

    [HarmonyTranspiler]
    static System.Collections.Generic.IEnumerable<CodeInstruction> AddMileageField(System.Collections.Generic.IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator)
    {
        var matcher = new CodeMatcher(instructions, ilGenerator);
        // Only the first "{0:N0} mi" and the first load of 0.6213712 are changed. Advance(-1)
        // returns to the ldc.r4, so RemoveInstructions(2) drops the constant and its mul. The
        // distance is then formatted as it was before that multiplication.
        matcher
           .MatchStartForward(CodeMatch.LoadsConstant("{0:N0} mi"))
           .ThrowIfInvalid("Cannot find mile string")
           .SetOperandAndAdvance("{0:N0} km")
           .SearchForward(c => c.Is(OpCodes.Ldc_R4, 0.6213712f))
           .ThrowIfInvalid("Cannot find km conversion")
           .Advance(1)
           .ThrowIfNotMatch("Cannot find mul", new CodeMatch(opcode: OpCodes.Mul))
           .Advance(-1)
           .RemoveInstructions(2)
           ;
        return matcher.InstructionEnumeration();
    }
}
