/*
 * Changes ManualControls.UpdateControls so that two brake-pressure readouts show bar to one
 * decimal instead of rounded psi. The only member, a transpiler, edits the method's instructions
 * in two identical passes. Any missing match throws while patching.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection.Emit;
using HarmonyLib;
using UI.EngineControls;
using UnityEngine;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(ManualControls), nameof(ManualControls.UpdateControls))]
internal static class DrivingUIBrakePressure
{
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> Transpile(
        IEnumerable<CodeInstruction> instructions,
        ILGenerator ilGenerator)
    {
        // Each pass removes a Mathf.RoundToInt call, so the unrounded float, times Units.PSIToBar,
        // reaches the conv.r4 that followed it. The pass then sets the nearest earlier string load
        // to "{0.0}". The first call is gone by then, so the second forward match can only land on
        // the next RoundToInt.
        return new CodeMatcher(instructions, ilGenerator)
            .MatchStartForward(CodeMatch.Calls(() => Mathf.RoundToInt(0)))
            .ThrowIfInvalid("cannot find RoundToInt")
            // The order of instructions:
            // => call int32 [UnityEngine.CoreModule]UnityEngine.Mathf::RoundToInt(float32)
            // => conv.r4
            .RemoveInstruction()
            .InsertAndAdvance(new CodeInstruction(OpCodes.Ldc_R4, Units.PSIToBar))
            .InsertAndAdvance(new CodeInstruction(OpCodes.Mul))
            .SearchBackwards(p => p.opcode == OpCodes.Ldstr)
            .ThrowIfInvalid("cannot find ldstr")
            .SetOperandAndAdvance("{0.0}")
            // The order of instructions:
            // => call int32 [UnityEngine.CoreModule]UnityEngine.Mathf::RoundToInt(float32)
            // => conv.r4
            .MatchStartForward(CodeMatch.Calls(() => Mathf.RoundToInt(0)))
            .ThrowIfInvalid("cannot find RoundToInt 2")
            .RemoveInstruction()
            .InsertAndAdvance(new CodeInstruction(OpCodes.Ldc_R4, Units.PSIToBar))
            .InsertAndAdvance(new CodeInstruction(OpCodes.Mul))
            .SearchBackwards(p => p.opcode == OpCodes.Ldstr)
            .ThrowIfInvalid("cannot find ldstr")
            .SetOperandAndAdvance("{0.0}")
            .InstructionEnumeration();
    }
}
