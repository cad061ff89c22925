/*
 * Converts the km value that the overhaul slider writes back into miles before it is rounded and
 * stored, the reverse of the getter patch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using UI.CompanyWindow;
using UnityEngine;

namespace SanityInitiative.Patches;

[HarmonyPatch]
internal static class OverhaulSettingsValueSetterPatch
{
    /// <summary>
    /// Selects the "&lt;BuildFeatureWear&gt;b__8" lambda. First throws if the nested class or the
    /// method is missing.
    /// </summary>
    static MethodBase TargetMethod() =>
        AccessTools.InnerTypes(typeof(SettingsPanelBuilder))
            .First(s => s.Name == "<>c__DisplayClass9_0")
            .GetDeclaredMethods().First(s => s.Name == "<BuildFeatureWear>b__8");

    /// <summary>
    /// The two Inserts stack in reverse, giving ldc.r4 Units.KmToMi and then mul just before the
    /// first Mathf.RoundToInt. The slider's float is therefore converted before it is rounded to
    /// the stored int, whereas the getter and display patches multiply by Units.MiToKm.
    /// </summary>
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> OverhaulSettingsSetter(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator) =>
        new CodeMatcher(instructions, ilGenerator)
            // Find: OptionsState.instance.sessionWearOverhaulMilesSincePurchase = Mathf.RoundToInt(value);
            //  => call void OptionsState::set_sessionWearOverhaulMilesSincePurchase(int32)
            //  => ldarg.0
            //  => ldfld value
            //  => call int32 Mathf.RoundToInt(float32)    <= TARGET
            //  => call void OptionsState::set_sessionWearOverhaulMilesSincePurchase(int32)
            .MatchStartForward(CodeMatch.Calls(() => Mathf.RoundToInt(0)))
            .ThrowIfInvalid("could not find Mathf.RoundToInt")
            .Insert(new CodeInstruction(OpCodes.Mul))
            .Insert(new CodeInstruction(OpCodes.Ldc_R4, Units.KmToMi))
            .InstructionEnumeration();
}
