/*
 * Converts the miles value returned by the overhaul slider's getter lambda to km, using the same
 * edit as the display patch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using Model;
using UI.CompanyWindow;

namespace SanityInitiative.Patches;

[HarmonyPatch]
internal static class OverhaulSettingsValueGetterPatch
{
    /// <summary>
    /// Selects the "&lt;BuildFeatureWear&gt;b__6" lambda. First throws if the nested class or the
    /// method is missing.
    /// </summary>
    static MethodBase TargetMethod() =>
        AccessTools.InnerTypes(typeof(SettingsPanelBuilder))
            .First(s => s.Name == "<>c__DisplayClass9_0")
            .GetDeclaredMethods().First(s => s.Name == "<BuildFeatureWear>b__6");


    /// <summary>
    /// The scaling goes after the first conv.r4, so the int mile count is already a float when it
    /// is multiplied by Units.MiToKm. A value of 500 reaches the slider as 500 × Units.MiToKm.
    /// </summary>
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> OverhaulSliderGetter(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator) =>
        new CodeMatcher(instructions, ilGenerator)
            // Find: OptionsState.instance.sessionWearOverhaulMilesSincePurchase;
            //  => call instance int32 Model.Car::get_WearOverhaulMilesSincePurchase()
            //  => conv.r4                  <= TARGET
            .MatchStartForward(new CodeMatch(OpCodes.Conv_R4))
            .ThrowIfInvalid("could not find conv.r4")
            .InsertAfterAndAdvance(new CodeInstruction(OpCodes.Ldc_R4, Units.MiToKm))
            .InsertAfterAndAdvance(new CodeInstruction(OpCodes.Mul))
            .InstructionEnumeration();
}
