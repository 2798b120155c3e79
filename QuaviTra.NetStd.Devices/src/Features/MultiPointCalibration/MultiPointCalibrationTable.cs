/*
 * Describes one measurand's calibration table and lets it take part in factory reset as an
 * adjustment item. Derived tables exist only on this side, so clearing skips them. The other
 * methods query or delete the device table through the customer table selector.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.MultiPointCalibration;

internal class MultiPointCalibrationTable : IMultiPointCalibrationTable, IFactoryResetItem
{
    /// <summary>
    /// Mode argument for the delete command.
    /// </summary>
    private static readonly int _modeWriteCorrection = 1;

    public MVCode? DerivedFromMeasurand { get; init; }
    public IReadOnlyList<MultiPointCalibrationTableEntry> Entries { get; set; } = Array.Empty<MultiPointCalibrationTableEntry>();
    /// <summary>
    /// The label text depends on the measurand's class.
    /// </summary>
    public string Label => Globals.GetLocalizedString("MultiPointCalibrationFactoryReset_Label", null, StringLoader.MVClassString(MVEnumerator.GetClass(Measurand)));
    public MVCode Measurand { get; init; }
    public float MeasurandLowerBound { get; init; }
    public float MeasurandUpperBound { get; init; }
    public int MaxEntries { get; init; }
    public FactoryResetType Type => FactoryResetType.Adjustment;

    public async Task ClearTableAsync(IEE31Protocol ee31)
    {
        if (DerivedFromMeasurand.HasValue)
        {
            return;
        }

        var result = await ee31.MultiPointCalibrationDeleteAsync(_modeWriteCorrection, MultiPointCalibrationFeature.CustomerTable, (byte)Measurand);
        result.ThrowOnFailure();
    }

    public async Task<CalibrationInfo?> ReadCalibrationInfoAsync(IEE31Protocol ee31)
    {
        var result = await ee31.MultiPointCalibrationReadSizeAsync(MultiPointCalibrationFeature.CustomerTable, (byte)Measurand);
        // A failed query, or a table with no reserved values, yields no calibration info instead
        // of throwing.
        if (result.Code != QuaviTra.NetStd.Communication.Protocol.Commands.EECmdResultCode.Success || result.NrOfReservedBaseValues == 0)
        {
            return null;
        }
        return CalibrationInfo.CreateMultipoint(Measurand);
    }
}
