using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// This feature reads and writes registers of the Modbus RTU interface as if they are <i>mirrored</i> 1:1 to EE31
/// commands.
/// 
/// The device behaves as if certain EE31 commands/measurands are mapped to certain Modbus registers. In theory this
/// mapping could be arbitrary but it is fixed to a very small set of measurands for Modbus RTU registers.
/// 
/// The Modbus RTU register addresses/measurand mapping is fixed regardless of the device, but the set of available
/// measurands is not fixed. Some measurands might be command only i.e. not contained in the feature value. Up to that,
/// (for read-only devices) registers might be partially or even completely read-only.
/// </summary>
internal class ModbusMap : IModbusMap, IDeviceFeature
{
   #region IDeviceFeature implementation

   public DeviceFeature Type => DeviceFeature.ModbusMap;

   #endregion IDeviceFeature implementation

   #region IModbusMap implementation

   public IReadOnlyCollection<IModbusMapValue> Values { get; set; }

   #endregion IModbusMap implementation

   #region IReadFromDevice implementation

   public async Task WriteToDeviceAsync(
      IEE31Protocol ee31,
      OptionalWriteFeatureData optionalFeatureData)
   {
      // Only values changed since the last read are written; an unchanged map sends no commands.
      foreach (var value in Values.Select(x => x as ModbusMapValue).Where(x => x.Value != x.OriginalValue))
      {
         var res = await ee31.SetModbusMapValueAsync(new SetModbusMapValueCmdParams(value.Code, value.Value));

         if (res.Code != EECmdResultCode.Success)
         {
            // The first failure aborts, so values after it are not written.
            Globals.ThrowExecuteCommandFailure(res);
         }
      }
   }

   public async Task ReadFromDeviceAsync(
      IEE31Protocol ee31,
      OptionalReadFeatureData optionalFeatureData)
   {
      var modbusMapValues = new List<ModbusMapValue>();

      // With no measurand indexes no command is sent and Values becomes empty.
      if (optionalFeatureData.MVIndexes.Any() == true)
      {
         var res = await ee31.GetMeasurementValueAsync(new GetMeasValueCmdParams(optionalFeatureData.MVIndexes.ToArray()));

         if (res.Code != EECmdResultCode.Success)
         {
            Globals.ThrowExecuteCommandFailure(res);
         }

         // Results are matched to the requested indexes by position, so the response order must
         // equal the request order.
         for (var i = 0; i < res.Values.Count; i++)
         {
            var     code = (MVCode)optionalFeatureData.MVIndexes[i];

            // Reference registers are used; measurands without a register are dropped from Values.
            if (ModbusMapManager.TryGetModbusRegisterNumber(code, out var regNr, true))
            {
               modbusMapValues.Add(new ModbusMapValue()
                                      {
                                      RegisterNumber = regNr,
                                      Code = code,
                                      OriginalValue = res.Values[i],
                                      Value = res.Values[i]
                                      });
            }
         }
      }

      // Values is replaced as a whole, so earlier edits are discarded on every read.
      Values = modbusMapValues;
   }

   #endregion IReadFromDevice implementation
}
