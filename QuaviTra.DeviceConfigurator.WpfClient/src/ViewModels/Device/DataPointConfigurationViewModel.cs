/*
 * Wraps one IDataPointConfiguration for UI binding, and its properties read from and write
 * straight to that wrapped object. Before most writes, HandleDirtyInfo records the old and new
 * values for the dirty-tracking base. The constructor builds the measurand and Modbus function
 * lists, and the FuncCode and Measurand getters find the list entry whose code matches the stored
 * one. Setting Measurand can also fill RegisterNumber from the Modbus map, and setting DataType
 * resets ScaleFactor to 0.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.Measurement;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Viewmodel for single data point configuration
/// </summary>
public class DataPointConfigurationViewModel : DirtyHandlingNotifyPropertyChanged<DataPointConfigurationViewModel>
{
    /// <summary>
    /// Set of possible MVDataType with integer representation
    /// </summary>
    private static readonly HashSet<MVDataType> IntegerDataTypes = new HashSet<MVDataType>();

    /// <summary>
    /// Used only in the Measurand setter, to choose whether the register lookup is keyed by model
    /// text or by bus address.
    /// </summary>
    private readonly IProbeConfiguration probeConfiguration;

    #region Fields

    /// <summary>
    /// Contains whether this data point is selected
    /// </summary>
    private bool isDataPointSelected;

    #endregion
    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dataPointConfiguration">Datapoint as viewmodel</param>
    /// <param name="probeConfiguration">Configuration of the probe the datapoint belongs to</param>
    /// <exception cref="ArgumentNullException"></exception>
    public DataPointConfigurationViewModel(IDataPointConfiguration dataPointConfiguration, IProbeConfiguration probeConfiguration)
    {
        // Both arguments are checked before the lists are built, so a null argument throws before
        // any other work is done.
        DataPointConfiguration = dataPointConfiguration ?? throw new ArgumentNullException(nameof(dataPointConfiguration));

        this.probeConfiguration = probeConfiguration ?? throw new ArgumentNullException(nameof(probeConfiguration));

        //converted measurands into a viewmodel and then stored the values as a list
        //for binding into the UI
        MeasurandList = ModbusMapManager
                        .PossibleMVCodes
                        .Select(m => new MeasurandViewModel(m, null))
                        .OrderBy(m => m.ClassText)
                        .ToList();

        //fill the combo with all possible values
        ModbusFuncList =
            Enum.GetValues(typeof(ModbusFunc))
                .OfType<ModbusFunc>()
                .Where(x => x == ModbusFunc.HoldingRegisters || x == ModbusFunc.ReadInputRegister)
                .Select(m => new ModbusFuncViewModel(m))
                .ToList();

        //initially set Func Code textbox
        if (!ModbusFuncList.Select(vm => vm.Value).Contains(DataPointConfiguration.FuncCode)) //if no hardcoded value is contained select default one
        {
            // This must run after ModbusFuncList is filled, because both the getter and the setter
            // of FuncCode search that list. Single cannot fail on a missing entry here, since the
            // Where filter above keeps HoldingRegisters. The assignment goes through the setter,
            // so it is recorded as a change and written into the wrapped configuration.
            FuncCode = ModbusFuncList.Single(f => f.Value == ModbusFunc.HoldingRegisters);
        }
    }

    #endregion

    /// <summary>
    /// Gets the wrapped datapoint configuration.
    /// </summary>
    public IDataPointConfiguration DataPointConfiguration { get; }

    /// <summary>
    /// Gets list of all possible measurands
    /// </summary>
    public IList<MeasurandViewModel> MeasurandList { get; set; }

    /// <summary>
    /// Gets list of all possible Modbus func codes
    /// </summary>
    public IList<ModbusFuncViewModel> ModbusFuncList { get; private set; }


    #region Members of properties changing the GUI

    /// <summary>
    /// Gets if viewmodel datapointconfiguration is currently selected at Datapoint Tab and will be used for measurig 
    /// this datapoint.
    /// </summary>
    public bool IsDataPointSelected
    {
        get => isDataPointSelected;
        set
        {
            if (isDataPointSelected == value)
            {
                return;
            }

            SetProperty(ref isDataPointSelected, value);
        }
    }
    /// <summary>
    /// Dirty tracking is turned off when the wrapped configuration is read-only.
    /// </summary>
    public override bool IsTrackingEnabled => !DataPointConfiguration.IsReadOnly;

    /// <summary>
    /// Equals ushort.MaxValue, the largest value the (ushort?) cast in the RequestInterval setter
    /// can hold.
    /// </summary>
    public ushort RequestIntervalMaxValue => 65535;

    /// <summary>
    /// The Range attribute only reports values outside 1 to 9999 as validation errors; the setter
    /// still stores such values.
    /// </summary>
    [Range(1, 9999,
    ErrorMessageResourceName = nameof(Strings.DeviceProbeDetails_Measurement_Validation_RegisterAddress),
    ErrorMessageResourceType = typeof(Strings))]
    public int RegisterNumber
    {
        get => DataPointConfiguration.RegisterNumber;
        set
        {
            // The old value must be read before it is overwritten on the next line, so this call
            // has to come first.
            HandleDirtyInfo(nameof(RegisterNumber), DataPointConfiguration.RegisterNumber, value);
            DataPointConfiguration.RegisterNumber = value;
            RaisePropertyChanged(nameof(RegisterNumber));
        }
    }

    public int? RequestInterval
    {
        get => DataPointConfiguration.RequestIntervalMs;
        set
        {
            // This setter records no dirty info, and assigning null clears the stored interval.
            DataPointConfiguration.RequestIntervalMs = (ushort?)value;
            RaisePropertyChanged(nameof(RequestInterval));
        }
    }

    public float WarningMin
    {
        get => DataPointConfiguration.WarningMin;
        set
        {
            // The old value comes from the getter, which reads the same wrapped field. This setter
            // raises no property change itself.
            HandleDirtyInfo(nameof(WarningMin), WarningMin, value);
            DataPointConfiguration.WarningMin = value;
        }
    }

    public float WarningMax
    {
        get => DataPointConfiguration.WarningMax;
        set
        {
            HandleDirtyInfo(nameof(WarningMax), WarningMax, value);
            DataPointConfiguration.WarningMax = value;
        }
    }

    public ushort ScaleFactor
    {
        get => DataPointConfiguration.ScaleFactor;
        set
        {
            HandleDirtyInfo(nameof(ScaleFactor), ScaleFactor, value);
            DataPointConfiguration.ScaleFactor = value;
        }
    }

    public ModbusFuncViewModel FuncCode
    {
        // Returns null when the stored function code is not one of the two listed functions.
        get => ModbusFuncList?.FirstOrDefault(f => f.Value == DataPointConfiguration?.FuncCode);
        set
        {
            // A null selection throws here, because value.Value is read without a null check.
            HandleDirtyInfo(nameof(FuncCode), FuncCode?.Value, value.Value);
            DataPointConfiguration.FuncCode = value.Value;

        }
    }

    public MeasurandViewModel Measurand
    {
        // Returns null when the stored measurand code is not among PossibleMVCodes.
        get => MeasurandList?.FirstOrDefault(vm => vm.Code == DataPointConfiguration.Measurand);
        set
        {
            HandleDirtyInfo(nameof(Measurand), Measurand?.Code, value.Code);
            DataPointConfiguration.Measurand = value.Code;

            // With no model text, the register lookup is keyed by the probe's bus address instead.
            // If the lookup fails, RegisterNumber keeps its previous value.
            if (string.IsNullOrEmpty(probeConfiguration.ModelText))
            {
                if (ModbusMapManager.TryGetModbusRegisterNumber(
                    value.Code,
                    out ushort registerNumber,
                    reference: false,
                    probeConfiguration.BusAddr))
                {
                    // Assigning through the property rather than the field records the change and
                    // notifies the UI.
                    RegisterNumber = registerNumber;
                }
            }
            else
            {
                if (ModbusMapManager.TryGetModbusRegisterNumber(
                    value.Code,
                    out ushort registerNumber,
                    reference: false,
                    probeConfiguration.ModelText))
                {
                    RegisterNumber = registerNumber;
                }
            }
        }
    }

    public MVDataType DataType
    {
        get => DataPointConfiguration.DataType;
        set
        {
            HandleDirtyInfo(nameof(DataType), DataType, value);
            DataPointConfiguration.DataType = value;

            // Going through the property records the reset as a change. The change event is raised
            // separately because the ScaleFactor setter raises none.
            ScaleFactor = 0;
            RaisePropertyChanged(nameof(ScaleFactor));

            // IsIntegerDataType is derived from DataType, so the UI must be told to re-read it.
            RaisePropertyChanged(nameof(IsIntegerDataType));
        }
    }

    public bool IsIntegerDataType => IntegerDataTypes.Contains(DataPointConfiguration.DataType);

    #endregion
}
