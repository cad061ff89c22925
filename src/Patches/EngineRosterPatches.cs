/*
 * Converts the speed in each engine roster row from mph to km/h, before it is rounded.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using HarmonyLib;
using JetBrains.Annotations;
using Model;
using UI.EngineRoster;
using UnityEngine;

namespace SanityInitiative.Patches;

/// <summary>
/// Insert leaves the matcher on the instruction it just added, so the second Insert lands before
/// the first. The result is ldc.r4 Units.MphToKph, then mul, then the first Mathf.RoundToInt call,
/// so the speed is converted before rounding.
/// </summary>
[HarmonyPatch(typeof(EngineRosterRow), nameof(EngineRosterRow.Refresh))]
internal static class EngineRosterPatches
{
    // Changes:
    //     speed: mph -> km/h
    //     ... substring substitution: {0} mph -> {0} km/h

    [HarmonyTranspiler, UsedImplicitly]
    private static IEnumerable<CodeInstruction> Refresh(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator) =>
        new CodeMatcher(instructions, ilGenerator)
            .MatchStartForward(CodeMatch.Calls(() => Mathf.RoundToInt(0)))
            .ThrowIfInvalid("could not find Mathf.RoundToInt")
            .Insert(new CodeInstruction(OpCodes.Mul))
            .Insert(new CodeInstruction(OpCodes.Ldc_R4, Units.MphToKph))
            .SearchForward(static i => i.Is(OpCodes.Ldstr, "{0} mph"))
            .SetOperandAndAdvance("{0} km/h")
            .InstructionEnumeration();
}
