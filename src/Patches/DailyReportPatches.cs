/*
 * Replaces the custom "$##" money format in the daily report's finance section with the standard
 * "C0" format. Amounts then take their currency symbol, patterns and separators from the format
 * provider in effect when the report is built.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using Game.DailyReport;
using HarmonyLib;
using Serilog;
using TMPro;
using UnityEngine;

namespace SanityInitiative.Patches;

[HarmonyPatch(typeof(DailyReportGenerator))]
static class DailyReportPatches
{
    [HarmonyPatch(nameof(DailyReportGenerator.AddFinanceSection))]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> AddFinanceSection(IEnumerable<CodeInstruction> instructions, ILGenerator ilGenerator)
    {
        var matcher = new CodeMatcher(instructions, ilGenerator);
        // Only the first matching ldstr is changed. Reports that are already generated keep their
        // text until they are rebuilt.
        matcher
           .MatchStartForward(new CodeMatch(opcode: OpCodes.Ldstr, operand: "$##"))
           .ThrowIfInvalid("missing ldstr")
           .SetOperandAndAdvance("C0");
        return matcher.InstructionEnumeration();
    }
}
