/*
 * Replaces CalculateTonnage with the sum of car weights, scaled by Units.LbToT and rounded up.
 */
using System.Collections.Generic;
using HarmonyLib;
using Model;
using UI;
using UnityEngine;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(LocomotiveControlsHoverArea), nameof(LocomotiveControlsHoverArea.CalculateTonnage))]
internal static class HoverTonnagePatch
{
    [HarmonyPrefix]
    private static bool Prefix(IEnumerable<Car> cars, ref int __result)
    {
        float weight = 0f;
        foreach (Car car in cars)
        {
            weight += car.Weight;
        }
        // CeilToInt rounds any fraction up, so an empty sequence gives 0.
        __result = Mathf.CeilToInt(weight * Units.LbToT);
        return false;
    }
}
