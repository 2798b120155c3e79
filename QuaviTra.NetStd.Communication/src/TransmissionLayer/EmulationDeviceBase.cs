namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Defaults of an emulated device: an EE31 slave without display and model code that measures
/// temperature and relative humidity. Bus address and HW code are declared by each model.
/// </summary>
internal abstract class EmulationDeviceBase
{
    public virtual BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

    public virtual IEECmdConverters? CmdConverters => null;

    public virtual string DeviceName => ModelText;

    public virtual EmulationFirmwareInfo Firmware => new(1000000);

    public virtual bool HasDisplay => false;

    public virtual IReadOnlyCollection<MVCode> Measurements => [MVCode.Temperature, MVCode.RelativeHumidity];

    /// <summary>
    /// 0xFFFF means no model code: the emulation answers command 0x2B with a NAK.
    /// </summary>
    public virtual ushort ModelCode => 0xFFFF;

    public abstract string ModelText { get; }
}
