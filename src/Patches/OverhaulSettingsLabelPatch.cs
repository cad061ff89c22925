using System.Collections.Generic;
using System.Reflection.Emit;
using HarmonyLib;
using UI.CompanyWindow;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(SettingsPanelBuilder), nameof(SettingsPanelBuilder.BuildFeatureWear))]
internal static class OverhaulSettingsLabelPatch
{
    /// <summary>
    /// Steps run in order; each replacement advances the matcher, so the next search starts after
    /// it. Any step that fails throws, and the patch fails rather than leaving labels half-changed.
    /// The new help text drops the {0} / {1} placeholders, and string.Format ignores the unused
    /// arguments. The third replacement assumes the very next instruction is the help-text ldstr.
    /// </summary>
    [HarmonyTranspiler]
    private static IEnumerable<CodeInstruction> BuildFeatureWear(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator) =>
        new CodeMatcher(instructions, ilGenerator)
            // Find: builder.BuildSlider("Overhaul Miles", list, OptionsState.instance.mm.DistanceScale, new Action<float>(value),)
            //  => ldstr "Overhaul Miles"
            .MatchStartForward(new CodeMatch(OpCodes.Ldstr, "Overhaul Miles"))
            .ThrowIfInvalid("could not find ldstr")
            .SetOperandAndAdvance("Overhaul Distance (km)")
            // Find: helpText: string.Format("Miles Between Overhauls\nCurrently: {0} / {1}", OptionsState.instance.mm.DistanceString(...), OptionsState.instance.mm.DistanceString(...));
            //  => ldstr "Miles Between Overhauls\nCurrently: {0} / {1}"
            .SearchForward(static i => i.Is(OpCodes.Ldstr, "Miles Between Overhauls"))
            .ThrowIfInvalid("could not find ldstr 2")
            .SetOperandAndAdvance("Distance between Overhauls")
            .ThrowIfNotMatch("could not find ldstr 3", new CodeMatch(static l => l.opcode == OpCodes.Ldstr))
            // Find:
            //  AccoutrementBuilder.BuildSlider(..., helpText: Miles Between Overhauls
            //   => box UnityEngine.Vector2
            //   => ldstr "Kilometers before an Overhaul is required. If an overhaul is not performed in time, the repair shop will be unable to repair equipment to 100%."
            .SetOperandAndAdvance("Kilometers before an Overhaul is required. If an overhaul is not performed in time, the repair shop will be unable to repair equipment to 100%.")
            .InstructionEnumeration();
}
