/*
 * Holds one calibration value with its type and read-only flag. Heading, label and unit are looked
 * up in localized resources on every access. The resource keys are built from a stored heading key
 * or from the Type name.
 */
using System;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;


internal class SensingElementData : ISensingElementData
{
    private readonly string _headingResourceKey;

    /// <summary>
    /// Copies only from another SensingElementData. Any other implementation leaves the defaults: a
    /// null heading key, default Type, not read-only and Value 0.
    /// </summary>
    public SensingElementData(ISensingElementData other)
    {
        if (other is SensingElementData sensingElementData)
        {
            this._headingResourceKey = sensingElementData._headingResourceKey;
            this.Type = sensingElementData.Type;
            this.ReadOnly = sensingElementData.ReadOnly;
            this.Value = sensingElementData.Value;
        }
    }

    public SensingElementData(string heading = "")
    {
        this._headingResourceKey = heading;
    }

    public SensingElementData(string heading, SensingElementDataType type, bool readOnly)
        : this(heading)
    {
        this.Type = type;
        this.ReadOnly = readOnly;
    }

    /// <inheritdoc />
    public bool ReadOnly
    {
        get; init;
    }

    /// <inheritdoc />
    public SensingElementDataType Type
    {
        get; init;
    }

    /// <inheritdoc />
    public double Value
    {
        get;
        set;
    }

    /// <inheritdoc />
    public string Heading
    {
        get
        {
            // A null or empty key yields an empty heading instead of a resource lookup.
            if (!string.IsNullOrEmpty(this._headingResourceKey))
            {
                return AppResources.ResourceManager.GetString(this._headingResourceKey);
            }

            return string.Empty;
        }
    }

    /// <inheritdoc />
    public string Label => Globals.GetLocalizedString("sensingelement_data_" + this.Type.ToString());

    /// <inheritdoc />
    public string Unit => Globals.GetLocalizedString("sensingelement_data_unit_" + this.Type.ToString());
}
