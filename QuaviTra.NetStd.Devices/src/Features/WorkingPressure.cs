/*
 * Represents the working air pressure setting of a device as a value whose unit can be switched
 * between hPa and bar, held in a SelectableUnitValue. Reading stores the device's reported
 * pressure in hPa, and writing converts the held value to hPa before sending it. Factory defaults
 * are standard atmospheric pressure, 1013.25 hPa.
 */
using System.Threading.Tasks;

using Newtonsoft.Json;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
   class WorkingPressure : IWorkingPressure, IDeviceFeature
   {
      readonly SelectableUnitValue _pressure;

      public MVCode FactoryUnit { get; init; } = MVCode.HPA;
      public float FactoryValue { get; init; } = 1013.25f;
      
      /// <summary>
      /// By default, accepts 700 to 1200 and starts with hPa selected.
      /// </summary>
      public WorkingPressure(float minValue = 700, float maxValue = 1200)
      {
         _pressure = new SelectableUnitValue(minValue, maxValue) { AvailableUnits = [MVCode.HPA, MVCode.BAR], SelectedUnit= MVCode.HPA };
      }

      /// <summary>
      /// Lets JSON deserialization restore a stored value, including its range and unit, instead of
      /// building the default range.
      /// </summary>
      [JsonConstructor]
      public WorkingPressure(SelectableUnitValue pressure)
      {
          _pressure = pressure;
      }

      public DeviceFeature Type => DeviceFeature.WorkingPressure;

      public ISelectableUnitValue Pressure => _pressure;

      public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
      {
         var cmdResult = await ee31.GetAirPressureAsync();
         cmdResult.ThrowOnFailure();
         // The device reports millibar, which equals hectopascal, so the reply is stored directly
         // as HPA.
         _pressure.SetValue(cmdResult.AirPressureMbar, MVCode.HPA);
      }

      public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
      {
         // Read in HPA whatever unit is currently selected, because the set command takes hPa.
         float newValue = _pressure.GetValue(MVCode.HPA);
         var cmdResult = await ee31.SetAirPressureAsync(new SetAirPressureCmdParams(newValue));
         cmdResult.ThrowOnFailure();
      }
    }
}
