/*
 * The tests load and enable the mod once through Host, as the start does, and then run every game
 * screen in train.json into one string that the SI-unit cases search. The other tests create new
 * plugin instances, each over its own temporary settings folder, and drive the mod tab, the game's
 * money format or the Units formatters directly. The tests run one at a time because they share
 * that enabled mod and set the current culture.
 */
using System.Globalization;
using HarmonyLib;
using Helpers;
using Model.Definition.Data;
using Railloader;
using SanityInitiative;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The mod as the start loads and enables it (once: Harmony patches the process once).</summary>
public class ModTests
{
    /// <summary>
    /// The mod's Definition.json, its assemblies and train.json are all read from the test output
    /// folder.
    /// </summary>
    static readonly string Mod = AppContext.BaseDirectory;
    static readonly string Screens;

    static ModTests()
    {
        // SetCurrencySymbol clones the current culture and stores the copy back, so the invariant
        // culture must be in place before Enable runs.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The new empty folder holds no settings, so LoadSettingsData gives null to the first
        // plugin.
        Host.Enable(Host.Load(Mod, NewFolder()));
        var output = new StringWriter();
        Host.ShowScreens(Host.ReadTrain(Path.Combine(Mod, "train.json")), output);
        Screens = output.ToString();
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so each test starts from the invariant culture,
    /// whatever a previous money-format test left behind.
    /// </summary>
    public ModTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

    /// <summary>
    /// Each call gives an empty folder, so a test sees only the settings it saves there itself.
    /// </summary>
    static string NewFolder() => Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// LoadSettingsData deserializes without the case-insensitive options, so the anonymous
    /// object's property names must match the settings members exactly.
    /// </summary>
    static void Save(string folder, object settings) => new Host.ModdingContext(folder).SaveSettingsData("SanityInitiative", settings);

    /// <summary>
    /// Load creates a new plugin but does not enable it, so this adds no patches; the tab is closed
    /// before the text is returned.
    /// </summary>
    static string Tab(string settingsFolder, params string[] edits)
    {
        var output = new StringWriter();
        Host.ModTab((IModTabHandler)Host.Load(Mod, settingsFolder), edits, output);
        return output.ToString();
    }

    [Fact]
    public void Loading_takes_the_saved_settings_and_enabling_patches_every_target()
    {
        var folder = NewFolder();
        Save(folder, new { CurrencySymbol = "€" });
        Assert.Contains("Symbol: €", Tab(folder));
        Assert.Contains("Symbol: $", Tab(NewFolder()));
        // Every method Harmony has patched in the process is counted; the patches come from the
        // single Enable in the static constructor.
        Assert.Equal(29, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void Mod_tab_edits_change_the_examples_and_closing_saves_them()
    {
        var folder = NewFolder();
        var tab = Tab(folder, "Currency/Symbol=€", "Currency/Positive Pattern=3", "Numbers/Decimal Separator=,");
        // The search is limited to the print made after the edits, so the first print cannot
        // satisfy it.
        var edited = tab[tab.IndexOf("== Mod tab after")..];
        // Positive pattern 3 puts the symbol after the number, giving "12,345,678 €". The negative
        // example stays in the invariant pattern "($n)".
        Assert.Contains("Example: positive 12,345,678 € and negative (€12,345,678)", edited);
        Assert.Contains("example: positive 123,456,789, negative -123,456,789", edited);
        // A new plugin over the same folder shows the edited example, so the first tab's close
        // must have written the edits there.
        Assert.Contains("Example: positive 12,345,678 € and negative (€12,345,678)", Tab(folder));
        // The edit with nothing after "=" types an empty separator, and the example is still
        // expected to use ".".
        Assert.Contains("example: positive 123,456.789", Tab(NewFolder(), "Numbers/Decimal Separator="));
    }

    [Fact]
    public void The_game_money_format_takes_the_mod_settings()
    {
        var folder = NewFolder();
        Save(folder, new { CurrencySymbol = "€", PositiveCurrencyPattern = 3, NegativeCurrencyPattern = 8, CurrencyGroupSeparator = "." });
        Host.Load(Mod, folder);
        CurrencySymbolHelper.SetCurrencySymbol();
        // Positive pattern 3 and negative pattern 8 both put "€" after the number. With the "."
        // group separator, 1234567 with C0 becomes "1.234.567 €" and "-1.234.567 €".
        Assert.Equal("1.234.567 € and -1.234.567 €", $"{1234567:C0} and {-1234567:C0}");
    }

    /// <summary>
    /// Each case is a substring of the captured screens; the trailing "\n" pins the end of the line
    /// as the host writes it.
    /// </summary>
    [Theory]
    [InlineData("== AutoEngineerRoadControls\nMax Speed km/h, slider maximum 14, max speed 70\n")]
    [InlineData("== AutoEngineerWaypointControls\nMax Speed km/h, slider maximum 6, max speed 70\n")]
    [InlineData("SpeedMphToSlider(45) = 14, SliderToSpeedMph(14) = 43.496094\n")]
    [InlineData("Status: Road: 72km/h\n")]
    [InlineData("Speedometer: <mspace=0.55em>40</mspace> <color=#5D5B55><size=20%>KM/H</size></color>\n")]
    [InlineData("Brake gauges: line 6.2, cylinder 3.4\n")]
    [InlineData("Engine roster\nSpeed: 40 km/h\n")]
    [InlineData("Brake Line: 6.2 bar\nCar: 13.6t Boxcar\n")]
    [InlineData("Weight: 13.6t\nBrake Cylinder: 3.4 bar\n")]
    [InlineData("Load: 18.1t Coal\nQuantity: 18.1t\n")]
    [InlineData("Load: 3,785l Oil\nQuantity: 3,785l\n")]
    [InlineData("Mileage: 16,093 km  (tooltip Since Overhaul: 8,046 km)\n")]
    [InlineData("Tractive Effort: 141 kN  (tooltip Tractive Effort: Force in kilonewtons the engine can generate when starting.)\nFactor of Adhesion: 4.42\n")]
    [InlineData("Name: Boxcar (XM)\nWeight: 14t\n")]
    [InlineData("Summary: 3 cars, 131t, 45m\nTonnage: 131\n")]
    [InlineData("Overhaul Distance (km): 32,187  (slider at 32186.799)  (tooltip Distance between Overhauls: Kilometers before an Overhaul")]
    [InlineData("Overhaul slider set to 32186.799: 20000 miles stored\n")]
    [InlineData("Daily report\nFinance\nBalance: $1,234,567\n")]
    public void Each_patched_screen_shows_SI_units(string line) => Assert.Contains(line, Screens);

    /// <summary>
    /// The arguments are a short-ton quantity in lb, or gallons. For example, 40000 lb gives 18.1t
    /// and 1000 gallons at 3.785 l each give 3,785l. Tons and an undefined unit keep the bare
    /// number.
    /// </summary>
    [Theory]
    [InlineData(LoadUnits.ShortTonUS, 0.002f, "907mg Coal")]
    [InlineData(LoadUnits.ShortTonUS, 2f, "907g Coal")]
    [InlineData(LoadUnits.ShortTonUS, 100f, "45.4kg Coal")]
    [InlineData(LoadUnits.ShortTonUS, 1000f, "454kg Coal")]
    [InlineData(LoadUnits.ShortTonUS, 40000f, "18.1t Coal")]
    [InlineData(LoadUnits.ShortTonUS, 2e7f, "9,070t Coal")]
    [InlineData(LoadUnits.ImperialGallon, 0.001f, "4ml Coal")]
    [InlineData(LoadUnits.ImperialGallon, 0.01f, "3.8cl Coal")]
    [InlineData(LoadUnits.ImperialGallon, 0.1f, "3.8dl Coal")]
    [InlineData(LoadUnits.ImperialGallon, 10f, "37.9l Coal")]
    [InlineData(LoadUnits.ImperialGallon, 1000f, "3,785l Coal")]
    [InlineData(LoadUnits.ImperialGallon, 10000f, "37.9m<sup>3</sup> Coal")]
    [InlineData(LoadUnits.Ton, 2.5f, "2.5 Coal")]
    [InlineData((LoadUnits)99, 7f, "7 Coal")]
    public void FormatQuantity_takes_the_unit_that_fits_the_size(LoadUnits units, float quantity, string expected) =>
        Assert.Equal(expected, Units.FormatQuantity(units, quantity, " ", "Coal"));

    /// <summary>
    /// Below 1000 m the result is in metres; from there it is in kilometres, with three significant
    /// figures in each case shown.
    /// </summary>
    [Theory]
    [InlineData(12.34f, "12.3m")]
    [InlineData(123.4f, "123m")]
    [InlineData(1500f, "1.5km")]
    [InlineData(123456f, "123km")]
    public void FormatDistance_takes_metres_or_kilometres(float metres, string expected) =>
        Assert.Equal(expected, Units.FormatDistance(metres));
}
