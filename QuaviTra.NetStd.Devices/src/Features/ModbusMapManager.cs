/*
 * Maps measurands to Modbus register addresses and to 1-based register numbers through three fixed
 * tables: a default table, a reference table, and a device-specific table. The reference table
 * holds a subset of the default entries with the same addresses. The device-specific table is
 * selected by a device Modbus address hint. Every lookup first tries the hint and otherwise falls
 * back to the default or the reference table according to the reference flag. The register-number
 * methods add one to the zero-based address. A model-text overload turns a model name into such a
 * hint before delegating. ModbusMap.ReadFromDeviceAsync uses the number lookup with reference set
 * and no hint.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

/// <summary>
/// Function collection regarding Modbus register addresses/numbers and their mapping to/from measurands.
///
/// At first here is some terminology to be clear about the distinction between Modbus register addresses and Modbus
/// register numbers:<br></br>
/// Modbus register addresses are zero-based, ranging from [0 .. 65535], with 0 as the first register.<br></br>
/// Modbus register numbers are 1-based, ranging from [1 .. 65536], with 1 being the first register.<br></br>
/// </summary>
public static class ModbusMapManager
{
   #region types, constants and contained fields

   /// <summary>
   /// mapping from measurands to "modbus addresses" [dec] (not the official register numbers!).
   /// </summary>
   public static readonly IReadOnlyDictionary<int, ushort> DefaultMVCodeIntToModbusAddr = new Dictionary<int, ushort>()
                                                                                             {
                                                                                             { (int)MVCode.T, 1002 },
                                                                                             { (int)MVCode.RH, 1004 },
                                                                                             { (int)MVCode.Td, 1008 },
                                                                                             { (int)MVCode.PPMV, 1020 },
                                                                                             { (int)MVCode.DC, 1040 },
                                                                                             { (int)MVCode.DCA, 1042 },
                                                                                             { (int)MVCode.E, 1044 },
                                                                                             { (int)MVCode.Ehx, 1046 },
                                                                                             { (int)MVCode.qH2O, 1060 },
                                                                                             { (int)MVCode.qH2Oc, 1062 },
                                                                                             { (int)MVCode.p, 1100 }, // barometric, +-inf
                                                                                             { (int)MVCode.pe, 1102 }, // gauge, +-inf
                                                                                             { (int)MVCode.T_, 1104 }, // Temp Active setting
                                                                                             { (int)MVCode.p_, 1106 }, // Pressure Active setting
                                                                                             { (int)MVCode.ro_, 1108 }, // Flow ro / p Active setting
                                                                                             { (int)MVCode.ro_v, 1110 }, // Volume ro
                                                                                             { (int)MVCode.ro_m, 1112 }, // Mass ro
                                                                                             { (int)MVCode.ro_n, 1114 }, // Norm ro
                                                                                             { (int)MVCode.xw, 1120 },
                                                                                             { (int)MVCode.a, 1122 },
                                                                                             { (int)MVCode.u, 1124 },
                                                                                             { (int)MVCode.r, 1126 },
                                                                                             { (int)MVCode.h, 1128 },
                                                                                             { (int)MVCode.v, 1130 },
                                                                                             { (int)MVCode.m, 1132 },
                                                                                             { (int)MVCode.cp, 1134 },
                                                                                             { (int)MVCode.Z, 1136 },
                                                                                             { (int)MVCode.qC, 1140 }, // Cond  (mass of water vapor / mass of dry air)
                                                                                             { (int)MVCode.x, 1144 }, // Mixing ratio [kg/kg]
                                                                                             { (int)MVCode.HP, 1146 }, // Frost or Dew Point indication
                                                                                             { (int)MVCode.rh, 1148 }, // Relative humidity referenced
                                                                                             { (int)MVCode.H2Oc, 1150 }, // Cond referenced
                                                                                             { (int)MVCode.XH2O, 1154 }, // Fraction of water vapor in moist gas [ppmV]
                                                                                             { (int)MVCode.tSAT, 1156 }, // "Mixer" temperature
                                                                                             { (int)MVCode.Vsat, 1160 }, // Saturation pressure of water content
                                                                                             { (int)MVCode.Psat, 1162 },
                                                                                             { (int)MVCode.rSAT, 1164 },
                                                                                             { (int)MVCode.cpSAT, 1166 },
                                                                                             { (int)MVCode.hSAT, 1168 },
                                                                                             { (int)MVCode.DSAT, 1170 },
                                                                                             { (int)MVCode.uSAT, 1172 },
                                                                                             { (int)MVCode.ZSAT, 1174 },
                                                                                             { (int)MVCode.T_Start, 1176 }, // Temp value of starting of sensor
                                                                                             { (int)MVCode.p_Start, 1178 }, // Pressure value of starting of sensor
                                                                                             { (int)MVCode.roV_Start, 1180 }, // Volume flow rate value of starting of sensor
                                                                                             { (int)MVCode.roM_Start, 1182 }, // Mass flow rate value of starting of sensor
                                                                                             { (int)MVCode.roNVFR_Start, 1186 }, // NVFR value of starting of sensor
                                                                                             { (int)MVCode.xw_, 1190 }, // Mass water content pressure setting
                                                                                             { (int)MVCode.xw_Start, 1194 }, // Mass water content value of starting of sensor
                                                                                             { (int)MVCode.V_a, 1200 }, // Air velocity
                                                                                             { (int)MVCode.Vac, 1202 },
                                                                                             { (int)MVCode.TMP, 1208 },
                                                                                             { (int)MVCode.X2_O2_CO2_N2, 1212 },
                                                                                             { (int)MVCode.X2_O2, 1214 },
                                                                                             { (int)MVCode.X2_CO2, 1216 },
                                                                                             { (int)MVCode.X2_N2, 1218 },
                                                                                             { (int)MVCode.GasFC, 1220 },
                                                                                             { (int)MVCode.H2O_CO2, 1222 },
                                                                                             { (int)MVCode.H2O_CO2c, 1224 },
                                                                                             { (int)MVCode.H2O_CO2_CO2wet, 1226 },
                                                                                             { (int)MVCode.DC_CO2, 1232 },
                                                                                             { (int)MVCode.CO2_COMP_DC, 1234 },
                                                                                             { (int)MVCode.DCA_CO2, 1236 },
                                                                                             { (int)MVCode.CO2_COMP_DCA, 1238 },
                                                                                             { (int)MVCode.DC_CO2_CORR, 1240 },
                                                                                             { (int)MVCode.AR, 1246 },
                                                                                             { (int)MVCode.Hs, 1248 },
                                                                                             };

   /// <summary>
   /// Used instead of the default table whenever reference is true and the hint selects no
   /// device-specific table. Every measurand it lists also appears in DefaultMVCodeIntToModbusAddr
   /// at the same address. It omits the fifteen entries from Vsat through xw_Start, so
   /// ReferenceMVCodes is a strict subset of PossibleMVCodes. For example, T_Start resolves in the
   /// default table but fails here. Because ModbusMap reads with reference set, those omitted
   /// measurands never become ModbusMapValue entries there.
   /// </summary>
   private static readonly IReadOnlyDictionary<int, ushort> ReferenceMVCodeIntToModbusAddr = new Dictionary<int, ushort>()
                                                                                             {
                                                                                             { (int)MVCode.T, 1002 },
                                                                                             { (int)MVCode.RH, 1004 },
                                                                                             { (int)MVCode.Td, 1008 },
                                                                                             { (int)MVCode.PPMV, 1020 },
                                                                                             { (int)MVCode.DC, 1040 },
                                                                                             { (int)MVCode.DCA, 1042 },
                                                                                             { (int)MVCode.E, 1044 },
                                                                                             { (int)MVCode.Ehx, 1046 },
                                                                                             { (int)MVCode.qH2O, 1060 },
                                                                                             { (int)MVCode.qH2Oc, 1062 },
                                                                                             { (int)MVCode.p, 1100 },
                                                                                             { (int)MVCode.pe, 1102 },
                                                                                             { (int)MVCode.T_, 1104 },
                                                                                             { (int)MVCode.p_, 1106 },
                                                                                             { (int)MVCode.ro_, 1108 },
                                                                                             { (int)MVCode.ro_v, 1110 },
                                                                                             { (int)MVCode.ro_m, 1112 },
                                                                                             { (int)MVCode.ro_n, 1114 },
                                                                                             { (int)MVCode.xw, 1120 },
                                                                                             { (int)MVCode.a, 1122 },
                                                                                             { (int)MVCode.u, 1124 },
                                                                                             { (int)MVCode.r, 1126 },
                                                                                             { (int)MVCode.h, 1128 },
                                                                                             { (int)MVCode.v, 1130 },
                                                                                             { (int)MVCode.m, 1132 },
                                                                                             { (int)MVCode.cp, 1134 },
                                                                                             { (int)MVCode.Z, 1136 },
                                                                                             { (int)MVCode.qC, 1140 },
                                                                                             { (int)MVCode.x, 1144 },
                                                                                             { (int)MVCode.HP, 1146 },
                                                                                             { (int)MVCode.rh, 1148 },
                                                                                             { (int)MVCode.H2Oc, 1150 },
                                                                                             { (int)MVCode.XH2O, 1154 },
                                                                                             { (int)MVCode.tSAT, 1156 },
                                                                                             { (int)MVCode.V_a, 1200 },
                                                                                             { (int)MVCode.Vac, 1202 },
                                                                                             { (int)MVCode.TMP, 1208 },
                                                                                             { (int)MVCode.X2_O2_CO2_N2, 1212 },
                                                                                             { (int)MVCode.X2_O2, 1214 },
                                                                                             { (int)MVCode.X2_CO2, 1216 },
                                                                                             { (int)MVCode.X2_N2, 1218 },
                                                                                             { (int)MVCode.GasFC, 1220 },
                                                                                             { (int)MVCode.H2O_CO2, 1222 },
                                                                                             { (int)MVCode.H2O_CO2c, 1224 },
                                                                                             { (int)MVCode.H2O_CO2_CO2wet, 1226 },
                                                                                             { (int)MVCode.DC_CO2, 1232 },
                                                                                             { (int)MVCode.CO2_COMP_DC, 1234 },
                                                                                             { (int)MVCode.DCA_CO2, 1236 },
                                                                                             { (int)MVCode.CO2_COMP_DCA, 1238 },
                                                                                             { (int)MVCode.DC_CO2_CORR, 1240 },
                                                                                             { (int)MVCode.AR, 1246 },
                                                                                             { (int)MVCode.Hs, 1248 },
                                                                                             };

   /// <summary>
   /// mapping from measurands to "modbus addresses" [dec] for EE671 devices.
   /// </summary>
   private static readonly IReadOnlyDictionary<int, ushort> EE671MVCodeIntToModbusAddr = new Dictionary<int, ushort>()
                                                                                         {
                                                                                         { (int)MVCode.T, 25 },
                                                                                         { (int)MVCode.RH, 27 },
                                                                                         { (int)MVCode.Td, 29 },
                                                                                         { (int)MVCode.DC, 31 },
                                                                                         { (int)MVCode.DCA, 33 },
                                                                                         };

   /// <summary>
   /// map contains modbus addresses to measurands maps
   /// </summary>
   private static readonly Dictionary<ushort, IReadOnlyDictionary<int, ushort>> ModbusAddrToDict = new()
   {
      // the key is the slave address (default is [dec] 238)
      { 238, EE671MVCodeIntToModbusAddr }, // EE671
   };

   /// <summary>
   /// map contains model texts to modbus addresses
   /// </summary>
   private static readonly Dictionary<string, ushort> NonDefaultModelTextToModbusAddr = new()
                                                                                         {
                                                                                         { "EE671", 0xEE },
                                                                                         { "EE671D", 0xEE },
                                                                                         };

   /// <summary>
   /// The measurands which are known by modbus maps.
   /// </summary>
   public static IEnumerable<MVCode> PossibleMVCodes => DefaultMVCodeIntToModbusAddr.Select(x => (MVCode)x.Key);

   /// <summary>
   /// The measurands which are known by modbus maps when the reference registers are queried (see parameter
   /// <i>reference</i> of <see cref="TryGetModbusRegisterAddress"/>).
   /// </summary>
   public static IEnumerable<MVCode> ReferenceMVCodes => ReferenceMVCodeIntToModbusAddr.Select(x => (MVCode)x.Key);

   /// <summary>
   /// Tries to get the modbus address of a certain measurement value.
   ///
   /// The modbus address mapping is generally fixed for all devices. Devices with a different register layout are
   /// distinguished by their modbus address.
   /// </summary>
   /// <param name="code">The measurand.</param>
   /// <param name="regAddr">The resulting modbus address. If the return value is false, this parameter won't indicate any
   /// value.</param>
   /// <param name="reference">Whether to query the reference register.</param>
   /// <param name="deviceModbusAddrHint"> A hint to distinguish different modbus maps. By default modbus maps are fixed
   /// for all devices, but some exceptions to this rule can be catered for by this parameter.</param>
   public static bool TryGetModbusRegisterAddress(MVCode code, out ushort regAddr, bool reference, ushort deviceModbusAddrHint = 0)
   {
      // The hint is checked first. A hint that is a key of ModbusAddrToDict (238 is the only key)
      // selects that device-specific table outright. The reference flag is then ignored, so
      // reference and non-reference lookups return the same address. Any other hint, including the
      // default 0, misses and falls through to the shared tables.
      if (!ModbusAddrToDict.TryGetValue(deviceModbusAddrHint, out var modbusDict))
      {
         // Fallback by the reference flag: false picks DefaultMVCodeIntToModbusAddr and true picks
         // ReferenceMVCodeIntToModbusAddr. A measurand present in both gets the same address
         // either way, e.g. RH gives 1004.
         modbusDict = !reference ? DefaultMVCodeIntToModbusAddr : ReferenceMVCodeIntToModbusAddr;
      }

      // Looks up the measurand by its integer value. On a miss TryGetValue leaves regAddr at 0,
      // which no table uses as an address, so callers must rely on the return value. For example,
      // T with hint 0 yields 1002 from either shared table, T with hint 238 yields 25, and PPMV
      // with hint 238 returns false because that table lists only T, RH, Td, DC and DCA.
      return modbusDict.TryGetValue((int)code, out regAddr);
   }
   /// <summary>
   /// Same table choice and lookup as TryGetModbusRegisterAddress, but reports the 1-based register
   /// number, i.e. the address plus one.
   /// </summary>
   public static bool TryGetModbusRegisterNumber(MVCode code, out ushort regNr, bool reference, ushort deviceModbusAddrHint = 0)
   {
      // The address is written straight into regNr, so this method adds no table logic of its own.
      if (TryGetModbusRegisterAddress(code, out regNr, reference, deviceModbusAddrHint))
      {
         // Converts the zero-based address into the one-based number, e.g. address 1002 for T
         // becomes register number 1003, and 25 in the device-specific table becomes 26. The
         // largest address in any table is 1248, so this ushort increment cannot wrap to 0.
         regNr++;
         return true;
      }

      // On a miss regNr keeps the 0 left by the failed dictionary lookup and is not incremented.
      // That value lies outside the 1-based range, so it never stands for a real register.
      return false;
   }

   /// <summary>
   /// Overload of TryGetModbusRegisterNumber which derives the device modbus address from the model text.<br></br>
   /// Some devices have different modbus map register layouts, which must be treated differently<br></br>
   /// Relevant for: EE671
   /// </summary>
   /// <param name="modelTextHint">The model text of the device, e.g. "EE671".</param>
   public static bool TryGetModbusRegisterNumber(MVCode code, out ushort regNr, bool reference, string modelTextHint)
   {
      // Model texts are matched exactly with the dictionary's default string comparer, so
      // differences in case or suffix miss. Only the two listed model texts map to hint 0xEE
      // (238), which selects the device-specific table. A null model text makes
      // Dictionary.TryGetValue throw ArgumentNullException.
      if (!NonDefaultModelTextToModbusAddr.TryGetValue(modelTextHint, out ushort deviceModbusAddrHint))
      {
         // Any unlisted model text becomes hint 0. That is not a key of ModbusAddrToDict, so the
         // lookup falls back to the default or reference table according to the reference flag.
         deviceModbusAddrHint = 0;
      }
      // Example: a listed model text with DC resolves to address 31 and register number 32
      // regardless of reference, while an unlisted model text with DC gives address 1040 and
      // register number 1041.
      return TryGetModbusRegisterNumber(code, out regNr, reference, deviceModbusAddrHint);
   }

   #endregion types, constants and contained fields
}
