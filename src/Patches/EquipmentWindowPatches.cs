/*
 * Converts two EquipmentWindow readouts to metric. Tractive effort is now rounded to whole
 * kilonewtons instead of by hundreds, and its label and tooltip change to match. In the generic
 * details panel, the weight is passed through ToTonnes before it is formatted.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection.Emit;
using HarmonyLib;
using Model.Definition;
using UI.Builder;
using UI.Equipment;
using UnityEngine;

namespace SanityInitiative.Patches;

/// <summary>
/// In BuildTractiveEffortInfo, the constant 100 that fed Mathf.RoundToInt becomes 224.80896 and the
/// call becomes Mathf.Round. The ldc.i4.s 100 and mul after the call are removed, so the rounded
/// result is no longer scaled back up by 100. At the first div after the tooltip, the two Inserts
/// stack in reverse, placing ldc.r4 0.004448221 and div before the existing div.
/// </summary>
[HarmonyPatch(typeof(EquipmentWindow))]
internal static class EquipmentWindowPatches
{
    //
    // tractive effort:
    //    lb -> kN
    //    tooltip: pounds -> kilonewtons
    //
    // BuildDetails:
    //   lb -> t
    //
    [HarmonyPatch(nameof(EquipmentWindow.BuildTractiveEffortInfo))]
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> BuildTractiveEffortInfo(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator) =>
        new CodeMatcher(instructions, ilGenerator)
            .MatchStartForward(new CodeMatch(OpCodes.Ldc_R4, 100f))
            .ThrowIfInvalid("cannot find ldc.r4 100")
            .SetOperandAndAdvance(224.80896f)
            .Advance(1)
            .ThrowIfNotMatch("expected call to RoundToInt", CodeMatch.Calls(() => Mathf.RoundToInt(0)))
            .SetOperandAndAdvance(SymbolExtensions.GetMethodInfo(() => Mathf.Round(0)))
            .ThrowIfNotMatch("expected 100", new CodeMatch(static i => i.Is(OpCodes.Ldc_I4_S, 100)))
            .RemoveInstruction()
            .ThrowIfNotMatch("expected mul", new CodeMatch(OpCodes.Mul))
            .RemoveInstruction()
            .ThrowIfNotMatch("expected conv4", new CodeMatch(OpCodes.Conv_R4))
            .SearchForward(static i => i.Is(OpCodes.Ldstr, "{0:N0} lb"))
            .ThrowIfInvalid("expected ldstr lb format")
            .SetOperandAndAdvance("{0:N0} kN")
            .SearchForward(static i => i.Is(OpCodes.Ldstr, "Force in pounds the engine can generate when starting."))
            .ThrowIfInvalid("could not find tooltip")
            .SetOperandAndAdvance("Force in kilonewtons the engine can generate when starting.")
            .SearchForward(static i => i.opcode == OpCodes.Div)
            .ThrowIfInvalid("could not find div")
            .Insert(new CodeInstruction(OpCodes.Div))
            .Insert(new CodeInstruction(OpCodes.Ldc_R4, 0.004448221f))
            .InstructionEnumeration();

    /// <summary>
    /// Scales by Units.LbToT and then rounds to the nearest whole number.
    /// </summary>
    private static int ToTonnes(int weight) => Mathf.RoundToInt(weight * Units.LbToT);

    /// <summary>
    /// After the format load, the matcher requires a ldarg and skips it and the next instruction.
    /// It then puts the ToTonnes call just before the box, so the int weight is converted before
    /// being boxed for formatting.
    /// </summary>
    [HarmonyPatch(nameof(EquipmentWindow.BuildDetails), typeof(UIPanelBuilder), typeof(string), typeof(ObjectMetadata), typeof(Model.Definition.Data.CarDefinition))]
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> BuildDetailsGeneric(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator) =>
        new CodeMatcher(instructions, ilGenerator)
            .MatchStartForward(new CodeMatch(OpCodes.Ldstr, "{0:N0} lb"))
            .ThrowIfInvalid("cannot find ldstr lb")
            .SetOperandAndAdvance("{0:N0}t")
            .ThrowIfNotMatch("expected ldarg", CodeMatch.IsLdarg())
            .Advance(2)
            .ThrowIfNotMatch("expected box", new CodeMatch(static i => i.opcode == OpCodes.Box))
            .Insert(CodeInstruction.Call(() => ToTonnes(0)))
            .InstructionEnumeration();
}
