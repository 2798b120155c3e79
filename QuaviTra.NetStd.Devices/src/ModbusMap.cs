/*
 * Maps measurement codes to Modbus register addresses and moves measurement values between a
 * device and ModbusMapValue objects. A lookup uses one of three kinds of table: a device table
 * chosen by a device Modbus address hint, or else the reference or default table chosen by a flag.
 * A model text hint is first turned into such an address. Register numbers are the looked-up
 * address plus one. LoadFromDeviceAsync reads the values of the requested codes in one command and
 * keeps those that have a register number, while SaveToDeviceAsync writes values one command at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using NLog;

namespace QuaviTra.NetStd.Devices
{
    public static class ModbusMap
    {
        private static readonly ILogger logger = LogManager.GetLogger(nameof(ModbusMap));
        /// <summary>
        /// Keys are matched exactly with the default string comparer, so both model variants are
        /// listed. Each maps to 238, the one key of modbusAddrToDict, which selects the EE671
        /// table.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, ushort> nonDefaultModelTextToModbusAddr = new Dictionary<string, ushort>()
        {
            {"EE671",  238},
            {"EE671D", 238}
        };

        /// <summary>
        /// Keys are MVCode values cast to byte and stored as int, and lookups cast the same way.
        /// PossibleMVCodes lists exactly these codes. This is the table used when no device table
        /// matches and reference is false.
        /// </summary>
        public static readonly IReadOnlyDictionary<int, ushort> DefaultMVCodeIntToModbusAddr = new Dictionary<int, ushort>()
        {
            {(byte)MVCode.relHumid,                                    1002},
            {(byte)MVCode.temperat,                                    1004},
            {(byte)MVCode.airPressure,                                 1008},
            {(byte)MVCode.absHumid,                                    1020},
            {(byte)MVCode.dryBulbTemp,                                 1040},
            {(byte)MVCode.frostTemp,                                   1042},
            {(byte)MVCode.dewPointTemp,                                1044},
            {(byte)MVCode.wetBulbTemp,                                 1046},
            {(byte)MVCode.dryFactorTemp,                               1060},
            {(byte)MVCode.wetFactorTemp,                               1062},
            {(byte)MVCode.volDryFlow,                                  1100},
            {(byte)MVCode.volDryFlowN20,                               1102},
            {(byte)MVCode.volDryFlowN15,                               1104},
            {(byte)MVCode.volDryFlowN10,                               1106},
            {(byte)MVCode.volDryFlowN5,                                1108},
            {(byte)MVCode.volDryFlow0,                                 1110},
            {(byte)MVCode.volDryFlow20,                                1112},
            {(byte)MVCode.volDryFlow25,                                1114},
            {(byte)MVCode.massDryFlow,                                 1120},
            {(byte)MVCode.massDryFlowN20,                              1122},
            {(byte)MVCode.massDryFlowN15,                              1124},
            {(byte)MVCode.massDryFlowN10,                              1126},
            {(byte)MVCode.massDryFlowN5,                               1128},
            {(byte)MVCode.massDryFlow0,                                1130},
            {(byte)MVCode.massDryFlow20,                               1132},
            {(byte)MVCode.massDryFlow25,                               1134},
            {(byte)MVCode.massDryFlow7268,                             1136},
            {(byte)MVCode.enthalpy,                                    1140},
            {(byte)MVCode.volWetFlow,                                  1144},
            {(byte)MVCode.volWetFlowN20,                               1146},
            {(byte)MVCode.volWetFlowN15,                               1148},
            {(byte)MVCode.volWetFlowN10,                               1150},
            {(byte)MVCode.volWetFlowN5,                                1154},
            {(byte)MVCode.volWetFlow0,                                 1156},
            {(byte)MVCode.massWetFlow,                                 1160},
            {(byte)MVCode.massWetFlowN20,                              1162},
            {(byte)MVCode.massWetFlowN15,                              1164},
            {(byte)MVCode.massWetFlowN10,                              1166},
            {(byte)MVCode.massWetFlowN5,                               1168},
            {(byte)MVCode.massWetFlow0,                                1170},
            {(byte)MVCode.flowspeedScaled,                             1172},
            {(byte)MVCode.heatSum,                                     1174},
            {(byte)MVCode.liquidationCount,                            1176},
            {(byte)MVCode.iceParticleCount,                            1178},
            {(byte)MVCode.volFlow,                                     1180},
            {(byte)MVCode.massFlow,                                    1182},
            {(byte)MVCode.coolingCapacity,                             1186},
            {(byte)MVCode.flowspeed,                                   1190},
            {(byte)MVCode.heatingCapacity,                             1194},
            {(byte)MVCode.reserved_flowspeed1,                         1200},
            {(byte)MVCode.reserved_flowspeed2,                         1202},
            {(byte)MVCode.reserved_temperat,                           1208},
            {(byte)MVCode.itsdTemperat,                                1212},
            {(byte)MVCode.tesdTemperat,                                1214},
            {(byte)MVCode.reserved_co2,                                1216},
            {(byte)MVCode.rttTemperat,                                 1218},
            {(byte)MVCode.rttCo2,                                      1220},
            {(byte)MVCode.rttRelHumid,                                 1222},
            {(byte)MVCode.rttDiffPress,                                1224},
            {(byte)MVCode.rttVolTotal,                                 1226},
            {(byte)MVCode.massTotal,                                   1232},
            {(byte)MVCode.volStdTotal,                                 1234},
            {(byte)MVCode.volFlowNorm,                                 1236},
            {(byte)MVCode.massFlowNorm,                                1238},
            {(byte)MVCode.volStdFlow,                                  1240},
            {(byte)MVCode.rttCellTemperat,                             1246},
            {(byte)MVCode.userCalcResult1,                             1248}
        };

        /// <summary>
        /// Holds only five codes, at addresses 25 to 33 in steps of two. Any other code yields no
        /// address for hint 238, whatever the reference flag.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, ushort> EE671MVCodeIntToModbusAddr = new Dictionary<int, ushort>()
        {
            {(byte)MVCode.relHumid,    25},
            {(byte)MVCode.temperat,    27},
            {(byte)MVCode.airPressure, 29},
            {(byte)MVCode.dryBulbTemp, 31},
            {(byte)MVCode.frostTemp,   33},
        };

        /// <summary>
        /// Has the same codes at the same addresses as the default table, except for the fifteen
        /// entries from massWetFlow at 1160 through heatingCapacity at 1194. Those are missing
        /// here, so lookups of those codes with reference set fail.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, ushort> referenceMVCodeIntToModbusAddr = new Dictionary<int, ushort>()
        {
            {(byte)MVCode.relHumid,                                    1002},
            {(byte)MVCode.temperat,                                    1004},
            {(byte)MVCode.airPressure,                                 1008},
            {(byte)MVCode.absHumid,                                    1020},
            {(byte)MVCode.dryBulbTemp,                                 1040},
            {(byte)MVCode.frostTemp,                                   1042},
            {(byte)MVCode.dewPointTemp,                                1044},
            {(byte)MVCode.wetBulbTemp,                                 1046},
            {(byte)MVCode.dryFactorTemp,                               1060},
            {(byte)MVCode.wetFactorTemp,                               1062},
            {(byte)MVCode.volDryFlow,                                  1100},
            {(byte)MVCode.volDryFlowN20,                               1102},
            {(byte)MVCode.volDryFlowN15,                               1104},
            {(byte)MVCode.volDryFlowN10,                               1106},
            {(byte)MVCode.volDryFlowN5,                                1108},
            {(byte)MVCode.volDryFlow0,                                 1110},
            {(byte)MVCode.volDryFlow20,                                1112},
            {(byte)MVCode.volDryFlow25,                                1114},
            {(byte)MVCode.massDryFlow,                                 1120},
            {(byte)MVCode.massDryFlowN20,                              1122},
            {(byte)MVCode.massDryFlowN15,                              1124},
            {(byte)MVCode.massDryFlowN10,                              1126},
            {(byte)MVCode.massDryFlowN5,                               1128},
            {(byte)MVCode.massDryFlow0,                                1130},
            {(byte)MVCode.massDryFlow20,                               1132},
            {(byte)MVCode.massDryFlow25,                               1134},
            {(byte)MVCode.massDryFlow7268,                             1136},
            {(byte)MVCode.enthalpy,                                    1140},
            {(byte)MVCode.volWetFlow,                                  1144},
            {(byte)MVCode.volWetFlowN20,                               1146},
            {(byte)MVCode.volWetFlowN15,                               1148},
            {(byte)MVCode.volWetFlowN10,                               1150},
            {(byte)MVCode.volWetFlowN5,                                1154},
            {(byte)MVCode.volWetFlow0,                                 1156},
            {(byte)MVCode.reserved_flowspeed1,                         1200},
            {(byte)MVCode.reserved_flowspeed2,                         1202},
            {(byte)MVCode.reserved_temperat,                           1208},
            {(byte)MVCode.itsdTemperat,                                1212},
            {(byte)MVCode.tesdTemperat,                                1214},
            {(byte)MVCode.reserved_co2,                                1216},
            {(byte)MVCode.rttTemperat,                                 1218},
            {(byte)MVCode.rttCo2,                                      1220},
            {(byte)MVCode.rttRelHumid,                                 1222},
            {(byte)MVCode.rttDiffPress,                                1224},
            {(byte)MVCode.rttVolTotal,                                 1226},
            {(byte)MVCode.massTotal,                                   1232},
            {(byte)MVCode.volStdTotal,                                 1234},
            {(byte)MVCode.volFlowNorm,                                 1236},
            {(byte)MVCode.massFlowNorm,                                1238},
            {(byte)MVCode.volStdFlow,                                  1240},
            {(byte)MVCode.rttCellTemperat,                             1246},
            {(byte)MVCode.userCalcResult1,                             1248},
        };

        /// <summary>
        /// Selects a device-specific table by device Modbus address. An address that is not a key,
        /// including the default hint 0, falls back to the reference or default table.
        /// </summary>
        private static readonly IReadOnlyDictionary<ushort, IReadOnlyDictionary<int, ushort>> modbusAddrToDict = new Dictionary<ushort, IReadOnlyDictionary<int, ushort>>()
        {
            {238,  EE671MVCodeIntToModbusAddr}
        };

        /// <summary>
        /// Each enumeration walks the default table again and turns the int key back into an MVCode
        /// through byte.
        /// </summary>
        public static IEnumerable<MVCode> PossibleMVCodes => DefaultMVCodeIntToModbusAddr.Select(x => (MVCode)((byte)x.Key));

        /// <summary>
        /// Same as PossibleMVCodes but over the reference table, so it lacks the codes missing from
        /// that table.
        /// </summary>
        public static IEnumerable<MVCode> ReferenceMVCodes => referenceMVCodeIntToModbusAddr.Select(x => (MVCode)((byte)x.Key));

        /// <summary>
        /// A matching device table wins, and the reference flag is then ignored. Example: relHumid
        /// with hint 238 gives 25; with hint 0 it gives 1002 from either the default or the
        /// reference table. When the code is absent from the chosen table, the method returns false
        /// and regAddr is 0.
        /// </summary>
        public static bool TryGetModbusRegisterAddress(MVCode code, out ushort regAddr,
            bool reference, ushort deviceModbusAddrHint = 0)
        {
            var dict = !modbusAddrToDict.TryGetValue(deviceModbusAddrHint, out var device)
                ? (reference ? referenceMVCodeIntToModbusAddr : DefaultMVCodeIntToModbusAddr)
                : device;

            return dict.TryGetValue((byte)code, out regAddr);
        }

        public static bool TryGetModbusRegisterNumber(MVCode code, out ushort regNr, bool reference, ushort deviceModbusAddrHint = 0)
        {
            if (TryGetModbusRegisterAddress(code, out var regAddr, reference, deviceModbusAddrHint))
            {
                // Register numbers are one above the address, so relHumid gives 1003 from the
                // default table and 26 from the EE671 table. The largest address shown, 1248,
                // becomes 1249, well inside ushort.
                regNr = (ushort)(regAddr + 1);
                return true;
            }
            regNr = 0;
            return false;
        }

        public static bool TryGetModbusRegisterNumber(MVCode code, out ushort regNr, bool reference,
            string modelTextHint)
        {
            // An unknown model text falls back to hint 0, which matches no device table. A null
            // model text makes the dictionary lookup throw ArgumentNullException.
            if (!nonDefaultModelTextToModbusAddr.TryGetValue(modelTextHint, out var deviceModbusAddr))
            {
                deviceModbusAddr = 0;
            }
            return TryGetModbusRegisterNumber(code, out regNr, reference, deviceModbusAddr);
        }

        /// <summary>
        /// Sends each value as its own command, awaiting one before the next, and passes only Code
        /// and Value, not RegisterNumber. A failed result is handed to
        /// Globals.ThrowExecuteCommandFailure; if that throws, values already sent stay written and
        /// the rest are not sent.
        /// </summary>
        internal static async Task SaveToDeviceAsync(IEnumerable<IModbusMapValue> modbusMapValues,
            IEE31Protocol ee31)
        {
            foreach (var modbusMapValue in modbusMapValues)
            {
                var res = await ee31.SetModbusMapValueAsync(new SetModbusMapValueCmdParams(modbusMapValue.Code, modbusMapValue.Value));

                if (res.Code != EECmdResultCode.Success)
                {
                    Globals.ThrowExecuteCommandFailure(res);
                }
            }
        }

        /// <summary>
        /// measValues holds the requested codes as bytes. An empty array makes no device call and
        /// returns an empty result.
        /// </summary>
        internal static async Task<IReadOnlyCollection<IModbusMapValue>> LoadFromDeviceAsync(
            IEE31Protocol ee31, byte[] measValues, bool reference)
        {
            var constValues = new List<ModbusMapValue>();

            if (measValues.Length != 0)
            {
                // All codes go into one request, so a single failed result covers the whole batch
                // and is handed to Globals.ThrowExecuteCommandFailure before any value is used.
                var res = await ee31.GetMeasurementValueAsync(new GetMeasValueCmdParams(measValues));

                if (res.Code != EECmdResultCode.Success)
                {
                    Globals.ThrowExecuteCommandFailure(res);
                }

                // Order of measurement values is the same as the order of the request.
                for (var i = 0; i < res.Values.Count; i++)
                {
                    // Pairs the i-th returned value with the i-th requested byte, which rests on
                    // the ordering noted above.
                    var mvCode = (MVCode)(measValues.ElementAt(i));

                    // The lookup passes no device hint, so only the default or reference table is
                    // used here. Codes without a register are dropped, so the result can be
                    // shorter than the request. Example: requesting massWetFlow with reference set
                    // drops it, because the reference table lacks that code.
                    if (!TryGetModbusRegisterNumber(mvCode, out var modbusRegNumber, reference))
                    {
                        continue;
                    }

                    // Example: relHumid with reference false becomes RegisterNumber 1003, holding
                    // the value the device returned for it.
                    constValues.Add(new ModbusMapValue
                    {
                        RegisterNumber = modbusRegNumber,
                        Code = mvCode,
                        Value = res.Values.ElementAt(i)
                    });
                }
            }

            return (constValues);
        }
    }
}
