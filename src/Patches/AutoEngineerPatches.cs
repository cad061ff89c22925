/*
 * Makes the auto engineer's speed controls and planner status work in km/h. Prefix patches replace
 * both controls' slider conversions so that one slider step is 5 km/h. The Awake postfix relabels
 * the slider and recomputes its maximum through the patched SpeedMphToSlider. The UpdateControls
 * transpiler snaps the displayed order speed to the same 5 km/h grid, and the planner status text
 * is rewritten to print whole km/h. Orders themselves keep speeds in mph, because SliderToSpeedMph
 * still returns mph.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Game.Messages;
using HarmonyLib;
using Model;
using Model.AI;
using TMPro;
using UI;
using UI.EngineControls;
using UnityEngine;
using UnityEngine.UI;
using static SanityInitiative.Settings;
using static Serilog.Log;

namespace SanityInitiative.Patches;

[HarmonyPatch]
static class AEC__AwakePatches
{
    [HarmonyTargetMethods]
    static IEnumerable<MethodInfo> TargetMethods()
    {
        // One postfix serves both the road and the waypoint controls, because both Awake methods
        // are returned here.
        return new[] {
            AccessTools.Method(typeof(AutoEngineerRoadControls), nameof(AutoEngineerRoadControls.Awake)),
            AccessTools.Method(typeof(AutoEngineerWaypointControls), nameof(AutoEngineerWaypointControls.Awake))
        };
    }

    /// <summary>
    /// This runs after the original Awake, so the slider already exists. Harmony fills
    /// ___maxSpeedSlider from the instance field maxSpeedSlider.
    /// </summary>
    [HarmonyPostfix]
    static void Awake(MonoBehaviour __instance, CarControlSlider ___maxSpeedSlider)
    {
        Transform transform = __instance.transform;

        TextMeshProUGUI label = transform.Find("Speed Label").GetComponent<TextMeshProUGUI>();
        label.text = "Max Speed km/h";

        // The method is found on the runtime type and invoked with a null target, so it is called
        // statically. The call goes through the prefix below. For example, a 45 mph maximum gives
        // 45 × 1.60934 = 72.4 km/h, then 72.4 / 5 = 14.48, which rounds to 14 steps.
        var m = AccessTools.Method(__instance.GetType(), "SpeedMphToSlider");
        var aeMode = __instance is AutoEngineerRoadControls ? AutoEngineerMode.Road : AutoEngineerMode.Waypoint;
        ___maxSpeedSlider.maxValue = (float) m.Invoke(null, new object[] { aeMode.MaxSpeedMph() });
    }
}

[HarmonyPatch]
static class AEC__SpeedMphToSlider
{
    [HarmonyTargetMethods]
    static IEnumerable<MethodInfo> TargetMethods()
    {
        return new[] {
            AccessTools.Method(typeof(AutoEngineerRoadControls), nameof(AutoEngineerRoadControls.SpeedMphToSlider)),
            AccessTools.Method(typeof(AutoEngineerWaypointControls), "SpeedMphToSlider")
        };
    }

    [HarmonyPrefix]
    static bool SpeedMphToSlider(float mph, ref float __result)
    {
        // Each slider step is 5 km/h. For example, 25 mph is 40.23 km/h, 40.23 / 5 = 8.05, and
        // that rounds to step 8.
        __result = Mathf.Round(mph * Units.MphToKph / 5.0f);
        // Returning false skips the original conversion entirely.
        return false;
    }
}

[HarmonyPatch]
static class AEC__SliderToSpeedMph
{
    [HarmonyTargetMethods]
    static IEnumerable<MethodInfo> TargetMethods()
    {
        return new[] {
            AccessTools.Method(typeof(AutoEngineerRoadControls), nameof(AutoEngineerRoadControls.SliderToSpeedMph)),
            AccessTools.Method(typeof(AutoEngineerWaypointControls), "SliderToSpeedMph")
        };
    }

    [HarmonyPrefix]
    static bool SliderToSpeedMph(float value, ref float __result)
    {
        // This is the inverse of the step mapping and returns mph. Step 8 is 40 km/h, which gives
        // 24.85 mph, so a round trip from 25 mph comes back slightly lower.
        __result = value * 5.0f * Units.KphToMph;
        return false;
    }
}

[HarmonyPatch]
static class AEC__UpdateControls
{
    [HarmonyTargetMethods]
    static IEnumerable<MethodInfo> TargetMethods()
    {
        return new[] {
            AccessTools.Method(typeof(AutoEngineerRoadControls), nameof(AutoEngineerRoadControls.UpdateControls)),
            AccessTools.Method(typeof(AutoEngineerWaypointControls), nameof(AutoEngineerWaypointControls.UpdateControls))
        };
    }

    /// <summary>
    /// Returns km/h snapped to a multiple of 5. For example, 25 mph gives 40.23 km/h, 8.05 rounds
    /// to 8, and the result is 40.
    /// </summary>
    static float MetricRound(float value)
    {
        return Mathf.Round(value * Units.MphToKph / 5.0f) * 5.0f;
    }

    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> Transpile(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator)
    {
        var matcher = new CodeMatcher(instructions, ilGenerator);
        // Finds the first load of Orders.MaxSpeedMph and requires a conv.r4 right after it. The
        // call is inserted after the conversion, so the float on the stack is replaced by the
        // rounded km/h value. Any other IL shape throws, and the method is then not patched.
        matcher
            .MatchStartForward(
                CodeMatch.LoadsField(AccessTools.Field(typeof(Orders), nameof(Orders.MaxSpeedMph))))
            .ThrowIfInvalid("cannot find max speed field")
           .Advance(1)
           .ThrowIfNotMatch("expected conv.r4", new CodeMatch(opcode: OpCodes.Conv_R4))
           .Advance(1)
           .InsertAndAdvance(CodeInstruction.Call(() => MetricRound(0.0f)));
        return matcher.InstructionEnumeration();
    }
}

[HarmonyPatch(typeof(AutoEngineerPlanner))]
static class AutoEngineerPatches
{
    /// <summary>
    /// Rounds to whole km/h; dividing and multiplying by 1 changes nothing except the rounding. For
    /// example, 25 mph becomes 40.
    /// </summary>
    static float MetricRound(float value)
    {
        return Mathf.Round(value * Units.MphToKph / 1.0f) * 1.0f;
    }

    [HarmonyPatch("SetPlannerStatus")]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> Transpile(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator)
    {
        var matcher = new CodeMatcher(instructions, ilGenerator);
        // Moves to the box just before string.Format and inserts MetricRound ahead of it, so the
        // float is converted before it is boxed. The nearest preceding ldstr, which is the format
        // string, is then swapped for one ending in km/h.
        matcher
            .MatchStartForward(CodeMatch.Calls(() => string.Format(string.Empty, (object) null, (object) null)))
            .ThrowIfInvalid("Cannot find string.Format")
            .Advance(-1)
            .ThrowIfNotMatch("not box", new CodeMatch(opcode: OpCodes.Box))
            .InsertAndAdvance(CodeInstruction.Call(() => MetricRound(0.0f)))
            .SearchBackwards(c => c.opcode == OpCodes.Ldstr)
            .SetOperandAndAdvance("{0}: {1:F0}km/h");
        return matcher.InstructionEnumeration();
    }
}
