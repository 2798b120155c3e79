using System;
using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.TransmissionLayer {
  /// <summary>
  /// Transmitter with register for devices using a Modbus protocol for communication.
  /// </summary>
  internal class EE354 : EmulationDeviceBase, IEmulationDeviceDefinition, QuaviTra.NetStd.Communication.Protocol.Commands.IEmulationCommands {
    #region Properties

    /**
    * @ingroup versions
    * Bus address used in the communication protocol.
    */
    public ushort BusAddr => 243;

    /// <inheritdoc />
    public override BusProtocolType BusProtocol => BusProtocolType.Modbus;
    /// <inheritdoc />
    public override string DeviceName => "EE354";

    /// <summary>
    /// HW code used in the communication protocol.
    /// </summary>
    public virtual ushort HWCode => 48879;

    /// <summary>
    /// Version type as string e.g. "EE354".
    /// </summary>
    public override string ModelText => "3540";

    /// <inheritdoc />
    public override IEECmdConverters CmdConverters { get; } = new EECmdConverters {
      UseMVCodeInsteadOfEE31Index = false,
      CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>> {
        { 0x67, [
          new() { EE31Index = 0, MVCode = MVCode.FrostPointTemperature, MVCodeUS = MVCode.FrostPointTemperatureUS },
          new() { EE31Index = 1, MVCode = MVCode.RelativeHumidity, MVCodeUS = MVCode.RelativeHumidity },
          new() { EE31Index = 2, MVCode = MVCode.ElectricCurrent, MVCodeUS = MVCode.ElectricCurrentUS },
          new() { EE31Index = 3, MVCode = MVCode.LowerOutputLimit, MVCodeUS = MVCode.LowerOutputLimitUS },
          new() { EE31Index = 4, MVCode = MVCode.UpperOutputLimit, MVCodeUS = MVCode.UpperOutputLimitUS },
          new() { EE31Index = 5, MVCode = MVCode.UpperOutputValue, MVCodeUS = MVCode.UpperOutputValueUS },
          new() { EE31Index = 6, MVCode = MVCode.FrostPointAndFrostPointTemperature, MVCodeUS = MVCode.FrostPointAndFrostPointTemperatureUS },
          new() { EE31Index = 7, MVCode = MVCode.RelativeHumidityAndFrostPointTemperature, MVCodeUS = MVCode.RelativeHumidityAndFrostPointTemperatureUS },
          new() { EE31Index = 8, MVCode = MVCode.Pressure2, MVCodeUS = MVCode.Pressure2US },
          new() { EE31Index = 13, MVCode = MVCode.ActivityA_w, MVCodeUS = MVCode.ActivityA_w },
          new() { EE31Index = 14, MVCode = MVCode.MixingRatio, MVCodeUS = MVCode.MixingRatio },
          new() { EE31Index = 17, MVCode = MVCode.MolarConcentration, MVCodeUS = MVCode.MolarConcentration },
        ] }
      }
    };

    /// <summary>
    /// Every measurand of the configuration mapping, as the configurator reads all field indexes of it;
    /// a model without converters (TDS501) keeps the default measurands.
    /// </summary>
    public override IReadOnlyCollection<MVCode> Measurements =>
      CmdConverters?.CfgMVCodeTranslations[0x67].Select(x => x.MVCode).Distinct().ToList() ?? base.Measurements;

    /// <inheritdoc />
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } = new[] {
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(437), BitConverter.GetBytes((float)0)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(433), BitConverter.GetBytes((float)1)),
      EmulationCommand.Create(new GetLegacyEEPROMValueCmdParams(475), new byte[] {(byte)(DateTime.Now.Year - 2000), (byte)DateTime.Now.Month, (byte)DateTime.Now.Day}),

      EmulationCommand.Create(new GenericEmulationCommand(0x6f), new byte[1]),
      EmulationCommand.Create(new GenericEmulationCommand(0xcd), (EE31NAKError)254),
      EmulationCommand.Create(new GenericEmulationCommand(0xe1), (EE31NAKError)254),
    };

    #endregion Properties

  }
}
