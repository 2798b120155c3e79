/*
 * Holds the MOP301 device profile, which is a set of fixed answers the configuration base reads.
 * They cover its bootloader hardware code, serial baud rates, default measurand ranges and enabled
 * features, plus a role gate for the sensing element feature. They also give the read-only sensing
 * element table, how to decode the status register bits, and default water content parameters. The
 * expression-bodied properties build a new object on every read, while the auto-properties with
 * initializers are created once per instance. TFMR derives from this class and replaces the
 * hardware code, ranges and model text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class MOP301 : DeviceConfigurationBase
{
  /// <summary>
  /// A new dictionary is built on each read, and its single hardware code maps to a label that
  /// names two models.
  /// </summary>
  public override IDictionary<ushort, string> BootloaderHWCode =>
    new Dictionary<ushort, string> {{58117, "HTP501/MOP301"}};

  public override IReadOnlyCollection<int> ComBaudRates
  {
    get
    {
      return new List<int> {9600, 19200, 38400, 57600, 76800, 115200};
    }
  }

  /// <summary>
  /// Build keeps both given entries and also adds every other code in each one's measurand class.
  /// It gets their bounds by converting the given bounds through MeasValue: for example, the other
  /// temperature codes get -70 and 200 converted to their own unit. Codes that throw
  /// ArgumentException on conversion are skipped, and the whole map is rebuilt on every read.
  /// </summary>
  public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
    MVCodeRangeFactory.Build(
      new Dictionary<MVCode, Limit<double>>
      {
        {MVCode.Temperature, new Limit<double>(-70, 200)},
        {MVCode.PowerFactor, new Limit<double>(0, 1)}
      });

  /// <summary>
  /// Extends the base feature set with five features and omits SensingElement, which CheckRoles
  /// still gates if the feature is present.
  /// </summary>
  public override HashSet<DeviceFeature> DefaultFeatures =>
    base.DefaultFeatures.Append(new List<DeviceFeature>
    {
      DeviceFeature.CustomerCalibration,
      DeviceFeature.FactorySettings,
      DeviceFeature.ImportExport,
      DeviceFeature.LiveValues,
      DeviceFeature.UserText,
    });

  public override string ModelText => "MOP301";

  /// <summary>
  /// Only SensingElement is restricted: it needs roles elevated to EEUser. Every other feature
  /// returns true whatever the roles are.
  /// </summary>
  public override bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
  {
    if (feature == DeviceFeature.SensingElement && !roles.IsElevated(PCS10Role.EEUser))
    {
      return false;
    }

    return true;
  }

  #region Implementation of IDeviceConfiguration

  public override CustomModbusMap CustomModbusMap { get; } = new();

  /// <summary>
  /// A single data group whose label is hidden, laid out as two header/value pairs. Each header
  /// cell carries a resource key and each value cell has an empty key. All four cells are
  /// read-only.
  /// </summary>
  public override SensingElement SensingElement { get; } = new()
  {
    DataGroupConfiguration = new[]
    {
      new SensingElementDataGroup
      {
        Type = SensingElementDataGroupType.SensingElementDataHMC,
        HideLabel = true,
        Values = new[]
        {
          // header cell 1
          new SensingElementData("sensingelement_heading_RH_SensingElementData")
          {
            Type = SensingElementDataType.C76pF, ReadOnly = true
          },
          // value 2
          new SensingElementData("")
          {
            Type = SensingElementDataType.FKppm,
            ReadOnly = true
          },
          // header cell 3
          new SensingElementData("sensingelement_heading_T_SensingElementData")
          {
            Type = SensingElementDataType.R0Ohm, ReadOnly = true
          },
          // value 4
          new SensingElementData("")
          {
            Type = SensingElementDataType.TKppm,
            ReadOnly = true
          }
        }
      }
    }
  };

  /// <summary>
  /// Status register 601 is read as a bit field, with keys 1 to 4096 being bits 0 to 12. The first
  /// tuple item repeats the bit index: for example, key 32 is 2^5, carries index 5 and is a
  /// warning. StatusCodeToEE31Error maps the same bits to an EE31 code, severity and optional sub
  /// code. For instance, bits 64, 128 and 256 share code 7 and differ only by sub codes 1, 2 and 3,
  /// while null means no sub code.
  /// </summary>
  public override StatusInformation StatusInformation { get; } = new()
  {
    ModbusStatusRegister = 601,
    StatusCodeToStringResources = new Dictionary<int, ValueTuple<int, StatusInformationType, string, string>>
    {
      {
        1, (0, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_HardwareTSensing,
          AppResources.DeviceStatus_Info_ReturnToService)
      },
      {
        2, (1, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_ShortCircuitTSensing,
          AppResources.DeviceStatus_Info_CleanOrReturn)
      },
      {
        4, (2, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_OpenLoopTSensing,
          AppResources.DeviceStatus_Info_ReturnToService)
      },
      {
        8, (3, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_ShortCircuitMoisture,
          AppResources.DeviceStatus_Info_CleanOrReturn)
      },
      {
        16, (4, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_OpenLoopMoisture,
          AppResources.DeviceStatus_Info_CleanOrReturn)
      },
      {
        32, (5, StatusInformationType.Warning,
          AppResources.DeviceStatus_Warning_PollutedMoisture,
          AppResources.DeviceStatus_Info_CleanHeadOilIncompatible)
      },
      {
        64, (6, StatusInformationType.Warning,
          AppResources.DeviceStatus_Warning_TLow, AppResources.DeviceStatus_Info_ObserveLow)
      },
      {
        128, (7, StatusInformationType.Warning,
          AppResources.DeviceStatus_Warning_THigh, AppResources.DeviceStatus_Info_ObserveHigh)
      },
      {
        256, (8, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_TSensingDefective,
          AppResources.DeviceStatus_Info_ReturnToService)
      },
      {
        512, (9, StatusInformationType.Warning,
          AppResources.DeviceStatus_Warning_HumidityLow,
          AppResources.DeviceStatus_Info_ObserveLow)
      },
      {
        1024, (10, StatusInformationType.Warning,
          AppResources.DeviceStatus_Warning_HumidityHigh,
          AppResources.DeviceStatus_Info_ObserveHigh)
      },
      {
        2048, (11, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_MoistureDefective,
          AppResources.DeviceStatus_Info_ReturnToService)
      },
      {
        4096, (12, StatusInformationType.Error,
          AppResources.DeviceStatus_Error_HardwareMoisture,
          AppResources.DeviceStatus_Info_ReturnToService)
      }
    },
    StatusCodeToEE31Error = new Dictionary<int, ValueTuple<byte, ErrorSeverity, ushort?>>
    {
      {1, (6, ErrorSeverity.SensorAlarm, null)},
      {2, (12, ErrorSeverity.SensorError, 1)},
      {4, (12, ErrorSeverity.SensorError, 2)},
      {8, (20, ErrorSeverity.SensorError, 1)},
      {16, (20, ErrorSeverity.SensorError, 2)},
      {32, (3, ErrorSeverity.SensorError, null)},
      {64, (7, ErrorSeverity.SensorAlarm, 1)},
      {128, (7, ErrorSeverity.SensorAlarm, 2)},
      {256, (7, ErrorSeverity.SensorAlarm, 3)},
      {512, (9, ErrorSeverity.SensorAlarm, 1)},
      {1024, (9, ErrorSeverity.SensorAlarm, 2)},
      {2048, (9, ErrorSeverity.SensorAlarm, 3)},
      {4096, (8, ErrorSeverity.SensorError, null)},
    }
  };

  /// <summary>
  /// The only default is one A/B pair, shown under a mineral oil description, and the set is
  /// created once per instance.
  /// </summary>
  public override WaterContentParamsAB WaterContentParams { get; } = new()
  {
    DefaultParams = new []
    {
      // Standard A/B values
      new WaterContentParamsAB
      {
        OilDescription = "Trafo mineraloil",
        A = -1663.3f,
        B = 7.37f
      }
    }
  };

  #endregion
}
