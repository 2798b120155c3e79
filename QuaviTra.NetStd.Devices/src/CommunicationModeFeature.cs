using System;
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using System.Linq;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Holds specific information regarding the device's communication configuration.
    /// </summary>
    internal class CommunicationModeFeature : ICommunicationMode, IDeviceFeature
    {
        /// <summary>
        /// Returns the available modes, keyed by the firmware revision since which they are supported.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyCollection<CommunicationMode>>
            AvailableModesSinceFwRev { get; set; }

        /// <summary>
        /// Returns a list containing all available modes filtered by the device's fw version.
        /// </summary>
        public IReadOnlyCollection<CommunicationMode> AvailableModes { get; set; }

        /// <summary>
        /// Gets the device's default protocol.
        /// </summary>
        public BusProtocolType DefaultProtocol { get; private set; }

        /// <summary>
        /// Gets a dictionary which holds the supported communication modes and its connected EE31 values.
        /// </summary>
        public IReadOnlyDictionary<CommunicationMode, EE31Value> EE31_0xD5_Values { get; set; }

        /// <summary>
        /// Gets a dictionary which holds the supported communication modes and its connected default protocol values.
        /// </summary>
        public IReadOnlyDictionary<CommunicationMode, BusProtocolType> EE31_0xE5_Values { get; set; }

        /// <summary>
        /// Gets or sets the selected communication mode.
        /// </summary>
        public CommunicationMode SelectedMode { get; set; }

        /// <summary>
        /// Gets the type of this feature part.
        /// </summary>
        public DeviceFeature Type => DeviceFeature.CommunicationMode;

        /// <summary>
        /// Reads the device's communication mode configuration via the given <see cref="IEE31Protocol"/>.
        /// </summary>
        /// <param name="ee31">EE31 interface to read the configuration from</param>
        public void ReadFromDevice(IEE31Protocol ee31)
        {
            var cmdResult = ee31.GetFWVersion(new GetFirmwareRevCmdParams(false, false));
            cmdResult.ThrowOnFailure();

            // The coded form lets firmware versions be compared as plain unsigned integers, as
            // done for the dictionary keys below.
            uint fwDevice = VersionFormat.BuildFirmwareVersionCoded((uint)cmdResult.Major,
                                                                    (uint)cmdResult.Minor,
                                                                    (uint)cmdResult.Revision);

            // Picks the entry for the newest firmware revision the device has reached, which
            // assumes the dictionary enumerates keys in ascending revision order. Last throws if
            // no key is at or below the device version.
            AvailableModes = AvailableModesSinceFwRev.Last(x => VersionFormat.BuildFirmwareVersionCoded(x.Key) <= fwDevice).Value;

            var modeCmdResult = ee31.GetModeConf(new GetModeConfCmdParams(EE31_0xD5_Idx));
            modeCmdResult.ThrowOnFailure();

            // Several modes may share the same mode byte, so this yields every candidate rather
            // than a single match.
            var modesAvailable = EE31_0xD5_Values.Where(x => x.Value.Byte == modeCmdResult.Value.Byte).Select(k => k.Key);

            var protocolCmdResult = ee31.GetDefaultBusProtocol(255);
            protocolCmdResult.ThrowOnFailure();

            DefaultProtocol = protocolCmdResult.ProtocolType;

            // A mode is selected only if both its mode byte and its default protocol match what
            // the device reports.
            var selectedMode = EE31_0xE5_Values.Where(x => x.Value == DefaultProtocol).Select(k => k.Key).Intersect(modesAvailable);

            // With no match or an ambiguous one, falls back to the first mapped mode instead of
            // failing the read.
            if (selectedMode.Count() == 1)
            {
                SelectedMode = selectedMode.First();
            }
            else
            {
                // Throws if the protocol map is empty.
                SelectedMode = EE31_0xE5_Values.First().Key;
            }
        }

        /// <summary>
        /// Writes the configured settings to a device using an Ee31 interface.
        /// </summary>
        public void WriteToDevice(IEE31Protocol ee31)
        {
            // SelectedMode must be a key in both maps, otherwise the indexers throw
            // KeyNotFoundException.
            ee31.SetModeConf(new SetModeConfCmdParams(EE31_0xD5_Idx, EE31_0xD5_Values[SelectedMode])).ThrowOnFailure();
            // Skips the protocol write when it already matches, so only the mode byte is sent in
            // that case.
            if (EE31_0xE5_Values[SelectedMode] != DefaultProtocol)
            {
                ee31.SetDefaultBusProtocol(EE31_0xE5_Values[SelectedMode], 255).ThrowOnFailure();
                // Updated only after a successful write, so the cached value keeps matching the
                // device.
                DefaultProtocol = EE31_0xE5_Values[SelectedMode];
            }
        }

        /// <summary>
        /// Gets or sets the EE31 index for the method GetModeConf.
        /// </summary>
        public byte EE31_0xD5_Idx { get; set; } = 0x82;
    }
}
