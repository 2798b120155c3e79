/*
 * Moves multi-point calibration tables for the customer table between the device and this object
 * over the protocol. Reading fetches each table stored on the device. It then builds derived
 * tables by converting their parent's entries into the derived measurand, and replaces Tables with
 * the result. Writing sends only non-derived tables: each is cleared, then rewritten with its
 * entries framed by zero-deviation points at the measurand bounds. Deviations are negated on both
 * paths, so the sign kept here is the opposite of the device's.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.MultiPointCalibration;

internal class MultiPointCalibrationFeature : IMultiPointCalibration, IDeviceFeature
{
    public DeviceFeature Type => DeviceFeature.MultiPointCalibration;

    /// <summary>
    /// Table selector passed to the size, read, write and delete calls here and in
    /// MultiPointCalibrationTable.
    /// </summary>
    public static int CustomerTable { get; } = 1;
    /// <summary>
    /// Must be set before reading or writing. Reading replaces it with new table objects and drops
    /// derived tables whose parent was not read.
    /// </summary>
    public IReadOnlyCollection<IMultiPointCalibrationTable> Tables { get; set; } = null!;

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        // do not use reflection for reading MultiPointCalibration tables, because if multiple tables are dependent on each other
        // you get an ObjectDisposedException (if comm is locked during reading) or you generate overhead if you use synchronous locks

        var readTables = new List<MultiPointCalibrationTable>();

        // Parent tables are read first so the derived pass below can find them in readTables.
        foreach (var table in Tables.Cast<MultiPointCalibrationTable>().Where(x => !x.DerivedFromMeasurand.HasValue))
        {
            var entries = new List<MultiPointCalibrationTableEntry>();

            var sizeResult = await ee31.MultiPointCalibrationReadSizeAsync(CustomerTable, (byte)table.Measurand);
            sizeResult.ThrowOnFailure();
            // The bounds come from the supplied limits, not from the device; writing later stores
            // them as the outer points.
            var lowerBound = (float)optionalFeatureData.MVLimits[table.Measurand].Lower;
            var upperBound = (float)optionalFeatureData.MVLimits[table.Measurand].Upper;
            // The device holds the bounds at positions 1 and N, so only positions 2 to N-1 are
            // read. For example, three written entries give N = 5 and read positions 2, 3 and 4.
            for (var i = 1; i < sizeResult.NrOfReservedBaseValues - 1; i++)
            {
                var readResult = await ee31.MultiPointCalibrationReadAsync(CustomerTable, (byte)table.Measurand, i + 1);
                readResult.ThrowOnFailure();
                // Negated back from the device's sign, mirroring the negation on write.
                entries.Add(new MultiPointCalibrationTableEntry(readResult.BaseValue, -readResult.TableValue));
            }


            // MaxEntries is capped by the device table size minus the two bound slots.
            readTables.Add(new MultiPointCalibrationTable
            {
                Measurand = table.Measurand,
                MeasurandLowerBound = lowerBound,
                MeasurandUpperBound = upperBound,
                MaxEntries = Math.Min(table.MaxEntries, sizeResult.TableSize - 2),
                Entries = entries
            });
        }

        foreach (var table in Tables.Cast<MultiPointCalibrationTable>().Where(x => x.DerivedFromMeasurand.HasValue))
        {
            // A derived table whose parent was not read is skipped and so disappears from Tables.
            var parentTable = readTables.SingleOrDefault(x => x.Measurand == table.DerivedFromMeasurand);
            if (parentTable != null)
            {
                var newEntries = new List<MultiPointCalibrationTableEntry>();

                foreach (var entry in parentTable.Entries)
                {
                    // Reference plus Deviation is converted as a point and the converted reference
                    // is subtracted, instead of converting the deviation value directly.
                    var convertedReference = (float)MVConverter.ConvertMeasurement(parentTable.Measurand, table.Measurand, entry.Reference);
                    var convertedDeviation =
                        (float)(MVConverter.ConvertMeasurement(parentTable.Measurand, table.Measurand, entry.Reference + entry.Deviation) - convertedReference);
                    newEntries.Add(new MultiPointCalibrationTableEntry(convertedReference, convertedDeviation));
                }
                
                var lowerBound = (float)MVConverter.ConvertMeasurement(parentTable.Measurand, table.Measurand, parentTable.MeasurandLowerBound);
                var upperBound = (float)MVConverter.ConvertMeasurement(parentTable.Measurand, table.Measurand, parentTable.MeasurandUpperBound);

                readTables.Add(new MultiPointCalibrationTable
                {
                    Measurand = table.Measurand,
                    MeasurandLowerBound = lowerBound,
                    MeasurandUpperBound = upperBound,
                    MaxEntries = parentTable.MaxEntries,
                    Entries = newEntries,
                    DerivedFromMeasurand = parentTable.Measurand
                });
            }
        }

        Tables = readTables.ToArray();
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // do not use reflection for writing MultiPointCalibration tables, because if multiple tables are dependent on each other
        // you get an ObjectDisposedException (if comm is locked during reading) or you generate overhead if you use synchronous locks

        foreach (var table in Tables.Cast<MultiPointCalibrationTable>().Where(x => !x.DerivedFromMeasurand.HasValue))
        {
            // Checked before clearing, so an oversized table leaves the device table untouched.
            if (table.Entries.Count > table.MaxEntries)
            {
                throw new ArgumentOutOfRangeException($"Table exceeds maximum allowed size ({table.Entries.Count} > {table.MaxEntries})");
            }

            // Because clearing comes first, an empty Entries list leaves the device table empty,
            // since nothing is written after it.
            await table.ClearTableAsync(ee31);

            var entries = table.Entries.Select(x => new { x.Reference, x.Deviation }).ToList();
            if (entries.Count > 0)
            {
                // Zero-deviation points at both bounds take positions 1 and N, matching the
                // positions skipped on read.
                entries.Insert(0, new { Reference = table.MeasurandLowerBound, Deviation = 0f });
                entries.Add(new { Reference = table.MeasurandUpperBound, Deviation = 0f });

                foreach (var entry in entries)
                {
                    // Positions are 1-based, and the deviation is negated into the device's sign.
                    var result = await ee31.MultiPointCalibrationWriteCorrectionAsync(CustomerTable, (byte)table.Measurand, entries.IndexOf(entry) + 1, entry.Reference, -entry.Deviation);
                    result.ThrowOnFailure();
                }
            }


        }
    }
}
