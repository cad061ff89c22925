// Stand-in for the game Railroader (its model, state and helpers): the types that the mod and this stand-in name,
// with the game's own behaviour in US units (lb, mph, psi, gallons, $).
using System.Globalization;
using System.Text;
using Game.Messages;
using Model.Definition;
using Model.Definition.Data;
using Model.Ops;
using Model.Ops.Definition;

namespace Model
{
    public class Car
    {
        public string CarType;
        public CarDefinitionInfo DefinitionInfo;
        /// <summary>In lb.</summary>
        public float Weight;
        public float VelocityMphAbs { get; set; }
        public float BrakeLinePsi, BrakeCylinderPsi;
        /// <summary>In metres.</summary>
        public float Length;
        public float OdometerKm, OverhaulOdometerKm;
        public CarLoadInfo LoadInfo;
        public Load Load;
    }

    public class CarDefinitionInfo
    {
        public ObjectMetadata Metadata;
        public CarDefinition Definition;
    }
}

namespace Model.Definition
{
    public class ObjectMetadata
    {
        public string Name;
    }
}

namespace Model.Definition.Data
{
    public class CarDefinition
    {
        /// <summary>Weights in lb, tractive effort in pounds-force.</summary>
        public int WeightEmpty;
        public float TractiveEffort, WeightOnDrivers;
    }

    public enum LoadUnits
    {
        ShortTonUS,
        ImperialGallon,
        Ton
    }

    public static class LoadUnitsExtensions
    {
        /// <summary>A quantity in lb (ShortTonUS), gallons or tons.</summary>
        public static string QuantityString(this LoadUnits units, float quantity) => units switch
        {
            LoadUnits.ShortTonUS => $"{quantity / 2000f:N1}T",
            LoadUnits.ImperialGallon => $"{quantity:N0}gal",
            _ => $"{quantity:N1}T"
        };
    }
}

namespace Model.Ops
{
    public class CarLoadInfo
    {
        public float Quantity;
    }

    public static class CarExtensions
    {
        public static string LoadString(this CarLoadInfo info, Load load) => $"{load.units.QuantityString(info.Quantity)} {load.description}";
    }
}

namespace Model.Ops.Definition
{
    public class Load
    {
        public LoadUnits units;
        public string description;
    }
}

namespace Model.AI
{
    public class Orders
    {
        public int MaxSpeedMph;
    }

    public class AutoEngineerPlanner
    {
        public string Status;

        public void SetPlannerStatus(AutoEngineerMode mode, float speedMph) => Status = string.Format("{0}: {1:F0} mph", mode, speedMph);
    }
}

namespace Game.Messages
{
    public enum AutoEngineerMode
    {
        Road,
        Waypoint
    }

    public static class AutoEngineerModeExtensions
    {
        public static int MaxSpeedMph(this AutoEngineerMode mode) => mode == AutoEngineerMode.Road ? 45 : 20;
    }
}

namespace Game.State
{
    public class GameStorage
    {
        public int OverhaulMiles;
        public float WearMultiplier = 1f, RepairMultiplier = 1f;
    }
}

namespace Game.DailyReport
{
    public class DailyReportGenerator
    {
        public void AddFinanceSection(StringBuilder report, int balance) =>
            report.AppendLine("Finance").AppendLine("Balance: " + balance.ToString("$##"));
    }
}

namespace Helpers
{
    public static class CurrencySymbolHelper
    {
        /// <summary>Called when the game starts: money is shown in dollars.</summary>
        public static void SetCurrencySymbol()
        {
            var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            culture.NumberFormat.CurrencySymbol = "$";
            CultureInfo.CurrentCulture = culture;
        }
    }
}
