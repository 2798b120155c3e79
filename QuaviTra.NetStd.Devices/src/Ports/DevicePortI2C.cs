using QuaviTra.FTDI;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.I2C;
using QuaviTra.NetStd.FastIOW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace QuaviTra.NetStd.Devices.Ports;

/// <summary>
/// Represents available I2C Ports
/// </summary>
internal class DevicePortI2C : IDevicePortI2C
{
    #region Interface IDevicePort

    /// <summary>
    /// Gets the display name of the IOWarrior I2C device port.
    /// </summary>
    public string Name => Globals.GetLocalizedString(AppResources.IOWarrior_I2C_Name);

    /// <summary>
    /// Gets the additional information for IOWarrior I2C device port.
    /// </summary>
    public string AdditionalInfo => $"{Globals.GetLocalizedString(AppResources.IOWarrior_I2C_Interface)} {this.InterfaceIndex + 1}";

    /// <summary>
    /// Gets or sets the address range to scan for I2C devices.
    /// </summary>
    public (byte, byte) AddressRangeToScan { get; set; } = (1, 127);

    /// <summary>
    /// Gets or sets the I2C interface index for single IOWarrior I2C device port.
    /// </summary>
    public int InterfaceIndex { get; set; }

    /// <summary>
    /// Gets the IOWarrior providing the I2C interface of this device port.
    /// </summary>
    public IOWarrior IOWarrior { get; init; }

    /// <summary>
    /// Gets the IOWarrior device name for display purpose.
    /// </summary>
    public string IOWarriorName => this.IOWarrior?.Name ?? "IOWarrior";

    /// <summary>
    /// Gets the IOWarrior device serial for display purpose.
    /// </summary>
    public string IOWarriorSerial => this.IOWarrior?.SerialNumber ?? "n/a";


    public string DevicePin { get; set; }

    #endregion Interface IDevicePort

    #region Public Methods

    /// <summary>
    /// Adds the I2C ports if not exists.
    /// </summary>
    /// <param name="portList">The device port list.</param>
    /// <param name="availablePorts">The already known device ports.</param>
    public static void AddIfNotExists(List<IDevicePort> portList, IReadOnlyCollection<IDevicePort> availablePorts)
    {
        var i2cList = availablePorts.Where(x => x is IDevicePortI2C).Cast<IDevicePortI2C>().ToList();

        if (!EEFastIOW.Connected)
        {
            // The connection is opened only when at least one HID device with this vendor ID is
            // present.
            if (HidSharp.DeviceList.Local.GetHidDevices().Where(x => x.VendorID == 1984).FirstOrDefault() != null)
            {
                EEFastIOW.OpenConnection(true);
            }
        }
        else
        {
            // Connected serials and cached serials are compared as sorted lists. Any difference
            // reopens the connection and drops every cached port, so all ports are rebuilt below.
            var ret = HidSharp.DeviceList.Local.GetHidDevices()?.Where(x => x.VendorID == 1984).Select(x => x.GetSerialNumber()).Distinct().Select(x => x).OrderBy(x => x).ToList();
            var list = i2cList.Select(x => x.IOWarriorSerial).OrderBy(x => x).ToList();
            if (!ret.SequenceEqual(list))
            {
                EEFastIOW.OpenConnection(true);
                i2cList.Clear();
            }
        }

        // get new connected IOWarriors
        var i2cInterfaceIndex = 0;
        // Only IOWarriors that expose an I2C peripheral become ports.
        foreach (var ioWarrior in
                     EEFastIOW.GetIOWarriors()
                         .Where(x => x.GetPeripheral<II2c>() != null))
        {
            // A cached port is reused only when both name and serial match. SingleOrDefault throws
            // if two cached ports match.
            var i2c = i2cList.SingleOrDefault(x => x.IOWarriorName == ioWarrior.Name
                                                   && x.IOWarriorSerial == ioWarrior.SerialNumber)
                      ?? new DevicePortI2C() { IOWarrior = ioWarrior };
            // Indexes are renumbered on every call in enumeration order. Index 0 is shown as
            // interface 1 in AdditionalInfo.
            i2c.InterfaceIndex = i2cInterfaceIndex++;
            portList.Add(i2c);
        }
    }

    public static void CloseConnection()
    {
        EEFastIOW.CloseConnection();
    }

    /// <summary>
    /// Starts an asynchronous scan operation on the I2C bus.
    /// </summary>
    /// <returns>Awaitable result containing found IEEDevices.</returns>
    public async Task<IReadOnlyCollection<IEEDevice>> StartScanAsync()
    {
        var result = await DeviceScan.StartI2CAsync(this.IOWarrior,
                                                    this.AddressRangeToScan.Item1,
                                                    this.AddressRangeToScan.Item2);

        return await CreateDevicesAsync(result.I2C);
    }

    /// <summary>
    /// Devices are created one after another here, unlike the concurrent creation used by the other
    /// ports.
    /// </summary>
    internal static async Task<IReadOnlyCollection<IEEDevice>> CreateDevicesAsync(ProtocolScanResultI2C[] scanResult)
    {
        List<II2CDevice> i2cDevices = new();

        foreach (var result in scanResult)
        {
            i2cDevices.Add(await EEDeviceFactory.CreateDeviceAsync(result.UniqueID,
                                                                   result.I2CProtocol));
        }

        // link possible LCD to device
        var lcds = i2cDevices.Where(x => x is I2cLCD).Cast<I2cLCD>().ToList();
        // Only ASIC devices are returned. An LCD is reachable only through the device it gets
        // linked to.
        var complexDevices = i2cDevices.Where(x => x is II2CAsicDevice)
                                       .Cast<II2CAsicDevice>()
                                       .Select(x => new EEComplexDeviceI2C(x))
                                       .ToList();

        var devicewithDisplays = i2cDevices.Where(x => x is II2CAsicDeviceWithDisplay)
                                      .Cast<II2CAsicDeviceWithDisplay>()
                                      .ToList();

        // Linking needs exactly one LCD and exactly one display-capable device. More than one of
        // either throws. An LCD with no display-capable device stays unlinked.
        if (lcds.Count != 0 && devicewithDisplays.Count != 0)
        {
            if (devicewithDisplays.Count > 1)
            {
                throw new NotSupportedException("Multiple devices and at least one display found on same bus!");
            }

            if (lcds.Count > 1)
            {
                throw new NotSupportedException("Multiple displays found on same bus!");
            }

            // The link is set in both directions: the LCD records its parent, and the device holds
            // the LCD.
            lcds.First().ParentDeviceIdentifier = devicewithDisplays.First().DeviceIdentifier;
            devicewithDisplays.First().LCD = lcds.First();
        }

        return complexDevices;
    }

    #endregion Methods
}
