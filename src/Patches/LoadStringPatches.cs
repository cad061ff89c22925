/*
 * Replaces CarExtensions.LoadString, formatting the load through Units.FormatQuantity with a space
 * separator and the load's description. The original method never runs.
 */
using HarmonyLib;
using Model.Definition.Data;
using Model.Ops;
using Model.Ops.Definition;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(CarExtensions), nameof(CarExtensions.LoadString))]
internal static class LoadStringPatches
{
    [HarmonyPrefix]
    private static bool LoadString(CarLoadInfo info, Load load, ref string __result)
    {
        __result = Units.FormatQuantity(load.units, info.Quantity, " ", load.description);
        return false;
    }
}
