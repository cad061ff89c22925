/*
 * Makes the locomotive hover summary use metres and tonnes. It removes the metres-to-feet multiply
 * before DistanceString and rewrites the summary's format string.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection.Emit;
using HarmonyLib;
using UI;
using UnityEngine;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(LocomotiveControlsHoverArea), nameof(LocomotiveControlsHoverArea.SummaryText))]
internal static class GeneralTooltipPatch
{
    /// <summary>
    /// The matcher checks that the constant is followed by mul, steps back, and removes both, so
    /// DistanceString receives the value unscaled. The first string load after that point becomes a
    /// three-argument format.
    /// </summary>
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> Transpile(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator) =>
        new CodeMatcher(instructions, ilGenerator)
            // => ldloc.s 21
            // => conv.r4
            // => ldc.r4 3.28084     <= target
            // => mul                <= target
            // => call instance string UI.LocomotiveControlsHoverArea::DistanceString(float32)
            .MatchStartForward(new CodeMatch(OpCodes.Ldc_R4, Units.MToFt))
            .ThrowIfInvalid("Cannot find magic constant")
            .Advance(1)
            .ThrowIfNotMatch("Cannot find magic multiplier", new CodeMatch(OpCodes.Mul))
            .Advance(-1)
            .RemoveInstructions(2)
            .MatchEndForward(new CodeMatch(OpCodes.Ldstr))
            .SetOperandAndAdvance("{0}, {1:N0}t, {2:N0}m")
            .InstructionEnumeration();
}
