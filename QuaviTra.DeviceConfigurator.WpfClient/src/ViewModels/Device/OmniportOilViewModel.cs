/*
 * Wraps one OilParameter for editing: a description and four coefficients, A to D, each checked
 * against bounds taken from the parameter. The constructor copies the parameter's current values
 * into backing fields. Each setter writes the new value through to that same OilParameter object,
 * which the database view model later sends to the device.
 */
using System.ComponentModel.DataAnnotations;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

internal class OmniportOilViewModel : LocalizationViewModelBase<OmniportOilViewModel>
{
    private string description;

    private double a;
    private double b;
    private double c;
    private double d;

    public OmniportOilViewModel(OilParameter oilParameter)
    {
        OilParameter = oilParameter;

        // The fields keep this snapshot, so changes made to the parameter elsewhere after
        // construction are not reflected here.
        description = oilParameter.Description;

        a = oilParameter.A;
        b = oilParameter.B;
        c = oilParameter.C;
        d = oilParameter.D;
    }

    /// <summary>
    /// A description longer than 16 characters fails validation, but the setter does not check the
    /// length, so the parameter is still updated.
    /// </summary>
    [StringLength(16)]
    public string Description
    {
        get => description;
        set
        {
            // The parameter is written only when TrackSetProperty returns true, which keeps change
            // tracking and the model in step.
            if(TrackSetProperty(ref description, value))
            {
                OilParameter.Description = value;
            }
        }
    }

    /// <summary>
    /// The attribute finds LowerBoundA and UpperBoundA by name, so renaming those properties breaks
    /// the range check.
    /// </summary>
    [DynamicRangeValidation(nameof(LowerBoundA), nameof(UpperBoundA), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
    public double A
    {
        get => a;
        set
        {
            if(TrackSetProperty(ref a, value))
            {
                OilParameter.A = value;
            }
        }
    }

    [DynamicRangeValidation(nameof(LowerBoundB), nameof(UpperBoundB), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
    public double B
    {
        get => b;
        set
        {
            if(TrackSetProperty(ref b, value))
            {
                OilParameter.B = value;
            }
        }
    }

    [DynamicRangeValidation(nameof(LowerBoundC), nameof(UpperBoundC), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
    public double C
    {
        get => c;
        set
        {
            if(TrackSetProperty(ref c, value))
            {
                OilParameter.C = value;
            }
        }
    }

    [DynamicRangeValidation(nameof(LowerBoundD), nameof(UpperBoundD), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
    public double D
    {
        get => d;
        set
        {
            if(TrackSetProperty(ref d, value))
            {
                OilParameter.D = value;
            }
        }
    }


    /// <summary>
    /// Bounds are read live from the parameter's range tuples, with Item1 as the lower and Item2 as
    /// the upper value. With RangeA of (0, 5), a value of 7 for A lies outside the range.
    /// </summary>
    public double LowerBoundA => OilParameter.RangeA.Item1;
    public double LowerBoundB => OilParameter.RangeB.Item1;
    public double LowerBoundC => OilParameter.RangeC.Item1;
    public double LowerBoundD => OilParameter.RangeD.Item1;

    public OilParameter OilParameter { get; }

    public double UpperBoundA => OilParameter.RangeA.Item2;
    public double UpperBoundB => OilParameter.RangeB.Item2;
    public double UpperBoundC => OilParameter.RangeC.Item2;
    public double UpperBoundD => OilParameter.RangeD.Item2;
}
