/*
 * Emulates a bus device in memory, so client code can run its request and reply protocol without
 * hardware. WriteBytesAsync takes one request frame, checks its size and checksum, filters by bus
 * address and dispatches on the command byte to handlers that read or change state kept in the
 * fields; it then queues the reply bytes and a checksum. ReadBytesAsync drains that reply queue,
 * or, in log master mode, a separate log stream queued by the log command, so a request must be
 * written before its answer can be read. The device definition from the settings can override
 * commands, supply EEPROM-style values, parameter storage and extended parameters. A tunnel
 * command forwards nested frames or Modbus requests to up to three emulated probe slots, and
 * helper methods build ACK and NAK frames, fill probe registers and data points, and serve
 * commands shared by the device and its probes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using QuaviTra.BasicHelper;
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Transportation layer emulation.
    /// Provides all functionality and default values needed for bus communication with an EE31 device.
    /// </summary>
    /// <seealso cref="ITransmissionLayer" />
    /// <seealso cref="ITransmissionLayerEmulation" />
    internal class TransmissionLayerEmulation : ITransmissionLayerEmulation, ITransmissionLayerUART
    {
        /// <summary>
        /// Shared by every instance. Within this class it only records, at debug level, frames that
        /// carry another device's address, which are dropped without any reply.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(TransmissionLayerEmulation));
        /// <summary>
        /// Read throughout request handling: the device definition supplies model data,
        /// measurements, optional command overrides, parameter stores and firmware revisions.
        /// EmulateTimings gates every delay that goes through SleepAsync, and FirstReturnNAK turns
        /// on the first-attempt NAK.
        /// </summary>
        private readonly EmulationSettings _Settings;
        /// <summary>
        /// One generator per instance. It drives the random up or down drift of measurement values
        /// on each read and the random digits of every generated serial number.
        /// </summary>
        private readonly Random _random = new Random();
        /// <summary>
        /// Holds the complete reply to the last request, checksum included, until ReadBytesAsync
        /// drains it. WriteBytesAsync clears it first, so a reply that was never read is lost when
        /// the next request arrives, and a request that ends without a reply leaves it empty.
        /// </summary>
        private readonly Queue<byte> _cmdReply = new Queue<byte>();
        /// <summary>
        /// For FirstReturnNAK only the presence of a command code as key matters: a missing key
        /// means the next frame with that code gets the NAK. The stored count grows with each later
        /// frame of that code, but the NAK decision does not look at it.
        /// </summary>
        private readonly Dictionary<byte, int> _cmdAttempts = new Dictionary<byte, int>();
        /// <summary>
        /// Keys come from the configured measurement codes in their configured order. That order
        /// fixes the pairs listed by 0x33 and which codes the constructor puts on the display.
        /// Every code maps to float because the constructor assigns nothing else.
        /// </summary>
        private readonly Dictionary<MVCode, MVDataType> _supportedMeasurements;
        /// <summary>
        /// One secret per user level, indexed by the level byte of command 0x2E, so the length of
        /// this array is the number of accepted levels. A password write replaces the whole entry,
        /// and the new secret may be longer or shorter than the old one.
        /// </summary>
        private readonly byte[][] _authSecret = [[0x31, 0x32, 0x33, 0x34], [0x30, 0x30, 0x30, 0x30]];
        /// <summary>
        /// One flag per entry of _authSecret. It is cleared at the start of every password check or
        /// write for that level and set only by a check that matches.
        /// </summary>
        private readonly bool[] _authLevelGranted = new bool[2];
        /// <summary>
        /// Calibration dates of the device itself, keyed by measurement code. The constructor seeds
        /// some, 0xE0 adds or replaces an entry and 0xE1 reads one back; tunnelled probes use their
        /// own dictionaries in _probeCalibDate instead.
        /// </summary>
        private readonly Dictionary<MVCode, DateTime> _calibDate = new Dictionary<MVCode, DateTime>();
        /// <summary>
        /// Four calibration floats per measurement code for the device itself. 0x5F writes them and
        /// 0xCD reads them; a code without an entry makes 0xCD answer with a NAK, so a read needs a
        /// constructor seed or an earlier 0x5F.
        /// </summary>
        private readonly Dictionary<MVCode, float[]> _calibData = new Dictionary<MVCode, float[]>();
        /// <summary>
        /// Per-output state of the constant-out command 0xE7, outputs 1 to 3 at index 0 to 2. These
        /// three arrays are written together, one output at a time or all three with output byte
        /// 0xFF.
        /// </summary>
        private readonly byte[] _constOutMode = { 0x01, 0x01, 0x01 };
        private readonly byte[] _constOutMVCode = new byte[3];
        private readonly float[] _constOutValue = new float[3];
        /// <summary>
        /// These five arrays are read in parallel by command 0x1C: entry i of each describes the
        /// same value component, so they must keep the same length of eight. An empty attribute
        /// array is allowed and shortens that entry's length byte to 3.
        /// </summary>
        private readonly byte[] _descComp = { 0x01, 0x01, 0x01, 0x01, 0x01, 0x00, 0x00, 0x02 };
        private readonly byte[] _descCat = { 0x00, 0x00, 0x00, 0x01, 0x01, 0x00, 0x00, 0x01 };
        private readonly byte[] _descType = { 0x00, 0x01, 0x02, 0x02, 0x02, 0x00, 0x01, 0x00 };
        private readonly byte[][] _descAttr = { new byte[] { 0x01 }, new byte[] { 0x02 }, new byte[] { 0x03 }, new byte[] { 0x04 }, new byte[] { 0x05 }, new byte[] { 0x01 }, new byte[] { 0x02 }, Array.Empty<byte>() };
        private readonly string[] _descText = { "A1", "A2", "A3", "B1", "B2", string.Empty, string.Empty, string.Empty };
        /// <summary>
        /// Listed and acknowledged through command 0x72. Only the special-model branch of the
        /// constructor adds an entry, so other emulated models start with an empty list.
        /// </summary>
        private readonly List<DeviceErrorItem> _deviceErrors = new List<DeviceErrorItem>();
        /// <summary>
        /// Four display window slots, read and written through 0xEB class 7, category 3. The
        /// constructor refills the data point index array with 0xFF, which marks a slot without a
        /// data point until something writes it.
        /// </summary>
        private readonly byte[] _displayWindowSlotDpIdx = new byte[4];
        private readonly byte[] _displayWindowSlotEnabled = Enumerable.Repeat((byte)0, 4).ToArray();
        private readonly byte[] _displayWindowSlotDpPrecision = new byte[4];
        private readonly byte[] _displayWindowSlotDpVariant = new byte[4];
        /// <summary>
        /// Five data points kept as parallel arrays, index 0 to 4. SetDataPoint fills them with
        /// defaults, and 0xEB class 11, category 181, IDs 257 and 258 read them back or overwrite
        /// them. The data point index doubles as a key into the measurement value tables.
        /// </summary>
        private readonly byte[] _dpSourceType = Enumerable.Repeat((byte)0xFF, 5).ToArray();
        private readonly byte[] _dpFuncCode = Enumerable.Repeat((byte)0x03, 5).ToArray();
        private readonly ushort[] _dpSourceRegister = Enumerable.Repeat((ushort)0x0000, 5).ToArray();
        private readonly ushort[] _dpRequestIntervalMs = Enumerable.Repeat((ushort)1000, 5).ToArray();
        private readonly byte[] _dpDataType = Enumerable.Repeat((byte)0x00, 5).ToArray();
        private readonly ushort[] _dpScaleFactor = Enumerable.Repeat((ushort)0x0001, 5).ToArray();
        private readonly float[] _dpWarningMin = Enumerable.Repeat(0f, 5).ToArray();
        private readonly float[] _dpWarningMax = Enumerable.Repeat(0f, 5).ToArray();
        private readonly float[] _dpLimitHyst = Enumerable.Repeat(0f, 5).ToArray();
        private readonly byte[] _dpUnit = Enumerable.Repeat((byte)0x00, 5).ToArray();
        private readonly byte[] _eeprom = Enumerable.Repeat((byte)0, 100).ToArray();
        /// <summary>
        /// Ethernet settings read and written by command 0x26. A write copies into these arrays in
        /// place, so their sizes of 6 and 4 bytes stay fixed and set how many bytes a write takes
        /// from the request.
        /// </summary>
        private readonly byte[] _ethMAC = { 0x9C, 0xF8, 0xB5, 0x84, 0x85, 0xB8 };
        private readonly byte[] _ethIP = { 0xAC, 0x19, 0x2A, 0x0C };
        private readonly byte[] _ethSubnetMask = { 0xFF, 0xFF, 0xFE, 0x00 };
        private readonly byte[] _ethGateway = { 0xAC, 0x19, 0x2B, 0xFE };
        private readonly byte[] _ethDNS = { 0xAC, 0x19, 0x1E, 0x02 };
        /// <summary>
        /// Output limits keyed by the selector byte of 0xCE and 0xCF. The tunnel passes this same
        /// dictionary for nested requests, so the device and all probes share one set of output
        /// limits.
        /// </summary>
        private readonly Dictionary<byte, Tuple<float, float>> _factLimitOutput = new Dictionary<byte, Tuple<float, float>> { { 0x00, new Tuple<float, float>(-80f, 200f) }, { 0x01, new Tuple<float, float>(0f, 100f) } };
        /// <summary>
        /// Measurement limits keyed by byte 5 of 0xCE and 0xCF, used when the selector is 0x00 or
        /// 0xFE. Like the output limits, this single dictionary serves direct and tunnelled
        /// requests alike.
        /// </summary>
        private readonly Dictionary<byte, Tuple<float, float>> _factLimitMV = new Dictionary<byte, Tuple<float, float>> { { 0x01, new Tuple<float, float>(-80f, 200f) }, { 0x0A, new Tuple<float, float>(0f, 100f) }, { 0x14, new Tuple<float, float>(0f, 5f) }, { 0x1E, new Tuple<float, float>(0f, 2000f) }, { 0x0B, new Tuple<float, float>(0f, 2000f) }, { 0xFF, new Tuple<float, float>(0f, 2000f) } };
        /// <summary>
        /// Largest firmware block accepted in one data packet. Action 30 of 0xF1 reports it, and
        /// action 50 rejects any packet that announces more bytes.
        /// </summary>
        private readonly ushort _fwMaxBlockSize = 128;
        /// <summary>
        /// Minimum and maximum pairs keyed by the category byte of 0xEB class 3 with ID 0xFF02. A
        /// write removes any entry with the same key before adding, so each key appears at most
        /// once.
        /// </summary>
        private readonly List<Tuple<byte, float, float>> _laminarFlowStateRanges = new List<Tuple<byte, float, float>>
        {
            Tuple.Create<byte, float, float>(0x01, 0f, 0f),
            Tuple.Create<byte, float, float>(0x16, 0f, 0f),
        };
        /// <summary>
        /// Sample timestamps in insertion order. Each one must also be a key of _logValues, because
        /// list command 0x14 looks the values up by timestamp; erase sub-command 0x02 clears both
        /// together.
        /// </summary>
        private readonly List<DateTime> _logSampleTimes = new List<DateTime>();
        /// <summary>
        /// Bytes waiting to go out in log master mode: one complete message plus its byte-sum
        /// check. Queuing a new message clears it first, so only the latest message is ever
        /// pending.
        /// </summary>
        private readonly Queue<byte> _logDataToSend = new Queue<byte>();
        private readonly Dictionary<DateTime, List<float>> _logValues = new Dictionary<DateTime, List<float>>();
        /// <summary>
        /// The capacity reported by sub-command 0x0A of the log command.
        /// </summary>
        private readonly uint _logMaxSamples = 0xFF;
        /// <summary>
        /// Five outputs, indexed by output number minus one in every command that addresses them.
        /// The mode decides which of the other per-output entries 0x2C parses and 0x2D sends.
        /// </summary>
        private readonly byte[] _outputMode = { 0x00, 0x01, 0x10, 0x11, 0x00 };
        private readonly byte[] _outputRelayStateConfig = { 0x00, 0x00, 0x11, 0x21, 0x00 };
        private readonly byte[] _outputMVCodeOrIndex = new byte[5];
        /// <summary>
        /// Six floats per output. Commands 0x56 and 0xA2 use entries 0 and 1, commands 0x54 and
        /// 0xA0 use entries 2 and 3, 0x2C and 0x2D use entries 0 to 3, and mode 0x11 adds entries 4
        /// and 5.
        /// </summary>
        private readonly float[][] _outputFloatFields = new[] { new float[6], new float[6], new float[6], new float[6], new float[6] };
        /// <summary>
        /// A null entry means the output has no variant byte. 0x2C only writes entries that already
        /// hold a value, so null stays null and a present value is never removed.
        /// </summary>
        private readonly byte?[] _outputVariant = new byte?[] { 0x00, 0x00, null, 0x00, null };
        /// <summary>
        /// For modes 0, 1 and the relay modes, 0x2C only writes an indicator that is already set;
        /// mode 0x12 writes it for any output. The matching float in _outputErrorIndicatorValue
        /// goes out as a float for modes 0 and 1 and as a 0 or 1 byte otherwise.
        /// </summary>
        private readonly bool?[] _outputErrorIndicator = new bool?[] { false, false, null, true, null };
        private readonly float[] _outputErrorIndicatorValue = new float[] { 0f, 0f, 0f, 1f, 0f };
        /// <summary>
        /// Current values keyed by the bus index of a measurement. The constructor and SetDataPoint
        /// add entries, reads through 0x30, 0x34 and 0x67 change them by drift, and a constant-out
        /// write through 0xEB class 12 sets one directly.
        /// </summary>
        private readonly Dictionary<int, float> _measValues = new Dictionary<int, float>();
        /// <summary>
        /// Running minimum and maximum per index, with the same keys as _measValues. Every place
        /// that adds a key to _measValues also adds it to both of these, because the read handlers
        /// index them without a check.
        /// </summary>
        private readonly Dictionary<int, float> _measValuesMin = new Dictionary<int, float>();
        private readonly Dictionary<int, float> _measValuesMax = new Dictionary<int, float>();
        /// <summary>
        /// True marks a value that a constant-out write has pinned, so it no longer drifts. A
        /// missing key counts as not pinned.
        /// </summary>
        private readonly Dictionary<int, bool> _measValuesConstOut = new Dictionary<int, bool>();
        /// <summary>
        /// Mode configuration values returned and replaced by 0xD5, keyed by the mode byte. The
        /// constructor seeds ten entries, and a set for an unknown mode adds a new one.
        /// </summary>
        private readonly Dictionary<byte, EE31Value> _modeConfData = new Dictionary<byte, EE31Value>();
        /// <summary>
        /// Twelve optional calibration points for each of two measurement indices, 0x0A and 0x01. A
        /// null entry is an unset point; 0x88 reads, writes and counts them, and a reset replaces
        /// the whole list.
        /// </summary>
        private readonly Dictionary<byte, List<(float X, float Y)?>> _multiPointCalibrationTable = new Dictionary<byte, List<(float X, float Y)?>> { { 0x0A, Enumerable.Repeat(default((float X, float Y)?), 12).ToList() }, { 0x01, Enumerable.Repeat(default((float X, float Y)?), 12).ToList() } };
        /// <summary>
        /// Upper bound on the description length accepted by 0xAF, also sent as the data byte of
        /// its reply.
        /// </summary>
        private readonly int _paramOilDescLen = 16;
        /// <summary>
        /// Raw coefficient bytes per 24-bit index from 0xEC, stored exactly as received and
        /// returned unchanged.
        /// </summary>
        private readonly Dictionary<int, byte[]> _polyCoefficients = new Dictionary<int, byte[]>();
        /// <summary>
        /// One entry per probe slot. A tunnelled 0x52 stores byte 11 of its nested request here,
        /// and nested commands other than 0x52 are answered only while the slot holds EE31Slave.
        /// </summary>
        private readonly BusProtocolType[] _probeProtocol = Enumerable.Repeat((BusProtocolType)0xB5, 3).ToArray();
        /// <summary>
        /// 2048 bytes per probe slot, that is 1024 16-bit registers. SetProbe writes serial,
        /// firmware revision and model text into them, tunnelled Modbus reads copy straight out of
        /// them, and turning discovery on clears them.
        /// </summary>
        private readonly byte[][] _probeModbusReg = new byte[][] { new byte[2048], new byte[2048], new byte[2048] };
        /// <summary>
        /// Calibration dates and data per probe slot, passed into the same helpers the device uses
        /// for 0x5F, 0xCD, 0xE0 and 0xE1, so each probe keeps its calibration apart from the
        /// device's.
        /// </summary>
        private readonly Dictionary<MVCode, DateTime>[] _probeCalibDate = new Dictionary<MVCode, DateTime>[] { new Dictionary<MVCode, DateTime>(), new Dictionary<MVCode, DateTime>(), new Dictionary<MVCode, DateTime>() };
        private readonly Dictionary<MVCode, float[]>[] _probeCalibData = new Dictionary<MVCode, float[]>[] { new Dictionary<MVCode, float[]>(), new Dictionary<MVCode, float[]>(), new Dictionary<MVCode, float[]>() };
        /// <summary>
        /// One COM port setting byte per port, six ports. 0xE2 writes and 0xE3 reads; both treat
        /// port bytes 0xFE, 0xFF and a missing port byte as port 0.
        /// </summary>
        private readonly byte[] _portSettings = { 0x09, 0x09, 0x09, 0x09, 0x09, 0x09 };
        /// <summary>
        /// Bus protocol byte per port for 0xE5 and 0xE6. Port bytes 0xFF and 0xFE address the
        /// separate default and current values instead of this array.
        /// </summary>
        private readonly byte[] _portBusProt = { 0xB1, 0xB1, 0xB1, 0xB1, 0xB1, 0xB1 };
        /// <summary>
        /// Switch-off settings as (output, index, lower, upper, optional variant). 0xCA removes any
        /// entry with the same output and index before adding, so that pair stays unique, and 0xCB
        /// looks it up.
        /// </summary>
        private readonly List<Tuple<byte, byte, float, float, byte?>> _switchOffValue = new List<Tuple<byte, byte, float, float, byte?>> { Tuple.Create<byte, byte, float, float, byte?>(0, 0x16, 0f, 0f, 0) };
        /// <summary>
        /// Factory temperature sensor data for sensors 1 and 2 at index 0 and 1, written by 0x82
        /// and read by 0x83.
        /// </summary>
        private readonly float[] _tempR0OhmFactory = new float[2];
        private readonly ushort[] _tempTKppmFactory = new ushort[2];
        private readonly byte[] _wirelessMACAddr = new byte[6];
        /// <summary>
        /// Customer serials keyed by slot number, which is the low 7 bits of the selector in 0x61
        /// and 0xF0. Slot 0 is filled in the constructor; other slots exist only after 0xF0 writes
        /// them.
        /// </summary>
        private readonly Dictionary<int, string> _serialCustomer = new Dictionary<int, string>();
        /// <summary>
        /// Null until 0xAF stores a description; 0xB0 sends an empty string until then.
        /// </summary>
        private string _paramOilDesc;
        private string _serialFactory = "FACTORY";
        /// <summary>
        /// The challenge the next password check or write is compared against. A challenge read
        /// sets it, a successful check sets it to 60, and a failed check or a finished write sets
        /// it to 0.
        /// </summary>
        private uint _authLastChallenge;
        private float _airPressureMbar = 1013.2f;
        private uint _BACnet_DeviceID = 2842282;
        /// <summary>
        /// Set by a 0x3F frame for this address. Nothing in this class sets it back, so the device
        /// stays silent to 0x52 for the rest of its lifetime.
        /// </summary>
        private bool _discoverySilenced;
        /// <summary>
        /// Display settings. Mode and measurement list are written by 0xB9 and read by 0xBA;
        /// interval, backlight, contrast and orientation belong to 0xDF, where 0xFF in a write
        /// keeps the current value.
        /// </summary>
        private byte _displayMode;
        private byte _displayActive = 0;
        private byte _displayStatusBarVis = 0;
        private byte _displayDateFormat = 0;
        private byte _displayTimeFormat = 0;
        private byte _CANopenBaud = 9;
        private byte[] _displayMeasValues = { 0xFF, 0xFF, 0xFF, 0xFF };
        private byte _displayInterval = 0xFF;
        private byte _displayBacklight = 100;
        private byte _displayContrast = 50;
        private byte _displayOrientation = 0xFF;
        /// <summary>
        /// Probe slot of each of the five data points, 0xFF meaning none. It is replaced as a whole
        /// when discovery is turned on.
        /// </summary>
        private byte[] _dpProbeId = Enumerable.Repeat((byte)0xFF, 5).ToArray();
        private EthernetState _ethState = EthernetState.ModuleAvailable;
        private byte _ethIPType = 1;
        private float _envRefTemp;
        private float _envRefPres;
        private float _envProcPres;
        private float _envPipeDia;
        private float _envPipeDiaFactory;
        /// <summary>
        /// Bootloader state of the firmware upload command 0xF1. Action 10 enters flash mode and
        /// zeros this state, action 50 checks each block against it, and action 90 leaves flash
        /// mode; actions 30, 40, 50, 90 and 100 are refused while _fwIsBootloader is false.
        /// </summary>
        private ushort _fwBootloaderAwaitingBytes;
        private ushort _fwBootloaderAwaitingCRC;
        private uint _fwBootloaderStartAddr;
        private uint _fwLastWrittenAddress;
        private bool _fwIsBootloader;
        private float _humidityC76pF;
        private ushort _humidityFKppm;
        private float _humidityOffset;
        private float _humidityGain;
        /// <summary>
        /// Written by sub-command 0x01 of log command 0x25 and reported by sub-command 0x00.
        /// </summary>
        private uint _logSampleRate;
        /// <summary>
        /// When true, ReadBytesAsync serves the log stream instead of the command reply,
        /// WriteBytesAsync skips the address filter, and the log command takes its sub-command from
        /// offset 6. ReadBytesAsync turns it on and log command 0x25 turns it off.
        /// </summary>
        private bool _logSendMasterMode;
        /// <summary>
        /// 0xFFFF makes 0x2B answer Command_Unsupported. The constructor replaces it with the
        /// definition's code, and a 0x2B write can set it back to 0xFFFF.
        /// </summary>
        private ushort _modelCode = 0xFFFF;
        private string _modelText = string.Empty;
        private float _paramA;
        private float _paramB;
        /// <summary>
        /// Bus address per probe slot, 0xFF meaning free. The tunnel finds a probe by searching
        /// this array, and a newly seen Modbus probe takes the first 0xFF slot.
        /// </summary>
        private byte[] _probeBusAddr = Enumerable.Repeat((byte)0xFF, 3).ToArray();
        private byte[] _probeNrRetries = new byte[3];
        private ushort[] _probeTimeoutMs = new ushort[3];
        /// <summary>
        /// Time of the last discovery step, null until the first poll after discovery is turned on.
        /// The first poll only records the time, so a probe appears at the earliest on a poll more
        /// than 3 seconds later.
        /// </summary>
        private DateTime? _probeLastTryToGet = null;
        private bool _opticalStatusIndicationLED;
        /// <summary>
        /// Values behind port bytes 0xFF and 0xFE in 0xE5 and 0xE6. The constructor sets the
        /// default from the definition's bus protocol.
        /// </summary>
        private byte _portBusProtDefault = 0xB1;
        private byte _portBusProtCurrent = 0xB1;
        private byte _prodSteps;
        private byte _rtcDaylightSavingMode;
        /// <summary>
        /// Taken from the local clock once at construction. Reads do not advance it, so the
        /// emulated clock stands still until a 0x24 write sets a new time.
        /// </summary>
        private DateTimeOffset _rtcCurrent = DateTime.Now;
        /// <summary>
        /// Zero means discovery is off. A nonzero value locks output configuration writes through
        /// 0x2C and lets 0xEB probe polls add probes over time.
        /// </summary>
        private byte _sensorDiscovery;
        private float _tempR0Ohm;
        private ushort _tempTKppm;
        private float _tempResistanceOffset;
        /// <summary>
        /// Value for option 1 of 0xD6, starting as the 16-bit value 10.
        /// </summary>
        private EE31Value _timeConf = new EE31Value { UInt16 = 10 };
        /// <summary>
        /// Set by 0x53, read by 0x6A and sent as the first data byte of 0x34 and 0x67 replies.
        /// </summary>
        private byte _Unit;
        private string _userText = "Simulation";
        private ushort _wirelessMaxIdleTimeSec = 60;

        /// <summary>
        /// Builds the emulated state from the device definition: identity and protocol values, one
        /// customer serial, mode configuration defaults, measurement values and calibration
        /// entries, a display setup and four log samples. The special model text takes another
        /// path, with a device error, a probe in slot 0 and two display window slots instead of
        /// measurement values built from the configured codes.
        /// </summary>
        public TransmissionLayerEmulation(EmulationSettings settings)
        {
            // A fresh settings object; the baud rate methods change it and UpdatePortSettings can
            // replace it.
            this.PortSettings = new ComPortSettings();
            this.BusAddr = settings.EmulationDevice.BusAddr;
            // Part of equality together with BusAddr; nothing in this class changes it after
            // construction.
            this.InterfaceId = "Emulation";
            _modelText = settings.EmulationDevice.ModelText;
            _Settings = settings;
            _modelCode = settings.EmulationDevice.ModelCode;
            // The definition's protocol becomes the value returned for port byte 0xFF by 0xE6.
            _portBusProtDefault = (byte)settings.EmulationDevice.BusProtocol;
            this.FWRev = settings.EmulationDevice.Firmware.FWRev;
            // Every configured measurement is reported as float. Duplicate codes would make
            // ToDictionary throw.
            _supportedMeasurements = settings.EmulationDevice.Measurements.ToDictionary(x => x, _ => MVDataType.Float);
            // Slot 0 gets a generated serial, so 0x61 has a customer serial to read without any
            // earlier write.
            _serialCustomer.Add(0, GenerateEmulationSerial());
            // 0xFF marks a slot that has no data point assigned.
            _displayWindowSlotDpIdx = Enumerable.Repeat((byte)0xFF, _displayWindowSlotDpIdx.Length).ToArray();
            // These are what 0xD5 returns for these mode bytes before any set; sets for other mode
            // bytes add new entries.
            _modeConfData.Add(0x20, new EE31Value { UInt32 = 3600 });
            _modeConfData.Add(0x22, new EE31Value { Byte = 3 });
            _modeConfData.Add(0x23, new EE31Value { UInt16 = 1000 });
            _modeConfData.Add(0x8C, EE31Value.Byte1);
            _modeConfData.Add(0x83, EE31Value.Byte0);
            _modeConfData.Add(0x84, EE31Value.Byte0);
            _modeConfData.Add(0x89, EE31Value.Byte0);
            _modeConfData.Add(0x82, EE31Value.Byte0);
            _modeConfData.Add(0x8F, EE31Value.Byte0);
            _modeConfData.Add(0x01, EE31Value.Byte1);

            // Only models other than the special one build measurement values from the configured
            // codes.
            if (_modelText != "Sigma 05")
            {
                // Four shared start values: every code in a group uses the same object, so the
                // temperature-like codes start at 20 and the pressure codes at 1013. Each one is
                // copied into _measValues as a float, so later drift is separate per index.
                MeasValue calibTemp = new MeasValue(MVCode.Temperature, MVOrigin.Measured, 20);
                MeasValue calibRH = new MeasValue(MVCode.RelativeHumidity, MVOrigin.Measured, 50);
                MeasValue calibWP = new MeasValue(MVCode.VOC, MVOrigin.Measured, 1000);
                MeasValue calibP = new MeasValue(MVCode.Pressure, MVOrigin.Measured, 1013);
                foreach (MVCode mvCode in _supportedMeasurements.Keys)
                {
                    MeasValue mv = null;
                    switch (mvCode)
                    {
                        case MVCode.Temperature:
                        case MVCode.Temperature1:
                        case MVCode.Hygrometer:
                            mv = calibTemp;
                            calibTemp.EnsureMVCode(mvCode);
                            // Several codes share one calibration entry, so TryAdd keeps the first
                            // one. RelativeHumidity has its own code and uses Add.
                            _calibDate.TryAdd(MVCode.Hygrometer, new DateTime(2000, 1, 1));
                            _calibData.TryAdd(MVCode.Hygrometer, new float[] { 0f, 1f, 0f, 0f });
                            break;
                        case MVCode.RelativeHumidity:
                            mv = calibRH;
                            _calibDate.Add(MVCode.RelativeHumidity, new DateTime(2001, 1, 1));
                            _calibData.Add(MVCode.RelativeHumidity, new float[] { 0f, 1f, 0f, 0f });
                            break;
                        case MVCode.Wellness:
                        case MVCode.VOC:
                            mv = calibWP;
                            _calibDate.TryAdd(MVCode.Wellness, new DateTime(2001, 1, 1));
                            _calibData.TryAdd(MVCode.Wellness, new float[] { 0f, 1f, 0f, 0f });
                            break;
                        case MVCode.AbsPressure:
                        case MVCode.Pressure:
                        case MVCode.PressureDifference:
                            mv = calibP;
                            break;
                        case MVCode.DewPoint:
                        case MVCode.DewPointTemperature:
                            // Dew point codes start at 1, and every code not listed here starts at
                            // 10.
                            mv = new MeasValue(mvCode, MVOrigin.Measured, 1);
                            _calibDate.TryAdd(MVCode.DewPoint, new DateTime(2001, 1, 1));
                            _calibData.TryAdd(MVCode.DewPoint, new float[] { 0f, 1f, 0f, 0f });
                            break;
                        default:
                            mv = new MeasValue(mvCode, MVOrigin.Measured, 10);
                            break;
                    }
                    // Without a converter, the enum value itself is the bus index. Two codes that
                    // map to the same index would make Add throw.
                    byte mvIdx = (byte)(_Settings.EmulationDevice.CmdConverters?.MVCodeToEE31MVIndex(mvCode) ?? (int)mvCode);
                    // The start value is stored as a float. A NaN value never drifts, and reads
                    // set its minimum and maximum to NaN.
                    _measValues.Add(mvIdx, (float?)mv?.Value ?? float.NaN);
                    _measValuesMin.Add(mvIdx, float.MaxValue);
                    _measValuesMax.Add(mvIdx, float.MinValue);
                }
                // The temperature calibration code is answered as a measurement too: an adjustment starts from its value.
                if (_calibData.ContainsKey(MVCode.Hygrometer) && _measValues.TryAdd((byte)MVCode.Hygrometer, (float)calibTemp.Value))
                {
                    // Only added when TryAdd took the key, so a hygrometer index the loop already
                    // created keeps its own minimum and maximum.
                    _measValuesMin.Add((byte)MVCode.Hygrometer, float.MaxValue);
                    _measValuesMax.Add((byte)MVCode.Hygrometer, float.MinValue);
                }

                // One supported measurement gives display mode 0x81, two or more give 0x83. Only
                // the first two are shown.
                if (settings.EmulationDevice.HasDisplay)
                {
                    if (_supportedMeasurements.Count > 0)
                    {
                        _displayMode = 0x81;
                        _displayMeasValues[0] = (byte)_supportedMeasurements.Keys.ElementAt(0);
                    }
                    if (_supportedMeasurements.Count > 1)
                    {
                        _displayMode = 0x83;
                        _displayMeasValues[1] = (byte)_supportedMeasurements.Keys.ElementAt(1);
                    }
                }
            }
            else
                _deviceErrors.Add(new DeviceErrorItem(13, 1, 2, true));

            // Four log samples at fixed offsets from now, each with two values, so the log is not
            // empty at start-up.
            _logSampleTimes.Add(DateTime.UtcNow - new TimeSpan(3, 30, 0));
            _logSampleTimes.Add(DateTime.UtcNow - new TimeSpan(2, 20, 0));
            _logSampleTimes.Add(DateTime.UtcNow - new TimeSpan(1, 10, 0));
            _logSampleTimes.Add(DateTime.UtcNow);
            // The values are keyed by the very timestamps in the list, two values per sample; 0x14
            // takes its values-per-sample count from the first sample only.
            _logValues.Add(_logSampleTimes[0], new List<float> { 10f, 40f });
            _logValues.Add(_logSampleTimes[1], new List<float> { 20f, 30f });
            _logValues.Add(_logSampleTimes[2], new List<float> { 30f, 20f });
            _logValues.Add(_logSampleTimes[3], new List<float> { 40f, 10f });

            if (_modelText == "Sigma 05")
            {
                // Probe slot 0 is filled at start-up with address 0xEA. SetProbe also creates data
                // points 0 and 1 and measurement values at index 0 and 1, which display window
                // slots 0 and 1 then point to.
                SetProbe(0, 0xEA, "EE072RHT");
                _displayActive = 1;
                _displayWindowSlotEnabled[0] = 1;
                _displayWindowSlotDpIdx[0] = 0;
                _displayWindowSlotDpVariant[0] = 1;
                _displayWindowSlotDpPrecision[0] = 2;
                _displayWindowSlotEnabled[1] = 1;
                _displayWindowSlotDpIdx[1] = 1;
                _displayWindowSlotDpVariant[1] = 1;
                _displayWindowSlotDpPrecision[1] = 1;
            }
        }

        #region ITransmissionLayer members

        /// <summary>
        /// Changed only by command 0x50. Replies built through the instance PrepareReply overloads
        /// carry its current value.
        /// </summary>
        public ushort BusAddr { get; private set; }
        /// <summary>
        /// Created with one slot, so at most one holder at a time. This class itself never waits on
        /// it or releases it.
        /// </summary>
        public SemaphoreSlim CommunicationLock { get; } = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The default 1000000 goes out as 1, 0, 0 in 0x37 and 0x64, which split the value into
        /// millions, thousands and units. The constructor replaces it with the definition's
        /// revision.
        /// </summary>
        public uint FWRev { get; set; } = 1000000;
        /// <summary>
        /// Follows the same mode switch as ReadBytesAsync, so it reports the size of the queue the
        /// next read would drain.
        /// </summary>
        public int BytesToRead => _logSendMasterMode ? _logDataToSend.Count : _cmdReply.Count;
        /// <summary>
        /// Writes complete inside WriteBytesAsync, so nothing ever waits to be sent.
        /// </summary>
        public int BytesToWrite => 0;
        public bool Connected => true;
        public string InterfaceId { get; private set; }
        public bool IsUniAdapter => false;
        public ComPortSettings PortSettings { get; private set; }
        public bool IsOmniportTunnel => false;

        /// <summary>
        /// Waits 50 ms even when EmulateTimings is off, because it sleeps directly instead of going
        /// through SleepAsync.
        /// </summary>
        public void Disconnect() => Thread.Sleep(50);
        public void EnsureConnection() { }

        /// <summary>
        /// Equality and hash use BusAddr and InterfaceId. Command 0x50 can change BusAddr, which
        /// changes the hash code.
        /// </summary>
        public override bool Equals(object obj) => obj is TransmissionLayerEmulation o && this.BusAddr == o.BusAddr && this.InterfaceId == o.InterfaceId;

        /// <summary>
        /// Combines the same two members that Equals compares, with one multiply-and-add step each,
        /// so equal instances give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -1168025821;
            hashCode = (hashCode * -1521134295) + this.BusAddr.GetHashCode();
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.InterfaceId);
            return hashCode;
        }

        /// <summary>
        /// Copies up to count bytes into buffer from offset on and returns the number copied. It
        /// never waits for data: a read before any request, or after a request that got no reply,
        /// returns 0 at once unless log data is waiting.
        /// </summary>
        public async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count)
        {
            // bytesRead is a write position in buffer, so the count returned is bytesRead minus
            // offset. With offset 4 and three bytes copied, bytesRead ends at 7 and the result is
            // 3.
            int bytesRead = offset;
            // In log master mode, bytes come from the pending log stream instead of the command
            // reply. Neither queue is ever read past what it holds, so the result can be smaller
            // than count.
            for (int numBytesToRead = _logSendMasterMode ? Math.Min(count, _logDataToSend.Count) : Math.Min(count, _cmdReply.Count); numBytesToRead > 0; numBytesToRead--)
                buffer[bytesRead++] = _logSendMasterMode ? _logDataToSend.Dequeue() : _cmdReply.Dequeue();

            // Once the command reply is drained and log data is waiting, later reads switch to the
            // log stream. That stream was queued by log command 0x14 or 0x1E.
            if (_cmdReply.Count == 0 && _logDataToSend.Count > 0)
                _logSendMasterMode = true;

            // The task is already complete, so the whole method runs synchronously.
            return await Task.FromResult(bytesRead - offset);
        }

        /// <summary>
        /// Every emulated delay goes through here, so with EmulateTimings off requests are answered
        /// without waiting.
        /// </summary>
        public async Task SleepAsync(int milliSeconds)
        {
            if (_Settings.EmulateTimings)
                await Task.Delay(milliSeconds);
        }

        /// <summary>
        /// Handles one whole request: it clears the old reply, checks size and checksum, filters by
        /// address, applies FirstReturnNAK, tries the definition's own commands and EEPROM values,
        /// and otherwise dispatches on the command byte. Each handler builds replyBytes, sets a NAK
        /// code or returns with no reply; the end of the method turns that into the queued reply
        /// plus checksum.
        /// </summary>
        public async Task WriteBytesAsync(byte[] buffer, int offset, int count)
        {
            // Drops any reply still unread from the previous request. A pending log stream in
            // _logDataToSend is kept.
            _cmdReply.Clear();
            // Works on a copy of just the written bytes, so every offset below counts from the
            // start of the frame.
            buffer = buffer.Skip(offset).Take(count).ToArray();

            // Emulated transmission time of 30 ms, skipped when EmulateTimings is off.
            await SleepAsync(30);

            // Stays null when a handler only sets a NAK code or breaks without building a reply;
            // the end of the method then sends a NAK.
            byte[] replyBytes = null;
            EE31NAKError nak = EE31NAKError.None;

            if (buffer.Length > 2)
            {
                // The frame is address (2 bytes), command, length, then 'length' data bytes and a
                // one-byte CRC, so its full size is length + 5. A length byte of 10 means a
                // 15-byte frame.
                int minLen = buffer[3] + 5;
                int tmpLen = minLen;

                // For firmware data packets (command 0xF1, action 0x32 = 50), the raw block
                // follows the CRC. Its size is the 16-bit value at offset 10. With length 10 and
                // 128 data bytes, minLen is 15 + 128 = 143, but the CRC is still checked only over
                // the first 14 bytes.
                if (buffer[2] == 0xF1 && buffer[4] == 0x32)
                    minLen += ByteConverter.ToUInt16(buffer, 10);

                if (buffer.Length < 5)
                    nak = EE31NAKError.Invalid_Parameter;
                else if (minLen != buffer.Length)
                    nak = EE31NAKError.Invalid_Parameter;
                else if (CrcEE31.Get(buffer.Take(tmpLen - 1)) != buffer[tmpLen - 1])
                    nak = EE31NAKError.Invalid_Parameter;
                else
                {
                    // Placeholder with an empty payload, rebuilt with the real payload once the
                    // address and FirstReturnNAK checks have passed.
                    var cmdData = new { cmd = buffer[2], cmdPayload = new byte[] { } };
                    ushort busAddr = ByteConverter.ToUInt16(buffer, 0);

                    // Module info (0x52) is answered whatever address it carries, so a scan can
                    // find the device before its address is known. In log master mode, address
                    // filtering is skipped altogether.
                    if (busAddr != BusAddr && !_logSendMasterMode && cmdData.cmd != 0x52)
                    {
                        if (Logger.IsEnabled(LogLevel.Debug))
                            Logger.LogDebug("Command {cmd:X2} is addressed to: {addr:X4} (we are: {BusAddr:X4})", cmdData.cmd, busAddr, BusAddr);
                        // A frame for another address gets no reply, not even a NAK, so the reply
                        // queue stays empty and a read returns 0.
                        return;
                    }
                    else
                    {
                        bool returnNAK = false;

                        // With FirstReturnNAK, the first frame of each command code gets a NAK and
                        // every later one is processed. The retry logic of a client can be tested
                        // this way. The counter is kept per command code for the whole lifetime of
                        // this object.
                        if (_Settings.FirstReturnNAK)
                        {
                            if (_cmdAttempts.ContainsKey(cmdData.cmd))
                            {
                                // Later frames of the same code only raise the counter and are
                                // processed normally.
                                _cmdAttempts[cmdData.cmd]++;
                            }
                            else
                            {
                                returnNAK = true;
                                _cmdAttempts.Add(cmdData.cmd, 0);
                            }
                        }

                        if (returnNAK)
                            nak = EE31NAKError.Invalid_Parameter;
                        else
                        {
                            // For a normal frame the payload is exactly the data bytes between the
                            // length byte and the checksum. Many handlers below still index into
                            // buffer directly, where data starts at offset 4.
                            cmdData = new
                            {
                                cmd = cmdData.cmd,
                                cmdPayload = buffer.Skip(4).Take(buffer.Length - 5).ToArray()
                            };

                            // Commands from the device definition take precedence over everything
                            // built in here. Single throws if two emulated commands claim the same
                            // frame.
                            if (_Settings.EmulationDevice is IEmulationCommands customEmuCmds
                                && customEmuCmds.EmulatedCommands.Any(x => x.HasCommand(cmdData.cmd, cmdData.cmdPayload)))
                            {
                                var cmd = customEmuCmds.EmulatedCommands.Single(x => x.HasCommand(cmdData.cmd, cmdData.cmdPayload));
                                EmulationResponse response = cmd.GetResponsePayload(cmdData.cmd, cmdData.cmdPayload);
                                // A custom command answers with its payload in an ACK, or with its
                                // own NAK code when it reports one.
                                if (response.ErrorCode == EE31NAKError.None)
                                    replyBytes = PrepareReply(cmdData.cmd, response.Payload);
                                else
                                    nak = response.ErrorCode;
                            }
                            else if (_Settings.EmulationDevice is IEmulationEEPROMValues eepromDim
                                && eepromDim.EEPROMValues.CmdGet == cmdData.cmd)
                            {
                                // The EEPROM address is the first two data bytes; the definition's
                                // value store decides the data returned and any NAK code.
                                ushort addr = ByteConverter.ToUInt16(cmdData.cmdPayload, 0);
                                EE31NAKError ret = eepromDim.EEPROMValues.GetCmdData(addr, out byte[] data);

                                if (ret == EE31NAKError.None)
                                    replyBytes = PrepareReply(cmdData.cmd, data);
                                else
                                    nak = ret;
                            }
                            else if (_Settings.EmulationDevice is IEmulationEEPROMValues eepromDim2 && eepromDim2.EEPROMValues.CmdSet == cmdData.cmd)
                            {
                                EE31NAKError ret = eepromDim2.EEPROMValues.SetCmdData(cmdData.cmdPayload);

                                if (ret == EE31NAKError.None)
                                {
                                    // Runs only after a successful store, so the definition's
                                    // follow-up handling never sees a rejected write. The ACK
                                    // carries no data.
                                    eepromDim2.CustomValueHandling();
                                    replyBytes = PrepareReply(cmdData.cmd, 0);
                                }
                                else
                                    nak = ret;
                            }
                            else
                                switch (cmdData.cmd)
                                {
                                    #region System and HMI commands

                                    // Reply: entry count, then per entry a length byte, component,
                                    // category, type, attribute bytes, text length and text. The
                                    // length byte counts only the three fixed bytes and the
                                    // attributes; for the last entry it is 3, with no attributes
                                    // and a text length of 0.
                                    case 0x1C: // Measurement value description
                                        {
                                            List<byte> replyData = new List<byte> { (byte)_descComp.Length };
                                            for (int i = 0; i < _descComp.Length; i++)
                                            {
                                                replyData.Add((byte)(3 + _descAttr[i].Length));
                                                replyData.Add(_descComp[i]);
                                                replyData.Add(_descCat[i]);
                                                replyData.Add(_descType[i]);
                                                if (_descAttr[i].Length != 0)
                                                    replyData.AddRange(_descAttr[i]);
                                                replyData.Add((byte)(string.IsNullOrEmpty(_descText[i]) ? 0 : _descText[i].Length));
                                                if (!string.IsNullOrEmpty(_descText[i]))
                                                    StringHelper.AddStringToByteList(_descText[i], replyData, 0);
                                            }
                                            replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;

                                    // Available only when the device definition implements
                                    // parameter storage; otherwise the command is unsupported.
                                    // Byte 4 selects write (0x10), read by indices (0x00), read a
                                    // range (0x01) or a chunked read of everything (0x02 to start,
                                    // 0x03 to continue).
                                    case 0x1D: // Get/Set User Parameters
                                        {
                                            var parameterDevice = _Settings.EmulationDevice as IEmulationParameterStorage;
                                            if (parameterDevice != null)
                                            {
                                                if (buffer[4] == 0x10) // write parameter
                                                {
                                                    // Write frame: parameter index in bytes 5 to 8, data
                                                    // from byte 9. Its size must equal the stored size,
                                                    // which is the frame minus 10 bytes.
                                                    int paramIdx = ByteConverter.ToInt32(buffer, 5);

                                                    if (parameterDevice.ParameterStorage.TryGetValue(paramIdx, out byte[] data)
                                                        && data.Length == (buffer.Length - 10))
                                                    {
                                                        // The stored entry is a new array copied from offset
                                                        // 9 of the frame, with the same size as the old one.
                                                        var bytesToWrite = new byte[data.Length];
                                                        Array.Copy(buffer, 9, bytesToWrite, 0, data.Length);

                                                        parameterDevice.ParameterStorage[paramIdx] = bytesToWrite;
                                                        replyBytes = PrepareReply(cmdData.cmd, 0);
                                                    }
                                                    else
                                                        nak = EE31NAKError.Invalid_Parameter;
                                                }
                                                else if (buffer[4] == 0x00) // read by index
                                                {
                                                    var dataBytes = new List<byte>();

                                                    // Each 4-byte group after the action byte is a
                                                    // parameter index, read up to the checksum. Any
                                                    // unknown index rejects the whole request, so no
                                                    // partial data is sent.
                                                    for (int i = 5; i < buffer.Length - 1; i += 4)
                                                    {
                                                        int paramIdx = ByteConverter.ToInt32(buffer, i);

                                                        if (parameterDevice.ParameterStorage.TryGetValue(paramIdx, out byte[] data))
                                                        {
                                                            // The total of one reply stays below 249 bytes. A
                                                            // request that goes over gets a NAK instead of a
                                                            // truncated reply.
                                                            if ((dataBytes.Count + data.Length) < 249)
                                                                dataBytes.AddRange(data);   // extend the return array with the request of the client
                                                            else
                                                            {
                                                                nak = EE31NAKError.Invalid_Parameter;
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            nak = EE31NAKError.Invalid_Parameter;
                                                            break;
                                                        }
                                                    }
                                                    if (nak == EE31NAKError.None)
                                                        replyBytes = PrepareReply(cmdData.cmd, dataBytes);
                                                }
                                                else if (buffer[4] == 0x01) // read range of indexes
                                                {
                                                    var fromToIdx = new
                                                    {
                                                        fromIndex = ByteConverter.ToInt32(buffer, 5),
                                                        toIndex = ByteConverter.ToInt32(buffer, 9)
                                                    };
                                                    var dataBytes = new List<byte>();

                                                    // The lower bound is inclusive and the upper bound
                                                    // exclusive. An empty range gives an ACK with no
                                                    // data.
                                                    foreach (var item in parameterDevice.ParameterStorage.Where(x => x.Key >= fromToIdx.fromIndex && x.Key < fromToIdx.toIndex))
                                                        dataBytes.AddRange(item.Value);

                                                    replyBytes = PrepareReply(cmdData.cmd, dataBytes);
                                                }
                                                else if (buffer[4] == 0x02 || buffer[4] == 0x03) // read continuous
                                                {
                                                    // 1 skips the entry sent last in the previous chunk,
                                                    // so 0x03 starts right after it.
                                                    int skipVal = 1;

                                                    if (buffer[4] == 0x02) // read first set
                                                    {
                                                        // 0x02 restarts at the first stored entry and
                                                        // includes it, so LastBulkReadIndex is reset before
                                                        // the loop.
                                                        var firstItem = parameterDevice.ParameterStorage.First();
                                                        parameterDevice.LastBulkReadIndex = firstItem.Key;
                                                        skipVal = 0;
                                                    }

                                                    var dataBytes = new List<byte>();

                                                    // Continuation resumes after the last index sent,
                                                    // following the enumeration order of the storage.
                                                    // 0x02 restarts from the first entry.
                                                    foreach (var item in parameterDevice.ParameterStorage.SkipWhile(x => x.Key != parameterDevice.LastBulkReadIndex).Skip(skipVal))
                                                    {
                                                        // A chunk ends at the first entry that would bring
                                                        // it to 249 bytes; that entry then opens the next
                                                        // 0x03 chunk. Once everything is sent, 0x03 answers
                                                        // with an empty ACK.
                                                        if ((dataBytes.Count + item.Value.Length) < 249)
                                                        {
                                                            dataBytes.AddRange(item.Value); // extend the return array with the request of the client
                                                            parameterDevice.LastBulkReadIndex = item.Key;
                                                        }
                                                        else
                                                            break;
                                                    }

                                                    replyBytes = PrepareReply(cmdData.cmd, dataBytes);
                                                }
                                            }
                                            else
                                                nak = EE31NAKError.Command_Unsupported;
                                        }
                                        break;

                                    #endregion

                                    #region EE31 base

                                    // Byte 4 selects write (0x01) or read (any other value), and
                                    // byte 5 must be 0. A write carries hour, minute, second, day,
                                    // month, a 16-bit year, a 32-bit UTC offset and the daylight
                                    // saving mode from offset 6.
                                    case 0x24: // RTC
                                        {
                                            if (buffer.Length < 7 || buffer[5] != 0x00)
                                                nak = EE31NAKError.Invalid_Parameter;
                                            else
                                            {
                                                if (buffer[4] == 0x01) // Write module RTC
                                                {
                                                    if (buffer.Length < 19)
                                                        nak = EE31NAKError.Invalid_Parameter;

                                                    byte hour = buffer[6];
                                                    byte min = buffer[7];
                                                    byte sec = buffer[8];
                                                    byte day = buffer[9];
                                                    byte month = buffer[10];
                                                    ushort year = ByteConverter.ToUInt16(buffer, 11);
                                                    int utcOffset = ByteConverter.ToInt32(buffer, 13);
                                                    _rtcDaylightSavingMode = buffer[17];

                                                    // The UTC offset is signed seconds. 3600 gives
                                                    // +01:00.
                                                    _rtcCurrent = new DateTimeOffset(year, month, day, hour, min, sec, new TimeSpan(0, 0, utcOffset));
                                                    // The write reply has one data byte after the ACK,
                                                    // left at 0.
                                                    replyBytes = PrepareReply(cmdData.cmd, 1);
                                                }
                                                else // Read module RTC
                                                {
                                                    // The 19 data bytes are two zero bytes, a float 0 at
                                                    // offset 7, hour, minute, second, day and month at
                                                    // 11 to 15, the year at 16, the UTC offset in
                                                    // seconds at 18, the stored daylight saving mode at
                                                    // 22 and the computed daylight saving flag at 23.
                                                    replyBytes = PrepareReply(cmdData.cmd, 19);
                                                    replyBytes[5] = 0;
                                                    replyBytes[6] = 0;
                                                    ByteConverter.CopyToArray(0f, replyBytes, 7);
                                                    replyBytes[11] = (byte)_rtcCurrent.Hour;
                                                    replyBytes[12] = (byte)_rtcCurrent.Minute;
                                                    replyBytes[13] = (byte)_rtcCurrent.Second;
                                                    replyBytes[14] = (byte)_rtcCurrent.Day;
                                                    replyBytes[15] = (byte)_rtcCurrent.Month;
                                                    ByteConverter.CopyToArray((ushort)_rtcCurrent.Year, replyBytes, 16);
                                                    TimeSpan utcOffset = _rtcCurrent.Offset;
                                                    ByteConverter.CopyToArray((int)utcOffset.TotalSeconds, replyBytes, 18);
                                                    replyBytes[22] = _rtcDaylightSavingMode;
                                                    replyBytes[23] = 0;

                                                    #region Daylight saving time

                                                    // The time zone lookup can throw on systems that
                                                    // lack these IDs. The DST flag then stays 0.
                                                    try
                                                    {
                                                        // Daylight saving is checked against the stored time
                                                        // for modes 1 and 2 only; any other mode leaves byte
                                                        // 23 at 0.
                                                        if (_rtcDaylightSavingMode == 0x01) // Europe
                                                        {
                                                            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById("GMT Standard Time");
                                                            replyBytes[23] = (byte)(zone.IsDaylightSavingTime(_rtcCurrent) ? 1 : 0);
                                                        }
                                                        else if (_rtcDaylightSavingMode == 0x02) // USA
                                                        {
                                                            TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time");
                                                            replyBytes[23] = (byte)(zone.IsDaylightSavingTime(_rtcCurrent) ? 1 : 0);
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    #endregion
                                                }
                                            }
                                        }
                                        break;

                                    // Log commands. Sub-commands 0x14 and 0x1E build a separate
                                    // message for the log stream, which ReadBytesAsync hands out
                                    // once the normal reply has been read.
                                    case 0x25: // Log data
                                        {
                                            if (buffer.Length < 6)
                                                nak = EE31NAKError.Invalid_Parameter;
                                            else
                                            {
                                                // In log master mode the sub-command sits two bytes
                                                // later, at offset 6 rather than 4.
                                                byte cmd = _logSendMasterMode ? buffer[6] : buffer[4];
                                                // The reply starts with 0x00 and the echoed
                                                // sub-command; only sub-commands 0x00 and 0x0A add
                                                // data after that.
                                                var replyData = new List<byte> { 0x00, cmd };

                                                #region EE31 commands

                                                switch (cmd)
                                                {
                                                    case 0x00: // read logging interval
                                                        ByteConverter.AppendToList(_logSampleRate, replyData);
                                                        break;
                                                    case 0x01: // set logging interval
                                                        // The new interval is the 32-bit value at offset 5,
                                                        // right after the sub-command.
                                                        _logSampleRate = ByteConverter.ToUInt32(buffer, 5);
                                                        break;
                                                    case 0x02: // erase log data
                                                        _logSampleTimes.Clear();
                                                        _logValues.Clear();
                                                        break;
                                                    // Reply data: sample count, the reported capacity,
                                                    // then the earliest and latest sample time as whole
                                                    // seconds since the Unix epoch, both 0 when there
                                                    // are no samples.
                                                    case 0x0A: // actual value of the log data command set
                                                        var origTimes = _logSampleTimes;
                                                        ByteConverter.AppendToList(_logSampleTimes.Count, replyData);
                                                        ByteConverter.AppendToList(_logMaxSamples, replyData);
                                                        var orderedTimes = origTimes.OrderBy(d => d);
                                                        var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                                        ByteConverter.AppendToList((UInt32)(orderedTimes.Count() > 0 ? (orderedTimes.First() - epoch).TotalSeconds : 0), replyData);
                                                        ByteConverter.AppendToList((UInt32)(orderedTimes.Count() > 0 ? (orderedTimes.Last() - epoch).TotalSeconds : 0), replyData);
                                                        break;
                                                    case 0x14: // list data
                                                        // This frame is sent unprompted in master mode. Byte
                                                        // 3 is its length field. It starts at 5 and grows by
                                                        // 4 for each timestamp and each value. Four samples
                                                        // of two values each give 5 + 4 * (4 + 8) = 53. The
                                                        // byte wraps above 255.
                                                        var dataBytes = new List<byte> { buffer[0], buffer[1], buffer[2], 0x05, 0x1E, 0x00, 0x00, (byte)_logSampleTimes.Count, (byte)(_logSampleTimes.Count > 0 ? _logValues[_logSampleTimes[0]].Count : 0) };
                                                        // Sample triggers start
                                                        var epoch2 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                                        // Samples go out in list order, each as its
                                                        // timestamp in seconds since the Unix epoch followed
                                                        // by all its values as floats. Unlike the first and
                                                        // last times of 0x0A, which come from a sorted copy,
                                                        // nothing is sorted here.
                                                        foreach (var item in _logSampleTimes)
                                                        {
                                                            ByteConverter.AppendToList((UInt32)(item - epoch2).TotalSeconds, dataBytes);
                                                            dataBytes[3] = (byte)(dataBytes[3] + 4);

                                                            foreach (var val in _logValues[item])
                                                            {
                                                                ByteConverter.AppendToList(val, dataBytes);
                                                                dataBytes[3] = (byte)(dataBytes[3] + 4);
                                                            }
                                                        }
                                                        // Sample triggers end

                                                        _logDataToSend.Clear();
                                                        // The log stream is checked with a plain 8-bit byte
                                                        // sum that wraps on overflow, not with the CrcEE31
                                                        // used for command replies.
                                                        byte crc8 = 0;
                                                        foreach (byte b in dataBytes)
                                                        {
                                                            _logDataToSend.Enqueue(b);
                                                            crc8 += b;
                                                        }
                                                        _logDataToSend.Enqueue(crc8);
                                                        // The ACK for 0x14 goes to the normal reply queue;
                                                        // the list follows on the log stream once that reply
                                                        // has been read.
                                                        break;
                                                    // Reason byte: 0x04 when log data is still queued or
                                                    // byte 8 is neither 1 nor 2, 0x02 when byte 8 is 2,
                                                    // and 0x03 otherwise.
                                                    case 0x1E: // clear bus line
                                                        byte reason = 0x03;
                                                        if (_logDataToSend.Count > 0)
                                                            reason = 0x04;
                                                        else if (buffer[8] == 0x01 || buffer[8] == 0x02)
                                                        {
                                                            if (buffer[8] == 0x02)
                                                                reason = 0x02;
                                                        }
                                                        else
                                                            reason = 0x04;

                                                        // The message echoes the request's address and
                                                        // command bytes, then length 3 covering the fixed
                                                        // bytes 0x28 and 0x00 and the reason; the byte sum
                                                        // follows.
                                                        var msg = new List<byte>
                                                        {
                                                            buffer[0], buffer[1], buffer[2],
                                                            0x03,
                                                            0x28,
                                                            0x00,
                                                            reason
                                                        };

                                                        // If master mode is off, the first ReadBytesAsync
                                                        // after this request returns 0 bytes and only
                                                        // switches to the log stream; the next read delivers
                                                        // the message.
                                                        _logDataToSend.Clear();
                                                        byte crc82 = 0;
                                                        foreach (byte b in msg)
                                                        {
                                                            _logDataToSend.Enqueue(b);
                                                            crc82 += b;
                                                        }
                                                        _logDataToSend.Enqueue(crc82);
                                                        // Returns without a command reply. The message is
                                                        // delivered only through the log stream once
                                                        // ReadBytesAsync switches to master mode.
                                                        return;
                                                    case 0x28: // start master data transmission
                                                        _logSendMasterMode = false;
                                                        _logDataToSend.Clear();
                                                        // Leaves master mode and drops the pending stream.
                                                        // No reply is sent.
                                                        return;
                                                    default:
                                                        nak = EE31NAKError.Invalid_Parameter;
                                                        break;
                                                }

                                                #endregion

                                                // Any log command handled here ends master mode. A
                                                // failed one also throws away the pending stream.
                                                _logSendMasterMode = false;

                                                // On success the ACK carries 0x00, the echoed
                                                // sub-command and any read data.
                                                if (nak == EE31NAKError.None)
                                                    replyBytes = PrepareReply(cmdData.cmd, replyData);
                                                else
                                                    _logDataToSend.Clear();
                                            }
                                        }
                                        break;

                                    // Byte 5 must be 0, byte 4 selects read (0) or write (1), and
                                    // byte 6 the block: 0 state, 1 MAC, 2 IP settings. A read
                                    // reply is 0x00 plus the block; a write reply is 0x00 alone.
                                    case 0x26: // Ethernet data
                                        {
                                            var replyData = new List<byte> { 0x00 };
                                            if (buffer[5] > 0)
                                                nak = EE31NAKError.Invalid_Parameter;
                                            else
                                            {
                                                if (buffer[4] == 0) // READ
                                                {
                                                    if (buffer[6] == 0)
                                                        ByteConverter.AppendToList((uint)_ethState, replyData);
                                                    else if (buffer[6] == 1)
                                                        replyData.AddRange(_ethMAC);
                                                    else if (buffer[6] == 2)
                                                    {
                                                        // Block 2 is the IP type byte followed by IP, subnet
                                                        // mask, gateway and DNS, 4 bytes each, 17 bytes in
                                                        // all; a write reads them from offset 7 in the same
                                                        // order.
                                                        replyData.Add(_ethIPType);
                                                        replyData.AddRange(_ethIP);
                                                        replyData.AddRange(_ethSubnetMask);
                                                        replyData.AddRange(_ethGateway);
                                                        replyData.AddRange(_ethDNS);
                                                    }
                                                    else
                                                        nak = EE31NAKError.Invalid_Parameter;
                                                }
                                                else if (buffer[4] == 1) // WRITE
                                                {
                                                    if (buffer[6] == 0)
                                                        _ethState = (EthernetState)(uint)ByteConverter.ToInt32(buffer, 7);
                                                    else if (buffer[6] == 1)
                                                        Array.Copy(buffer, 7, _ethMAC, 0, 6);
                                                    else if (buffer[6] == 2)
                                                    {
                                                        _ethIPType = buffer[7];
                                                        Array.Copy(buffer, 8, _ethIP, 0, 4);
                                                        Array.Copy(buffer, 12, _ethSubnetMask, 0, 4);
                                                        Array.Copy(buffer, 16, _ethGateway, 0, 4);
                                                        Array.Copy(buffer, 20, _ethDNS, 0, 4);
                                                    }
                                                    else
                                                        nak = EE31NAKError.Invalid_Parameter;
                                                }
                                                else
                                                    nak = EE31NAKError.Invalid_Parameter;
                                            }
                                            if (nak == EE31NAKError.None)
                                                replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;

                                    case 0x2B: // HW Code
                                        // Byte 4 reads (0) or writes (1) the 16-bit code at offset
                                        // 5; both reply 0x00, and a read adds the code. Writing
                                        // 0xFFFF makes later requests unsupported.
                                        if (_modelCode == 0xFFFF)
                                            nak = EE31NAKError.Command_Unsupported;
                                        else
                                        {
                                            var replyData = new List<byte> { 0x00 };
                                            if (buffer[4] == 0x00)
                                                ByteConverter.AppendToList(_modelCode, replyData);
                                            else if (buffer[4] == 0x01)
                                                _modelCode = ByteConverter.ToUInt16(buffer, 5);
                                            else
                                            {
                                                nak = EE31NAKError.Invalid_Parameter;
                                                break;
                                            }
                                            replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;

                                    // Byte 4 is the 1-based output number and byte 5 the new mode;
                                    // the rest depends on the mode. The mode is stored before its
                                    // fields are parsed, so an unknown mode stays stored even
                                    // though the request gets a NAK.
                                    case 0x2C: // Set output configuration
                                        {
                                            if (buffer[4] < 0x01)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            if (_sensorDiscovery != 0x00)
                                            { nak = EE31NAKError.Command_Locked; break; }

                                            int idx = buffer[4] - 1;
                                            if (idx >= _outputMode.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            int pos = 5;
                                            _outputMode[idx] = buffer[pos++];
                                            // Mode 0xFF stores only the mode; no relay byte or
                                            // fields are read, and 0x2D then sends the mode alone.
                                            if (_outputMode[idx] != 0xFF)
                                            {
                                                // Only the low nibble comes from the request. The
                                                // high nibble of the stored relay configuration is
                                                // kept.
                                                _outputRelayStateConfig[idx] = (byte)((buffer[pos++] & 0x0F) | (_outputRelayStateConfig[idx] & 0xF0));

                                                // Modes 0 and 1: relay byte, measurement code or
                                                // index, four floats from offset 8, then an optional
                                                // variant byte and an optional error indicator with
                                                // a 4-byte value.
                                                if (_outputMode[idx] == 0 || _outputMode[idx] == 1)
                                                {
                                                    _outputMVCodeOrIndex[idx] = buffer[pos++];
                                                    _outputFloatFields[idx][0] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    _outputFloatFields[idx][1] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    _outputFloatFields[idx][2] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    _outputFloatFields[idx][3] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    // Variant and error indicator are read only on
                                                    // outputs that have them (non-null) and only when
                                                    // the frame still has bytes before its CRC.
                                                    if (pos + 1 < buffer.Length && _outputVariant[idx].HasValue)
                                                        _outputVariant[idx] = buffer[pos++];
                                                    if (pos + 1 < buffer.Length && _outputErrorIndicator[idx].HasValue)
                                                    {
                                                        _outputErrorIndicator[idx] = buffer[pos++] != 0;
                                                        if (pos + 4 < buffer.Length)
                                                            _outputErrorIndicatorValue[idx] = ByteConverter.ToFloat(buffer, pos);
                                                    }
                                                }
                                                else if (_outputMode[idx] == 0x10 || _outputMode[idx] == 0x11 || _outputMode[idx] == 0x20)
                                                {
                                                    // Relay modes 0x10, 0x11 and 0x20 share this layout;
                                                    // 0x11 adds two more floats, and the error value
                                                    // here is a single byte stored as 0 or 1.
                                                    _outputMVCodeOrIndex[idx] = buffer[pos++];
                                                    _outputFloatFields[idx][0] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    _outputFloatFields[idx][1] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    _outputFloatFields[idx][2] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    _outputFloatFields[idx][3] = ByteConverter.ToFloat(buffer, pos);
                                                    pos += 4;
                                                    if (_outputMode[idx] == 0x11)
                                                    {
                                                        _outputFloatFields[idx][4] = ByteConverter.ToFloat(buffer, pos);
                                                        pos += 4;
                                                        _outputFloatFields[idx][5] = ByteConverter.ToFloat(buffer, pos);
                                                        pos += 4;
                                                    }
                                                    if (pos + 1 < buffer.Length && _outputVariant[idx].HasValue)
                                                        _outputVariant[idx] = buffer[pos++];
                                                    if (pos + 1 < buffer.Length && _outputErrorIndicator[idx].HasValue)
                                                    {
                                                        _outputErrorIndicator[idx] = buffer[pos++] != 0;
                                                        if (pos + 1 < buffer.Length)
                                                            _outputErrorIndicatorValue[idx] = buffer[pos] != 0 ? 1 : 0;
                                                    }
                                                }
                                                else if (_outputMode[idx] == 0x12)
                                                {
                                                    // Mode 0x12 carries only the error indicator and,
                                                    // when it is set, one value byte.
                                                    _outputErrorIndicator[idx] = buffer[pos++] != 0;
                                                    if (_outputErrorIndicator[idx].Value)
                                                        _outputErrorIndicatorValue[idx] = buffer[pos] != 0 ? 1 : 0;
                                                }
                                                else
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                            }
                                            // The ACK carries one zero data byte.
                                            replyBytes = PrepareReply(cmdData.cmd, 1);
                                        }
                                        break;

                                    // The reply is 0x00 and the mode, then that mode's fields in
                                    // the 0x2C order. Modes 0 and 1 send a 0 byte where the relay
                                    // modes send the stored relay configuration.
                                    case 0x2D: // Get output configuration
                                        {
                                            if (buffer[4] < 0x01)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            int idx = buffer[4] - 1;
                                            if (idx >= _outputMode.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            var replyData = new List<byte> { 0x00, _outputMode[idx] };
                                            if (_outputMode[idx] == 0 || _outputMode[idx] == 1)
                                            {
                                                replyData.Add(0x00);
                                                replyData.Add(_outputMVCodeOrIndex[idx]);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][0], replyData);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][1], replyData);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][2], replyData);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][3], replyData);
                                                if (_outputVariant[idx].HasValue)
                                                    replyData.Add(_outputVariant[idx].Value);
                                                if (_outputErrorIndicator[idx].HasValue)
                                                {
                                                    // An active error indicator goes out as 0x01 plus
                                                    // its value, an inactive one as 0x00 alone, so the
                                                    // reply length depends on it.
                                                    if (_outputErrorIndicator[idx].Value)
                                                    {
                                                        replyData.Add(0x01);
                                                        ByteConverter.AppendToList(_outputErrorIndicatorValue[idx], replyData);
                                                    }
                                                    else
                                                        replyData.Add(0x00);
                                                }
                                            }
                                            else if (_outputMode[idx] == 0x10 || _outputMode[idx] == 0x11 || _outputMode[idx] == 0x20)
                                            {
                                                replyData.Add(_outputRelayStateConfig[idx]);
                                                replyData.Add(_outputMVCodeOrIndex[idx]);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][0], replyData);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][1], replyData);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][2], replyData);
                                                ByteConverter.AppendToList(_outputFloatFields[idx][3], replyData);
                                                if (_outputMode[idx] == 0x11)
                                                {
                                                    ByteConverter.AppendToList(_outputFloatFields[idx][4], replyData);
                                                    ByteConverter.AppendToList(_outputFloatFields[idx][5], replyData);
                                                }
                                                if (_outputVariant[idx].HasValue)
                                                    replyData.Add(_outputVariant[idx].Value);
                                                if (_outputErrorIndicator[idx].HasValue)
                                                {
                                                    if (_outputErrorIndicator[idx].Value)
                                                    {
                                                        replyData.Add(0x01);
                                                        replyData.Add((byte)(_outputErrorIndicatorValue[idx] > 0 ? 1 : 0));
                                                    }
                                                    else
                                                        replyData.Add(0x00);
                                                }
                                            }
                                            else if (_outputMode[idx] == 0x12)
                                            {
                                                replyData.Add(_outputRelayStateConfig[idx]);
                                                if (_outputErrorIndicator[idx].HasValue && _outputErrorIndicator[idx].Value)
                                                {
                                                    replyData.Add(0x01);
                                                    replyData.Add((byte)(_outputErrorIndicatorValue[idx] > 0 ? 1 : 0));
                                                }
                                                else
                                                    replyData.Add(0x00);
                                            }
                                            else if (_outputMode[idx] != 0xFF)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;

                                    case 0x2E: // Authentication
                                        {
                                            // Byte 4 selects the action: 0 hands out a new
                                            // challenge, 1 checks a masked password, 2 writes a
                                            // new masked password. For actions 1 and 2, byte 5
                                            // holds the user level and the password starts at
                                            // offset 6.
                                            if (buffer[4] == 0x00) // read challenge
                                            {
                                                _authLastChallenge = 0;
                                                // The reply data is 0x00 followed by the 4-byte
                                                // challenge at offset 6.
                                                replyBytes = PrepareReply(cmdData.cmd, 5);
                                                replyBytes[5] = 0x00;
                                                var now = DateTime.Now;
                                                // The challenge is packed from the local clock in
                                                // one of two bit layouts, picked by whether the
                                                // second is divisible by 3. It is inverted on odd
                                                // seconds and then XORed with a fixed mask, so it
                                                // changes every second.
                                                if (now.Second % 3 != 0)
                                                    _authLastChallenge = (UInt32)(((now.Month & 0x0F) << 27) | ((now.Day & 0x1F) << 22) | ((now.Hour & 0x1F) << 16) | ((now.Minute & 0x3F) << 6) | (now.Second & 0x3F));
                                                else
                                                    _authLastChallenge = (UInt32)(((now.Second & 0x3F) << 24) | ((now.Minute & 0x3F) << 18) | ((now.Hour & 0x1F) << 9) | ((now.Day & 0x1F) << 4) | (now.Month & 0x0F));
                                                if ((now.Second % 2) != 0) _authLastChallenge = ~_authLastChallenge;
                                                _authLastChallenge = _authLastChallenge ^ 0x354E28D8;
                                                ByteConverter.CopyToArray(_authLastChallenge, replyBytes, 6);
                                            }
                                            else if (buffer[4] == 0x01) // check password
                                            {
                                                byte userlevel = buffer[5];
                                                if (userlevel >= _authSecret.Length)
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    break;
                                                }
                                                // Access at this level is revoked before the length
                                                // and password are checked, so a failed attempt
                                                // leaves the level locked.
                                                _authLevelGranted[userlevel] = false;
                                                // The password takes the frame minus 7 bytes: 4
                                                // header bytes, action, user level and CRC. A 4-byte
                                                // secret therefore needs an 11-byte frame.
                                                if ((buffer.Length - 7) != _authSecret[userlevel].Length)
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    break;
                                                }
                                                // The check reply echoes 0x01; on success its
                                                // challenge field holds the new value, otherwise the
                                                // NAK replaces this reply.
                                                replyBytes = PrepareReply(cmdData.cmd, 5);
                                                replyBytes[5] = 0x01;
                                                byte[] givenPw = new byte[_authSecret[userlevel].Length];
                                                Array.Copy(buffer, 6, givenPw, 0, _authSecret[userlevel].Length);
                                                byte[] encryptedPw = new byte[_authSecret[userlevel].Length];
                                                for (int i = 0; i < _authSecret[userlevel].Length; i++) // encrypt
                                                {
                                                    // Byte i of the password is XORed with byte (i mod
                                                    // 4) of the challenge, least significant byte first.
                                                    // For challenge 0x11223344, bytes 0 to 4 use 0x44,
                                                    // 0x33, 0x22, 0x11 and 0x44.
                                                    byte shift = (byte)(_authLastChallenge >> ((i * 8) % 32));
                                                    encryptedPw[i] = (byte)(_authSecret[userlevel][i] ^ shift);
                                                }
                                                if (givenPw.SequenceEqual(encryptedPw)) // check provided encrypted pw
                                                {
                                                    _authLevelGranted[userlevel] = true;
                                                    // The reply hands out the challenge (60) that
                                                    // masks a following password write.
                                                    _authLastChallenge = 60;
                                                    ByteConverter.CopyToArray(_authLastChallenge, replyBytes, 6);
                                                }
                                                else
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    // The challenge is used once. A second check
                                                    // without a new read challenge compares against
                                                    // a challenge of 0.
                                                    _authLastChallenge = 0;
                                                }
                                            }
                                            else if (buffer[4] == 0x02) // write password
                                            {
                                                byte userlevel = buffer[5];
                                                if (userlevel >= _authSecret.Length)
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    break;
                                                }
                                                _authLevelGranted[userlevel] = false;
                                                int len = buffer.Length - 7;
                                                if (len <= 0) // minimum 1 char
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    break;
                                                }
                                                // The write reply holds only the echoed 0x02.
                                                replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x02 });
                                                byte[] tmpSecret = new byte[len];
                                                for (int i = 0; i < len; i++) // decrypt
                                                {
                                                    // A new password is sent masked with the same
                                                    // per-byte challenge XOR as a check, and it is
                                                    // unmasked here before storing. Its length replaces
                                                    // the old secret's length.
                                                    byte shift = (byte)(_authLastChallenge >> ((i * 8) % 32));
                                                    tmpSecret[i] = (byte)(buffer[6 + i] ^ shift);
                                                }
                                                // Replaces the level's secret, its length included,
                                                // so the next check expects a frame sized for the
                                                // new secret.
                                                _authSecret[userlevel] = tmpSecret;
                                                _authLastChallenge = 0;
                                            }
                                        }
                                        break;

                                    case 0x30: // Get measurement values
                                        {
                                            // The request holds pairs of measurement index and
                                            // parameter type, so there are length / 2 values. The
                                            // reply needs one status byte plus 5 bytes per value,
                                            // a marker byte and a float.
                                            int nMvs = (buffer[3] / 2);
                                            replyBytes = PrepareReply(cmdData.cmd, 1 + nMvs * 5);
                                            replyBytes[5] = 0x00;  // on success
                                            int resPos = 6;
                                            for (int i = 0; i < nMvs; ++i)
                                            {
                                                // Each value is preceded by a 0x01 marker byte.
                                                replyBytes[resPos++] = 0x01;

                                                // Pair i holds the index at offset 4 + 2i and the
                                                // parameter type right after it. An unknown index
                                                // stops the loop, and the NAK replaces the partly
                                                // filled reply.
                                                byte mvIdx = buffer[4 + i * 2];
                                                if (!_measValues.ContainsKey(mvIdx))
                                                { nak = EE31NAKError.Invalid_Parameter; break; }

                                                if (float.IsNaN(_measValues[mvIdx]))
                                                {
                                                    _measValuesMin[mvIdx] = float.NaN;
                                                    _measValuesMax[mvIdx] = float.NaN;
                                                }
                                                else
                                                {
                                                    // Values that are not pinned by constant output
                                                    // drift by 2% up or down on each read, at random. A
                                                    // start value of 20 becomes 19.6 or 20.4.
                                                    if (!_measValuesConstOut.TryGetValue(mvIdx, out bool constVal) || !constVal)
                                                    {
                                                        if (_random.NextDouble() < 0.5)
                                                            _measValues[mvIdx] *= 0.98f;
                                                        else
                                                            _measValues[mvIdx] *= 1.02f;
                                                    }

                                                    // Min starts at float.MaxValue and max at
                                                    // float.MinValue, so the first read sets both to the
                                                    // current value. Once the value is NaN, min and max
                                                    // stay NaN.
                                                    if (_measValues[mvIdx] < _measValuesMin[mvIdx])
                                                        _measValuesMin[mvIdx] = _measValues[mvIdx];
                                                    if (_measValues[mvIdx] > _measValuesMax[mvIdx])
                                                        _measValuesMax[mvIdx] = _measValues[mvIdx];
                                                }

                                                byte parType = buffer[5 + i * 2];

                                                // Type 0x05 sends the same float as 0x01.
                                                if (parType == 0x01 || parType == 0x05) // 0x01: value, 0x05: value and unit(s) - unit always UserDefined
                                                    ByteConverter.CopyToArray(_measValues[mvIdx], replyBytes, resPos);
                                                else if (parType == 0x02) // 0x02: min
                                                    ByteConverter.CopyToArray(_measValuesMin[mvIdx], replyBytes, resPos);
                                                else if (parType == 0x03) // 0x03: max
                                                    ByteConverter.CopyToArray(_measValuesMax[mvIdx], replyBytes, resPos);
                                                else
                                                { nak = EE31NAKError.Invalid_Parameter; break; }

                                                resPos += 4;
                                            }
                                        }
                                        break;

                                    case 0x31: // Read module properties

                                        // The helper takes the address from the request and
                                        // answers with a length byte and the model text.
                                        replyBytes = Cmd_0x31(buffer, _modelText);
                                        break;

                                    case 0x32:
                                        // Reply: the text length byte, then the user text bytes.
                                        replyBytes = PrepareReply(cmdData.cmd, 1 + _userText.Length);     // define the length of the reply array
                                        replyBytes[5] = (byte)_userText.Length;                                // set the length of the device name
                                        Array.Copy(StringHelper.StringToByteArray(_userText), 0, replyBytes, 6, _userText.Length);  // set the device name
                                        break;

                                    case 0x33: // Get measurement description
                                        {
                                            var replyData = new List<byte> { 0x00 };
                                            MVVariant variant = MVVariant.UserDefined;
                                            // An optional first data byte selects the variant;
                                            // without it the variant is UserDefined. Reply: 0x00,
                                            // then an index byte and a data type byte per
                                            // supported measurement.
                                            if (buffer[3] > 0x00)
                                                variant = (MVVariant)buffer[4];

                                            if (variant == MVVariant.UserDefined)
                                            {
                                                foreach (var mv in _supportedMeasurements)
                                                {
                                                    // Uses the same index mapping as the constructor, so
                                                    // the indices listed here are the keys 0x30 accepts.
                                                    replyData.Add((byte)(_Settings.EmulationDevice.CmdConverters?.MVCodeToEE31MVIndex(mv.Key) ?? (int)mv.Key));
                                                    replyData.Add((byte)mv.Value);
                                                }
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;

                                            replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;
                                    case 0x37: // Read HW Code
                                        // A hardware code of 0 in the device definition means the
                                        // command is unsupported.
                                        if (_Settings.EmulationDevice.HWCode == 0)
                                            nak = EE31NAKError.Command_Unsupported;
                                        else
                                        {
                                            // Reply: the hardware code from offset 5, then major,
                                            // minor and patch of FWRev at offsets 7 to 9.
                                            replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                            ByteConverter.CopyToArray(_Settings.EmulationDevice.HWCode, replyBytes, 5);  // set the HW Code
                                            uint fwRev = FWRev;
                                            // FWRev is read as major * 1000000 + minor * 1000 +
                                            // patch. 2003015 is sent as 2, 3, 15.
                                            replyBytes[7] = (byte)(fwRev / 1000000);
                                            fwRev %= 1000000;
                                            replyBytes[8] = (byte)(fwRev / 1000);
                                            fwRev %= 1000;
                                            replyBytes[9] = (byte)(fwRev);
                                        }
                                        break;
                                    case 0x38: // Disconnect
                                        // Acknowledged with one zero byte; the emulation state
                                        // does not change.
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x39: // Blink
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x3A: // Write Model Text
                                        {
                                            // The text length is the length byte. Length 0 leaves
                                            // the text unchanged but still gets the ACK with the
                                            // fixed byte 0x10; more than 16 is rejected.
                                            int len = buffer[3];
                                            if (len > 0 && len <= 16)
                                                _modelText = StringHelper.ExtractStringContent(buffer, 4, len);
                                            else if (len > 16)
                                            {
                                                nak = EE31NAKError.Invalid_Parameter;
                                                break;
                                            }
                                            replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x10 });
                                        }
                                        break;
                                    case 0x3B:// Write user/Customer name
                                        {
                                            int len = buffer[3];
                                            // A 17-byte name whose last byte (offset 4 + 16) is
                                            // zero is taken as 16 characters plus a terminator.
                                            if (len == 0x11 && buffer[20] == 0x00)
                                                len = 0x10;
                                            // An empty name keeps the old one; 1 to 16 characters
                                            // replace it.
                                            if (len > 0 && len <= 16)
                                                _userText = StringHelper.ExtractStringContent(buffer, 4, len);
                                            else if (len > 16)
                                            {
                                                nak = EE31NAKError.Invalid_Parameter;
                                                break;
                                            }
                                            replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x10 });
                                        }
                                        break;
                                    case 0x3F:
                                        {
                                            // Shorter frames get a NAK and do not silence
                                            // anything.
                                            if (buffer.Length < 17)
                                            {
                                                nak = EE31NAKError.Invalid_Parameter;
                                                break;
                                            }

                                            ushort busRef = ByteConverter.ToUInt16(buffer, 0);
                                            // A discovery silence frame aimed at this address
                                            // stops all later answers to module info (0x52). It is
                                            // never answered itself.
                                            if (BusAddr == busRef)
                                                _discoverySilenced = true;
                                        }
                                        return;

                                    case 0x41:
                                    case 0x42:
                                    case 0x43:
                                    case 0x44:
                                    case 0x45:
                                    case 0x46:
                                    case 0x4D:
                                    case 0x4E:
                                        // These commands are acknowledged with one zero byte and
                                        // change nothing.
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x50:
                                        {
                                            // The new address is the 16-bit value at offset 4, and
                                            // 0 is rejected. The ACK is built after the change, so
                                            // it already carries the new address, and later
                                            // requests must use it.
                                            ushort newBusAddr = ByteConverter.ToUInt16(buffer, 4);
                                            if (newBusAddr < 0x0001)
                                            {
                                                nak = EE31NAKError.Invalid_Parameter;
                                                break;
                                            }
                                            BusAddr = newBusAddr;
                                            replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        }
                                        break;
                                    case 0x52: // Module Info

                                        // Once silenced, scans get no reply at all, so the device
                                        // drops out of discovery.
                                        if (_discoverySilenced)
                                            return;

                                        // The reply carries BusAddr, not the address of the
                                        // request, so a scan sent to any address gets an answer
                                        // with this device's real address.
                                        replyBytes = Cmd_0x52(buffer, _modelText, BusAddr);
                                        break;

                                    case 0x53: // Set Display Unit
                                        // Byte 4 becomes the unit.
                                        _Unit = buffer[4];
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x54: // Fact. OutMode
                                        // Factory output mode for outputs 1 and 2: two mode bytes,
                                        // then two floats for output 1 and two for output 2,
                                        // stored as float fields 2 and 3.
                                        if (buffer.Length < 23)
                                        {
                                            nak = EE31NAKError.Invalid_Parameter;
                                            break;
                                        }
                                        _outputMode[0] = buffer[4];
                                        _outputMode[1] = buffer[5];
                                        _outputFloatFields[0][2] = ByteConverter.ToFloat(buffer, 6);
                                        _outputFloatFields[0][3] = ByteConverter.ToFloat(buffer, 10);
                                        _outputFloatFields[1][2] = ByteConverter.ToFloat(buffer, 14);
                                        _outputFloatFields[1][3] = ByteConverter.ToFloat(buffer, 18);
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x55: // Fact. Get OutMode
                                        // Reply in the same order: two mode bytes and four floats,
                                        // 18 data bytes.
                                        replyBytes = PrepareReply(cmdData.cmd, 18);     // define the length of the reply array
                                        replyBytes[5] = _outputMode[0];
                                        replyBytes[6] = _outputMode[1];
                                        ByteConverter.CopyToArray(_outputFloatFields[0][2], replyBytes, 7);
                                        ByteConverter.CopyToArray(_outputFloatFields[0][3], replyBytes, 11);
                                        ByteConverter.CopyToArray(_outputFloatFields[1][2], replyBytes, 15);
                                        ByteConverter.CopyToArray(_outputFloatFields[1][3], replyBytes, 19);
                                        break;
                                    case 0x56: // Fact. Out MV
                                        if (buffer.Length < 23)
                                        {
                                            nak = EE31NAKError.Invalid_Parameter;
                                            break;
                                        }
                                        // Same layout as 0x54, but for measurement codes and float
                                        // fields 0 and 1 of outputs 1 and 2, the fields 0xA2 and
                                        // 0xA3 also use.
                                        _outputMVCodeOrIndex[0] = buffer[4];
                                        _outputMVCodeOrIndex[1] = buffer[5];
                                        _outputFloatFields[0][0] = ByteConverter.ToFloat(buffer, 6);
                                        _outputFloatFields[0][1] = ByteConverter.ToFloat(buffer, 10);
                                        _outputFloatFields[1][0] = ByteConverter.ToFloat(buffer, 14);
                                        _outputFloatFields[1][1] = ByteConverter.ToFloat(buffer, 18);
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x57: // Fact. Get Out MV
                                        replyBytes = PrepareReply(cmdData.cmd, 18);     // define the length of the reply array
                                        replyBytes[5] = _outputMVCodeOrIndex[0];
                                        replyBytes[6] = _outputMVCodeOrIndex[1];
                                        ByteConverter.CopyToArray(_outputFloatFields[0][0], replyBytes, 7);
                                        ByteConverter.CopyToArray(_outputFloatFields[0][1], replyBytes, 11);
                                        ByteConverter.CopyToArray(_outputFloatFields[1][0], replyBytes, 15);
                                        ByteConverter.CopyToArray(_outputFloatFields[1][1], replyBytes, 19);
                                        break;
                                    case 0x59: // Fact. Set Humidity Sensor Info
                                        // Float at offset 4 and 16-bit value at offset 8; 0x5A
                                        // returns them in that order as 6 data bytes.
                                        _humidityC76pF = ByteConverter.ToFloat(buffer, 4);
                                        _humidityFKppm = ByteConverter.ToUInt16(buffer, 8);
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x5A: // Fact. Get Humidity Sensor Info
                                        replyBytes = PrepareReply(cmdData.cmd, 6);     // define the length of the reply array
                                        ByteConverter.CopyToArray(_humidityC76pF, replyBytes, 5);
                                        ByteConverter.CopyToArray(_humidityFKppm, replyBytes, 9);
                                        break;
                                    case 0x5B: // Fact. Set Temperature Sensor Info
                                        // Same layout as 0x59. These values are separate from the
                                        // per-sensor factory values of 0x82 and 0x83.
                                        _tempR0Ohm = ByteConverter.ToFloat(buffer, 4);
                                        _tempTKppm = ByteConverter.ToUInt16(buffer, 8);
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x5C: // Fact. Get Temperature Sensor Info
                                        replyBytes = PrepareReply(cmdData.cmd, 6);     // define the length of the reply array
                                        ByteConverter.CopyToArray(_tempR0Ohm, replyBytes, 5);
                                        ByteConverter.CopyToArray(_tempTKppm, replyBytes, 9);
                                        break;
                                    case 0x5D: // Fact. Set Air Pressure value
                                        // Float at offset 4, returned by 0x5E. It starts at
                                        // 1013.2.
                                        _airPressureMbar = ByteConverter.ToFloat(buffer, 4);
                                        replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x5E: // Fact. Get Air Pressure value
                                        replyBytes = PrepareReply(cmdData.cmd, 4);     // define the length of the reply array
                                        ByteConverter.CopyToArray(_airPressureMbar, replyBytes, 5);
                                        break;
                                    case 0x5F: // 1-Point calibration measured value
                                        // Writes into the device's own calibration data.
                                        replyBytes = Cmd_0x5F(buffer, _calibData);
                                        break;
                                    case 0x60: // Set Factory Serialnumber text
                                        {
                                            // The text length comes from the frame size, not the
                                            // length byte: every byte between the length byte and
                                            // the checksum. It is copied into a zeroed 16-byte
                                            // buffer before the text is taken out.
                                            int len = buffer.Length - 5;
                                            if (len > 0 && len <= 16)
                                            {
                                                byte[] str = new byte[16];
                                                Array.Copy(buffer, 4, str, 0, buffer.Length - 5);
                                                _serialFactory = StringHelper.ExtractStringContent(str);
                                            }
                                            else if (len > 16)
                                            {
                                                nak = EE31NAKError.Invalid_Parameter;
                                                break;
                                            }
                                            replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x10 });
                                        }
                                        break;
                                    case 0x61: // Read Factory/Customer Serialnumber text
                                        {
                                            // The reply always has 16 data bytes.
                                            replyBytes = PrepareReply(cmdData.cmd, 16);
                                            // Bit 7 of the selector picks the factory serial. The
                                            // low 7 bits pick a customer serial slot, and slot 0
                                            // is filled in the constructor.
                                            int iniPos = buffer.Length > 4 ? buffer[4] & 0x7F : 0;
                                            string ser;
                                            if (buffer.Length > 4 && (buffer[4] & 0x80) == 0x80)
                                                ser = _serialFactory;
                                            else if (_serialCustomer.TryGetValue(iniPos, out ser))
                                            { }
                                            else
                                            {
                                                nak = EE31NAKError.Invalid_Parameter;
                                                break;
                                            }
                                            // The reply is a fixed 16 bytes. Shorter serials are
                                            // padded with zeros and longer ones are cut at 16.
                                            Array.Copy(StringHelper.StringToByteArray(ser), 0, replyBytes, 5, Math.Min(16, ser.Length));
                                        }
                                        break;
                                    case 0x62: // Fact. Change Interface Id.
                                        if (buffer.Length > 5)
                                        {
                                            // Byte 4 is echoed back as a 16-bit interface ID after
                                            // a 0x00; InterfaceId of this object does not change.
                                            // A frame without data gets a plain one-byte ACK.
                                            ushort interfaceId = buffer[4];
                                            replyBytes = PrepareReply(cmdData.cmd, 3);     // define the length of the reply array
                                            replyBytes[5] = 0;
                                            ByteConverter.CopyToArray(interfaceId, replyBytes, 6);
                                        }
                                        else
                                            replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        break;
                                    case 0x64: // Fact. Get Firmware version
                                        {
                                            var replyData = new List<byte>();
                                            // Without a selector the reply holds FWRev, split like
                                            // 0x37: 1000000 gives 1, 0, 0.
                                            uint fwRev = FWRev;
                                            // Bit 7 selects the factory firmware revision and any
                                            // other nonzero selector the slave revision. Build and
                                            // state are appended only when both are set and byte 5
                                            // is 1.
                                            if (buffer.Length > 5 && (buffer[4] & 0x80) == 0x80)
                                                fwRev = _Settings.EmulationDevice.Firmware.FWRevFactory;
                                            else if (buffer.Length > 5 && buffer[4] > 0)
                                                fwRev = _Settings.EmulationDevice.Firmware.FWRevSlave;

                                            replyData.Add((byte)(fwRev / 1000000));
                                            fwRev %= 1000000;
                                            replyData.Add((byte)(fwRev / 1000));
                                            fwRev %= 1000;
                                            replyData.Add((byte)(fwRev));

                                            if (buffer.Length > 6 && buffer[5] == 0x01)
                                            {
                                                var build = _Settings.EmulationDevice.Firmware.Build;
                                                if (build.HasValue)
                                                {
                                                    var state = _Settings.EmulationDevice.Firmware.State;
                                                    if (state.HasValue)
                                                    {
                                                        ByteConverter.AppendToList(build.Value, replyData);
                                                        ByteConverter.AppendToList(state.Value, replyData);
                                                    }
                                                }
                                            }
                                            replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;
                                    case 0x34: // Get measurement values with unit
                                    case 0x67:
                                        {
                                            // Each data byte is one measurement index, so the
                                            // reply holds the unit byte and one float per index.
                                            // Values drift and update minimum and maximum just as
                                            // in 0x30.
                                            int nMvs = buffer.Length - 5;
                                            replyBytes = PrepareReply(cmdData.cmd, 1 + 4 * nMvs);
                                            replyBytes[5] = _Unit;
                                            for (int i = 0; i < nMvs; i++)
                                            {
                                                if (4 + i >= buffer.Length)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }

                                                byte mvIdx = buffer[4 + i];
                                                // For this model, indices of 70 and above always
                                                // answer 1.0 and never touch the value tables.
                                                if (_modelText == "Sigma 05" && mvIdx >= 70)
                                                    ByteConverter.CopyToArray(1f, replyBytes, 6 + 4 * i);
                                                else
                                                {
                                                    if (!_measValues.ContainsKey(mvIdx))
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }

                                                    if (float.IsNaN(_measValues[mvIdx]))
                                                    {
                                                        _measValuesMin[mvIdx] = float.NaN;
                                                        _measValuesMax[mvIdx] = float.NaN;
                                                    }
                                                    else
                                                    {
                                                        if (!_measValuesConstOut.TryGetValue(mvIdx, out bool constVal) || !constVal)
                                                        {
                                                            if (_random.NextDouble() < 0.5)
                                                                _measValues[mvIdx] *= 0.98f;
                                                            else
                                                                _measValues[mvIdx] *= 1.02f;
                                                        }

                                                        if (_measValues[mvIdx] < _measValuesMin[mvIdx])
                                                            _measValuesMin[mvIdx] = _measValues[mvIdx];
                                                        if (_measValues[mvIdx] > _measValuesMax[mvIdx])
                                                            _measValuesMax[mvIdx] = _measValues[mvIdx];
                                                    }

                                                    ByteConverter.CopyToArray(_measValues[mvIdx], replyBytes, 6 + 4 * i);
                                                }
                                            }
                                        }
                                        break;
                                    case 0x6A: // Get display unit
                                        replyBytes = PrepareReply(cmdData.cmd, new byte[] { _Unit });
                                        break;
                                    case 0x72: // Device errors
                                        {
                                            var replyData = new List<byte>();
                                            // A frame without data, action 0 or action 2 lists the
                                            // errors: count, then per error its code, severity and
                                            // info code. A 7-byte frame with action 1 acknowledges
                                            // the error whose code is in byte 5.
                                            if (buffer.Length == 5 || buffer[4] == 0x00 || buffer[4] == 0x02) // read errors
                                            {
                                                replyData.Add((byte)_deviceErrors.Count);
                                                foreach (var errorItem in _deviceErrors)
                                                {
                                                    replyData.Add(errorItem.ErrorCode);
                                                    // Bit 7 of the severity byte marks an error as
                                                    // historic and waiting to be acknowledged.
                                                    if (errorItem.IsHistoricToQuit)
                                                        replyData.Add((byte)(errorItem.Severity | 0x80));
                                                    else
                                                        replyData.Add(errorItem.Severity);
                                                    ByteConverter.AppendToList(errorItem.InfoCode, replyData);
                                                }
                                            }
                                            else if (buffer.Length == 7 && buffer[4] == 0x01) // quit error
                                            {
                                                // Only the first entry with a matching code is
                                                // removed. An unknown code is still answered with
                                                // success.
                                                var quitItem = _deviceErrors.FirstOrDefault(x => x.ErrorCode == buffer[5]);
                                                if (quitItem != null)
                                                    _deviceErrors.Remove(quitItem);
                                                replyData.Add(0x00);
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;

                                            if (nak != EE31NAKError.None)
                                                break;

                                            replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;
                                    case 0x79: // Set humidity offset and gain
                                        // Offset float at 4 and gain float at 8, returned by 0x7E
                                        // in that order.
                                        _humidityOffset = ByteConverter.ToFloat(buffer, 4);
                                        _humidityGain = ByteConverter.ToFloat(buffer, 8);
                                        replyBytes = PrepareReply(cmdData.cmd, 1);
                                        break;
                                    case 0x7A: // Set temperature resistance offset
                                        _tempResistanceOffset = ByteConverter.ToFloat(buffer, 4);
                                        replyBytes = PrepareReply(cmdData.cmd, 1);
                                        break;
                                    case 0x7E: // Get humidity offset and gain
                                        // For one model text these reads are rejected, while the
                                        // writes 0x79 and 0x7A still succeed.
                                        if (_modelText == "EE260")
                                        {
                                            nak = EE31NAKError.Invalid_Parameter;
                                            break;
                                        }
                                        replyBytes = PrepareReply(cmdData.cmd, 8);
                                        ByteConverter.CopyToArray(_humidityOffset, replyBytes, 5);
                                        ByteConverter.CopyToArray(_humidityGain, replyBytes, 9);
                                        break;
                                    case 0x7F: // Get temperature resistance offset
                                        if (_modelText == "EE260")
                                        {
                                            nak = EE31NAKError.Invalid_Parameter;
                                            break;
                                        }
                                        replyBytes = PrepareReply(cmdData.cmd, 4);
                                        ByteConverter.CopyToArray(_tempResistanceOffset, replyBytes, 5);
                                        break;
                                    case 0x82: // Fact. Set temperature sensor info (per sensor)
                                        {
                                            byte sensorIdx = 0;
                                            // The sensor number is read only from longer frames.
                                            // Shorter ones write sensor 1. Valid numbers are 1 and
                                            // 2, stored at index 0 and 1.
                                            if (buffer.Length > 11)
                                            {
                                                sensorIdx = buffer[10];
                                                if (sensorIdx < 1 || sensorIdx > 2)
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    break;
                                                }
                                                sensorIdx--;
                                            }
                                            _tempR0OhmFactory[sensorIdx] = ByteConverter.ToFloat(buffer, 4);
                                            _tempTKppmFactory[sensorIdx] = ByteConverter.ToUInt16(buffer, 8);
                                            replyBytes = PrepareReply(cmdData.cmd, 1);
                                        }
                                        break;
                                    case 0x83: // Fact. Get temperature sensor info (per sensor)
                                        {
                                            byte sensorIdx = 0;
                                            // The sensor number comes from byte 4 when the frame
                                            // has data; otherwise sensor 1 is read.
                                            if (buffer.Length > 5)
                                            {
                                                sensorIdx = buffer[4];
                                                if (sensorIdx < 1 || sensorIdx > 2)
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    break;
                                                }
                                                sensorIdx--;
                                            }
                                            replyBytes = PrepareReply(cmdData.cmd, 6);
                                            ByteConverter.CopyToArray(_tempR0OhmFactory[sensorIdx], replyBytes, 5);
                                            ByteConverter.CopyToArray(_tempTKppmFactory[sensorIdx], replyBytes, 9);
                                        }
                                        break;
                                    case 0x84: // Fact. Set production steps
                                        // Byte 4 is stored, and 0x85 returns it as its only data
                                        // byte.
                                        _prodSteps = buffer[4];
                                        replyBytes = PrepareReply(cmdData.cmd, 1);
                                        break;
                                    case 0x85: // Fact. Get production steps
                                        replyBytes = PrepareReply(cmdData.cmd, new byte[] { _prodSteps });
                                        break;
                                    // Tunnel layout: length at 3, header count at 4, command group
                                    // at 5, command ID at 6 (must be 0), device type at 7, a
                                    // 2-byte wait time when the device type is 0 and the header
                                    // count is 5, then the payload. With length 14 and header
                                    // count 3, the payload is 14 - 3 - 1 = 10 bytes.
                                    case 0xF2:  // Probe tunnel
                                        {
                                            if (buffer.Length < 10)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            int pos = 3;
                                            byte length = buffer[pos++];
                                            byte sourceBusAdr = buffer[pos++];
                                            // The payload length is the frame length minus the
                                            // header bytes of the tunnel, whose count is given by
                                            // sourceBusAdr. The value 5 includes a 2-byte wait
                                            // time, and 3 excludes it.
                                            int payloadLen = length - sourceBusAdr - 1;
                                            pos++; // command group
                                            byte commandId = buffer[pos++];
                                            byte deviceType = buffer[pos++];
                                            if (payloadLen < 1 || commandId != 0)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            ushort waitMs = 0;
                                            if (deviceType == 0 && sourceBusAdr == 5)
                                            {
                                                waitMs = ByteConverter.ToUInt16(buffer, pos);
                                                pos += 2;
                                            }
                                            else if (deviceType != 0 && sourceBusAdr != 3)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            // The payload plus the outer checksum must fit inside
                                            // the frame.
                                            if (pos + payloadLen + 1 > buffer.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            var payload = new byte[payloadLen];
                                            Array.Copy(buffer, pos, payload, 0, payloadLen);

                                            var nestedCmd = Array.Empty<byte>();
                                            // A payload whose length byte and trailing CRC fit an
                                            // EE31 frame is answered as nested EE31. Anything else
                                            // is treated as a Modbus RTU request.
                                            if (payload.Length >= 5 && (payload[3] + 5) == payload.Length
                                                && payload.Last() == CrcEE31.Get(payload.Take(payload.Length - 1).ToArray()))
                                            {
                                                ushort adr = ByteConverter.ToUInt16(payload, 0);
                                                // Probe slots are matched on the low byte of the
                                                // nested address.
                                                int idx = Array.IndexOf(_probeBusAddr, (byte)adr);
                                                // An unknown probe address gets no reply at all, so
                                                // the client sees a timeout, as on a real bus.
                                                if (idx < 0)
                                                    return;

                                                // Before a probe has reported EE31 slave protocol
                                                // through a 0x52 scan, only that scan is answered.
                                                if (!(payload[2] == 0x52 || (_probeProtocol[idx] == BusProtocolType.EE31Slave)))
                                                    return;

                                                // Probe register bytes 18 to 33 hold the probe model
                                                // text, as written by SetProbe.
                                                var modelText = StringHelper.ExtractStringContent(_probeModbusReg[idx], 18, 16);
                                                // Nested commands use the shared helpers with this
                                                // probe's calibration dictionaries; the limits,
                                                // parameters A and B and the oil description are the
                                                // device's own fields, so probes and device share
                                                // them.
                                                switch (payload[2])
                                                {
                                                    case 0x31:
                                                        nestedCmd = Cmd_0x31(payload, modelText);
                                                        break;
                                                    case 0x52:
                                                        // The length check is made on the outer frame, not
                                                        // on the nested payload.
                                                        if (buffer.Length < 17)
                                                            nestedCmd = PrepareReplyNAK(adr, payload[2], EE31NAKError.Invalid_Parameter);
                                                        else
                                                        {
                                                            // The protocol byte comes from offset 11 of the
                                                            // nested request and decides whether this probe
                                                            // answers further nested commands.
                                                            _probeProtocol[idx] = (BusProtocolType)payload[11];
                                                            nestedCmd = Cmd_0x52(payload, modelText, adr);
                                                        }
                                                        break;
                                                    case 0x5F:
                                                        nestedCmd = Cmd_0x5F(payload, _probeCalibData[idx]);
                                                        break;
                                                    case 0xAB:
                                                        nestedCmd = Cmd_0xAB(payload);
                                                        break;
                                                    case 0xAC:
                                                        nestedCmd = Cmd_0xAC(payload);
                                                        break;
                                                    case 0xAF:
                                                        nestedCmd = Cmd_0xAF(payload, ref nak);
                                                        break;
                                                    case 0xB0:
                                                        nestedCmd = Cmd_0xB0(payload);
                                                        break;
                                                    case 0xCD:
                                                        // Like the 0xCE, 0xCF and 0xE1 helpers, this one
                                                        // answers a missing entry with a NAK frame of its
                                                        // own and leaves nak unset, so the tunnel reply
                                                        // itself is still an ACK.
                                                        nestedCmd = Cmd_0xCD(payload, _probeCalibData[idx]);
                                                        break;
                                                    case 0xCE:
                                                        nestedCmd = Cmd_0xCE(payload, _factLimitOutput, _factLimitMV);
                                                        break;
                                                    case 0xCF:
                                                        nestedCmd = Cmd_0xCF(payload, _factLimitOutput, _factLimitMV);
                                                        break;
                                                    case 0xE0:
                                                        nestedCmd = Cmd_0xE0(payload, _probeCalibDate[idx]);
                                                        break;
                                                    case 0xE1:
                                                        nestedCmd = Cmd_0xE1(payload, _probeCalibDate[idx]);
                                                        break;
                                                    default:
                                                        nak = EE31NAKError.Command_Unsupported;
                                                        break;
                                                }

                                                if (nak != EE31NAKError.None)
                                                    nestedCmd = PrepareReplyNAK(adr, payload[2], nak);

                                                // The nested reply carries its own EE31 CRC inside
                                                // the tunnel payload. The outer frame gets another
                                                // one.
                                                var crc = CrcEE31.Get(nestedCmd);
                                                Array.Resize(ref nestedCmd, nestedCmd.Length + 1);
                                                nestedCmd[nestedCmd.Length - 1] = crc;
                                            }
                                            else
                                            {
                                                // A Modbus payload ends in a CRC16 over everything
                                                // before it.
                                                if (Crc16Modbus.Get(payload.Take(payload.Length - 2)) != ByteConverter.ToUInt16(payload, payload.Length - 2))
                                                { nak = EE31NAKError.Invalid_Parameter; break; }

                                                // The first payload byte is the Modbus slave
                                                // address.
                                                byte probeAddr = payload[0];
                                                var modbusDevice = EmulationDeviceFactory.GetDevice(probeAddr);
                                                if (modbusDevice == null || modbusDevice.BusProtocol != BusProtocolType.Modbus)
                                                {
                                                    // When no emulated Modbus device matches, the
                                                    // requested wait time passes before the busy NAK is
                                                    // sent, as if the probe had timed out.
                                                    await SleepAsync(waitMs);
                                                    nak = EE31NAKError.Communication_Busy;
                                                    break;
                                                }

                                                if (!_probeBusAddr.Contains(probeAddr))
                                                {
                                                    // A newly seen Modbus probe takes the first free
                                                    // slot (address 0xFF). If all three slots are taken,
                                                    // it gets no slot and the index check below rejects
                                                    // it.
                                                    int freeIdx = Array.IndexOf(_probeBusAddr, (byte)0xFF);
                                                    if (freeIdx >= 0)
                                                        SetProbe(freeIdx, (byte)modbusDevice.BusAddr, modbusDevice.ModelText);
                                                }

                                                // Modbus register number and count are big-endian,
                                                // unlike the little-endian EE31 fields.
                                                ushort reg = ByteConverter.ToUInt16(payload, 2, true);
                                                ushort nRegs = ByteConverter.ToUInt16(payload, 4, true);
                                                int idx = Array.IndexOf(_probeBusAddr, probeAddr);
                                                // Each probe has 2048 bytes, which is 1024
                                                // registers. Reading 8 registers from register 9
                                                // copies bytes 18 to 33, the model text.
                                                if (idx < 0 || idx >= _probeModbusReg.Length || ((reg + nRegs) * 2 > _probeModbusReg[idx].Length))
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                var data = new byte[nRegs * 2];
                                                Array.Copy(_probeModbusReg[idx], reg * 2, data, 0, data.Length);
                                                // The helper wraps the copied register bytes in a
                                                // Modbus read-holding-registers response for this
                                                // slave address.
                                                nestedCmd = new ModbusHelper(probeAddr).CreateResponse_ReadHoldingRegisters(data);
                                            }

                                            // The outer reply is 0x00 followed by the whole nested
                                            // frame.
                                            replyBytes = PrepareReply(cmdData.cmd, 1 + nestedCmd.Length);
                                            replyBytes[5] = 0x00;
                                            Array.Copy(nestedCmd, 0, replyBytes, 6, nestedCmd.Length);
                                        }
                                        break;

                                    #endregion

                                    #region EE31 Master

                                    // Byte 4 selects read (0x00), write (0x01), clear (0x02) or
                                    // info (0xFE); byte 5 must be 0 or 1, byte 6 names the table
                                    // and byte 7 the point. Only indices 0x0A and 0x01 have
                                    // tables.
                                    case 0x88: // Multi-Point calib
                                        {
                                            if (buffer[5] > 0x01)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            byte mvIdx = buffer[6];
                                            if (!_multiPointCalibrationTable.ContainsKey(mvIdx))
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            switch (buffer[4])
                                            {
                                                case 0x00:
                                                    {
                                                        // Calibration points are numbered from 1 to 12 and
                                                        // stored at index 0 to 11.
                                                        if (buffer[7] < 1 || buffer[7] > _multiPointCalibrationTable[mvIdx].Count)
                                                        { nak = EE31NAKError.Invalid_Parameter; break; }

                                                        var cal = _multiPointCalibrationTable[mvIdx][buffer[7] - 1];
                                                        if (!cal.HasValue)
                                                        { nak = EE31NAKError.Invalid_Parameter; break; }

                                                        // Read reply: 0x00, 0x01, then the X and Y floats of
                                                        // the point.
                                                        replyBytes = PrepareReply(cmdData.cmd, 10);
                                                        replyBytes[5] = 0x00;
                                                        replyBytes[6] = 0x01;
                                                        ByteConverter.CopyToArray(cal.Value.X, replyBytes, 7);
                                                        ByteConverter.CopyToArray(cal.Value.Y, replyBytes, 11);
                                                    }
                                                    break;
                                                case 0x01: // write data
                                                case 0x02: // clear data
                                                    // Index 0 resets all 12 points of the table, whether
                                                    // the request is a write or a clear.
                                                    if (buffer[7] == 0x00)
                                                        _multiPointCalibrationTable[mvIdx] = Enumerable.Repeat(default((float X, float Y)?), 12).ToList();
                                                    else if (buffer[7] > _multiPointCalibrationTable[mvIdx].Count)
                                                    {
                                                        nak = EE31NAKError.Invalid_Parameter;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        // Writes and clears carry 0x01 in byte 8, then X at
                                                        // offset 9 and Y at offset 13.
                                                        if (buffer[8] != 0x01)
                                                        { nak = EE31NAKError.Invalid_Parameter; break; }
                                                        float measX = ByteConverter.ToFloat(buffer, 9);
                                                        float measY = ByteConverter.ToFloat(buffer, 13);
                                                        // A clear with a nonzero index is accepted only if X
                                                        // equals Y. The table itself is left as it is.
                                                        if (buffer[4] == 0x02)
                                                        {
                                                            if (measX != measY)
                                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                                        }
                                                        else
                                                            _multiPointCalibrationTable[mvIdx][buffer[7] - 1] = (measX, measY);
                                                    }
                                                    replyBytes = PrepareReply(cmdData.cmd, 1);
                                                    break;
                                                case 0xFE:  // info
                                                    // Info reply: 0x00, the number of set points and the
                                                    // table size, 12.
                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x00, (byte)_multiPointCalibrationTable[mvIdx].Where(x => x.HasValue).Count(), (byte)_multiPointCalibrationTable[mvIdx].Count });
                                                    break;
                                                default:
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                            }
                                        }
                                        break;

                                    case 0x89: // Polynomial writing active/passive
                                        // Acknowledged with one zero byte; nothing changes.
                                        replyBytes = PrepareReply(cmdData.cmd, 1);
                                        break;

                                    #endregion

                                    #region User commands

                                    case 0xA0: // Set userlevel 1 FUNC SOE Setting
                                        {
                                            // Byte 4 is the 1-based output and byte 5 the mode,
                                            // followed by two floats stored as fields 2 and 3, the
                                            // same fields 0x54 sets for outputs 1 and 2.
                                            if (buffer.Length < 15)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            int idx = buffer[4] - 1;
                                            if (idx >= _outputMode.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            _outputMode[idx] = buffer[5];
                                            _outputFloatFields[idx][2] = ByteConverter.ToFloat(buffer, 6);
                                            _outputFloatFields[idx][3] = ByteConverter.ToFloat(buffer, 10);
                                            replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        }
                                        break;
                                    case 0xA1: // Get user level 1 FUNC SOE Setting
                                        {
                                            if (buffer.Length < 6)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            int idx = buffer[4] - 1;
                                            if (idx >= _outputMode.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            // Reply: mode and the two floats, 9 data bytes.
                                            replyBytes = PrepareReply(cmdData.cmd, 9);     // define the length of the reply array
                                            replyBytes[5] = _outputMode[idx];
                                            ByteConverter.CopyToArray(_outputFloatFields[idx][2], replyBytes, 6);
                                            ByteConverter.CopyToArray(_outputFloatFields[idx][3], replyBytes, 10);
                                        }
                                        break;
                                    case 0xA2: // Set user level 1 MV OutMV/AnaSrc Setting
                                        {
                                            // Byte 5 is the measurement code or index, followed by
                                            // two floats stored as fields 0 and 1.
                                            if (buffer.Length < 15)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            int idx = buffer[4] - 1;
                                            if (idx >= _outputMVCodeOrIndex.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            _outputMVCodeOrIndex[idx] = buffer[5];
                                            _outputFloatFields[idx][0] = ByteConverter.ToFloat(buffer, 6);
                                            _outputFloatFields[idx][1] = ByteConverter.ToFloat(buffer, 10);
                                            replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        }
                                        break;
                                    case 0xA3: // Get user level 1 MV OutMV/AnaSrc Setting
                                        {
                                            if (buffer.Length < 6)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            int idx = buffer[4] - 1;
                                            if (idx >= _outputMVCodeOrIndex.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            replyBytes = PrepareReply(cmdData.cmd, 9);     // define the length of the reply array
                                            replyBytes[5] = _outputMVCodeOrIndex[idx];
                                            ByteConverter.CopyToArray(_outputFloatFields[idx][0], replyBytes, 6);
                                            ByteConverter.CopyToArray(_outputFloatFields[idx][1], replyBytes, 10);
                                        }
                                        break;
                                    case 0xAB: // Set parameters A and B
                                        // Parameter A is the float at offset 4 and B the float at
                                        // offset 8.
                                        replyBytes = Cmd_0xAB(buffer);
                                        break;
                                    case 0xAC: // Get parameters A and B
                                        replyBytes = Cmd_0xAC(buffer);
                                        break;
                                    case 0xAF: // Set oil description
                                        // The helper reports a too long or too short description
                                        // through nak and returns an empty array, which the end of
                                        // the method replaces with the NAK.
                                        replyBytes = Cmd_0xAF(buffer, ref nak);
                                        break;
                                    case 0xB0: // Get oil description
                                        replyBytes = Cmd_0xB0(buffer);
                                        break;
                                    #endregion

                                    #region Display commands

                                    case 0xB9: // Set display configuration
                                        {
                                            // Byte 4 is the display mode; every byte after it up
                                            // to the checksum is a displayed measurement.
                                            int cfgLen = buffer.Length - 5; // minimum parameters: displayMode + values + length + crc
                                            if (cfgLen < 1)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            _displayMode = buffer[4];

                                            int mmvMax = (cfgLen - 1);

                                            // The list of displayed measurements takes its size
                                            // from the request. It holds every data byte after the
                                            // mode, so a later 0xBA returns exactly that many.
                                            _displayMeasValues = new byte[mmvMax];
                                            Array.Copy(buffer, 5, _displayMeasValues, 0, mmvMax);
                                            replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x00 });
                                        }
                                        break;
                                    case 0xBA: // Get display configuration
                                        {
                                            // Reads are refused when the definition has no
                                            // display, while 0xB9 writes are accepted either way.
                                            if (!_Settings.EmulationDevice.HasDisplay)
                                            { nak = EE31NAKError.Command_Unsupported; break; }

                                            replyBytes = PrepareReply(cmdData.cmd, 1 + _displayMeasValues.Length); // define the length of the reply array
                                            replyBytes[5] = _displayMode;                                      // set the mode
                                            Array.Copy(_displayMeasValues, 0, replyBytes, 6, replyBytes.Length - 6);    // set the values
                                        }
                                        break;
                                    case 0xC9: // Fact. (Currently) supported fault codes for the HMI
                                        {
                                            // A fixed reply of two data bytes.
                                            byte[] reply = new byte[] { 0x08, 0x80 };
                                            replyBytes = PrepareReply(cmdData.cmd, reply);
                                        }
                                        break;
                                    case 0xCA: // Set switch off setting
                                        {
                                            // Output at byte 4, index at byte 5, lower and upper
                                            // floats at 6 and 10. The variant at byte 14 is taken
                                            // only from frames longer than 15 bytes; otherwise
                                            // null is stored.
                                            var cmd = new { output = buffer[4], idx = buffer[5], lower = ByteConverter.ToFloat(buffer, 6), upper = ByteConverter.ToFloat(buffer, 10), variant = default(byte?) };
                                            if (buffer.Length > 15)
                                                cmd = new { output = cmd.output, idx = cmd.idx, lower = cmd.lower, upper = cmd.upper, variant = (byte?)buffer[14] };
                                            var existingVal = _switchOffValue.FirstOrDefault(x => x.Item1 == cmd.output && x.Item2 == cmd.idx);
                                            if (existingVal != null)
                                                _switchOffValue.Remove(existingVal);

                                            _switchOffValue.Add(Tuple.Create<byte, byte, float, float, byte?>(cmd.output, cmd.idx, cmd.lower, cmd.upper, cmd.variant));
                                            replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                        }
                                        break;
                                    case 0xCB: // Get switch off setting
                                        {
                                            var cmd = new { output = buffer[4], idx = buffer[5] };
                                            // Reply: output, index, both floats and the variant
                                            // only if one was stored; an unknown pair gets a NAK.
                                            // The list starts with one entry for output 0, index
                                            // 0x16.
                                            var val = _switchOffValue.FirstOrDefault(x => x.Item1 == cmd.output && x.Item2 == cmd.idx);
                                            if (val != null)
                                            {
                                                var reply = new List<byte> { val.Item1, val.Item2 };
                                                ByteConverter.AppendToList(val.Item3, reply);
                                                ByteConverter.AppendToList(val.Item4, reply);
                                                if (val.Item5 != null)
                                                    reply.Add(val.Item5.Value);
                                                replyBytes = PrepareReply(cmdData.cmd, reply);     // define the length of the reply array
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;
                                        }
                                        break;
                                    case 0xCD: // 2-Point calibration measured value
                                        replyBytes = Cmd_0xCD(buffer, _calibData);
                                        break;
                                    case 0xCE: // Set Measurement/sensor limits
                                        replyBytes = Cmd_0xCE(buffer, _factLimitOutput, _factLimitMV);
                                        break;
                                    case 0xCF: // Get Measurement/sensor limits
                                        replyBytes = Cmd_0xCF(buffer, _factLimitOutput, _factLimitMV);
                                        break;

                                    #endregion

                                    #region Configuration commands

                                    case 0xD5: // Set Mode - Configuration
                                        {
                                            // Byte 4 selects get (0) or set (1), byte 5 the mode.
                                            // A set takes the data type from byte 6 and the value
                                            // bytes from offset 7 up to the checksum.
                                            byte mode = buffer[5];
                                            if (buffer[4] == 0x00) // Get Data
                                            {
                                                if (!_modeConfData.ContainsKey(mode))
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                // Reply: 0x00, mode, data type, then the value
                                                // bytes; its size follows the stored value.
                                                replyBytes = PrepareReply(cmdData.cmd, 3 + _modeConfData[mode].Size);
                                                replyBytes[5] = 0x00;   // on success
                                                replyBytes[6] = mode;
                                                replyBytes[7] = _modeConfData[mode].DataType;
                                                _modeConfData[mode].ValueData.CopyTo(replyBytes, 8);
                                            }
                                            else if (buffer[4] == 0x01) // Set Data
                                            {
                                                // The value is built from the type byte and the
                                                // bytes between it and the CRC.
                                                var data = new EE31Value(buffer[6], buffer.Skip(7).Take(buffer.Length - 8));
                                                if (!_modeConfData.ContainsKey(mode))
                                                    _modeConfData.Add(mode, data);
                                                else
                                                    _modeConfData[mode] = data;
                                                replyBytes = PrepareReply(cmdData.cmd, 1);
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;
                                            break;
                                        }

                                    case 0xD6: // Set Time Configuration
                                        {
                                            // Only option 1 exists; get and set use the same
                                            // layout as 0xD5.
                                            byte confOption = buffer[5];
                                            if (confOption != 0x01)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            if (buffer[4] == 0x00) // Get
                                            {
                                                replyBytes = PrepareReply(cmdData.cmd, 3 + _timeConf.Size);
                                                replyBytes[5] = 0x00;   // on success
                                                replyBytes[6] = confOption;
                                                replyBytes[7] = _timeConf.DataType;
                                                _timeConf.ValueData.CopyTo(replyBytes, 8);
                                            }
                                            else if (buffer[4] == 0x01) // Set
                                            {
                                                _timeConf = new EE31Value(buffer[6], buffer.Skip(7).Take(buffer.Length - 8));
                                                replyBytes = PrepareReply(cmdData.cmd, 1);
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;
                                            break;
                                        }

                                    case 0xDF:
                                        // A read frame has exactly 6 bytes and a write exactly 10;
                                        // other sizes are rejected.
                                        if (buffer.Length == 6 && buffer[4] == 0x00)
                                        {
                                            // Returns: Data Interval
                                            replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                            replyBytes[5] = 0x00;   // on success
                                            replyBytes[6] = _displayInterval;
                                            replyBytes[7] = _displayBacklight;
                                            replyBytes[8] = _displayContrast;
                                            replyBytes[9] = _displayOrientation;
                                        }
                                        else if (buffer.Length == 10 && buffer[4] == 0x01)
                                        {
                                            // 0xFF in a write keeps that setting. The write reply
                                            // is 0x00 and the 16-bit value 1.
                                            _displayInterval = buffer[5] != 0xFF ? buffer[5] : _displayInterval;
                                            _displayBacklight = buffer[6] != 0xFF ? buffer[6] : _displayBacklight;
                                            _displayContrast = buffer[7] != 0xFF ? buffer[7] : _displayContrast;
                                            _displayOrientation = buffer[8] != 0xFF ? buffer[8] : _displayOrientation;
                                            replyBytes = PrepareReply(cmdData.cmd, 3);     // define the length of the reply array
                                            replyBytes[5] = 0x00;   // on success
                                            ByteConverter.CopyToArray((ushort)1, replyBytes, 6);
                                        }
                                        else
                                            nak = EE31NAKError.Invalid_Parameter;
                                        break;
                                    case 0xE0: // Fact. 1-Point calib
                                        // Stores the device's own calibration date.
                                        replyBytes = Cmd_0xE0(buffer, _calibDate);
                                        break;
                                    case 0xE1: // Fact. 1-Point read
                                        replyBytes = Cmd_0xE1(buffer, _calibDate);
                                        break;
                                    case 0xE2: // Set COM port config
                                        {
                                            int portIdx = 0;
                                            // 0xFE, 0xFF and a missing index all address port 0.
                                            if (buffer.Length > 6 && buffer[5] != 0xFE && buffer[5] != 0xFF)
                                                portIdx = buffer[5];
                                            if (portIdx >= _portSettings.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            _portSettings[portIdx] = buffer[4];
                                            replyBytes = PrepareReply(cmdData.cmd, 1);
                                            replyBytes[5] = 0x00; // configuration is set
                                            // A nonzero byte 6 makes the reply ask for an off and
                                            // on cycle; the stored setting is the same either way.
                                            if (buffer.Length > 7 && buffer[6] != 0)
                                                replyBytes[5] = 0x01;   // immediate OFF/re-ON cycle needed
                                            break;
                                        }

                                    case 0xE3: // Get COM port config
                                        {
                                            int portIdx = 0;
                                            if (buffer.Length > 5 && buffer[4] != 0xFE && buffer[4] != 0xFF)
                                                portIdx = buffer[4];
                                            if (portIdx >= _portSettings.Length)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            // Reply: the port setting and a fixed 0x02.
                                            replyBytes = PrepareReply(cmdData.cmd, new byte[] { _portSettings[portIdx], 0x02 });  // PORT, AUTO
                                        }
                                        break;

                                    case 0xE5: // Set bus protocol config
                                        {
                                            // Byte 4 is the protocol byte and byte 5 the port;
                                            // short frames address port 0.
                                            int portIdx = 0;
                                            if (buffer.Length > 6)
                                                portIdx = buffer[5];
                                            byte portCfg = buffer[4];
                                            if (portIdx == 0xFF)      // default config value for all ports
                                                _portBusProtDefault = portCfg;
                                            else if (portIdx == 0xFE) // current config value for all ports
                                                _portBusProtCurrent = portCfg;
                                            else if (portIdx < _portBusProt.Length) // port specific config
                                                _portBusProt[portIdx] = portCfg;
                                            else
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            replyBytes = PrepareReply(cmdData.cmd, 1);
                                        }
                                        break;

                                    case 0xE6: // Get bus protocol config
                                        {
                                            int portIdx = 0;
                                            byte portCfg;
                                            if (buffer.Length > 5)
                                                portIdx = buffer[4];
                                            if (portIdx == 0xFF) // default config value for all ports
                                                portCfg = _portBusProtDefault;
                                            else if (portIdx == 0xFE) // current config value for all ports
                                                portCfg = _portBusProtCurrent;
                                            else if (portIdx < _portBusProt.Length) // port specific config
                                                portCfg = _portBusProt[portIdx];
                                            else
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            replyBytes = PrepareReply(cmdData.cmd, new byte[] { portCfg });
                                        }
                                        break;
                                    case 0xE7:  // Constant Out Control
                                        {
                                            if (buffer.Length < 7)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            // Byte 5 is both the action and the stored mode: 0
                                            // reads, and 1 or 2 is written as the new mode. Byte 4
                                            // names the output, byte 6 the measurement code and
                                            // offset 7 the float value.
                                            if (buffer[5] == 0x00) // Get
                                            {
                                                if (buffer[4] > 3 || buffer[4] < 1)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                int idx = buffer[4] - 1;
                                                if (idx >= _constOutMode.Length)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                // Only outputs 1 and 2 can be read back, though 3
                                                // can be written.
                                                if (idx > 1)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }

                                                // Read reply: 0x00, measurement code and float
                                                // value.
                                                replyBytes = PrepareReply(cmdData.cmd, 7);
                                                replyBytes[5] = 0x00;
                                                replyBytes[6] = _constOutMVCode[idx];
                                                ByteConverter.CopyToArray(_constOutValue[idx], replyBytes, 7);
                                            }
                                            else if (buffer[5] < 0x03) // Set
                                            {
                                                if (buffer.Length < 12)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }

                                                // Index 0xFF writes the same mode, code and value to
                                                // all three outputs.
                                                if (buffer[4] == 0xFF)
                                                {
                                                    for (int idx = 0; idx < _constOutMode.Length; ++idx)
                                                    {
                                                        _constOutMode[idx] = buffer[5];
                                                        _constOutMVCode[idx] = buffer[6];
                                                        _constOutValue[idx] = ByteConverter.ToFloat(buffer, 7);
                                                    }
                                                }
                                                else if (buffer[4] < 4)
                                                {
                                                    int idx = buffer[4] - 1;
                                                    if (idx >= _constOutMode.Length)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    _constOutMode[idx] = buffer[5];
                                                    _constOutMVCode[idx] = buffer[6];
                                                    _constOutValue[idx] = ByteConverter.ToFloat(buffer, 7);
                                                }
                                                else
                                                { nak = EE31NAKError.Invalid_Parameter; break; }

                                                if (nak != EE31NAKError.None)
                                                    break;

                                                replyBytes = PrepareReply(cmdData.cmd, 1);
                                            }
                                            else
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                        }
                                        break;
                                    case 0xEA: // Get parameter info
                                        {
                                            // The reply depends on frame size: no data lists the
                                            // classes 7 and 11, two bytes list the numbers of one
                                            // class, four bytes the entries of one number, five
                                            // bytes the IDs for one info code. The combinations
                                            // listed are those 0xEB answers, with this command's
                                            // first field as the 0xEB class and its second as the
                                            // 0xEB category.
                                            var replyData = new List<byte> { 0x00 };
                                            if (buffer.Length == 5)
                                            {
                                                ByteConverter.AppendToList((ushort)7, replyData);
                                                ByteConverter.AppendToList((ushort)11, replyData);
                                            }
                                            else if (buffer.Length == 7)
                                            {
                                                ushort paramCat = ByteConverter.ToUInt16(buffer, 4);
                                                if (paramCat == 7)
                                                {
                                                    ByteConverter.AppendToList((ushort)3, replyData);
                                                    ByteConverter.AppendToList((ushort)4, replyData);
                                                    ByteConverter.AppendToList((ushort)5, replyData);
                                                }
                                                else if (paramCat == 11)
                                                {
                                                    ByteConverter.AppendToList((ushort)181, replyData);
                                                    ByteConverter.AppendToList((ushort)208, replyData);
                                                }
                                                else
                                                    nak = EE31NAKError.Invalid_Parameter;
                                            }
                                            else if (buffer.Length == 9)
                                            {
                                                ushort paramCat = ByteConverter.ToUInt16(buffer, 4);
                                                ushort paramNr = ByteConverter.ToUInt16(buffer, 6);
                                                if (paramCat == 7 && paramNr == 3)
                                                {
                                                    for (byte i = 0; i < 3; ++i)
                                                        ByteConverter.AppendToList(i, replyData);
                                                }
                                                else if (paramCat == 7 && paramNr == 4)
                                                {
                                                    ByteConverter.AppendToList((byte)0, replyData);
                                                    ByteConverter.AppendToList((byte)0, replyData);
                                                    ByteConverter.AppendToList((byte)0, replyData);
                                                }
                                                else if (paramCat == 7 && paramNr == 5)
                                                    ByteConverter.AppendToList((byte)0, replyData);
                                                else if (paramCat == 11 && paramNr == 181)
                                                {
                                                    // Lists slot numbers 0 to 2 for the probes, then 0
                                                    // to 4 for the data points.
                                                    for (byte i = 0; i < _probeBusAddr.Length; ++i)
                                                        ByteConverter.AppendToList(i, replyData);
                                                    for (byte i = 0; i < _dpProbeId.Length; ++i)
                                                        ByteConverter.AppendToList(i, replyData);
                                                }
                                                else if (paramCat == 11 && paramNr == 208)
                                                {
                                                    ByteConverter.AppendToList((byte)0, replyData);
                                                    ByteConverter.AppendToList((byte)0, replyData);
                                                }
                                                else
                                                    nak = EE31NAKError.Invalid_Parameter;
                                            }
                                            else if (buffer.Length == 10)
                                            {
                                                ushort paramCat = ByteConverter.ToUInt16(buffer, 4);
                                                ushort paramNr = ByteConverter.ToUInt16(buffer, 6);
                                                byte paramInfoCode = buffer[8];

                                                if (paramCat == 7 && paramNr == 3)
                                                {
                                                    if (paramInfoCode < 3)
                                                    {
                                                        // The info code selects which IDs are listed; a code
                                                        // too high for a branch returns 0x00 alone.
                                                        ByteConverter.AppendToList(257u, replyData);
                                                        ByteConverter.AppendToList(258u, replyData);
                                                    }
                                                }
                                                else if (paramCat == 7 && paramNr == 4)
                                                {
                                                    if (paramInfoCode < 1)
                                                    {
                                                        ByteConverter.AppendToList(256u, replyData);
                                                        ByteConverter.AppendToList(512u, replyData);
                                                        ByteConverter.AppendToList(768u, replyData);
                                                    }
                                                }
                                                else if (paramCat == 7 && paramNr == 5)
                                                {
                                                    if (paramInfoCode < 1)
                                                        ByteConverter.AppendToList(256u, replyData);
                                                }
                                                else if (paramCat == 11 && paramNr == 181)
                                                {
                                                    // Info codes below 3 add IDs 1 and 2 for the probe
                                                    // slots, below 5 add 257 and 258 for the data
                                                    // points, and 0 adds 512 too, so code 0 lists all
                                                    // five.
                                                    if (paramInfoCode < 3)
                                                    {
                                                        ByteConverter.AppendToList(1u, replyData);
                                                        ByteConverter.AppendToList(2u, replyData);
                                                    }

                                                    if (paramInfoCode < 5)
                                                    {
                                                        ByteConverter.AppendToList(257u, replyData);
                                                        ByteConverter.AppendToList(258u, replyData);
                                                    }
                                                    if (paramInfoCode < 1)
                                                        ByteConverter.AppendToList(512u, replyData);
                                                }
                                                else if (paramCat == 11 && paramNr == 208)
                                                {
                                                    if (paramInfoCode < 1)
                                                    {
                                                        ByteConverter.AppendToList(0u, replyData);
                                                        ByteConverter.AppendToList(256u, replyData);
                                                    }
                                                }
                                                else
                                                    nak = EE31NAKError.Invalid_Parameter;
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;

                                            if (nak != EE31NAKError.None)
                                                break;

                                            replyBytes = PrepareReply(cmdData.cmd, replyData);
                                        }
                                        break;
                                    case 0xEB:
                                        {
                                            // A read is exactly 15 bytes: class (2), category (2),
                                            // number (1) and ID (4) after the action byte.
                                            if (buffer.Length == 15 && buffer[4] == 0x00)
                                            {
                                                var cmd = new
                                                {
                                                    paramClass = ByteConverter.ToUInt16(buffer, 5),
                                                    paramCat = ByteConverter.ToUInt16(buffer, 7),
                                                    paramNr = buffer[9],
                                                    paramID = ByteConverter.ToInt32(buffer, 10)
                                                };
                                                // A matching parameter from the device definition
                                                // takes precedence; SingleOrDefault throws if more
                                                // than one matches.
                                                var ebParameter = _Settings.EmulationDevice is IEBParameters eb ? eb.EBParameters.SingleOrDefault(x => x.Class == cmd.paramClass && x.Category == cmd.paramCat && x.Nr == cmd.paramNr && x.Id == cmd.paramID) : null;
                                                if (ebParameter is not null)
                                                {
                                                    // The definition's parameter builds the whole reply
                                                    // frame itself.
                                                    replyBytes = ebParameter.GetCmdBuffer(BusAddr, cmdData.cmd);
                                                }
                                                else if (cmd.paramClass == 0 && cmd.paramCat == 2 && cmd.paramID == 131328) // GetRefPres
                                                {
                                                    // Reply: 0x00 and two floats, reference temperature
                                                    // then reference pressure.
                                                    replyBytes = PrepareReply(cmdData.cmd, 9);     // define the length of the reply array
                                                    replyBytes[5] = 0;
                                                    ByteConverter.CopyToArray(_envRefTemp, replyBytes, 6);
                                                    ByteConverter.CopyToArray(_envRefPres, replyBytes, 10);
                                                }
                                                else if (cmd.paramClass == 0 && cmd.paramCat == 2 && cmd.paramID == 132096) // GetProcPres
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                                    replyBytes[5] = 0;
                                                    ByteConverter.CopyToArray(_envProcPres, replyBytes, 6);
                                                }
                                                else if (cmd.paramClass == 3 && cmd.paramCat == 88 && cmd.paramID == 0)
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                                    replyBytes[5] = 0;
                                                    ByteConverter.CopyToArray(_envPipeDia, replyBytes, 6);
                                                }
                                                else if (cmd.paramClass == 3 && cmd.paramCat == 88 && cmd.paramID == 16)
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                                    replyBytes[5] = 0;
                                                    ByteConverter.CopyToArray(_envPipeDiaFactory, replyBytes, 6);
                                                }
                                                else if (cmd.paramClass == 3 && cmd.paramID == 0xFF02 && cmd.paramNr == 0)
                                                {
                                                    // The category is narrowed to a byte to find the
                                                    // range pair; unknown categories are rejected.
                                                    var rangePair = _laminarFlowStateRanges.FirstOrDefault(x => x.Item1 == Convert.ToByte(cmd.paramCat));
                                                    if (rangePair != null)
                                                    {
                                                        replyBytes = PrepareReply(cmdData.cmd, 9);     // define the length of the reply array
                                                        replyBytes[5] = 0x00;
                                                        ByteConverter.CopyToArray(rangePair.Item2, replyBytes, 6);
                                                        ByteConverter.CopyToArray(rangePair.Item3, replyBytes, 10);
                                                    }
                                                    else
                                                        nak = EE31NAKError.Invalid_Parameter;
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 3 && (cmd.paramID == 257 || cmd.paramID == 258))
                                                {
                                                    // paramNr picks the window slot, 0 to 3.
                                                    if (cmd.paramNr > _displayWindowSlotDpIdx.Length - 1)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                                    replyBytes[5] = 0x00;
                                                    // Reply: 0x00, enabled flag, data point index,
                                                    // variant and precision.
                                                    replyBytes[6] = _displayWindowSlotEnabled[cmd.paramNr];
                                                    replyBytes[7] = _displayWindowSlotDpIdx[cmd.paramNr];
                                                    replyBytes[8] = _displayWindowSlotDpVariant[cmd.paramNr];
                                                    replyBytes[9] = _displayWindowSlotDpPrecision[cmd.paramNr];
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 4 && cmd.paramID == 256)
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0, _displayStatusBarVis });
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 4 && cmd.paramID == 512)
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0, _displayDateFormat });
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 4 && cmd.paramID == 768)
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0, _displayTimeFormat });
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 5 && cmd.paramID == 256)
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0, _displayActive });
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 181 && (cmd.paramID == 1 || cmd.paramID == 2))
                                                {
                                                    if (cmd.paramNr > _probeBusAddr.Length - 1)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }

                                                    // While discovery mode is on, polling probe slots
                                                    // brings probes in one at a time. At most one
                                                    // appears per 3 seconds, and slot 0 and slot 1 are
                                                    // filled in a fixed order.
                                                    if (_sensorDiscovery != 0x00)
                                                    {
                                                        if (!_probeLastTryToGet.HasValue)
                                                            _probeLastTryToGet = DateTime.Now;
                                                        else
                                                        {
                                                            var now = DateTime.Now;
                                                            TimeSpan? diff = now - _probeLastTryToGet;
                                                            if (diff?.TotalSeconds > 3)
                                                            {
                                                                if (!_probeBusAddr.Contains((byte)0xEA) && cmd.paramNr == 0)
                                                                {
                                                                    SetProbe(cmd.paramNr, 0xEA, "EE072RHT");
                                                                    _probeLastTryToGet = DateTime.Now;
                                                                }
                                                                else if (cmd.paramNr == 1)
                                                                {
                                                                    if (!_probeBusAddr.Contains((byte)0xE9) && !_probeBusAddr.Contains((byte)0xED))
                                                                    {
                                                                        SetProbe(cmd.paramNr, 0xE9, "EE074");
                                                                        _probeLastTryToGet = DateTime.Now;
                                                                    }
                                                                    else if (_probeBusAddr.Contains((byte)0xE9) && !_probeBusAddr.Contains((byte)0xED))
                                                                    {
                                                                        SetProbe(cmd.paramNr, 0xED, "EE872OM");
                                                                        _probeLastTryToGet = DateTime.Now;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // Reply: 0x00, probe address (0xFF if the slot is
                                                    // free), retry count and 16-bit timeout.
                                                    replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                                    replyBytes[5] = 0x00;
                                                    replyBytes[6] = _probeBusAddr[cmd.paramNr];
                                                    replyBytes[7] = _probeNrRetries[cmd.paramNr];
                                                    ByteConverter.CopyToArray(_probeTimeoutMs[cmd.paramNr], replyBytes, 8);
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 181 && (cmd.paramID == 257 || cmd.paramID == 258))
                                                {
                                                    if (cmd.paramNr > _dpProbeId.Length - 1)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    // Reply: 0x00, probe slot, source type, function
                                                    // code, source register, request interval, data
                                                    // type, scale factor, warning minimum and maximum,
                                                    // hysteresis and unit byte, 24 data bytes.
                                                    replyBytes = PrepareReply(cmdData.cmd, 24);     // define the length of the reply array
                                                    replyBytes[5] = 0x00;
                                                    replyBytes[6] = _dpProbeId[cmd.paramNr];
                                                    replyBytes[7] = _dpSourceType[cmd.paramNr];
                                                    replyBytes[8] = _dpFuncCode[cmd.paramNr];
                                                    ByteConverter.CopyToArray(_dpSourceRegister[cmd.paramNr], replyBytes, 9);
                                                    ByteConverter.CopyToArray(_dpRequestIntervalMs[cmd.paramNr], replyBytes, 11);
                                                    replyBytes[13] = _dpDataType[cmd.paramNr];
                                                    ByteConverter.CopyToArray(_dpScaleFactor[cmd.paramNr], replyBytes, 14);
                                                    ByteConverter.CopyToArray(_dpWarningMin[cmd.paramNr], replyBytes, 16);
                                                    ByteConverter.CopyToArray(_dpWarningMax[cmd.paramNr], replyBytes, 20);
                                                    ByteConverter.CopyToArray(_dpLimitHyst[cmd.paramNr], replyBytes, 24);
                                                    replyBytes[28] = _dpUnit[cmd.paramNr];
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 181 && cmd.paramID == 512)  // mode
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x00, _sensorDiscovery });
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 182 && cmd.paramID == 0x0000 && cmd.paramNr == 0x0000)  // default device id
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, 5);     // define the length of the reply array
                                                    replyBytes[5] = 0x00;
                                                    // The device ID goes out as a 32-bit value after
                                                    // 0x00.
                                                    ByteConverter.CopyToArray(_BACnet_DeviceID, replyBytes, 6);
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 188 && cmd.paramID == 1024 && cmd.paramNr == 0)
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x00, _CANopenBaud });
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 208 && cmd.paramID == 0)  // Max idle time
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, 3);     // define the length of the reply array
                                                    replyBytes[5] = 0x00;
                                                    ByteConverter.CopyToArray(_wirelessMaxIdleTimeSec, replyBytes, 6);
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 208 && cmd.paramID == 256)  // MAC
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, 7);     // define the length of the reply array
                                                    replyBytes[5] = 0x00;
                                                    Array.Copy(_wirelessMACAddr, 0, replyBytes, 6, _wirelessMACAddr.Length);
                                                }
                                                else if (cmd.paramClass == 13 && cmd.paramCat == 0 && cmd.paramID == 131072)  // optical status indication LED
                                                {
                                                    replyBytes = PrepareReply(cmdData.cmd, 2);     // define the length of the reply array
                                                    replyBytes[5] = 0x00;
                                                    // The flag goes out as 0 or 1.
                                                    replyBytes[6] = Convert.ToByte(_opticalStatusIndicationLED);
                                                }
                                                else
                                                    nak = EE31NAKError.Command_Unsupported;
                                            }
                                            else if (buffer.Length > 15 && buffer[4] == 0x01)
                                            {
                                                // A write needs more than 15 bytes, and its value
                                                // starts at offset 14. Unlike a read, the ID is read
                                                // as unsigned here.
                                                var cmd = new
                                                {
                                                    paramClass = ByteConverter.ToUInt16(buffer, 5),
                                                    paramCat = ByteConverter.ToUInt16(buffer, 7),
                                                    paramNr = buffer[9],
                                                    paramID = ByteConverter.ToUInt32(buffer, 10)
                                                };

                                                var ebParameter = _Settings.EmulationDevice is IEBParameters eb ? eb.EBParameters.SingleOrDefault(x => x.Class == cmd.paramClass && x.Category == cmd.paramCat && x.Nr == cmd.paramNr && x.Id == cmd.paramID) : null;
                                                if (ebParameter is not null)
                                                {
                                                    // The value passed on is every byte from offset 14
                                                    // up to the CRC.
                                                    nak = ebParameter.SetCmdBuffer(buffer.Skip(14).Take(buffer.Length - 15).ToArray()) ? EE31NAKError.None : EE31NAKError.Invalid_Parameter;
                                                }
                                                else if (cmd.paramClass == 0 && cmd.paramCat == 2 && cmd.paramID == 131328) // SetRefPres
                                                {
                                                    // Reference temperature at offset 14 and reference
                                                    // pressure at 18, the order the read returns them
                                                    // in.
                                                    _envRefTemp = ByteConverter.ToFloat(buffer, 14);
                                                    _envRefPres = ByteConverter.ToFloat(buffer, 18);
                                                }
                                                else if (cmd.paramClass == 0 && cmd.paramCat == 2 && cmd.paramID == 132096) // SetProcPres
                                                {
                                                    _envProcPres = ByteConverter.ToFloat(buffer, 14);
                                                }
                                                else if (cmd.paramClass == 3 && cmd.paramCat == 88 && cmd.paramID == 0)
                                                {
                                                    _envPipeDia = ByteConverter.ToFloat(buffer, 14);
                                                }
                                                else if (cmd.paramClass == 3 && cmd.paramCat == 88 && cmd.paramID == 16)
                                                {
                                                    _envPipeDiaFactory = ByteConverter.ToFloat(buffer, 14);
                                                }
                                                else if (cmd.paramClass == 3 && cmd.paramID == 0xFF02 && cmd.paramNr == 0)
                                                {
                                                    // Any existing pair for the category is replaced, so
                                                    // a read returns the values of the last write.
                                                    var rangePair = _laminarFlowStateRanges.FirstOrDefault(x => x.Item1 == Convert.ToByte(cmd.paramCat));
                                                    if (rangePair != null)
                                                        _laminarFlowStateRanges.Remove(rangePair);
                                                    float min = ByteConverter.ToFloat(buffer, 14);
                                                    float max = ByteConverter.ToFloat(buffer, 18);
                                                    _laminarFlowStateRanges.Add(Tuple.Create<byte, float, float>(Convert.ToByte(cmd.paramCat), min, max));
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 3 && (cmd.paramID == 257 || cmd.paramID == 258))
                                                {
                                                    if (cmd.paramNr > _displayWindowSlotDpIdx.Length - 1)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    // Slot fields from offset 14: enabled, data point
                                                    // index, variant and precision, in the order the
                                                    // read returns them.
                                                    _displayWindowSlotEnabled[cmd.paramNr] = buffer[14];
                                                    _displayWindowSlotDpIdx[cmd.paramNr] = buffer[15];
                                                    _displayWindowSlotDpVariant[cmd.paramNr] = buffer[16];
                                                    _displayWindowSlotDpPrecision[cmd.paramNr] = buffer[17];
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 4 && cmd.paramID == 256)
                                                {
                                                    if (buffer.Length < 16)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    _displayStatusBarVis = buffer[14];
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 4 && cmd.paramID == 512)
                                                {
                                                    if (buffer.Length < 16)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    _displayDateFormat = buffer[14];
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 4 && cmd.paramID == 768)
                                                {
                                                    if (buffer.Length < 16)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    _displayTimeFormat = buffer[14];
                                                }
                                                else if (cmd.paramClass == 7 && cmd.paramCat == 5 && cmd.paramID == 256)
                                                {
                                                    if (buffer.Length < 16)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    _displayActive = buffer[14];
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 181 && (cmd.paramID == 1 || cmd.paramID == 2))
                                                {
                                                    if (cmd.paramNr > _probeBusAddr.Length - 1)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    // If byte 14 is the address of an emulated Modbus
                                                    // device, the slot gets the full SetProbe setup with
                                                    // registers and default data points; any other
                                                    // address is stored alone and the slot's registers
                                                    // are left as they are.
                                                    var modbusDevice = EmulationDeviceFactory.GetDevice(buffer[14]);
                                                    if (modbusDevice != null && modbusDevice.BusProtocol == BusProtocolType.Modbus)
                                                        SetProbe(cmd.paramNr, (byte)modbusDevice.BusAddr, modbusDevice.ModelText);
                                                    else
                                                        _probeBusAddr[cmd.paramNr] = buffer[14];
                                                    // Retries at byte 15 and timeout at offset 16 are
                                                    // stored in both cases; SetProbe has just set them
                                                    // to 0, so these values win.
                                                    _probeNrRetries[cmd.paramNr] = buffer[15];
                                                    _probeTimeoutMs[cmd.paramNr] = ByteConverter.ToUInt16(buffer, 16);
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 181 && (cmd.paramID == 257 || cmd.paramID == 258))
                                                {
                                                    if (cmd.paramNr >= _dpProbeId.Length)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    byte probeIdx = buffer[14];
                                                    if (probeIdx >= _probeBusAddr.Length)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    // The hysteresis is stored directly in the argument
                                                    // expression and again by SetDataPoint. The unit
                                                    // byte comes from offset 36, so this write needs at
                                                    // least 38 bytes.
                                                    SetDataPoint(cmd.paramNr, probeIdx, ByteConverter.ToUInt16(buffer, 17), (MVCode)buffer[36], ByteConverter.ToFloat(buffer, 24), ByteConverter.ToFloat(buffer, 28), _dpLimitHyst[cmd.paramNr] = ByteConverter.ToFloat(buffer, 32));
                                                    // These fields overwrite the defaults SetDataPoint
                                                    // just wrote. Layout from offset 14: probe slot,
                                                    // source type, function code, register, interval,
                                                    // data type, scale factor, warning minimum and
                                                    // maximum, hysteresis, unit. SetDataPoint also
                                                    // creates a measurement value at this data point
                                                    // index if none exists.
                                                    _dpSourceType[cmd.paramNr] = buffer[15];
                                                    _dpFuncCode[cmd.paramNr] = buffer[16];
                                                    _dpRequestIntervalMs[cmd.paramNr] = ByteConverter.ToUInt16(buffer, 19);
                                                    _dpDataType[cmd.paramNr] = buffer[21];
                                                    _dpScaleFactor[cmd.paramNr] = ByteConverter.ToUInt16(buffer, 22);
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 181 && cmd.paramID == 512)  // mode
                                                {
                                                    if (buffer.Length < 16)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    // Only a change of mode acts; writing the current
                                                    // mode again keeps every probe.
                                                    byte mode = buffer[14];
                                                    if (_sensorDiscovery != mode)
                                                    {
                                                        // Turning discovery on removes all probes, their
                                                        // registers and data point links. Probes then come
                                                        // back only through polling.
                                                        if (mode != 0)
                                                        {
                                                            _probeBusAddr = Enumerable.Repeat((byte)0xFF, _probeBusAddr.Length).ToArray();
                                                            _probeNrRetries = Enumerable.Repeat((byte)0, _probeNrRetries.Length).ToArray();
                                                            _probeTimeoutMs = Enumerable.Repeat((ushort)0, _probeTimeoutMs.Length).ToArray();
                                                            foreach (var parProbeReg in _probeModbusReg)
                                                                Array.Clear(parProbeReg, 0, parProbeReg.Length);
                                                            _dpProbeId = Enumerable.Repeat((byte)0xFF, 5).ToArray();
                                                            _probeLastTryToGet = null;
                                                        }
                                                        // Any nonzero byte counts as on. Turning discovery
                                                        // off keeps whatever probes were found.
                                                        _sensorDiscovery = buffer[14];
                                                    }
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 182 && cmd.paramID == 0 && cmd.paramNr == 0)  // default device id
                                                {
                                                    _BACnet_DeviceID = ByteConverter.ToUInt32(buffer, 14);
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 188 && cmd.paramID == 1024 && cmd.paramNr == 0)
                                                {
                                                    _CANopenBaud = buffer[14];
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 208 && cmd.paramID == 0)  // Max idle time
                                                {
                                                    if (buffer.Length < 17)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    _wirelessMaxIdleTimeSec = ByteConverter.ToUInt16(buffer, 14);
                                                }
                                                else if (cmd.paramClass == 11 && cmd.paramCat == 208 && cmd.paramID == 256)  // MAC
                                                {
                                                    if (buffer.Length < 21)
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    Array.Copy(buffer, 14, _wirelessMACAddr, 0, _wirelessMACAddr.Length);
                                                }
                                                else if (cmd.paramClass == 12 && cmd.paramID == 2 && cmd.paramNr == 1)    // Constant out prevents change of enqueued value
                                                {
                                                    // The category is taken as a measurement code and
                                                    // used directly as the value table index, without
                                                    // the converter used elsewhere. The value is the
                                                    // float at offset 14.
                                                    var cmCode = (MVCode)(byte)cmd.paramCat;
                                                    float val = ByteConverter.ToFloat(buffer, 14);
                                                    if (!_measValues.ContainsKey((int)cmCode))
                                                    { nak = EE31NAKError.Invalid_Parameter; break; }
                                                    // Pinning a value stops its random drift for later
                                                    // reads. Nothing here unpins it.
                                                    if (!_measValuesConstOut.ContainsKey((int)cmCode))
                                                        _measValuesConstOut.Add((int)cmCode, true);
                                                    else
                                                        _measValuesConstOut[(int)cmCode] = true;
                                                    _measValues[(int)cmCode] = val;
                                                }
                                                else if (cmd.paramClass == 13 && cmd.paramCat == 0 && cmd.paramID == 131072)  // optical status indication LED
                                                {
                                                    _opticalStatusIndicationLED = Convert.ToBoolean(buffer[14]);
                                                }
                                                else
                                                    nak = EE31NAKError.Command_Unsupported;

                                                if (nak != EE31NAKError.None)
                                                    break;

                                                // Every successful write answers with one zero data
                                                // byte.
                                                replyBytes = PrepareReply(cmdData.cmd, 1);     // define the length of the reply array
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;
                                        }
                                        break;

                                    #endregion

                                    #region Firmware development commands

                                    case 0xEC: // Fact. Polynomial Coefficients
                                        {
                                            // The index is a 24-bit big-endian value from bytes 5
                                            // to 7.
                                            int mvIdx = (buffer[5] << 16) | (buffer[6] << 8) | buffer[7];
                                            if (buffer[4] == 0)
                                            {
                                                if (!_polyCoefficients.TryGetValue(mvIdx, out var coefficients))
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                // Reply: 0x00 and the stored bytes.
                                                replyBytes = PrepareReply(cmdData.cmd, 1 + coefficients.Length);
                                                replyBytes[5] = 0x00;
                                                Array.Copy(coefficients, 0, replyBytes, 6, coefficients.Length);
                                            }
                                            else
                                            {
                                                // The coefficients are every byte after offset 8
                                                // except the CRC.
                                                _polyCoefficients[mvIdx] = new byte[buffer.Length - 8 - 1];
                                                Array.Copy(buffer, 8, _polyCoefficients[mvIdx], 0, _polyCoefficients[mvIdx].Length);
                                                replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x00 });
                                            }
                                        }
                                        break;

                                    case 0xF0:  // Serial number text
                                        {
                                            if (buffer.Length < 8)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }
                                            if (buffer[5] == 0x00 && buffer[6] == 0x60)
                                            {
                                                // Bit 7 of byte 4 selects the factory serial and the
                                                // low 7 bits a customer slot; an unknown slot is
                                                // created.
                                                int operation = buffer[4] & 0x7F;
                                                bool forFactory = (buffer[4] & 0x80) == 0x80;
                                                // Overhead is 4 header bytes, selector, two bytes of
                                                // sub-code and the CRC. The serial may be 0 to 16
                                                // characters long.
                                                int len = buffer.Length - 8;
                                                if (len >= 0 && len <= 16)
                                                {
                                                    // The serial is taken from offset 7 for len bytes.
                                                    string serial = StringHelper.ExtractStringContent(buffer.Skip(7).Take(len).ToArray());
                                                    if (forFactory)
                                                        _serialFactory = serial;
                                                    else if (_serialCustomer.ContainsKey(operation))
                                                        _serialCustomer[operation] = serial;
                                                    else
                                                        _serialCustomer.Add(operation, serial);

                                                    replyBytes = PrepareReply(cmdData.cmd, new byte[] { 0x10 });
                                                }
                                                else
                                                {
                                                    nak = EE31NAKError.Invalid_Parameter;
                                                    break;
                                                }
                                            }
                                            else
                                                nak = EE31NAKError.Command_Unsupported;
                                        }
                                        break;

                                    case 0xF1:  // Firmware upgrade (Gen+)
                                        {
                                            if (buffer.Length < 6)
                                            { nak = EE31NAKError.Invalid_Parameter; break; }

                                            var reply = Array.Empty<byte>();
                                            byte action = buffer[4];
                                            // Action 10 enters flash mode when the 16-bit hardware
                                            // code at offset 5 matches the definition. Reply:
                                            // 0x00, 1 and the 16-bit value 500.
                                            if (action == 10) // Request flash mode <2B:HW Code>
                                            {
                                                if (buffer.Length < 8)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                ushort rcvdHwCode = ByteConverter.ToUInt16(buffer, 5);
                                                if (rcvdHwCode != _Settings.EmulationDevice.HWCode)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                reply = new byte[4];
                                                reply[0] = 0x00;
                                                reply[1] = 1; // Ready for data
                                                ByteConverter.CopyToArray((ushort)500, reply, 2);
                                                // Entering flash mode resets the write position, so
                                                // the first data packet sets the start address.
                                                _fwIsBootloader = true;
                                                _fwLastWrittenAddress = 0;
                                                _fwBootloaderAwaitingCRC = _fwBootloaderAwaitingBytes = 0;
                                                _fwBootloaderStartAddr = 0;
                                            }
                                            else if (action == 30) // Get flashing parameters
                                            {
                                                // Action 30 needs flash mode and the same hardware
                                                // code check, and replies with the maximum block
                                                // size as its only data.
                                                if (buffer.Length < 8 || !_fwIsBootloader)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                ushort rcvdHwCode = ByteConverter.ToUInt16(buffer, 5);
                                                if (rcvdHwCode != _Settings.EmulationDevice.HWCode)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                reply = new byte[2];
                                                ByteConverter.CopyToArray(_fwMaxBlockSize, reply, 0);
                                            }
                                            else if (action == 40 || action == 100) // Send FW Data Packets, progress information
                                            {
                                                // Data announcements and progress information are
                                                // accepted without action. They get an ACK with no
                                                // data.
                                                if (buffer.Length < 6 || buffer[3] < 1 || !_fwIsBootloader)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                            }
                                            else if (action == 50) // End FW Data Packet
                                            {
                                                // Start address at offset 6, block size at 10 and
                                                // the block's CRC16 at 12; the block itself follows
                                                // the frame checksum.
                                                if (buffer.Length < 15 || !_fwIsBootloader)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                _fwBootloaderStartAddr = ByteConverter.ToUInt32(buffer, 6);
                                                _fwBootloaderAwaitingBytes = ByteConverter.ToUInt16(buffer, 10);
                                                _fwBootloaderAwaitingCRC = ByteConverter.ToUInt16(buffer, 12);

                                                if (_fwBootloaderAwaitingBytes > _fwMaxBlockSize)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                // minLen included the announced block size and
                                                // tmpLen did not, so their difference is the number
                                                // of block bytes actually sent.
                                                var dataLength = minLen - tmpLen;
                                                // The data actually appended after the CRC must
                                                // match the size the packet states.
                                                if (_fwBootloaderAwaitingBytes != dataLength)
                                                { _fwBootloaderAwaitingBytes = 0; nak = EE31NAKError.Bootloader_PktLen_Mismatch; break; }
                                                // The CRC16 covers only the raw block, not the frame
                                                // header.
                                                var data = buffer.Skip(tmpLen).Take(dataLength);
                                                var crc16 = Crc16Modbus.Get(data);
                                                if (_fwBootloaderAwaitingCRC != crc16)
                                                { _fwBootloaderAwaitingBytes = 0; nak = EE31NAKError.Bootloader_Frame; break; }
                                                // Blocks must not move backwards. After a block of
                                                // 128 bytes at 0x1000, the next block must start at
                                                // 0x1080 or later.
                                                if (_fwLastWrittenAddress == 0)
                                                    _fwLastWrittenAddress = _fwBootloaderStartAddr;
                                                else if (_fwLastWrittenAddress > _fwBootloaderStartAddr)
                                                { _fwBootloaderAwaitingBytes = 0; nak = EE31NAKError.Bootloader_Frame; break; }
                                                _fwLastWrittenAddress += (uint)dataLength;
                                                // After a full block the awaiting count is back at
                                                // 0; any failed check sets it to 0 as well.
                                                _fwBootloaderAwaitingBytes -= (ushort)dataLength;
                                                // The ACK for a data packet is a fixed frame with
                                                // address 0 and is not built by PrepareReply. The
                                                // check below stops PrepareReply from overwriting
                                                // it.
                                                replyBytes = [0x00, 0x00, 0xF1, 0x01, 0x06]; // 0x06 - Valid CRC
                                            }
                                            else if (action == 90) // Bootloader end
                                            {
                                                if (buffer.Length < 6 || !_fwIsBootloader)
                                                { nak = EE31NAKError.Invalid_Parameter; break; }
                                                // Action 90 leaves flash mode and clears the block
                                                // state, and the reply carries the 16-bit value 700.
                                                // _fwLastWrittenAddress keeps its value until action
                                                // 10 zeros it.
                                                reply = new byte[2];
                                                ByteConverter.CopyToArray((ushort)700, reply, 0);
                                                _fwBootloaderAwaitingCRC = _fwBootloaderAwaitingBytes = 0;
                                                _fwBootloaderStartAddr = 0;
                                                _fwIsBootloader = false;
                                            }
                                            else
                                                nak = EE31NAKError.Invalid_Parameter;

                                            // Action 50 keeps its fixed reply.
                                            if (nak != EE31NAKError.None || buffer[4] == 50)
                                                break;

                                            replyBytes = PrepareReply(cmdData.cmd, reply);
                                        }
                                        break;

                                    #endregion

                                    default:
                                        // Any command code not handled above is unsupported.
                                        nak = EE31NAKError.Command_Unsupported;
                                        break;
                                }
                        }
                    }
                }
            }
            else
                nak = EE31NAKError.Command_Unsupported;

            // Every path that leaves no reply and no NAK code ends here as a NAK. Paths that must
            // stay silent on the bus return early instead, as the 0x3F, 0x52 and log bus-line
            // branches do. The NAK code may be None when a branch only left replyBytes null.
            if (nak != EE31NAKError.None || replyBytes == null)
                replyBytes = TransmissionLayerEmulation.PrepareReplyNAK(this.BusAddr, buffer[2], nak);

            // The reply is queued byte by byte, so ReadBytesAsync can hand it out in chunks of any
            // size.
            foreach (byte b in replyBytes)
                _cmdReply.Enqueue(b);
            // The EE31 checksum goes on last, over the finished reply. Replies built by Cmd_0x52
            // already end in a Modbus CRC16, so they carry both.
            _cmdReply.Enqueue(CrcEE31.Get(replyBytes));
        }

        #endregion

        #region ITransmissionLayerUART members

        /// <summary>
        /// Raises the emulated baud rate in place and returns the old and new rate. At 9600 without
        /// forceBaud the rate becomes 57600 and the result is (9600, 57600); at 115200 nothing
        /// changes and both values are 115200.
        /// </summary>
        public Task<(int oldBaud, int newBaud)> TryRaiseBaudRateAsync(IEE31Protocol protocol, int? forceBaud = null)
        {
            int oldBaud = this.PortSettings.Baudrate;

            // Without a forced rate, the target is 57600. The rate is only raised, never lowered.
            if (oldBaud < (forceBaud ?? (forceBaud = 57600)))
                this.PortSettings.Baudrate = forceBaud.Value;

            return Task.FromResult<(int oldBaud, int newBaud)>((oldBaud, this.PortSettings.Baudrate));
        }

        /// <summary>
        /// Sets the rate unconditionally and reports success; no data is exchanged.
        /// </summary>
        public Task<bool> RestoreBaudRateAsync(IEE31Protocol protocol, int restoreBaud)
        {
            this.PortSettings.Baudrate = restoreBaud;

            return Task.FromResult(true);
        }

        #endregion

        public void UpdatePortSettings(ComPortSettings portSettings)
        {
            // Reference comparison. Passing the current settings object again does nothing.
            if (portSettings != this.PortSettings)
            {
                // Disconnect waits 50 ms and EnsureConnection does nothing, so a change costs a
                // fixed delay.
                Disconnect();
                this.PortSettings = portSettings;
                EnsureConnection();
            }
        }

        /// <summary>
        /// Builds a 12-character serial from the two-digit year, the week number counted with the
        /// first-four-day rule and Monday as first day, "00" and a random part. The random part
        /// stays below 100000 but is padded to 6 digits, so it always starts with 0: a draw of
        /// 0.12345 gives "012345".
        /// </summary>
        private string GenerateEmulationSerial()
        {
            DateTime now = DateTime.Now;
            int week = CultureHelper.InvariantCulture.Calendar.GetWeekOfYear(now, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            // Year (2 digits), ISO-style week, "00", then 6 random digits below 100000. Week 7 of
            // 2025 gives "250700" followed by e.g. "012345": 12 characters, which stays below the
            // firmware field at register byte 16.
            return $"{now.Year - 2000:D2}{week:D2}00{(int)(_random.NextDouble() * 100000):D6}";
        }

        /// <summary>
        /// Fills probe slot idx: address, zero retries and timeout, fresh registers and, for three
        /// known addresses, default data points and calibration entries. Calling it again for a
        /// slot replaces the registers, including a new random serial.
        /// </summary>
        private void SetProbe(int idx, byte busAddr, string modelText, ushort fwRev = 10000)
        {
            _probeBusAddr[idx] = busAddr;
            _probeNrRetries[idx] = 0;
            _probeTimeoutMs[idx] = 0;
            string serial = GenerateEmulationSerial();

            // Register layout of a probe: serial from byte 0, firmware revision at 16, model text
            // from 18.
            Array.Clear(_probeModbusReg[idx], 0, _probeModbusReg[idx].Length);
            Array.Copy(StringHelper.StringToByteArray(serial), 0, _probeModbusReg[idx], 0, serial.Length);
            ByteConverter.CopyToArray(fwRev, _probeModbusReg[idx], 16);
            Array.Copy(StringHelper.StringToByteArray(modelText), 0, _probeModbusReg[idx], 18, modelText.Length);

            // Known probe addresses get default data points and calibration entries. Existing
            // calibration entries are kept.
            if (busAddr == 0xEA)
            {
                // Address 0xEA gets data points 0 and 1, while 0xE9 and 0xED both use data point
                // 2, so adding one of these two replaces the data point the other set.
                SetDataPoint(0, (byte)idx, 1020, MVCode.RelativeHumidity, 20f, 60f, 100f);
                SetDataPoint(1, (byte)idx, 1002, MVCode.Temperature, -10f, 40f, 100f);
                if (!_probeCalibData[idx].ContainsKey(MVCode.RelativeHumidity))
                    _probeCalibData[idx].Add(MVCode.RelativeHumidity, new float[] { 0f, 1f, 0f, 0f });
                if (!_probeCalibDate[idx].ContainsKey(MVCode.RelativeHumidity))
                    _probeCalibDate[idx].Add(MVCode.RelativeHumidity, new DateTime(2000, 1, 1));
                if (!_probeCalibData[idx].ContainsKey(MVCode.Hygrometer))
                    _probeCalibData[idx].Add(MVCode.Hygrometer, new float[] { 0f, 1f, 0f, 0f });
                if (!_probeCalibDate[idx].ContainsKey(MVCode.Hygrometer))
                    _probeCalibDate[idx].Add(MVCode.Hygrometer, new DateTime(2000, 1, 1));
            }
            else if (busAddr == 0xE9)
            {
                SetDataPoint(2, (byte)idx, 1002, MVCode.Temperature, -10f, 40f, 100f);
                if (!_probeCalibData[idx].ContainsKey(MVCode.Hygrometer))
                    _probeCalibData[idx].Add(MVCode.Hygrometer, new float[] { 0f, 1f, 0f, 0f });
                if (!_probeCalibDate[idx].ContainsKey(MVCode.Hygrometer))
                    _probeCalibDate[idx].Add(MVCode.Hygrometer, new DateTime(2000, 1, 1));
            }
            else if (busAddr == 0xED)
            {
                SetDataPoint(2, (byte)idx, 1060, MVCode.Wellness, 0f, 2000f, 100f);
                if (!_probeCalibData[idx].ContainsKey(MVCode.Wellness))
                    _probeCalibData[idx].Add(MVCode.Wellness, new float[] { 0f, 1f, 0f, 0f });
                if (!_probeCalibDate[idx].ContainsKey(MVCode.Wellness))
                    _probeCalibDate[idx].Add(MVCode.Wellness, new DateTime(2000, 1, 1));
            }

            // One more fixed value is written for address 0x46, at byte 1202, which is register
            // 601.
            if (busAddr == 0x46)
                ByteConverter.CopyToArray((ushort)1032, _probeModbusReg[idx], 1202);
        }

        /// <summary>
        /// Fills one data point with fixed defaults: source type 0, function code 3, 1000 ms
        /// interval, data type 1, scale 1, and the unit byte taken from the measurement code. The
        /// code only picks the unit and the start value.
        /// </summary>
        private void SetDataPoint(int idx, byte probe, ushort register, MVCode mv, float warnMin, float warnMax, float limitHyst)
        {
            _dpProbeId[idx] = probe;
            _dpSourceType[idx] = 0;
            _dpFuncCode[idx] = 3;
            _dpSourceRegister[idx] = register;
            _dpRequestIntervalMs[idx] = 1000;
            _dpDataType[idx] = 1;
            _dpScaleFactor[idx] = 1;
            _dpWarningMin[idx] = warnMin;
            _dpWarningMax[idx] = warnMax;
            _dpLimitHyst[idx] = limitHyst;
            _dpUnit[idx] = (byte)mv;

            // Data point index doubles as measurement index. A value is created only once, so a
            // later data point on the same index keeps the older value.
            if (!_measValues.ContainsKey(idx))
            {
                // Start values: 50 for relative humidity, 20 for temperature, 1000 for Wellness
                // and 0 for any other code.
                float val = 0;
                switch (mv)
                {
                    case MVCode.RelativeHumidity:
                        val = 50f;
                        break;
                    case MVCode.Temperature:
                        val = 20f;
                        break;
                    case MVCode.Wellness:
                        val = 1000f;
                        break;
                }
                _measValues.Add(idx, val);
                _measValuesMin.Add(idx, float.MaxValue);
                _measValuesMax.Add(idx, float.MinValue);
            }
        }

        /// <summary>
        /// Serves both the device and tunnelled probes, because the address and command byte come
        /// from the given request.
        /// </summary>
        private static byte[] Cmd_0x31(byte[] cmdBuffer, string modelText)
        {
            ushort busAddr = ByteConverter.ToUInt16(cmdBuffer, 0);
            // Replies use the address of the request, so tunnelled probes answer with their own
            // address.
            byte[] reply = PrepareReply(cmdBuffer[2], busAddr, 1 + modelText.Length);
            reply[5] = (byte)modelText.Length;
            Array.Copy(StringHelper.StringToByteArray(modelText), 0, reply, 6, modelText.Length);
            return reply;
        }

        private static byte[] Cmd_0x52(byte[] cmdBuffer, string modelText, ushort busAddr)
        {
            if (cmdBuffer.Length < 17)
                return PrepareReplyNAK(busAddr, cmdBuffer[2], EE31NAKError.Invalid_Parameter);

            // Room for the model text plus 7 fixed bytes; the reply adds 2 more for the CRC16, so
            // a 10-character text gives 19 data bytes.
            byte[] tmp = new byte[modelText.Length + 7];
            Array.Copy(StringHelper.StringToByteArray(modelText), tmp, modelText.Length); // deviceName
            int tmpPos = modelText.Length;
            // Device name, fixed firmware bytes, the hardware version echoed from request bytes 8
            // and 9, then three fixed protocol bytes.
            tmp[tmpPos++] = 0; tmp[tmpPos++] = 222; // fwRev 0.2.22
            tmp[tmpPos++] = cmdBuffer[8]; tmp[tmpPos++] = cmdBuffer[9]; // Hw Ver.
            tmp[tmpPos++] = 0xB1;
            tmp[tmpPos++] = 0xB1;
            tmp[tmpPos++] = 0xED;

            var reply = PrepareReply(cmdBuffer[2], busAddr, tmp.Length + 2);
            ByteConverter.CopyToArray(busAddr, reply, 0);
            Array.Copy(tmp, 0, reply, 5, tmp.Length);
            // The last two bytes are filled with a Modbus CRC16 over the rest of the reply.
            ByteConverter.CopyToArray(Crc16Modbus.Get(reply.Take(reply.Length - 2)), reply, reply.Length - 2);

            return reply;
        }

        /// <summary>
        /// Stores four floats from offset 5 under the mapped code in the given dictionary, the
        /// device's or a probe's. The ACK carries one zero byte.
        /// </summary>
        private byte[] Cmd_0x5F(byte[] cmdBuffer, Dictionary<MVCode, float[]> calibData)
        {
            // Calibration codes are mapped to measurement codes through the device definition. An
            // unknown code creates a new 4-float entry.
            MVCode mv = CalibrationMVCodeConversion.Get(_Settings.EmulationDevice, cmdBuffer[4]);

            if (!calibData.ContainsKey(mv))
                calibData.Add(mv, new float[4]);

            calibData[mv][0] = ByteConverter.ToFloat(cmdBuffer, 5);
            calibData[mv][1] = ByteConverter.ToFloat(cmdBuffer, 9);
            calibData[mv][2] = ByteConverter.ToFloat(cmdBuffer, 13);
            calibData[mv][3] = ByteConverter.ToFloat(cmdBuffer, 17);
            ushort busAddr = ByteConverter.ToUInt16(cmdBuffer, 0);
            return PrepareReply(cmdBuffer[2], busAddr, new byte[1]);
        }

        /// <summary>
        /// Shared by direct and tunnelled requests, so a probe write changes the same A and B the
        /// device reports.
        /// </summary>
        private byte[] Cmd_0xAB(byte[] cmdBuffer)
        {
            _paramA = ByteConverter.ToFloat(cmdBuffer, 4);
            _paramB = ByteConverter.ToFloat(cmdBuffer, 8);
            return PrepareReply(cmdBuffer[2], ByteConverter.ToUInt16(cmdBuffer, 0), new byte[1]);
        }

        /// <summary>
        /// Reply: A then B as floats.
        /// </summary>
        private byte[] Cmd_0xAC(byte[] cmdBuffer)
        {
            List<byte> values = new List<byte>();
            ByteConverter.AppendToList(_paramA, values);
            ByteConverter.AppendToList(_paramB, values);
            return PrepareReply(cmdBuffer[2], ByteConverter.ToUInt16(cmdBuffer, 0), values);
        }

        private byte[] Cmd_0xAF(byte[] cmdBuffer, ref EE31NAKError returnNAK)
        {
            // The length byte gives the description length. More than 16 characters, or a frame
            // shorter than declared, is rejected.
            byte len = cmdBuffer[3];
            if (len + 5 > cmdBuffer.Length || len > _paramOilDescLen)
            {
                returnNAK = EE31NAKError.Invalid_Parameter;
                return Array.Empty<byte>();
            }
            // A zero length keeps the stored description but still gets the ACK.
            if (len > 0)
                _paramOilDesc = StringHelper.ExtractStringContent(cmdBuffer, 4, len);
            return PrepareReply(cmdBuffer[2], ByteConverter.ToUInt16(cmdBuffer, 0), new byte[] { (byte)_paramOilDescLen });
        }

        /// <summary>
        /// The reply data is the description text with no length byte of its own; its size follows
        /// from the frame's length byte.
        /// </summary>
        private byte[] Cmd_0xB0(byte[] cmdBuffer)
        {
            return PrepareReply(cmdBuffer[2], ByteConverter.ToUInt16(cmdBuffer, 0), StringHelper.StringToByteArray(_paramOilDesc ?? string.Empty));
        }

        /// <summary>
        /// Sends the four stored floats for the mapped code, 16 data bytes.
        /// </summary>
        private byte[] Cmd_0xCD(byte[] cmdBuffer, Dictionary<MVCode, float[]> calibData)
        {
            ushort busAddr = ByteConverter.ToUInt16(cmdBuffer, 0);
            if (!calibData.TryGetValue(CalibrationMVCodeConversion.Get(_Settings.EmulationDevice, cmdBuffer[4]), out float[] calibrationData))
                return PrepareReplyNAK(busAddr, cmdBuffer[2], EE31NAKError.Invalid_Parameter);

            byte[] response = PrepareReply(cmdBuffer[2], busAddr, 16);
            ByteConverter.CopyToArray(calibrationData[0], response, 5);
            ByteConverter.CopyToArray(calibrationData[1], response, 9);
            ByteConverter.CopyToArray(calibrationData[2], response, 13);
            ByteConverter.CopyToArray(calibrationData[3], response, 17);
            return response;
        }

        private static byte[] Cmd_0xCE(byte[] cmdBuffer, Dictionary<byte, Tuple<float, float>> outLimits, Dictionary<byte, Tuple<float, float>> mvLimits)
        {
            float min = ByteConverter.ToFloat(cmdBuffer, 6);
            float max = ByteConverter.ToFloat(cmdBuffer, 10);

            var limits = outLimits;
            byte idx = cmdBuffer[4];
            // Selector 0x00 or 0xFE addresses measurement limits keyed by byte 5. Other selectors
            // address output limits keyed by the selector.
            if (cmdBuffer[4] == 0x00 || cmdBuffer[4] == 0xFE) // MV
            {
                limits = mvLimits;
                idx = cmdBuffer[5];
            }
            // The limits are stored before byte 14 is checked, so a NAK reply still leaves the new
            // values in place.
            if (!limits.ContainsKey(idx))
                limits.Add(idx, new Tuple<float, float>(min, max));
            else
                limits[idx] = new Tuple<float, float>(min, max);

            ushort busAddr = ByteConverter.ToUInt16(cmdBuffer, 0);
            if (cmdBuffer.Length > 15 && cmdBuffer[14] != 0x01)
                return PrepareReplyNAK(busAddr, cmdBuffer[2], EE31NAKError.Invalid_Parameter);

            return PrepareReply(cmdBuffer[2], busAddr, new byte[1]);
        }

        /// <summary>
        /// Selector rules as in Cmd_0xCE. Byte 6 must be 0x01 when the frame is longer than 7
        /// bytes. Reply: the selector byte, byte 5, then minimum and maximum.
        /// </summary>
        private static byte[] Cmd_0xCF(byte[] cmdBuffer, Dictionary<byte, Tuple<float, float>> outLimits, Dictionary<byte, Tuple<float, float>> mvLimits)
        {
            var limits = outLimits;
            byte idx = cmdBuffer[4];
            if (cmdBuffer[4] == 0x00 || cmdBuffer[4] == 0xFE) // MV
            {
                limits = mvLimits;
                idx = cmdBuffer[5];
            }
            ushort busAddr = ByteConverter.ToUInt16(cmdBuffer, 0);
            if (cmdBuffer.Length > 7 && cmdBuffer[6] != 0x01)
                return PrepareReplyNAK(busAddr, cmdBuffer[2], EE31NAKError.Invalid_Parameter);

            if (!limits.TryGetValue(idx, out Tuple<float, float> limit))
                return PrepareReplyNAK(busAddr, cmdBuffer[2], EE31NAKError.Invalid_Parameter);
            byte[] response = PrepareReply(cmdBuffer[2], busAddr, 10);
            response[5] = cmdBuffer[4];
            response[6] = cmdBuffer[5];
            ByteConverter.CopyToArray(limit.Item1, response, 7);
            ByteConverter.CopyToArray(limit.Item2, response, 11);
            return response;
        }

        private byte[] Cmd_0xE0(byte[] cmdBuffer, Dictionary<MVCode, DateTime> calibDate)
        {
            var mv = CalibrationMVCodeConversion.Get(_Settings.EmulationDevice, cmdBuffer[4]);
            // The date is sent as day, month and year - 2000. Invalid combinations throw.
            var dt = new DateTime(cmdBuffer[7] + 2000, cmdBuffer[6], cmdBuffer[5]);

            if (calibDate.ContainsKey(mv))
                calibDate[mv] = dt;
            else
                calibDate.Add(mv, dt);

            ushort busAddr = ByteConverter.ToUInt16(cmdBuffer, 0);
            return PrepareReply(cmdBuffer[2], busAddr, new byte[1]);
        }

        /// <summary>
        /// Reply: day, month and year minus 2000 from the stored date; an unknown code gets a NAK
        /// frame instead.
        /// </summary>
        private byte[] Cmd_0xE1(byte[] cmdBuffer, Dictionary<MVCode, DateTime> calibDate)
        {
            ushort busAddr = ByteConverter.ToUInt16(cmdBuffer, 0);
            if (!calibDate.TryGetValue(CalibrationMVCodeConversion.Get(_Settings.EmulationDevice, cmdBuffer[4]), out DateTime date))
                return PrepareReplyNAK(busAddr, cmdBuffer[2], EE31NAKError.Invalid_Parameter);

            return PrepareReply(cmdBuffer[2], busAddr, new byte[] { (byte)date.Day, (byte)date.Month, (byte)(date.Year - 2000) });
        }

        /// <summary>
        /// The instance overloads use the current BusAddr; the static ones take the address from
        /// the request and serve the helpers shared with the tunnel.
        /// </summary>
        private byte[] PrepareReply(byte cmd, int bytesAfterACK) => PrepareReply(cmd, this.BusAddr, bytesAfterACK);
        private byte[] PrepareReply(byte cmd, List<byte> bytesAfterAck) => PrepareReply(cmd, this.BusAddr, bytesAfterAck);
        private byte[] PrepareReply(byte cmd, byte[] bytesAfterAck) => PrepareReply(cmd, this.BusAddr, bytesAfterAck.ToList());
        private static byte[] PrepareReply(byte cmd, ushort busAddr, byte[] bytesAfterAck) => PrepareReply(cmd, busAddr, bytesAfterAck.ToList());
        /// <summary>
        /// Length byte = ACK + data. Four data bytes give length 5 and a 9-byte array, which
        /// becomes 10 with the CRC.
        /// </summary>
        private static byte[] PrepareReply(byte cmd, ushort busAddr, int bytesAfterACK)
        {
            byte[] reply = new byte[5 + bytesAfterACK];
            ByteConverter.CopyToArray(busAddr, reply, 0);
            reply[2] = cmd;
            reply[3] = (byte)(1 + bytesAfterACK);
            reply[4] = EEConstants.EE31_ACK;
            return reply;
        }

        /// <summary>
        /// Data bytes start at offset 5, right after the ACK.
        /// </summary>
        private static byte[] PrepareReply(byte cmd, ushort busAddr, List<byte> bytesAfterAck)
        {
            byte[] reply = PrepareReply(cmd, busAddr, bytesAfterAck.Count);
            bytesAfterAck.CopyTo(reply, 5);
            return reply;
        }

        /// <summary>
        /// A NAK is always 6 bytes before the CRC: address, command, length 2, NAK marker and error
        /// code.
        /// </summary>
        private static byte[] PrepareReplyNAK(ushort busAddr, byte cmd, EE31NAKError error)
        {
            byte[] reply = new byte[6];
            ByteConverter.CopyToArray(busAddr, reply, 0);
            reply[2] = cmd;
            reply[3] = 2;
            reply[4] = EEConstants.EE31_NAK;
            reply[5] = (byte)error;           // NAK Code
            return reply;
        }
    }
}
