using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Ethernet;
using QuaviTra.NetStd.Devices.Ethernet.Features;
using QuaviTra.NetStd.Devices.Features;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.CsvLogging
{
    /// <summary>
    /// Generates data to be logged to csv
    /// </summary>
    public class CsvDataGenerator
    {
        // Role check: Only users who are elevated to this role ore above are allowed to unlock the advanced settings for max recording hours
        private readonly PCS10Role _unlockMaxRangeMinRole = PCS10Role.EEUser;
        /// <summary>
        /// Recording limit used for everyone below the unlock role, and also for elevated users who
        /// have not switched the limit on. No setting removes the limit.
        /// </summary>
        private readonly int _defaultMaxIntervalHours = 48;


        /// <summary>
        /// Logging was enabled or disabled
        /// </summary>
        private Action<Boolean> _loggingChangedAction;


        /// <summary>
        /// Settings for csv generation
        /// </summary>
        private CsvSettings _csvSettings;

        /// <summary>
        /// Time stamp of last written line in csv
        /// </summary>
        private DateTime _lastLogged;


        /// <summary>
        /// Time stamp of first written line in csv
        /// </summary>
        private DateTime? _firstLogged;

        /// <summary>
        /// Offset between data aquisitions
        /// </summary>
        private TimeSpan _interval;

        /// <summary>
        /// max allowed interval between first and last written csv data rows
        /// </summary>
        private TimeSpan _maxInterval;


        /// <summary>
        /// Target file path data is written to
        /// </summary>
        public String FilePath { get; private set; }


        /// <summary>
        /// true if data can be logged, false otherwise 
        /// </summary>
        public Boolean IsEnabled { get; private set; }


        /// <summary>
        /// Starts the csv logging
        /// </summary>
        /// <param name="filePath">Target Path the csv will be written to</param>
        /// <param name="settings">Settings for this particular csv logging instance</param>
        /// <param name="loggingChangedAction">logging was stopped (false) or started( true) </param>
        /// <param name="roles">Current roles to calculate if user is elevated to allow longer logging time</param>
        public void Start(String filePath, CsvSettings settings, Action<Boolean> loggingChangedAction, HashSet<PCS10Role> roles)
        {
            // Calling Start again while logging does nothing: path, settings, callback and limit
            // stay those of the first Start.
            if (!IsEnabled)
            {
                // A user-chosen limit applies only if the user is elevated and MaxRecordingHoursOn
                // is set. For example, an elevated user with the limit on and 72 hours stops after
                // 72 hours; any other user stops after 48 hours.
                _maxInterval = (roles.IsElevated(_unlockMaxRangeMinRole) && settings.MaxRecordingHoursOn) ? TimeSpan.FromHours(settings.MaxRecordingHours) : TimeSpan.FromHours(_defaultMaxIntervalHours);

                FilePath = filePath;
                // Work on a copy so the caller's settings stay untouched when WriteHeader is
                // cleared below, and later edits by the caller do not change a running log.
                _csvSettings = new CsvSettings(settings);
                _loggingChangedAction = loggingChangedAction;
                _interval = TimeSpan.FromSeconds(settings.IntervalSeconds);
                // The recording window is measured from the first row of each Start. _lastLogged
                // is not reset, so the interval gate still counts from the previous run's last
                // row.
                _firstLogged = null;

                // Creates any missing folders. An existing folder is left as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));

                IsEnabled = true;

                // Raised after IsEnabled is set, so a handler already sees logging as enabled.
                _loggingChangedAction?.Invoke(true);
            }
        }

        /// <summary>
        /// Stops the csv logging
        /// </summary>
        public void Stop()
        {
            if (IsEnabled)
            {
                // Cleared before the callback, so a handler sees logging as stopped. A second Stop
                // raises nothing.
                IsEnabled = false;
                _loggingChangedAction?.Invoke(false);
            }
        }

        /// <summary>
        /// Logs the data provided via the csv file. Header will be written and data path created automatically. Header will only be written if no data was found in existing csv
        /// </summary>
        /// <param name="values">values to be logged</param>
        /// <param name="name">Name of the logged device</param>
        /// <param name="serial">Serial of the logged device</param>
        public async Task LogDataToCsv(Dictionary<MVCode, Double> values, String name, String serial)
        {
            // An empty dictionary writes nothing and leaves the header decision for a later call.
            if (!IsEnabled || values?.Count == 0)
            {
                return;
            }

            // The header decision holds until a Start writes its first row. WriteHeader is then
            // cleared on the private copy, so later calls skip the file check.
            bool writeHeader = _csvSettings.WriteHeader;
            if (writeHeader)
            {
                // check if new data really starts a new csv file. Usually the header is written only once at the beginning
                if (File.Exists(FilePath))
                {
                    //check if file is really empty or not
                    using FileStream fs = File.OpenRead(FilePath);
                    using StreamReader sr = new StreamReader(fs);
                    // ReadLineAsync returns null for an empty file. A missing first line or a
                    // blank first line therefore still gets a header, while a file that already
                    // has content is appended to without one.
                    string fileData = await sr.ReadLineAsync();

                    writeHeader = string.IsNullOrEmpty(fileData);
                }

                // The reader above is disposed at the end of its block, so it no longer holds the
                // file when the append stream opens.
            }

            try
            {
                DateTime timeStamp = DateTime.Now;
                // Rate gate. With a 5 s interval and a last row at 10:00:00, a call at 10:00:03 is
                // dropped and a call at 10:00:05 is written. _lastLogged starts at
                // DateTime.MinValue, so the first call after creation always passes.
                if (_lastLogged + _interval > timeStamp)
                {
                    //not enough time passed between to really resolve
                    return;
                }

                using FileStream fs = new FileStream(FilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                using StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);

                // The header uses the same key order as the data line, so columns line up.
                // FileMode.Append creates the file if it does not exist.
                if (writeHeader)
                {
                    await sw.WriteLineAsync(GenerateCsvHeader(values.Keys, _csvSettings));
                }

                await sw.WriteLineAsync(GenerateCsvLine(timeStamp, name, serial, values, _csvSettings));
                _csvSettings.WriteHeader = false;

                // Only updated after the row was written, so a failed write does not delay the
                // next attempt.
                _lastLogged = timeStamp;

                // The first row opens the recording window, and the limit check is skipped for it.
                if (!_firstLogged.HasValue)
                {
                    _firstLogged = timeStamp;
                    return;
                }


                // time of recording has passed the amount of days allow to record so recording stops to save up memory
                if (_firstLogged + _maxInterval < timeStamp)
                {
                    // The row that crosses the limit is still written. For example, with 48 h and
                    // a first row at 08:00, the first row written after 08:00 two days later is
                    // the last one. Stop reports false through the callback.
                    Stop();
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced. Logging stays enabled and the next call tries again.
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Logs the data provided via the csv file. Header will be written and data path created automatically. Header will only be written if no data was found in existing csv
        /// </summary>
        /// <param name="data">collection of values received from the base station</param>
        public async Task LogDataToCsv(IEnumerable<ConnectedTransmitter> data)
        {
            // Unlike the measurement overload, this one has no interval gate and no recording
            // limit: every call appends.
            if (!IsEnabled || data == null)
            {
                return;
            }

            bool writeHeader = _csvSettings.WriteHeader;
            if (writeHeader)
            {
                // Here a header is written only for a file that does not exist yet. An existing
                // empty file gets no header.
                writeHeader = !File.Exists(FilePath);

                _csvSettings.WriteHeader = false;
            }

            try
            {
                using FileStream fs = new FileStream(FilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                using StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);

                if (writeHeader)
                {
                    await sw.WriteLineAsync(GenerateBaseStationCsvHeader(_csvSettings));
                }

                // One row per measurement value per probe per transmitter.
                ReadOnlyCollection<string> entrys = GenerateBaseStationCsvDataEntrys(data, _csvSettings);

                foreach (string line in entrys)
                {
                    await sw.WriteLineAsync(line);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
            }
        }




        /// <summary>
        /// Generates a dummy csv data set to be written to csv to match its resulting header
        /// </summary>
        /// <param name="device">device to derive needed values from</param>
        /// <param name="settings">settings to apply to the csv setting</param>
        /// <returns>A string in the form of CSV data suitable for file export</returns>
        public static String GenerateDummyData(IEEDevice device, CsvSettings settings)
        {
            // Ethernet complex devices get the base station layout, and every other device gets
            // the per-measurement layout. The preview writes a header whenever
            // settings.WriteHeader is set, without looking at any file.
            if (device is EEComplexDeviceEthernet)
            {
                return GenerateBaseStationDummyData(settings);
            }
            else
            {
                return GenerateDummyDataComplexDevice(device, settings);
            }
        }


        #region generation



        /// <summary>
        /// Column order must match the fields appended in GenerateBaseStationCsvDataEntrys (20
        /// columns). The header ends with a trailing separator, just as each data row does.
        /// </summary>
        private static String GenerateBaseStationCsvHeader(CsvSettings settings)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("TimeStamp");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Device Name");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Device Type");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Device Serial");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Transmission Status");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Retries [internal]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Signal Strength [%]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Signal Strength [internal]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Transmission Interval [s]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Data Age [s]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Battery Voltage [V], If Value is < 0,5 the power is external supply");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Up-Time since power on [s]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Data Transmission Duration [ms]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Sensor Model");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Sensor Type");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Sensor S/N");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Sensor Status");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Supply Voltage Sensor [V]");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Measurand");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Measured Data");
            stringBuilder.Append(settings.FieldSeperator);
            return stringBuilder.ToString();
        }

        private static ReadOnlyCollection<string> GenerateBaseStationCsvDataEntrys(IEnumerable<ConnectedTransmitter> data, CsvSettings settings)
        {
            Dictionary<string, BaseStationTransmitter> transmitter = new Dictionary<string, BaseStationTransmitter>();
            Dictionary<string, BaseStationProbe> probes = new Dictionary<string, BaseStationProbe>();

            foreach (ConnectedTransmitter dataPoint in data)
            {
                BaseStationTransmitter tm = dataPoint;
                // need to split up the connected transmitter into two espons transmitter and probe to match older code usability
                tm.Probes = dataPoint.Probes.Select(p => p.SerialNr).ToArray();

                // A duplicate transmitter serial, or a probe serial seen under two transmitters,
                // makes Add throw. The caller traces the error and writes no rows from that batch.
                transmitter.Add(dataPoint.SerialNumber, tm);
                foreach (ConnectedProbe probe in dataPoint.Probes)
                {
                    probes.Add(probe.SerialNr, probe); // wronly usable as BaseStationProbe which is not the actual original type but is required to have all possible subtypes aggregated
                }
            }

            // All rows of one batch share a single timestamp.
            return GenerateBaseStationCsvDataEntrys(DateTime.Now, transmitter, probes, settings);
        }


        private static String GenerateCsvHeader(IEnumerable<MVCode> measurements, CsvSettings settings)
        {
            // An empty key set yields null. WriteLineAsync and AppendLine then write only a line
            // break.
            if (measurements != null && measurements.Count() <= 0)
            {
                return null;
            }

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("Device Type");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("Serial Number");
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append("TimeStamp");
            stringBuilder.Append(settings.FieldSeperator);
            // Sorting by key gives the same column order as GenerateCsvLine, whatever order the
            // dictionary holds.
            foreach (MVCode t in measurements.OrderBy(m => m).ToList())
            {
                stringBuilder.Append($"{StringLoader.MVClassString(t.GetClass())} [{StringLoader.MVCodeString(t)}]");
                stringBuilder.Append(settings.FieldSeperator);
            }

            return stringBuilder.ToString();
        }

        private static String GenerateCsvLine(DateTime timeStamp, String devType, String serial, Dictionary<MVCode, Double> measurements, CsvSettings settings)
        {
            if (measurements?.Count <= 0)
            {
                return null;
            }

            // Only the decimal separator is configured. "F02" rounds to two decimals, so 23.456
            // with "," becomes "23,46".
            NumberFormatInfo numform = new NumberFormatInfo()
            {
                NumberDecimalSeparator = settings.DecimalSeperator
            };
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(devType);
            stringBuilder.Append(settings.FieldSeperator);
            stringBuilder.Append(serial);
            stringBuilder.Append(settings.FieldSeperator);
            // The format is a custom pattern: ':' in it is replaced by the culture's time
            // separator, and "ff" gives hundredths of a second.
            stringBuilder.Append(timeStamp.ToString(settings.TimeStampFormat));
            stringBuilder.Append(settings.FieldSeperator);
            foreach (KeyValuePair<MVCode, Double> kvp in measurements.OrderBy((KeyValuePair<MVCode, Double> m) => m.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value))
            {
                stringBuilder.Append(kvp.Value.ToString("F02", numform));
                stringBuilder.Append(settings.FieldSeperator);
            }

            return stringBuilder.ToString();
        }

        private static ReadOnlyCollection<string> GenerateBaseStationCsvDataEntrys(DateTime timeStamp, Dictionary<string, BaseStationTransmitter> transmitter, Dictionary<string, BaseStationProbe> probes, CsvSettings settings)
        {
            List<string> csvLines = new List<string>();
            // One builder is reused for every row and cleared after each line.
            StringBuilder stringBuilder = new StringBuilder();
            NumberFormatInfo numform = new NumberFormatInfo()
            {
                NumberDecimalSeparator = settings.DecimalSeperator
            };
            foreach (KeyValuePair<string, BaseStationTransmitter> kvp in transmitter)
            {
                string[] array = kvp.Value.Probes;
                foreach (string probeSerial in array)
                {
                    // A listed serial with no matching probe, a transmitter with no probes, or a
                    // probe with no MeasVals produces no rows.
                    foreach (KeyValuePair<string, BaseStationProbe> p in probes.Where((KeyValuePair<string, BaseStationProbe> p) => p.Key.Equals(probeSerial)).ToList())
                    {
                        foreach (KeyValuePair<string, MeasVal> measVal in p.Value.MeasVals)
                        {
                            stringBuilder.Append(timeStamp.ToString(settings.TimeStampFormat));
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.Name);
                            stringBuilder.Append(settings.FieldSeperator);
                            // Only DevType 1 is "Transmitter". Every other value, including the
                            // preview's 0, prints "Router".
                            if (kvp.Value.DevType == 1)
                            {
                                stringBuilder.Append("Transmitter");
                            }
                            else
                            {
                                stringBuilder.Append("Router");
                            }
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Key);
                            stringBuilder.Append(settings.FieldSeperator);
                            // 0 is "OK" and 1 is "Warning". Any other value, including negatives,
                            // prints "Alarm".
                            if (kvp.Value.AlertCode == 0)
                            {
                                stringBuilder.Append("OK");
                            }
                            else if (kvp.Value.AlertCode == 1)
                            {
                                stringBuilder.Append("Warning");
                            }
                            else
                            {
                                stringBuilder.Append("Alarm");
                            }
                            stringBuilder.Append(settings.FieldSeperator);

                            // These transmitter fields are appended with current-culture
                            // formatting. Only the measured value below uses DecimalSeperator.
                            stringBuilder.Append(kvp.Value.AtaiRetries);
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.RssiPct);
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.RssiVal);
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.UpdateIntervalSecs);
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.Age);
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.VoltBattery);
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.UpTime);
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(kvp.Value.TotalTxDur);
                            stringBuilder.Append(settings.FieldSeperator);

                            // Two-digit zero-padded type, e.g. 7 becomes "EE07".
                            stringBuilder.Append("EE" + p.Value.ProbeType.ToString("D2"));
                            stringBuilder.Append(settings.FieldSeperator);

                            // Only sub type 0 is "Module". Anything else is "Probe".
                            if (p.Value.ProbeSubType == 0)
                            {
                                stringBuilder.Append("Module");
                            }
                            else
                            {
                                stringBuilder.Append("Probe");
                            }
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(p.Key);
                            stringBuilder.Append(settings.FieldSeperator);
                            if (p.Value.AlertCode == 0)
                            {
                                stringBuilder.Append("OK");
                            }
                            else if (p.Value.AlertCode == 1)
                            {
                                stringBuilder.Append("Warning");
                            }
                            else
                            {
                                stringBuilder.Append("Alarm");
                            }
                            stringBuilder.Append(settings.FieldSeperator);

                            // The sensor supply voltage comes from the transmitter, not from the
                            // probe.
                            stringBuilder.Append(kvp.Value.VoltE2Bus);
                            stringBuilder.Append(settings.FieldSeperator);

                            MVCode mvc = (MVCode)(measVal.Key.ToInt());
                            stringBuilder.Append($"{StringLoader.MVClassString(mvc.GetClass())} [{StringLoader.MVCodeString(mvc)}]");
                            stringBuilder.Append(settings.FieldSeperator);

                            stringBuilder.Append(measVal.Value.Value.ToString("F02", numform));
                            stringBuilder.Append(settings.FieldSeperator);

                            csvLines.Add(stringBuilder.ToString());
                            stringBuilder.Clear();
                        }
                    }
                }
            }
            return csvLines.AsReadOnly();
        }

        /// <summary>
        /// Generates dummy data for complex devices to match csv file header
        /// </summary>
        /// <param name="settings">settings to apply to the csv setting</param>
        private static String GenerateDummyDataComplexDevice(IEEDevice device, CsvSettings settings)
        {
            StringBuilder stringBuilder = new StringBuilder();
            Dictionary<MVCode, Double> mvs = GenerateComplexDummyData(device);
            if (settings.WriteHeader)
            {
                stringBuilder.AppendLine(GenerateCsvHeader(mvs.Select(m => m.Key), settings));
            }

            // A null serial number leaves that field empty.
            stringBuilder.AppendLine(GenerateCsvLine(DateTime.Now, device.DeviceName, device.SerialNumber?.Value, mvs, settings));
            return stringBuilder.ToString();
        }

        private static Dictionary<MVCode, Double> GenerateComplexDummyData(IEEDevice device)
        {
            Dictionary<MVCode, Double> mvs = new Dictionary<MVCode, Double>();
            foreach (IMeasurementValue mv in device.MeasurementValues)
            {
                // Two values with the same unit make Add throw.
                mvs.Add(mv.Unit, mv.CurrentValue);
            }

            return mvs;
        }

        private static String GenerateBaseStationDummyData(CsvSettings settings)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (settings.WriteHeader)
            {
                stringBuilder.AppendLine(GenerateBaseStationCsvHeader(settings));
            }

            // One transmitter with one probe and two values gives a two-row preview.
            List<ConnectedTransmitter> value = new List<ConnectedTransmitter>
            {
                GetDummyTransmitter("DUMMY", "123456", "123")
            };

            foreach (String line in GenerateBaseStationCsvDataEntrys(value, settings))
            {
                stringBuilder.AppendLine(line);
            }

            return stringBuilder.ToString();
        }

        private static ConnectedTransmitter GetDummyTransmitter(string nameTm, string serialTm, string serialPr)
        {
            Dictionary<string, MeasVal> mvs = new Dictionary<string, MeasVal>
            {
                {"1", new MeasVal(){Value = 23.54} },
                {"2", new MeasVal(){Value = 75.54} },
            };

            return new ConnectedTransmitter(serialTm)
            {
                Age = 100,
                AlertCode = 0,
                AtaiRetries = 0,
                DevType = 0,
                Name = nameTm,
                RssiPct = 90,
                RssiVal = 50,
                TotalTxDur = 500,
                UpdateIntervalSecs = 20,
                UpdateIntervalSecsNew = 10,
                UpTime = 1520,
                VersionFwMajor = 1,
                VersionFwMinor = 2,
                VersionHw = 1,
                VersionRadio = "1.1",
                VoltBattery = 3.3,
                VoltE2Bus = 3.5,
                Probes = new[]
                {
                    new ConnectedProbe(serialPr, nameTm)
                    {
                        Age = 12,
                        AlertCode = 0,
                        NE2PortPos = 0,
                        ProbeSubType = 0,
                        ProbeType = 0,
                        UpdateIntervalSecs = 20,
                        MeasVals = mvs
                    }
                }
            };
        }
        #endregion
    }
}
