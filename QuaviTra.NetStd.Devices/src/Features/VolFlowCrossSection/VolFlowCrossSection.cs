/*
 * Reads and writes a device's pipe geometry over the EE31 protocol: a mode-configuration entry
 * holds the dimension type, and separate commands carry the cross-section in mm² and the diameter
 * in mm. Reading fetches the mode entry first, then both dimensions; writing sends both
 * dimensions, then the mode entry. Each step throws on failure and stops the sequence, so
 * properties assigned before the failing step keep their new values.
 */
using System.Threading.Tasks;

using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;

/// <summary>
/// Pipe geometry. Cross-section and diameter are both always read and written, whatever
/// DimensionType says.
/// </summary>
internal class VolFlowCrossSection : IVolFlowCrossSection, IDeviceFeature
{
    public PipeDimensionType DimensionType { get; set; }
    public float CrossSectionMm2 { get; set; }
    public float DiameterMm { get; set; }
    public DeviceFeature Type => DeviceFeature.VolFlowCrossSection;
    /// <summary>
    /// Index of the mode-configuration entry that holds the dimension type.
    /// </summary>
    public byte Cmd0xD5PipeDimensionTypeIndex { get; init; } = 2;

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        var pipeDimensionType = await ee31.SendCommandAsync(new GetModeConfCmdParams(
            Cmd0xD5PipeDimensionTypeIndex));
        pipeDimensionType.ThrowOnFailure();

        // Only byte 1 means cross-section. Any other value is read as diameter.
        DimensionType = pipeDimensionType.Value.Byte == 1
            ? PipeDimensionType.CrossSection
            : PipeDimensionType.Diameter;

        var crossSection = await ee31.SendCommandAsync(new GetPipeCrossSectionCmdParams(false));
        crossSection.ThrowOnFailure();
        CrossSectionMm2 = crossSection.PipeCrossSectionMm2;

        var diameter = await ee31.SendCommandAsync(new GetPipeDiameterCmdParams(false));
        diameter.ThrowOnFailure();
        DiameterMm = diameter.PipeDiameterMm;
    }

    /// <summary>
    /// CrossSection is written as EE31Value.Byte1 and anything else as EE31Value.Byte0.
    /// </summary>
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        (await ee31.SendCommandAsync(new SetPipeCrossSectionCmdParams(CrossSectionMm2))).ThrowOnFailure();
        (await ee31.SendCommandAsync(new SetPipeDiameterCmdParams(DiameterMm))).ThrowOnFailure();
        (await ee31.SendCommandAsync(new SetModeConfCmdParams(Cmd0xD5PipeDimensionTypeIndex,
            DimensionType == PipeDimensionType.CrossSection ? EE31Value.Byte1 : EE31Value.Byte0))).ThrowOnFailure();
    }
}
