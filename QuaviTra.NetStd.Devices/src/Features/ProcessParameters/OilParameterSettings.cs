namespace QuaviTra.NetStd.Devices.Features.ProcessParameters;

/// <summary>
/// Represents the oil parameters set
/// used in simulated and virtual PCS-TDR device.
/// </summary>
public record OilParameterSettings
{
    /// <summary>
    /// a and b are required. c, d and e are optional. Record equality compares the description and
    /// all five parameters.
    /// </summary>
    public OilParameterSettings(string description,
        float a, float b, float? c, float? d, float? e)
    {
        this.description = description;
        this.a = a;
        this.b = b;
        this.c = c;
        this.d = d;
        this.e = e;
    }

    /// <summary>
    /// The standard name of a gas medium parameter.
    /// </summary>
    public string description { get; init; }

    /// <summary>
    /// The linear parameter a in f(x) = ax + b.
    /// </summary>
    public float a { get; init; }

    /// <summary>
    /// The constance parameter b in f(x) = ax + b.
    /// </summary>
    public float b { get; init; }

    /// <summary>
    /// The linear parameter c in f(x) two point function.
    /// </summary>
    public float? c { get; init; }

    /// <summary>
    /// The linear parameter d in f(x) two point function.
    /// </summary>
    public float? d { get; init; }

    /// <summary>
    /// The linear parameter e in f(x) two point function.
    /// </summary>
    public float? e { get; init; }

    /// <summary>
    /// Given without a leading dot.
    /// </summary>
    public static string FileExtension => "oilparam";
}
