/*
 * Base for an oil's calibration parameters A to D, with a factory that turns a device table entry
 * into the matching subclass. Subclasses supply the type number, the valid ranges, the default-oil
 * test and the payload for writing the oil back. Values held here are in user units; the
 * subclasses scale them from and to the device's integers.
 */
using System;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public abstract class OilParameter
{
    private const double DefaultMin = -19999;
    private const double DefaultMax = 19999;

    private string _description = string.Empty;

    #region [Internal Properties]

    internal abstract int Type { get; }

    #endregion

    #region [Internal Methods]

    internal abstract SetOilParameterDto GetPayloadForSetCommand();

    #endregion

    protected OilParameter()
    {
    }

    /// <summary>
    /// The description (Name).
    /// </summary>
    public string Description
    {
        // An empty name on an oil that the subclass recognises as its default shows the subclass's
        // default name instead. A non-empty name is returned as set.
        get => (string.IsNullOrEmpty(_description) && IsDefaultOil) ? DefaultDescription : _description;
        set => _description = value;
    }
    /// <summary>
    /// A-Parameter: [-19999..19999].
    /// </summary>
    public double A { get; set; }
    /// <summary>
    /// B-Parameter: [-19999..19999].
    /// </summary>
    public double B { get; set; }
    /// <summary>
    /// C-Parameter: [-19999..19999].
    /// </summary>
    public virtual double C { get; set; }
    /// <summary>
    /// D-Parameter: [-19999..19999].
    /// </summary>
    public virtual double D { get; set; }

    /// <summary>
    /// Ranges are published for callers; the setters here do not clamp values to them.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public virtual (double min, double max) RangeA => (DefaultMin, DefaultMax);

    [Newtonsoft.Json.JsonIgnore]
    public virtual (double min, double max) RangeB => (DefaultMin, DefaultMax);

    [Newtonsoft.Json.JsonIgnore]
    public virtual (double min, double max) RangeC => (DefaultMin, DefaultMax);

    [Newtonsoft.Json.JsonIgnore]
    public virtual (double min, double max) RangeD => (DefaultMin, DefaultMax);

    [Newtonsoft.Json.JsonIgnore]
    protected virtual string DefaultDescription => string.Empty;

    [Newtonsoft.Json.JsonIgnore]
    protected virtual bool IsDefaultOil => false;

    /// <summary>
    /// The DTO's Type string picks the subclass. QuaviTra entries pass only A and B, since that
    /// class fixes C and D at 0.
    /// </summary>
    internal static OilParameter Create(OilParameterDto parameter)
    {
        if (parameter.Type == OilParameterPall.TypeString)
        {
            return OilParameterPall.Create(parameter.Content.Description, parameter.Content.A, parameter.Content.B, parameter.Content.C, parameter.Content.D);
        }
        if (parameter.Type == OilParameterQuaviTra.TypeString)
        {
            return OilParameterQuaviTra.Create(parameter.Content.Description, parameter.Content.A, parameter.Content.B);
        }

        throw new NotSupportedException("Oil parameter type (" + parameter.Type + ") not supported.");
    }
}
