using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// Manages a single measurand / register-measurand mapping.
/// </summary>
internal class ModbusMapValue : IModbusMapValue
{
   /// <summary>
   /// Fixed editing bounds of ±1e10 for any measurand.
   /// </summary>
   public Limit<float> ValueLimits { get; } = new Common.Limit<float>(-1e10f, 1e10f);

   #region IModbusMapValue implementation

   public ushort RegisterNumber { get; set; }

   /// <summary>
   /// The MVCode (measurand), i.e. a measurement units (e.g. Celsius) and measurand (e.g. Temperature) combination
   /// </summary>
   public MVCode Code { get; set; }

   /// <summary>
   /// Init-only snapshot of the read value, compared with Value to decide what to write.
   /// </summary>
   public float OriginalValue { get; init; }

   /// <summary>
   /// The value
   /// </summary>
   public float Value { get; set; }

   #endregion IModbusMapValue implementation
}
