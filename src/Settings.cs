/*
 * Persisted formatting choices. The pattern integers default to 0 and are used as .NET currency
 * pattern indices.
 */
namespace SanityInitiative;

internal class Settings
{
    public string CurrencySymbol { get; set; } = "$";
    public int PositiveCurrencyPattern { set; get; }
    public int NegativeCurrencyPattern { set; get; }
    public string CurrencyGroupSeparator { set; get; } = ",";
    public string NumberGroupSeparator { set; get; } = ",";
    public string NumberDecimalSeparator { set; get; } = ".";
}
