// The start: a stand-in for what Railloader and the game do for the mod. It loads the mod from its Definition.json,
// creates and enables its plugin, shows the game's screens that the mod patches for the cars of a train file, then
// opens the mod tab, types each `Section/Field=Value` argument into it, and closes it.
//   Start [train.json] ["Section/Field=Value" ...]
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Game.DailyReport;
using Game.Messages;
using Game.State;
using Helpers;
using Model;
using Model.AI;
using Railloader;
using TMPro;
using UI;
using UI.Builder;
using UI.CarInspector;
using UI.CompanyWindow;
using UI.EngineControls;
using UI.EngineRoster;
using UI.Equipment;
using UnityEngine;

var trainFile = args.Length > 0 && !args[0].Contains('=') ? args[0] : Path.Combine(AppContext.BaseDirectory, "train.json");
var plugin = Host.Load(AppContext.BaseDirectory, Path.Combine(AppContext.BaseDirectory, "Settings"));
Host.Enable(plugin);
Host.ShowScreens(Host.ReadTrain(trainFile), Console.Out);
Host.ModTab((IModTabHandler)plugin, args.Where(a => a.Contains('=')).ToArray(), Console.Out);

public record Train(List<Car> Cars, Orders Orders, GameStorage Storage, int Balance);

public static class Host
{
    static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true, IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

    record Definition(string Id, string[] Assemblies) : IModDefinition;

    /// <summary>Keeps each mod's settings as a JSON file in a folder.</summary>
    public class ModdingContext(string folder) : IModdingContext
    {
        string PathOf(string id) => Path.Combine(folder, id + ".json");

        public T LoadSettingsData<T>(string id) where T : class =>
            File.Exists(PathOf(id)) ? JsonSerializer.Deserialize<T>(File.ReadAllText(PathOf(id))) : null;

        public void SaveSettingsData<T>(string id, T data)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(PathOf(id), JsonSerializer.Serialize(data));
        }
    }

    /// <summary>Reads the mod's Definition.json in <paramref name="modFolder"/>, loads the assemblies it names and creates the plugin.</summary>
    public static PluginBase Load(string modFolder, string settingsFolder)
    {
        var definition = JsonSerializer.Deserialize<Definition>(File.ReadAllText(Path.Combine(modFolder, "Definition.json")), Json);
        var type = definition.Assemblies.Select(a => Assembly.LoadFrom(Path.Combine(modFolder, a + ".dll")))
            .SelectMany(a => a.GetTypes()).Single(t => t.IsSubclassOf(typeof(PluginBase)));
        return (PluginBase)Activator.CreateInstance(type, new ModdingContext(settingsFolder), definition);
    }

    /// <summary>Enables the plugin, then sets the money format as the game does when it starts.</summary>
    public static void Enable(PluginBase plugin)
    {
        plugin.OnEnable();
        CurrencySymbolHelper.SetCurrencySymbol();
    }

    public static Train ReadTrain(string path) => JsonSerializer.Deserialize<Train>(File.ReadAllText(path), Json);

    public static void ShowScreens(Train train, TextWriter output)
    {
        void Show(string title, Action<UIPanelBuilder> build) => output.Write($"== {title}\n{new UIPanelBuilder(build).Print()}");
        var loco = train.Cars[0];

        Controls<AutoEngineerRoadControls>();
        Controls<AutoEngineerWaypointControls>();
        var planner = new AutoEngineerPlanner();
        planner.SetPlannerStatus(AutoEngineerMode.Road, train.Orders.MaxSpeedMph);
        output.WriteLine($"== AutoEngineer planner\nStatus: {planner.Status}");

        var adapter = new LocomotiveControlsUIAdapter { car = loco };
        adapter.UpdateSpeedCoroutine().MoveNext();
        var manual = new ManualControls { car = loco };
        manual.UpdateControls();
        output.WriteLine($"== Driving controls\nSpeedometer: {adapter.speedometer.text.Replace('\n', ' ')}");
        output.WriteLine($"Brake gauges: line {manual.brakeLineGauge.text}, cylinder {manual.brakeCylinderGauge.text}");
        var row = new EngineRosterRow { car = loco };
        row.Refresh();
        output.WriteLine($"== Engine roster\nSpeed: {row.speed.text}");
        output.WriteLine($"== Locomotive hover area\nSummary: {new LocomotiveControlsHoverArea().SummaryText(train.Cars)}");
        output.WriteLine($"Tonnage: {LocomotiveControlsHoverArea.CalculateTonnage(train.Cars)}");

        foreach (var car in train.Cars)
        {
            var definition = car.DefinitionInfo.Definition;
            Show($"Car inspector: {car.CarType}", b => new CarInspector().PopulateCarPanel(b, car));
            Show($"Company window: {car.CarType}", b => b.AddMileageField(car));
            var window = new EquipmentWindow();
            Show($"Equipment window: {car.CarType}", b =>
            {
                if (definition.TractiveEffort > 0)
                    window.BuildTractiveEffortInfo(b, definition);
                window.BuildDetails(b, car.CarType, car.DefinitionInfo.Metadata, definition);
            });
        }

        var settings = new UIPanelBuilder(b => new SettingsPanelBuilder().BuildFeatureWear(b, train.Storage));
        output.Write($"== Company window settings\n{settings.Print()}");
        var overhaul = settings.Items[^1];
        var value = overhaul.Number();
        overhaul.Edit(value.ToString(CultureInfo.InvariantCulture));
        output.WriteLine($"Overhaul slider set to {value}: {train.Storage.OverhaulMiles} miles stored");

        var report = new StringBuilder();
        new DailyReportGenerator().AddFinanceSection(report, train.Balance);
        output.Write($"== Daily report\n{report}");

        void Controls<T>() where T : MonoBehaviour, new()
        {
            var root = new Transform { name = typeof(T).Name };
            var label = root.AddChild("Speed Label").AddComponent<TextMeshProUGUI>();
            dynamic controls = root.AddComponent<T>();
            controls.orders = train.Orders;
            controls.Awake();
            controls.UpdateControls();
            float slider = (float)typeof(T).GetMethod("SpeedMphToSlider").Invoke(null, [(float)train.Orders.MaxSpeedMph]);
            output.WriteLine($"== {typeof(T).Name}\n{label.text}, slider maximum {controls.maxSpeedSlider.maxValue}, max speed {controls.maxSpeedText.text}");
            output.WriteLine($"SpeedMphToSlider({train.Orders.MaxSpeedMph}) = {slider}, SliderToSpeedMph({slider}) = {typeof(T).GetMethod("SliderToSpeedMph").Invoke(null, [slider])}");
        }
    }

    /// <summary>Opens the mod tab and prints it; types each `Section/Field=Value` edit into its field and prints it again; closes it.</summary>
    public static void ModTab(IModTabHandler handler, string[] edits, TextWriter output)
    {
        var tab = new UIPanelBuilder(handler.ModTabDidOpen);
        output.Write($"== Mod tab\n{tab.Print()}");
        foreach (var edit in edits)
        {
            var path = edit[..edit.IndexOf('=')];
            UIPanelItem field = null;
            foreach (var label in path.Split('/'))
                field = (field?.Section ?? tab).Items.Find(i => i.Label == label) ?? throw new ArgumentException($"The mod tab has no field {path}");
            field.Edit(edit[(path.Length + 1)..]);
        }
        if (edits.Length > 0)
            output.Write($"== Mod tab after {string.Join(", ", edits)}\n{tab.Print()}");
        handler.ModTabDidClose();
    }
}
