/*
 * Replaces QuantityString with Units.FormatQuantity, passing empty strings where LoadStringPatches
 * passes a space and the description. Returning false skips the original.
 */
using HarmonyLib;
using Model.Definition.Data;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(LoadUnitsExtensions), nameof(LoadUnitsExtensions.QuantityString))]
internal static class LoadUnitsPatches
{
    [HarmonyPrefix]
    private static bool QuantityString(LoadUnits units, float quantity, ref string __result)
    {
        __result = Units.FormatQuantity(units, quantity, string.Empty, string.Empty);
        return false;
    }
}
