// Stand-in for the game Railroader's user interface: the panel builder and the screens that the mod patches, with the
// game's own behaviour in US units. Each method that a patch rewrites has the compiled shape that its patch looks for.
#pragma warning disable CS0169 // fields that keep a method at the game's position among its type's members
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Game.Messages;
using Game.State;
using Model;
using Model.AI;
using Model.Definition;
using Model.Definition.Data;
using Model.Ops;
using TMPro;
using UI.Builder;
using UnityEngine;

namespace UI.Builder
{
    /// <summary>Builds a panel as a list of items, and prints it as text.</summary>
    public class UIPanelBuilder
    {
        public readonly List<UIPanelItem> Items = new();
        private readonly Action<UIPanelBuilder> build;

        public UIPanelBuilder(Action<UIPanelBuilder> build)
        {
            this.build = build;
            Rebuild();
        }

        /// <summary>Builds the panel again, with the values of now.</summary>
        public void Rebuild()
        {
            Items.Clear();
            build(this);
        }

        public void AddSection(string title, Action<UIPanelBuilder> content) => Add(new UIPanelItem { Label = title, Section = new UIPanelBuilder(content) });
        public UIPanelItem AddField(string label, UIPanelItem control)
        {
            control.Label = label;
            return control;
        }
        public UIPanelItem AddLabel(string text) => AddLabel(() => text);
        public UIPanelItem AddLabel(Func<string> text) => Add(new UIPanelItem { Value = text });
        public UIPanelItem AddInputField(string value, Action<string> onChange) => Add(new UIPanelItem { Value = () => value, Edit = onChange });
        public UIPanelItem AddDropdown(List<string> options, int selected, Action<int> onChange) => Add(new UIPanelItem
        {
            Value = () => $"{options[selected]}  (options: {string.Join(", ", options.Select((o, i) => $"{i}={o}"))})",
            Edit = s => onChange(int.Parse(s))
        });
        public UIPanelItem AddSlider(Func<float> value, Func<string> text, Action<float> onChange) => Add(new UIPanelItem
        {
            Value = () => $"{text()}  (slider at {value()})",
            Number = value,
            Edit = s => onChange(float.Parse(s, CultureInfo.InvariantCulture))
        });

        private UIPanelItem Add(UIPanelItem item)
        {
            Items.Add(item);
            return item;
        }

        public string Print(string indent = "")
        {
            var text = new StringBuilder();
            foreach (var item in Items)
            {
                text.Append(indent).Append(item.Label);
                if (item.Section != null)
                {
                    text.AppendLine().Append(item.Section.Print(indent + "  "));
                    continue;
                }
                text.Append(item.Label == null ? "" : ": ").Append(item.Value());
                if (item.TooltipTitle != null)
                    text.Append($"  (tooltip {item.TooltipTitle()}: {item.TooltipText()})");
                text.AppendLine();
            }
            return text.ToString();
        }
    }

    /// <summary>A section, a field or a label of a panel.</summary>
    public class UIPanelItem
    {
        public string Label;
        public Func<string> Value;
        public Func<float> Number;
        public Action<string> Edit;
        public UIPanelBuilder Section;
        public Func<string> TooltipTitle, TooltipText;

        public UIPanelItem Tooltip(string title, string text) => Tooltip(() => title, () => text);
        public UIPanelItem Tooltip(Func<string> title, Func<string> text)
        {
            TooltipTitle = title;
            TooltipText = text;
            return this;
        }
    }
}

namespace UI
{
    public class LocomotiveControlsHoverArea
    {
        public string SummaryText(List<Car> cars)
        {
            int tonnage = CalculateTonnage(cars);
            float lengthFt = cars.Sum(c => c.Length) * 3.28084f;
            return string.Format("{0}, {1:N0}T, {2:N0}ft", cars.Count + " cars", tonnage, lengthFt);
        }

        /// <summary>In short tons.</summary>
        public static int CalculateTonnage(IEnumerable<Car> cars) => Mathf.CeilToInt(cars.Sum(c => c.Weight) / 2000f);
    }
}

namespace UI.CarInspector
{
    public class CarInspector
    {
        private object _0, _1, _2, _3, _4, _5, _6, _7, _8, _9, _10, _11, _12, _13, _14, _15, _16, _17, _18, _19, _20;

        public static string SubtitleForCar(Car car) => $"{car.Weight / 2000f:N0}T {car.DefinitionInfo.Metadata.Name}";

        public void PopulateCarPanel(UIPanelBuilder builder, Car car)
        {
            builder.AddField("Brake Line", builder.AddLabel(() => Mathf.RoundToInt(car.BrakeLinePsi).ToString()));
            builder.AddField("Car", builder.AddLabel(() => SubtitleForCar(car)));
            builder.AddField("Load", builder.AddLabel(() => car.Load == null ? "Empty" : car.LoadInfo.LoadString(car.Load)));
            builder.AddField("Quantity", builder.AddLabel(() => car.Load == null ? "-" : car.Load.units.QuantityString(car.LoadInfo.Quantity)));
            builder.AddField("Weight", builder.AddLabel(() => LoadUnits.ShortTonUS.QuantityString(car.Weight)));
            builder.AddField("Brake Cylinder", builder.AddLabel(() => Mathf.RoundToInt(car.BrakeCylinderPsi).ToString()));
        }
    }
}

namespace UI.CompanyWindow
{
    public static class BuilderExtensions
    {
        private static object _0, _1, _2;

        public static void AddMileageField(this UIPanelBuilder builder, Car car)
        {
            static string DistanceString(float km) => string.Format("{0:N0} mi", km * 0.6213712f);

            builder.AddField("Mileage", builder.AddLabel(() => DistanceString(car.OdometerKm)))
                .Tooltip(() => "Since Overhaul", () => string.Format("{0:N0} mi", (car.OdometerKm - car.OverhaulOdometerKm) * 0.6213712f));
        }
    }

    public class SettingsPanelBuilder
    {
        private object _0, _1, _2, _3, _4, _5, _6, _7, _8;

        public void BuildFeatureWear(UIPanelBuilder builder, GameStorage storage)
        {
            builder.AddField("Wear Multiplier", builder.AddSlider(() => storage.WearMultiplier, () => $"{storage.WearMultiplier:0.0}x", value => storage.WearMultiplier = value));
            builder.AddField("Repair Multiplier", builder.AddSlider(() => storage.RepairMultiplier, () => $"{storage.RepairMultiplier:0.0}x", value => storage.RepairMultiplier = value));
            builder.AddField("Overhaul Miles", builder.AddSlider(() => storage.OverhaulMiles, () => ((float)storage.OverhaulMiles).ToString("N0"), value => storage.OverhaulMiles = Mathf.RoundToInt(value)))
                .Tooltip("Miles Between Overhauls", "Miles before an Overhaul is required. If an overhaul is not performed in time, the repair shop will be unable to repair equipment to 100%.");
        }
    }
}

namespace UI.EngineControls
{
    public class CarControlSlider : UnityEngine.UI.Slider { }

    public class AutoEngineerRoadControls : MonoBehaviour
    {
        public CarControlSlider maxSpeedSlider = new();
        public TextMeshProUGUI maxSpeedText = new();
        public Orders orders;

        public void Awake() => maxSpeedSlider.maxValue = SpeedMphToSlider(AutoEngineerMode.Road.MaxSpeedMph());
        public static float SpeedMphToSlider(float mph) => Mathf.Round(mph / 5f);
        public static float SliderToSpeedMph(float value) => value * 5f;
        public void UpdateControls() => maxSpeedText.SetText("{0}", orders.MaxSpeedMph);
    }

    public class AutoEngineerWaypointControls : MonoBehaviour
    {
        public CarControlSlider maxSpeedSlider = new();
        public TextMeshProUGUI maxSpeedText = new();
        public Orders orders;

        public void Awake() => maxSpeedSlider.maxValue = SpeedMphToSlider(AutoEngineerMode.Waypoint.MaxSpeedMph());
        public static float SpeedMphToSlider(float mph) => Mathf.Round(mph / 5f);
        public static float SliderToSpeedMph(float value) => value * 5f;
        public void UpdateControls() => maxSpeedText.SetText("{0}", orders.MaxSpeedMph);
    }

    public class ManualControls : MonoBehaviour
    {
        public Car car;
        public TextMeshProUGUI brakeLineGauge = new(), brakeCylinderGauge = new();

        public void UpdateControls()
        {
            brakeLineGauge.SetText("{0}", Mathf.RoundToInt(car.BrakeLinePsi));
            brakeCylinderGauge.SetText("{0}", Mathf.RoundToInt(car.BrakeCylinderPsi));
        }
    }

    public class LocomotiveControlsUIAdapter : MonoBehaviour
    {
        public Car car;
        public TextMeshProUGUI speedometer = new();

        public IEnumerator UpdateSpeedCoroutine()
        {
            while (true)
            {
                float speed = car.VelocityMphAbs;
                speedometer.SetText("<mspace=0.55em>{0}</mspace>\n<color=#5D5B55><size=20%>MPH</size></color>", speed);
                yield return null;
            }
        }
    }
}

namespace UI.EngineRoster
{
    public class EngineRosterRow
    {
        public Car car;
        public TextMeshProUGUI speed = new();

        public void Refresh()
        {
            int mph = Mathf.RoundToInt(car.VelocityMphAbs);
            speed.text = string.Format("{0} mph", mph);
        }
    }
}

namespace UI.Equipment
{
    public class EquipmentWindow
    {
        public void BuildTractiveEffortInfo(UIPanelBuilder builder, CarDefinition definition)
        {
            float tractiveEffort = Mathf.RoundToInt(definition.TractiveEffort / 100f) * 100;
            builder.AddField("Tractive Effort", builder.AddLabel(string.Format("{0:N0} lb", tractiveEffort)))
                .Tooltip("Tractive Effort", "Force in pounds the engine can generate when starting.");
            builder.AddField("Factor of Adhesion", builder.AddLabel((definition.WeightOnDrivers / tractiveEffort).ToString("N2")));
        }

        public void BuildDetails(UIPanelBuilder builder, string identifier, ObjectMetadata metadata, CarDefinition definition)
        {
            builder.AddField("Name", builder.AddLabel($"{metadata.Name} ({identifier})"));
            builder.AddField("Weight", builder.AddLabel(string.Format("{0:N0} lb", definition.WeightEmpty)));
        }
    }
}
