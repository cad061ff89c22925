/*
 * Conversion factors, plus two helpers that pick a metric unit by magnitude. FormatQuantity
 * converts a quantity to kg or litres and chooses a unit band. It then fills "{0}" with the value,
 * "{2}" with the spacer and "{1}" with the noun, so the spacer sits between unit and noun.
 * FormatDistance takes metres and switches to km for larger values. All N formats use the current
 * culture.
 */
using Model.Definition.Data;

namespace SanityInitiative;

/// <summary>Conversion factors for SI and USCS units.</summary>
public static class Units
{
    /// <summary>Miles per hour to kilometres per hour.</summary>
    public const float MphToKph = 1.60934f;

    /// <summary>Kilometres per hour to miles per hour.</summary>
    public const float KphToMph = 0.62137276f;

    /// <summary>Pound mass to metric tonnes.</summary>
    public const float LbToT = 0.00045351475f;

    /// <summary>Pound mass to kilograms.</summary>
    public const float LbToKg = 0.45351475f;

    /// <summary>Metres to feet.</summary>
    public const float MToFt = 3.28084f;

    /// <summary>Pounds per square inch to bar.</summary>
    public const float PSIToBar = 0.068946496f;

    /// <summary>Kilometres to miles.</summary>
    public const float KmToMi = 0.621371f;

    /// <summary>Miles to kilometres.</summary>
    public const float MiToKm = 1.60934f;

    /// <summary>Gallons (US) to litres.</summary>
    public const float GalToL = 3.78541f;

    /// <summary>Pound-force to newtons.</summary>
    public const float LbfToN = 4.448221f;
    
    /// <summary>
    /// Only ShortTonUS and ImperialGallon are converted. Ton and every other unit kind are printed
    /// unconverted and without a unit.
    /// </summary>
    public static string FormatQuantity(LoadUnits units, float quantity, string spacer, string noun)
    {
        switch (units)
        {
            case LoadUnits.ShortTonUS:
            {
                    // The quantity is taken as pounds. The bands are chosen on the kg value, for
                    // example 2 lb is 0.907 kg, which falls under 1.5 and prints as "907g".
                    float realValue = quantity * LbToKg;
                    string format;
                    object value;
                    if (realValue < 0.001f)
                    {
                        value = realValue * 1000000.0f;
                        format = "{0:N0}mg{2}{1}";
                    }
                    else if (realValue < 1.5f)
                    {
                        value = realValue * 1000.0f;
                        format = "{0:N0}g{2}{1}";
                    }
                    else if (realValue < 100f)
                    {
                        value = realValue;
                        format = "{0:N1}kg{2}{1}";
                    }
                    else if (realValue < 1000f)
                    {
                        value = realValue;
                        format = "{0:N0}kg{2}{1}";
                    }
                    else if (realValue < 5000000.0f)
                    {
                        // From 1.5 t up to 5,000 t one decimal is kept; above that, whole tonnes
                        // are printed.
                        value = realValue / 1000.0f;
                        format = "{0:N1}t{2}{1}";
                    }
                    else
                    {
                        value = realValue / 1000.0f;
                        format = "{0:N0}t{2}{1}";
                    }

                    return string.Format(format, value, noun, spacer);
                }

            case LoadUnits.ImperialGallon:
            {
                    // The quantity is taken as gallons. For example, 0.02 gal is 0.0757 l, which
                    // is under 0.1, so it is scaled by 100 and printed as "7.6cl".
                    float realValue = quantity * GalToL;
                    string format;
                    object value;
                    if (realValue < 0.01f)
                    {
                        value = realValue * 1000.0f;
                        format = "{0:N0}ml{2}{1}";
                    }
                    else if (realValue < 0.1f)
                    {
                        value = realValue * 100.0f;
                        format = "{0:N1}cl{2}{1}";
                    }
                    else if (realValue < 1.0f)
                    {
                        value = realValue * 10.0f;
                        format = "{0:N1}dl{2}{1}";
                    }
                    else if (realValue < 1000.0f)
                    {
                        value = realValue;
                        format = "{0:N1}l{2}{1}";
                    }
                    else if (realValue < 10000.0f)
                    {
                        value = realValue;
                        format = "{0:N0}l{2}{1}";
                    }
                    else
                    {
                        value = realValue / 1000.0f;
                        // Above 10,000 l the value is shown in cubic metres. The <sup> tag relies
                        // on rich text in the UI; for example, 5,000 gal is 18,927 l and prints as
                        // "18.9m³".
                        format = "{0:N1}m<sup>3</sup>{2}{1}";
                    }

                    return string.Format(format, value, noun, spacer);
                }
            case LoadUnits.Ton:
                // Printed with one decimal and no unit suffix.
                return string.Format("{0:N1}{2}{1}", quantity, noun, spacer);
            default:
                return string.Format("{0}{2}{1}", quantity, noun, spacer);
        }
    }

    /// <summary>
    /// The input is taken as metres. For example, 42.5 gives "42.5m", 1,234 gives "1,234m", 2,500
    /// gives "2.5km" and 250,000 gives "250km".
    /// </summary>
    public static string FormatDistance(float distance)
    {
        if (distance < 100f)
        {
            return $"{distance:N1}m";
        }

        if (distance < 1500f)
        {
            return $"{distance:N0}m";
        }

        if (distance < 100000f)
        {
            return $"{distance / 1000f:N1}km";
        }

        return $"{distance / 1000f:N0}km";
    }
}
