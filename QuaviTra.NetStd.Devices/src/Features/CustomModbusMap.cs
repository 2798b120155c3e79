/*
 * Manages a user-defined Modbus register map on a device. A fixed table maps each measurand to a
 * float register, an integer register and a factor, and the device holds MaxEntries slots that
 * each name one register. ReadFromDeviceAsync narrows the table to the measurands the device's
 * data points offer and builds AvailableEntries with an empty entry first. It then reads every
 * slot and turns each register back into an entry and a data type. WriteToDeviceAsync walks the
 * same slots and writes one register per slot, and ResetAsync fills ConfiguredEntries with empty
 * entries before writing them. IsAvailable probes slot 0 once and caches the outcome.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
    internal class CustomModbusMap : ICustomModbusMap, IDeviceFeatureResetable
    {
        /// <summary>
        /// Defaults to the shared static table below. The init accessor lets a different table be
        /// supplied.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyCollection<ModbusMapEntry> DeviceModbusMap { get; init; } = _defaultDeviceModbusMap;
        public ushort RegisterStartAddress { get; set; } = 3000;
        public IList<ModbusMapEntry> ConfiguredEntries { get; } = new List<ModbusMapEntry>();

        /// <summary>
        /// Sets the slot count for reading, writing and reset, with slots indexed from 0. Indices
        /// are converted with Convert.ToByte, so a count above 256 makes the write throw an
        /// OverflowException.
        /// </summary>
        public int MaxEntries { get; set; } = 10;

        [JsonIgnore] // This refers to translations, so they should not be saved anyway, especially not the translated texts
        public IReadOnlyCollection<ModbusMapEntry> AvailableEntries { get; set; } = null!;

        [JsonIgnore] // This refers to a specific measuring device, so it should not be saved anyway
        public IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints { get; set; } = null!;

        [JsonConstructor]
        public CustomModbusMap()
        {

        }

        [JsonIgnore]
        public string LabelResourceKey => "configStrings_CustomModbusMap";

        [JsonIgnore]
        public DeviceFeature Type => DeviceFeature.CustomModbusMap;

        private bool? _isAvailable;

        public async Task<bool> IsAvailable(IEE31Protocol ee31)
        {
            // The answer is cached after the first call, whether it succeeded or not, so later
            // calls never ask the device again.
            if (_isAvailable is null)
            {
                var result = await ee31.GetCustomModbusMapAsync(0);
                // Any result code other than success marks the feature as unavailable.
                _isAvailable = result.Code == EECmdResultCode.Success;
            }
            return _isAvailable.Value;
        }

        public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
        {
            // The device's data points come with the read data. Single throws if two data points
            // share one measurand.
            AvailableDataPoints = optionalFeatureData.AvailableDataPoints.ToList();
            // Keeps only the table rows whose measurand the device offers and attaches the
            // matching data point to each. Rows are sorted by MainMeasurand descending, then by
            // the class string of the measurand.
            var availableEntries = DeviceModbusMap
                .Where(x => AvailableDataPoints.Any(y => y.Measurand == x.Measurand))
                .Select(x => new ModbusMapEntry(x)
                {
                    DataPoint = AvailableDataPoints.Single(dp => dp.Measurand == x.Measurand)
                })
                .OrderByDescending(x => x.DataPoint.MainMeasurand)
                .ThenBy(m => StringLoader.MVClassString(MVEnumerator.GetClass(m.DataPoint.Measurand)))
                .ToList();
            // The empty entry at index 0 gives every slot a "none" choice. Its registers are both
            // 0.
            availableEntries.Insert(0, ModbusMapEntry.Empty);
            AvailableEntries = availableEntries;

            ConfiguredEntries.Clear();

            int idx = 0;

            // Reads each slot with its own request, so ConfiguredEntries always ends with exactly
            // MaxEntries items.
            while (idx < MaxEntries)
            {
                var result = await ee31.GetCustomModbusMapAsync(idx);
                result.ThrowOnFailure();

                // All registers in the table differ, so at most one entry matches. For example,
                // 4002 matches RH as Integer and 1004 matches RH as Float. A register of 0 matches
                // the empty entry, and an unknown register such as 0xffff matches nothing.
                ModbusMapEntry? entry = AvailableEntries
                    .Where(x => x.RegisterFloat == result.Register || x.RegisterInt == result.Register)
                    .Select(x => new ModbusMapEntry(x)
                    {
                        SelectedDataType = result.Register == x.RegisterInt ? ModbusRegisterDataType.Integer : ModbusRegisterDataType.Float,
                    })
                    .SingleOrDefault();

                // A slot whose register matches no available entry is shown as empty.
                ConfiguredEntries.Add(entry ?? ModbusMapEntry.Empty);
                idx++;
            }

        }


        public async Task ResetAsync(IEE31Protocol ee31)
        {
            ConfiguredEntries.Clear();
            for (int n = 0; n < MaxEntries; ++n)
            {
                ConfiguredEntries.Add(ModbusMapEntry.Empty);
            }
            // Writes every slot as 0xffff, because each configured entry is now empty.
            await WriteToDeviceAsync(ee31, null!);
        }

        public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
        {
            int idx = 0;
            while (idx < MaxEntries)
            {
                // 0xffff is sent for a slot that lies beyond ConfiguredEntries or whose entry has
                // measurand NA.
                ushort register = 0xffff;
                if (idx < ConfiguredEntries.Count)
                {
                    var entry = ConfiguredEntries.ElementAt(idx);
                    if (entry.Measurand != MVCode.NA)
                    {
                        // Picks the register for the chosen data type, for example RH with Integer
                        // gives 4002 and RH with Float gives 1004.
                        register = entry.SelectedDataType == ModbusRegisterDataType.Integer ? entry.RegisterInt : entry.RegisterFloat;
                    }
                }

                (await ee31.SetCustomModbusMapAsync(new SetCustomModbusMapCmdParams(Convert.ToByte(idx), register)))
                    .ThrowOnFailure();
                idx++;
            }
        }

        /// <summary>
        /// Arguments are measurand, float register, integer register and factor. Concentration
        /// appears twice, so lookups by measurand can hit the conflicts described above.
        /// </summary>
        static readonly ModbusMapEntry[] _defaultDeviceModbusMap = new ModbusMapEntry[]
        {
            new ModbusMapEntry(MVCode.Ta, 1002, 4001, 100),
            new ModbusMapEntry(MVCode.RH, 1004, 4002, 50),
            new ModbusMapEntry(MVCode.Tdf, 1008, 4004, 50),
            new ModbusMapEntry(MVCode.CO2_A, 1020, 4010, 100),
            new ModbusMapEntry(MVCode.AbsP, 1040, 4020, 100),
            new ModbusMapEntry(MVCode.DiffP, 1042, 4021, 1),
            new ModbusMapEntry(MVCode.FS, 1044, 4022, 100),
            new ModbusMapEntry(MVCode.PointP, 1046, 4023, 0.1f),
            new ModbusMapEntry(MVCode.Hx, 1054, 4027, 1),
            new ModbusMapEntry(MVCode.Hs, 1056, 4028, 1),
            new ModbusMapEntry(MVCode.X, 1058, 4029, 1_000),
            new ModbusMapEntry(MVCode.Xs, 1060, 4030, 1),
            new ModbusMapEntry(MVCode.Td, 1062, 4031, 1),
            new ModbusMapEntry(MVCode.N2O, 1074, 4037, 10),
            new ModbusMapEntry(MVCode.NH3, 1076, 4038, 10),
            new ModbusMapEntry(MVCode.TotalVOC, 1078, 4039, 10),
            new ModbusMapEntry(MVCode.TVOC1, 1100, 4050, 10),
            new ModbusMapEntry(MVCode.TVOC1_EqCO2, 1102, 4051, 1_000),
            new ModbusMapEntry(MVCode.TVOC1_EqIsobutylen, 1104, 4052, 100),
            new ModbusMapEntry(MVCode.TVOC1_EqBenzol, 1106, 4053, 100),
            new ModbusMapEntry(MVCode.TVOC1_EqEthanol, 1108, 4054, 100),
            new ModbusMapEntry(MVCode.TVOC1_EqTVOC2, 1110, 4055, 100),
            new ModbusMapEntry(MVCode.TVOC2_EqIntTVOC, 1144, 4072, 100),
            new ModbusMapEntry(MVCode.TVOC2_EqEthanol, 1146, 4073, 100),
            new ModbusMapEntry(MVCode.MEEA, 1112, 4056, 10),
            new ModbusMapEntry(MVCode.TMA, 1114, 4057, 10),
            new ModbusMapEntry(MVCode.NH3eqMEEA, 1120, 4060, 10),
            new ModbusMapEntry(MVCode.NH3eqTMA, 1122, 4061, 10),
            new ModbusMapEntry(MVCode.ReliabilityMEEA, 1124, 4062, 1),
            new ModbusMapEntry(MVCode.ReliabilityTMA, 1126, 4063, 1),
            new ModbusMapEntry(MVCode.Concentration, 1128, 4064, 1),
            new ModbusMapEntry(MVCode.NH2, 1130, 4065, 100),
            new ModbusMapEntry(MVCode.H2S, 1132, 4066, 100),
            new ModbusMapEntry(MVCode.PH3, 1134, 4067, 1_000),
            new ModbusMapEntry(MVCode.O3, 1136, 4068, 10),
            new ModbusMapEntry(MVCode.DBmA, 1140, 4070, 0.1f),
            new ModbusMapEntry(MVCode.O2, 1148, 4074, 100),
            new ModbusMapEntry(MVCode.O2_A, 1160, 4080, 1),
            new ModbusMapEntry(MVCode.CH4, 1162, 4081, 100),
            new ModbusMapEntry(MVCode.H2, 1164, 4082, 1_000),
            new ModbusMapEntry(MVCode.H2O, 1166, 4083, 10),
            new ModbusMapEntry(MVCode.COeqH2, 1168, 4084, 100),
            new ModbusMapEntry(MVCode.Tv, 1170, 4085, 0.1f),
            new ModbusMapEntry(MVCode.OE, 1172, 4086, 10),
            new ModbusMapEntry(MVCode.Hc, 1174, 4087, 1),
            new ModbusMapEntry(MVCode.Conductivity, 1176, 4088,1_000),
            new ModbusMapEntry(MVCode.Concentration, 1178, 4089, 100),
            new ModbusMapEntry(MVCode.HF, 1180, 4090, 1),
            new ModbusMapEntry(MVCode.TRMS, 1200, 4100, 10),
            new ModbusMapEntry(MVCode.TOP, 1202, 4101,100),
            new ModbusMapEntry(MVCode.CO2_2, 1208, 4104, 100),
            new ModbusMapEntry(MVCode.DTemp, 1210, 4105, 10),
            new ModbusMapEntry(MVCode.ETemp, 1212, 4106, 100),
            new ModbusMapEntry(MVCode.DRH, 1214, 4107, 1),
            new ModbusMapEntry(MVCode.ERH, 1216, 4108, 1_000),
            new ModbusMapEntry(MVCode.PTemp, 1218, 4109, 100),
            new ModbusMapEntry(MVCode.CO2_N, 1236, 4118, 100),
            new ModbusMapEntry(MVCode.CO, 1238, 4119, 100),
            new ModbusMapEntry(MVCode.CO1000, 1240, 4120, 50)
        };
    }

    /// <summary>
    /// One row of the register table, plus the data type the user picked for that row.
    /// </summary>
    public class ModbusMapEntry
    {
        [JsonConstructor]
        internal ModbusMapEntry()
        {

        }

        internal ModbusMapEntry(MVCode measurand, ushort registerFloat, ushort registerInt, float factor)
        {
            Measurand = measurand;
            RegisterFloat = registerFloat;
            RegisterInt = registerInt;
            Factor = factor;
        }

        /// <summary>
        /// Copies the measurand, both registers, the factor and the selected data type.
        /// </summary>
        internal ModbusMapEntry(ModbusMapEntry other)
        {
            Measurand = other.Measurand;
            RegisterFloat = other.RegisterFloat;
            RegisterInt = other.RegisterInt;
            Factor = other.Factor;
            SelectedDataType = other.SelectedDataType;
        }

        [JsonIgnore]
        public IDataPointConfiguration DataPoint { get; set; } = null!;

        public MVCode Measurand { get; set; }

        public ushort RegisterFloat { get; set; }

        public ushort RegisterInt { get; set; }

        public ModbusRegisterDataType SelectedDataType { get; set; }

        /// <summary>
        /// Factor has no setter and is not serialized, so only the constructors give it a value. An
        /// entry restored from JSON has a factor of 0.
        /// </summary>
        [JsonIgnore]
        public float Factor { get; }

        /// <summary>
        /// Each access returns a new instance, so changing one empty entry never affects another.
        /// Its NA measurand is what WriteToDeviceAsync treats as an empty slot.
        /// </summary>
        internal static ModbusMapEntry Empty
        {
            get => new(MVCode.NA, 0, 0, 0)
            {
                DataPoint = new DataPointConfiguration()
            };
        }
    }

}
