/*
 * The mod entry point. The constructor loads Settings, and OnEnable applies every Harmony patch in
 * the assembly. ModTabDidOpen builds the settings UI and ModTabDidClose saves the settings.
 * Settings is held in a static property so that patch classes and GetNumberFormat can read it
 * without an instance. The constructor must run before OnEnable, so that Settings is set by the
 * time the patches run.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using HarmonyLib;
using Railloader;
using Serilog;
using UI.Builder;

namespace SanityInitiative;

public class SIPlugin : PluginBase, IModTabHandler
{
    /// <summary>
    /// This is set only in the constructor. The tab UI then edits the same object in place.
    /// </summary>
    internal static Settings Settings { get; private set; }

    private readonly IModdingContext moddingContext;
    private readonly IModDefinition self;

    public SIPlugin(IModdingContext moddingContext, IModDefinition self)
    {
        this.moddingContext = moddingContext;
        this.self = self;

        // Defaults are used when nothing has been saved for this mod id.
        Settings = moddingContext.LoadSettingsData<Settings>(self.Id) ?? new Settings();
    }

    public override void OnEnable()
    {
        // The Harmony id is the mod id. PatchAll applies every [HarmonyPatch] class in this
        // assembly.
        new Harmony(self.Id).PatchAll(this.GetType().Assembly);
    }
    /// <summary>
    /// Rewrites the list in place and returns the same instance. For example, with "€" the entry "$
    /// 5" becomes "€ 5".
    /// </summary>
    private static List<string> AdjustForCurrencySymbol(List<string> input, string currencySymbol)
    {
        for (int i = 0; i < input.Count; i++)
        {
            input[i] = input[i].Replace("$", currencySymbol);
        }

        return input;
    }

    public void ModTabDidOpen(UIPanelBuilder builder)
    {
        // Every field handler stores the new value and calls Rebuild, so the dropdown labels and
        // examples are recomputed from it.
        builder.AddSection("Currency", builder =>
       {
           builder.AddField("Symbol", builder.AddInputField(Settings.CurrencySymbol, (string s) =>
            {
                Settings.CurrencySymbol = s;
                builder.Rebuild();
            })).Tooltip("Symbol", "Sets the symbol of the currency. Note that some parts, like the daily report, will not be updated immediately (but only once they are re-generated).");
           // The selected index is stored as is. The four entries follow the order of .NET's
           // CurrencyPositivePattern values 0 to 3.
           builder.AddField("Positive Pattern", builder.AddDropdown(
                  SIPlugin.AdjustForCurrencySymbol(new List<string>(4) { "$5", "5$", "$ 5", "5 $" }, Settings.CurrencySymbol), Settings.PositiveCurrencyPattern, (int i) =>
                  {
                      Settings.PositiveCurrencyPattern = i;
                      builder.Rebuild();
                  })).Tooltip("Positive Currency Pattern", "Sets the way positive currency is displayed. Note that some parts, like the daily report, will not be updated immediately (but only once they are re-generated).");

           // The 17 entries follow the order of .NET's CurrencyNegativePattern values 0 to 16.
           builder.AddField("Negative Pattern", builder.AddDropdown(
               SIPlugin.AdjustForCurrencySymbol(new List<string>(17) { "($5)", "-$5", "$-5", "$5-", "(5$)", "-5$", "5-$", "5$-", "-5 $", "-$ 5", "5 $-", "$ 5-", "$ -5", "5- $", "($ 5)", "(5 $)", "$- 5" }, Settings.CurrencySymbol), Settings.NegativeCurrencyPattern, (int i) =>
               {
                   Settings.NegativeCurrencyPattern = i;
                   builder.Rebuild();
               })).Tooltip("Negative Currency Pattern", "Sets the way negative currency is displayed. Note that some parts, like the daily report, will not be updated immediately (but only once they are re-generated).");

           builder.AddField("Group Separator", builder.AddInputField(Settings.CurrencyGroupSeparator, (string s) =>
            {
                Settings.CurrencyGroupSeparator = s;
                builder.Rebuild();
            })).Tooltip("Group Separator", "Sets the separator for groups, i.e. thousands, millions, and so forth.");

           Patches.CurrencySymbolHelperPatches.SetCurrencySymbol();
           // "C0" with no provider formats through the current culture.
           builder.AddLabel($"Example: positive {12345678.ToString("C0")} and negative {(-12345678).ToString("C0")}");
           builder.AddLabel("<b>Note:</b> When you change the currency, it can take a while until all UI elements are using the new settings. Cached text, like the daily report, will need to be re-generated (wait a in-game day).");
       });

        builder.AddSection("Numbers", builder =>
        {
            builder.AddField("Group Separator", builder.AddInputField(Settings.NumberGroupSeparator, (string s) =>
             {
                 Settings.NumberGroupSeparator = s;
                 builder.Rebuild();
             })).Tooltip("Group Separator", "Sets the separator for groups, i.e. thousands, millions, and so forth.");

            builder.AddField("Decimal Separator", builder.AddInputField(Settings.NumberDecimalSeparator, (string s) =>
            {
                Settings.NumberDecimalSeparator = s;
                builder.Rebuild();
            })).Tooltip("Decimal Separator", "The text separating the decimal part of a number");

            Patches.CurrencySymbolHelperPatches.SetCurrencySymbol();
            // The N3 example also uses the current culture, so it shows whichever separators that
            // culture carries.
            builder.AddLabel($"example: positive {123456.789:N3}, negative {-123456.789:N3}");
        });
    }

    /// <summary>
    /// Settings are written to disk only when the tab closes. Until then, edits exist only in
    /// memory.
    /// </summary>
    public void ModTabDidClose()
    {
        moddingContext.SaveSettingsData<Settings>(self.Id, Settings);
    }

    internal static NumberFormatInfo GetNumberFormat()
    {
        // Clone gives a writable copy, so the current culture's own NumberFormatInfo is never
        // modified.
        NumberFormatInfo number = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
        number.CurrencySymbol = Settings.CurrencySymbol;
        number.CurrencyPositivePattern = Settings.PositiveCurrencyPattern;
        number.CurrencyNegativePattern = Settings.NegativeCurrencyPattern;
        number.CurrencyGroupSeparator = Settings.CurrencyGroupSeparator;
        // The decimal separator is copied only when it is non-empty, because NumberFormatInfo
        // rejects an empty decimal separator with an ArgumentException.
        if (!string.IsNullOrEmpty(Settings.NumberDecimalSeparator))
            number.NumberDecimalSeparator = Settings.NumberDecimalSeparator;
        number.NumberGroupSeparator = Settings.NumberGroupSeparator;

        return number;
    }
}
