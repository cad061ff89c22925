/*
 * Shows brake-line pressure in the car inspector as bar with one decimal instead of a rounded
 * integer. The targets are two nested PopulateCarPanel methods of CarInspector, found by name. In
 * both, the transpiler swaps the integer rounding and ToString for Format.
 */
using System.Linq;
using HarmonyLib;
using Serilog;
using UI.CarInspector;
using UnityEngine;
using static SanityInitiative.Units;

namespace SanityInitiative.Patches;

[HarmonyPatch]
static class CarInspectorBrakeLinePatch
{
    /// <summary>
    /// First throws if no inner type has this name, and patching then fails.
    /// </summary>
    static System.Collections.Generic.IEnumerable<System.Reflection.MethodInfo> TargetMethods() =>
        AccessTools
           .InnerTypes(typeof(CarInspector))
           .First(s => s.Name == "<>c__DisplayClass22_0")
           .GetDeclaredMethods()
           .Where(s => s.Name == "<PopulateCarPanel>b__0" || s.Name == "<PopulateCarPanel>b__5");

    [HarmonyTranspiler]
    static System.Collections.Generic.IEnumerable<CodeInstruction> InspectorBrakeLine(System.Collections.Generic.IEnumerable<CodeInstruction> instructions, System.Reflection.Emit.ILGenerator ilGenerator)
    {
        var matcher = new CodeMatcher(instructions, ilGenerator);
        // The matched sequence is RoundToInt, stloc.0, ldloca.s and int.ToString. Stepping back
        // three returns to RoundToInt, and removing all four leaves the raw float on the stack.
        // Format consumes that float and yields the string that ToString produced before.
        matcher
           .MatchStartForward(CodeMatch.Calls(() => Mathf.RoundToInt(0.0f)))
           .ThrowIfInvalid("cannot find RoundToInt")
           .Advance(1)
           .ThrowIfNotMatch("expected stloc.0", new CodeMatch(opcode: System.Reflection.Emit.OpCodes.Stloc_0))
           .Advance(1)
           .ThrowIfNotMatch("expected ldloca.s 0", new CodeMatch(c => c.opcode == System.Reflection.Emit.OpCodes.Ldloca_S))
           .Advance(1)
           .ThrowIfNotMatch("expected int.ToString()", CodeMatch.Calls(() => ((int) 0).ToString()))
           .Advance(-3) // back to RoundToInt, the float stays on the stack
           .RemoveInstructions(4) // remove RoundToInt, stloc.0, ldloca.s 0 and int.ToString()
           .InsertAndAdvance(CodeInstruction.Call(() => Format(0.0f)))
           ;
        return matcher.InstructionEnumeration();
    }

    /// <summary>
    /// For example, 90 psi × 0.068946496 = 6.205, which gives "6.2 bar". The text uses the current
    /// culture's decimal separator.
    /// </summary>
    static string Format(float pressure)
    {
        return (pressure * PSIToBar).ToString("0.0 bar");
    }
}
