/*
 * Makes the locomotive speed readout show km/h. Inside the coroutine that updates it, the mph
 * speed is scaled by Units.MphToKph and the display string is swapped for one labelled KM/H.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using JetBrains.Annotations;
using Model;
using UI.EngineControls;

namespace SanityInitiative.Patches;

[HarmonyPatch]
internal static class DrivingUIVelocity
{
    /// <summary>
    /// Takes MoveNext from the one nested type whose name begins "&lt;UpdateSpeedCoroutine&gt;",
    /// since that method holds the coroutine's body. Single throws if no type or several types
    /// match.
    /// </summary>
    [HarmonyTargetMethod]
    [UsedImplicitly]
    private static MethodInfo TargetMethod()
        => typeof(LocomotiveControlsUIAdapter)
            .GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic)
            .Where(s => s.Name.StartsWith("<UpdateSpeedCoroutine>")).Single()
            .GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .Where(s => s.Name == "MoveNext").Single();

    /// <summary>
    /// The multiply goes straight after the VelocityMphAbs getter call, so the speed is converted
    /// before any later formatting. The first string load after that point gets the new format.
    /// </summary>
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> Transpile(
        IEnumerable<CodeInstruction> instructions,
        ILGenerator ilGenerator
    ) => new CodeMatcher(instructions, ilGenerator)
        .MatchStartForward(CodeMatch.Calls(AccessTools.PropertyGetter(typeof(Car), nameof(Car.VelocityMphAbs))))
        .Advance(1)
        .InsertAndAdvance(new CodeInstruction(OpCodes.Ldc_R4, Units.MphToKph))
        .InsertAndAdvance(new CodeInstruction(OpCodes.Mul))
        .MatchStartForward(new CodeMatch(OpCodes.Ldstr))
        .SetOperandAndAdvance("<mspace=0.55em>{0}</mspace>\n<color=#5D5B55><size=20%>KM/H</size></color>")
        .InstructionEnumeration();
}
