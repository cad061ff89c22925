/*
 * Replaces the currency-symbol setup so that the current thread's culture uses the number format
 * from SIPlugin.GetNumberFormat.
 */
using Helpers;
using HarmonyLib;
using System.Globalization;
using System.Threading;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(CurrencySymbolHelper), nameof(CurrencySymbolHelper.SetCurrencySymbol))]
internal static class CurrencySymbolHelperPatches
{
    [HarmonyPrefix]
    internal static bool SetCurrencySymbol()
    {
        // Set numberformat for symbol (NfoCurrency) or otherwise use existing culture
        var culture = Thread.CurrentThread.CurrentCulture.IsReadOnly ? (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone() : Thread.CurrentThread.CurrentCulture;
        // A read-only culture would throw on this assignment, which is why it is cloned.
        // Reassigning CurrentCulture makes the clone take effect.
        culture.NumberFormat = SIPlugin.GetNumberFormat();
        Thread.CurrentThread.CurrentCulture = culture;
        return false;
    }
}
