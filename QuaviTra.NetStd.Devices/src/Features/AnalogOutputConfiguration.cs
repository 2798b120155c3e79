/*
 * Holds the settings of one analog output port and transfers them to and from a device over the
 * EE31 protocol. ReadFromDeviceAsync fills the properties in one of three ways: from a fallback
 * reader when the device configuration supplies one that reports support, otherwise from the
 * output config command, and from the static AnalogOutputFallback when that command fails. Flags,
 * limits and texts then come from the device configuration. WriteToDeviceAsync sends the state
 * back by the matching route, then writes the constant value and the override, and finally copies
 * range, data point and a measurement constant into any combined output linked by
 * SetCombinedOutput and writes that output too. AnalogOutputEqualityComparer adds the analog
 * fields to the base output comparison.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Features.Outputs;
using Newtonsoft.Json;

namespace QuaviTra.NetStd.Devices.Features
{
    internal class AnalogOutputConfiguration
        : OutputConfigurationBase<float, AnalogOutputMode>, IAnalogOutputConfiguration, ISelectableDataPoint
    {
        public AnalogOutputConfiguration(byte id) : base(id) { }

        public float AnalogOutMin { get; set; }

        public float AnalogOutMax { get; set; }

        [JsonIgnore]
        public bool AnalogOutMinMaxReadOnly { get; set; }

        [JsonIgnore]
        public bool AnalogOutMinMaxHideInfo { get; set; }

        [JsonIgnore]
        public float? AnalogOutOverride { get; set; }

        /// <summary>
        /// Per-mode defaults of 0 to 20 for current and 0 to 10 for voltage; ReadFromDeviceAsync
        /// replaces the whole table with the device configuration's.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; private set; } =
            new Dictionary<AnalogOutputMode, Limit<float>>
            {
                { AnalogOutputMode.Current, new Limit<float>(0.0f, 20.0f) },
                { AnalogOutputMode.Voltage, new Limit<float>(0.0f, 10.0f) }
            };

        /// <summary>
        /// Set only by SetCombinedOutput; when it holds an AnalogOutputConfiguration,
        /// WriteToDeviceAsync writes it after this output.
        /// </summary>
        [JsonIgnore]
        public IAnalogOutputConfiguration CombinedAnalogOutput { get; private set; }

        public AnalogConstValueType ConstantOutput { get; set; }

        public float ConstantOutputValue { get; set; }

        /// <summary>
        /// Defaults sit one unit above AnalogOutLimit's upper bounds (21 and 11);
        /// ReadFromDeviceAsync replaces them.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyDictionary<AnalogOutputMode, Limit<float>> ErrorIndicationLimit { get; private set; } =
            new Dictionary<AnalogOutputMode, Limit<float>>
            {
                { AnalogOutputMode.Current, new Limit<float>(0.0f, 21.0f) },
                { AnalogOutputMode.Voltage, new Limit<float>(0.0f, 11.0f) }
            };

        public bool SupportsConstValueOutput { get; set; }

        public bool SupportsAnalogOutOverride { get; set; }

        public DeviceFeature Type
        {
            get { return DeviceFeature.AnalogOutputs; }
        }

        public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
        {
            // The default values survive only if neither read path replaces them; output stays
            // null when the fallback reader is used, so every "output?.AnalogOut?" expression
            // below then resolves to analogOutFallback.
            AnalogOutputFallbackValues analogOutFallback = AnalogOutputFallbackValues.Default;
            GetOutputConfigCmdResult output = null;

            if (optionalFeatureData.DeviceConfiguration.AnalogOutputFallback != null &&
                await optionalFeatureData.DeviceConfiguration.AnalogOutputFallback.IsSupportedAsync(ee31))
            {
                analogOutFallback = await optionalFeatureData.DeviceConfiguration.AnalogOutputFallback.ReadAsync(ee31, PortId);
            }
            else
            {
                output = await ee31.GetOutputConfigAsync(new GetOutputConfigCmdParams(PortId));
                // On failure the static fallback reads the values, but output is still non-null,
                // so any AnalogOut field it carries still takes precedence through the ?? chains
                // below.
                if (output.Code != EECmdResultCode.Success)
                    analogOutFallback = await AnalogOutputFallback.ReadAsync(ee31, PortId);
            }

            AnalogOutMinMaxReadOnly = optionalFeatureData.DeviceConfiguration.OutputMinMaxReadOnly;
            AnalogOutMinMaxHideInfo = optionalFeatureData.DeviceConfiguration.OutputMinMaxHideInfo;
            ShareMode = optionalFeatureData.DeviceConfiguration.ShareAnalogOutputMode;
            ShareMeasurandUnit = optionalFeatureData.DeviceConfiguration.ShareAnalogOutputMeasurandUnit;
            ShareUnitSystem = optionalFeatureData.DeviceConfiguration.ShareAnalogOutputUnitSystem;
            // A SupportsChangeMode value given by the caller overrides the device configuration
            // setting.
            SupportsChangeMode = optionalFeatureData.SupportsChangeMode ?? optionalFeatureData.DeviceConfiguration.EnableAnalogOutputModeSelection;
            AvailableDataPoints = optionalFeatureData.AvailableDataPoints.ToArray();
            // Example: after a fallback read with PhysRange 4 to 20, AnalogOutMin becomes 4 and
            // AnalogOutMax becomes 20.
            AnalogOutMax = output?.AnalogOut?.PhysRangeMax ?? analogOutFallback.PhysRange.Upper;
            AnalogOutMin = output?.AnalogOut?.PhysRangeMin ?? analogOutFallback.PhysRange.Lower;
            AnalogOutLimit = optionalFeatureData.DeviceConfiguration.AnalogOutLimit;
            Description = optionalFeatureData.DeviceConfiguration.GetOutputDescription(
                "analogOut_Description", analogOutFallback.HWPortId ?? PortId);
            // Matches the selector's byte against MVIndex or the fallback measurand; yields null
            // when nothing matches and throws when more than one data point matches.
            SelectedDataPoint = AvailableDataPoints.SingleOrDefault(
                x => optionalFeatureData.DataPointSelector(x) == (output?.AnalogOut?.MVIndex ?? analogOutFallback.Measurand));
            // Counts as supported only when the config command returned an error-indication value,
            // so it is always false after a fallback read.
            SupportsErrorIndication = output?.AnalogOut?.ErrorIndicationEnabled.HasValue ?? false;
            // Cleared here and set again after the constant-value query.
            SupportsConstValueOutput = false;
            MeasurementRangeReadOnly = optionalFeatureData.DeviceConfiguration.OutputMeasurementRangeReadOnly;
            MeasurementRangeMin = output?.AnalogOut?.MVRangeMin ?? analogOutFallback.MVRange.Lower;
            MeasurementRangeMax = output?.AnalogOut?.MVRangeMax ?? analogOutFallback.MVRange.Upper;
            // Any output mode other than Current becomes Voltage.
            Mode = (output?.AnalogOut?.OutputMode ?? analogOutFallback.Mode) == OutputMode.Current ? AnalogOutputMode.Current : AnalogOutputMode.Voltage;
            ModeChangeJumperWarningText = optionalFeatureData.DeviceConfiguration.AnalogOutputFallback?.ModeChangeJumperWarningText ?? string.Empty;
            ErrorIndication = output?.AnalogOut?.ErrorIndicationEnabled ?? false;
            ErrorIndicationValue = output?.AnalogOut?.ErrorIndicationValue ?? 0.0f;
            ErrorIndicationLimit = optionalFeatureData.DeviceConfiguration.AnalogOutputErrorIndicationLimit;

            // The read-only texts need a selected data point because its measurand is passed in.
            if (MeasurementRangeReadOnly && (SelectedDataPoint is not null))
            {
                optionalFeatureData.DeviceConfiguration.GetMeasurementRangeReadOnlyText(
                    SelectedDataPoint.Measurand,
                    MeasurementRangeMin,
                    MeasurementRangeMax,
                    out string lowerText,
                    out string upperText,
                    out bool classLimits);

                MeasurementRangeMinReadOnlyText = lowerText;
                MeasurementRangeMaxReadOnlyText = upperText;
                ReadOnlyMeasurandClassText = classLimits;
            }

            optionalFeatureData.DeviceConfiguration.GetOutputMeasurementRangeCheck(
                optionalFeatureData.ProbeDiscovery,
                out CheckOutputMeasurementRangeMode checkMeasurementRangeMode,
                out string warningText);

            CheckMeasurementRangeMode = checkMeasurementRangeMode;
            MeasurementRangeWarningText = warningText;

            // Queried on every read path; support needs both a successful reply and the device
            // configuration allowing the override.
            GetConstantValueCmdResult constantValue = await ee31.GetConstantValueAsync(new GetConstantValueCmdParams(PortId));
            SupportsConstValueOutput = constantValue.Code == EECmdResultCode.Success &&
                optionalFeatureData.DeviceConfiguration.OutputSupportsConstValueOutputOverride;

            if (SupportsConstValueOutput)
            {
                // Enabled with UseOutputMV maps to Measurement, enabled otherwise maps to
                // AnalogValue, and disabled maps to None.
                if (constantValue.Enabled)
                {
                    if (constantValue.UseOutputMV)
                        ConstantOutput = AnalogConstValueType.Measurement;
                    else
                        ConstantOutput = AnalogConstValueType.AnalogValue;
                }
                else
                    ConstantOutput = AnalogConstValueType.None;

                ConstantOutputValue = constantValue.Value;
            }

            // Undoes the device encoding in which "indication off" is stored as an error value
            // equal to AnalogOutMin. Example: with AnalogOutMin 4, enabled indication and
            // ErrorIndicationValue 4, the output reads back as disabled. WriteToDeviceAsync
            // applies the inverse.
            if (SupportsErrorIndication &&
                optionalFeatureData.DeviceConfiguration.InterpretAnalogOutMinAsErrorIndicationOff &&
                ErrorIndication && ErrorIndicationValue == AnalogOutMin)
            {
                ErrorIndication = false;
            }

            // Having an override store is enough to mark the override as supported; the stored
            // value for the port may still be null.
            if (optionalFeatureData.DeviceConfiguration.AnalogOutOverrides != null)
            {
                SupportsAnalogOutOverride = true;
                AnalogOutOverride = optionalFeatureData.DeviceConfiguration.AnalogOutOverrides.Get(PortId);
            }
        }

        public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
        {
            // This byte is used only by the SetOutputConfig command; the fallback paths pass the
            // enum directly.
            byte mode = (byte)(Mode == AnalogOutputMode.Voltage ? OutputMode.Voltage : OutputMode.Current);
            bool errorIndication = ErrorIndication;
            float errorIndicationValue = ErrorIndicationValue;

            // Inverse of the read mapping: disabled indication is sent as enabled with the value
            // AnalogOutMin, so with AnalogOutMin 4 the device receives enabled and 4.
            if (SupportsErrorIndication &&
                optionalFeatureData.DeviceConfiguration.InterpretAnalogOutMinAsErrorIndicationOff &&
                !errorIndication)
            {
                errorIndication = true;
                errorIndicationValue = AnalogOutMin;
            }

            // Runs before any output configuration is sent.
            await UpdateUnitSystemAsync(ee31, optionalFeatureData.DeviceConfiguration);

            // A configured fallback writer that reports support replaces the config command entirely;
            // mode, measurand and both ranges are written, but error indication is not.
            if (optionalFeatureData.DeviceConfiguration.AnalogOutputFallback != null &&
                await optionalFeatureData.DeviceConfiguration.AnalogOutputFallback.IsSupportedAsync(ee31))
            {
                (await optionalFeatureData.DeviceConfiguration.AnalogOutputFallback.WriteAsync(
                    ee31,
                    PortId,
                    new AnalogOutputFallbackValues(
                        Mode == AnalogOutputMode.Voltage ? OutputMode.Voltage : OutputMode.Current,
                        optionalFeatureData.MVCodeOrIndexSelector(SelectedDataPoint),
                        new Limit<float>(MeasurementRangeMin, MeasurementRangeMax),
                        new Limit<float>(AnalogOutMin, AnalogOutMax))))
                        .ThrowOnFailure();
            }
            else if ((await ee31.SetOutputConfigAsync(new SetOutputConfigCmdParams_Analog(
                    PortId,
                    mode,
                    optionalFeatureData.MVCodeOrIndexSelector(SelectedDataPoint),
                    MeasurementRangeMin,
                    MeasurementRangeMax,
                    AnalogOutMin,
                    AnalogOutMax,
                    MVVariant.Default,
                    errorIndication,
                    errorIndicationValue))).Code != EECmdResultCode.Success)
            {
                (await QuaviTra.NetStd.Devices.Features.Outputs.AnalogOutputFallback.WriteAsync(
                    ee31,
                    PortId,
                    new AnalogOutputFallbackValues(
                        Mode == AnalogOutputMode.Voltage ? OutputMode.Voltage : OutputMode.Current,
                        optionalFeatureData.MVCodeOrIndexSelector(SelectedDataPoint),
                        new Limit<float>(MeasurementRangeMin, MeasurementRangeMax),
                        new Limit<float>(AnalogOutMin, AnalogOutMax))))
                        .ThrowOnFailure();
            }

            // Measurement sends the value with the output-based parameters, AnalogValue sends it
            // as measurand AoOutV or AoOutI depending on Mode, and None switches the constant off;
            // a failed reply throws.
            if (SupportsConstValueOutput)
            {
                (await (ConstantOutput == AnalogConstValueType.Measurement ? ee31.SetConstantValueAsync(new SetConstantValueCmdParams_Output(PortId, ConstantOutputValue, 1)) :
                    ConstantOutput == AnalogConstValueType.AnalogValue ? ee31.SetConstantValueAsync(new SetConstantValueCmdParams_MV(PortId, Mode == AnalogOutputMode.Voltage ? MVCode.AoOutV : MVCode.AoOutI, ConstantOutputValue, 1)) :
                        ee31.SetConstantValueAsync(new SetConstantValueCmdParams_Off(PortId))))
                        .ThrowOnFailure();
            }

            // Skipped when the device configuration has no override store; a null
            // AnalogOutOverride is passed as it is.
            optionalFeatureData.DeviceConfiguration.AnalogOutOverrides?.Set(PortId, Mode, AnalogOutOverride);

            // Range and data point are copied again because they may have changed since
            // SetCombinedOutput. The constant is copied only for Measurement, so an AnalogValue or
            // None setting on the combined output is kept. The combined output then writes its own
            // combined output in turn, if it has one.
            if (CombinedAnalogOutput is AnalogOutputConfiguration combined)
            {
                combined.MeasurementRangeMin = MeasurementRangeMin;
                combined.MeasurementRangeMax = MeasurementRangeMax;
                combined.SelectedDataPoint = SelectedDataPoint;

                if (SupportsConstValueOutput && ConstantOutput == AnalogConstValueType.Measurement)
                {
                    combined.ConstantOutput = AnalogConstValueType.Measurement;
                    combined.ConstantOutputValue = ConstantOutputValue;
                }

                await combined.WriteToDeviceAsync(ee31, optionalFeatureData);
            }
        }

        /// <summary>
        /// Copies the current range and data point so both outputs start out consistent, then
        /// stores the link that WriteToDeviceAsync follows.
        /// </summary>
        public void SetCombinedOutput(AnalogOutputConfiguration combinedAnalogOutput)
        {
            combinedAnalogOutput.MeasurementRangeMin = MeasurementRangeMin;
            combinedAnalogOutput.MeasurementRangeMax = MeasurementRangeMax;
            combinedAnalogOutput.SelectedDataPoint = SelectedDataPoint;
            CombinedAnalogOutput = combinedAnalogOutput;
        }
    }

    /// <summary>
    /// Read-only and hide-info flags, the limit tables and CombinedAnalogOutput play no part in
    /// equality.
    /// </summary>
    public class AnalogOutputEqualityComparer : EqualityComparer<IAnalogOutputConfiguration>
    {
        public static AnalogOutputEqualityComparer Instance
        {
            // Every access creates a new comparer.
            get { return new AnalogOutputEqualityComparer(); }
        }

        public override bool Equals(IAnalogOutputConfiguration x, IAnalogOutputConfiguration y)
        {
            // Two nulls are equal, and exactly one null is unequal.
            if (null == x && null == y) return true;
            if (null == x || null == y) return false;

            return OutputBaseEqualityComparer<float, AnalogOutputMode>.Instance.Equals(x, y) &&
                x.AnalogOutMin == y.AnalogOutMin &&
                x.AnalogOutMax == y.AnalogOutMax &&
                x.AnalogOutOverride == y.AnalogOutOverride &&
                x.ConstantOutput == y.ConstantOutput &&
                x.ConstantOutputValue == y.ConstantOutputValue &&
                x.SupportsConstValueOutput == y.SupportsConstValueOutput &&
                x.SupportsAnalogOutOverride == y.SupportsAnalogOutOverride;
        }

        public override int GetHashCode(IAnalogOutputConfiguration obj)
        {
            // Hashes exactly the fields that Equals compares, so equal outputs get equal hash
            // codes.
            var hashCode = default(HashCode);
            hashCode.Add(OutputBaseEqualityComparer<float, AnalogOutputMode>.Instance.GetHashCode(obj));
            hashCode.Add(obj.AnalogOutMin);
            hashCode.Add(obj.AnalogOutMax);
            hashCode.Add(obj.AnalogOutOverride);
            hashCode.Add(obj.ConstantOutput);
            hashCode.Add(obj.ConstantOutputValue);
            hashCode.Add(obj.SupportsConstValueOutput);
            hashCode.Add(obj.SupportsAnalogOutOverride);
            return hashCode.ToHashCode();
        }
    }
}
