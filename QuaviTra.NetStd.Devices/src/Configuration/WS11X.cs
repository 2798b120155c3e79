/*
 * Describes the WS11X device model on top of the EE300Ex base and makes two things depend on the
 * firmware revision: the command converters and the list of measurands offered on outputs. Both
 * comparisons use the same boundary, so a revision equal to _fwVersion104 gets the older behaviour
 * in both places. The constructor builds two converter sets once, and CmdConverters picks between
 * them each time it is read. The firmware-dependent difference is consistent across the code:
 * newer firmware exposes W_TRANS_NO_OFFSET_F where older firmware uses TSF, both in the output
 * filter and in the translation tables. The remaining overrides return fixed values or completed
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Common;
using AOF = QuaviTra.NetStd.Devices.Features.Outputs;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>
    /// Model-specific configuration whose properties are mostly constants or objects created once
    /// in the constructor.
    /// </summary>
    class WS11X : EE300Ex
    {
        /// <summary>
        /// Assigned only in the constructor, so the same fallback instance is returned for the
        /// lifetime of this object.
        /// </summary>
        public override AOF.IAnalogOutputFallback AnalogOutputFallback { get; }

        /// <summary>
        /// Evaluated on every read rather than cached, so it follows the current _firmwareRev. For
        /// example, a revision equal to _fwVersion104 fails the strict greater-than test and gets
        /// CmdConvertersUntilFw104.
        /// </summary>
        public override IEECmdConverters CmdConverters => 
            _firmwareRev > _fwVersion104 ?
                CmdConvertersFromFw105 : 
                CmdConvertersUntilFw104;

        /// <summary>
        /// Fixed model text, independent of firmware or measurands.
        /// </summary>
        public override string ModelText => "3002";

        /// <summary>
        /// This flag and the next are constant false for this model at every firmware revision.
        /// </summary>
        public override bool OutputsNeedDifferentMeasurands => false;

        public override bool ShareAnalogOutputMeasurandUnit => false;

        /// <summary>
        /// Fixed to the C1C4 parameter set created in the constructor.
        /// </summary>
        public override WaterContentParamsAB WaterContentParams { get; }

        /// <summary>
        /// Built once in the constructor; the two sets differ only in how the Ts entry translates
        /// and in the size of table 51.
        /// </summary>
        protected override IEECmdConverters CmdConvertersFromFw105 { get; }

        protected override IEECmdConverters CmdConvertersUntilFw104 { get; }

        /// <summary>
        /// Ignores the supported measurands and always returns the same fixed name.
        /// </summary>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            return "WS11X";
        }

        /// <summary>
        /// Returns the caller's own list instance without filtering or copying, so later changes to
        /// the result also change the input.
        /// </summary>
        public override List<MeasurementValue> GetLimitedMeasurands(
            List<MeasurementValue> availableMeasurements)
        {
            return availableMeasurements;
        }

        /// <summary>
        /// Keeps only data points whose Measurand is in a firmware-specific whitelist of 20 codes.
        /// The filter runs lazily over the input, which is not re-sorted, so surviving points stay
        /// in their original order. Measurands not on the list are dropped silently, and an empty
        /// input gives an empty result.
        /// </summary>
        public override IEnumerable<IDataPointConfiguration> GetLimitedOutputDatapoints(
            IEnumerable<IDataPointConfiguration> availableDataPoints)
        {
            MVCode[] limitedCodes;

            // Uses the same boundary as CmdConverters (at or below _fwVersion104 is treated as old
            // firmware), so the output list matches the translation table that is active.
            if (_firmwareRev <= _fwVersion104)
            {
                // List for older firmware, with TSF as the alternate code paired with Ts, matching
                // the index 7 entry of table 103 in CmdConvertersUntilFw104.
                limitedCodes = new MVCode[]{
                    MVCode.T,
                    MVCode.TF,
                    MVCode.RH,
                    MVCode.TDEW_TECH,
                    MVCode.TDEW_TECH_F,
                    MVCode.TDEW_PPM_H2O,
                    MVCode.TDEW_PPM_H2O_F,
                    MVCode.TDEW_IND_TECH,
                    MVCode.TDEW_IND_TECH_F,
                    MVCode.AH,
                    MVCode.AH_F,
                    MVCode.AX,
                    MVCode.AX_F,
                    MVCode.Ts,
                    MVCode.TSF,
                    MVCode.Tss,
                    MVCode.TSSF,
                    MVCode.Tw,
                    MVCode.ICE_POINT_TECH,
                    MVCode.ICE_ABS
                };
            }
            else
            {
                // Identical to the older list except at the fifteenth position, where
                // W_TRANS_NO_OFFSET_F replaces TSF. This mirrors the index 7 translation in
                // CmdConvertersFromFw105.
                limitedCodes = new MVCode[]{
                    MVCode.T,
                    MVCode.TF,
                    MVCode.RH,
                    MVCode.TDEW_TECH,
                    MVCode.TDEW_TECH_F,
                    MVCode.TDEW_PPM_H2O,
                    MVCode.TDEW_PPM_H2O_F,
                    MVCode.TDEW_IND_TECH,
                    MVCode.TDEW_IND_TECH_F,
                    MVCode.AH,
                    MVCode.AH_F,
                    MVCode.AX,
                    MVCode.AX_F,
                    MVCode.Ts,
                    MVCode.W_TRANS_NO_OFFSET_F,
                    MVCode.Tss,
                    MVCode.TSSF,
                    MVCode.Tw,
                    MVCode.ICE_POINT_TECH,
                    MVCode.ICE_ABS
                };
            }

            // update datapoints but keep correct order
            return availableDataPoints.Where(x => limitedCodes.Contains(x.Measurand));
        }

        /// <summary>
        /// Completes immediately without talking to the device, leaving availableFeatures
        /// unchanged.
        /// </summary>
        public override Task HideFeatureAsync(HashSet<DeviceFeature> availableFeatures,
            IEE31Protocol ee31, IEnumerable<MVCode> supportedMeasurands)
        {
            // no hiding needed so far
            return Task.CompletedTask;
        }

        /// <summary>
        /// Completes immediately and sends nothing over ee31.
        /// </summary>
        public override Task SetOptionalDeviceVariantAsync(IEE31Protocol ee31)
        {
            // no variant settings needed
            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates every firmware-dependent configuration up front, so the property getters do no
        /// work beyond selecting one of them.
        /// </summary>
        public WS11X()
        {
            // The constructor arguments are passed as given; this object is the one
            // AnalogOutputFallback returns.
            AnalogOutputFallback = new AOF.AnalogOutputFallback2(1, 2);
            WaterContentParams = new WaterContentParamsC1C4();

            // Converters for firmware above _fwVersion104. They translate by EE31 index rather
            // than by MVCode, and they cap parameters at 12 for keys 52 and 103.
            CmdConvertersFromFw105 = new EECmdConverters()
            {
                UseMVCodeInsteadOfEE31Index = false,
                CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
                {
                    { 52, new CmdSpecialTreatment{ MaxParams = 12 } },
                    { 103, new CmdSpecialTreatment{ MaxParams = 12 } }
                },
                // these settings are needed for a correct value transfer from the sensor
                CfgMVCodeTranslations =
                    new Dictionary<byte, IList<MVCodeTranslationData>>
                    {
                        {
                            51,
                            new List<MVCodeTranslationData>(capacity: 2)
                            {
                                new(){
                                    // An entry present only in the newer table 51: index 7 maps to
                                    // Ts, with W_TRANS_NO_OFFSET_F as its alternate code. The
                                    // older table 51 lacks it.
                                    EE31Index = 7,
                                    MVCode = MVCode.Ts,
                                    MVCodeUS = MVCode.W_TRANS_NO_OFFSET_F
                                },
                                new(){
                                    EE31Index = 16,
                                    MVCode = MVCode.ICE_POINT_TECH,
                                    MVCodeUS = MVCode.ICE_POINT_TECH
                                }
                            }
                        },
                        {
                            103,
                            new List<MVCodeTranslationData>(capacity: 12)
                            {
                                new(){
                                    // Table 103 holds 12 entries, which matches the MaxParams of
                                    // 12 set for key 103. It covers indices 0 to 8, 13, 14 and 16.
                                    // Indices 9 to 12 and 15 have no entry. Some entries use the
                                    // same code in both MVCode and MVCodeUS.
                                    EE31Index = 0,
                                    MVCode = MVCode.T,
                                    MVCodeUS = MVCode.TF
                                },
                                new(){
                                    EE31Index = 1,
                                    MVCode = MVCode.RH,
                                    MVCodeUS = MVCode.RH
                                },
                                new(){
                                    EE31Index = 2,
                                    MVCode = MVCode.TDEW_TECH,
                                    MVCodeUS = MVCode.TDEW_TECH_F
                                },
                                new(){
                                    EE31Index = 3,
                                    MVCode = MVCode.TDEW_PPM_H2O,
                                    MVCodeUS = MVCode.TDEW_PPM_H2O_F
                                },
                                new(){
                                    EE31Index = 4,
                                    MVCode = MVCode.TDEW_IND_TECH,
                                    MVCodeUS = MVCode.TDEW_IND_TECH_F
                                },                           
                                new(){
                                    EE31Index = 5,
                                    MVCode = MVCode.AH,
                                    MVCodeUS = MVCode.AH_F
                                },
                                new(){
                                    EE31Index = 6,
                                    MVCode = MVCode.AX,
                                    MVCodeUS = MVCode.AX_F
                                },
                                new(){ 
                                    EE31Index = 7,
                                    MVCode = MVCode.Ts,
                                    MVCodeUS = MVCode.W_TRANS_NO_OFFSET_F
                                },
                                new(){ 
                                    EE31Index = 8,
                                    MVCode = MVCode.Tss,
                                    MVCodeUS = MVCode.TSSF
                                },
                                new(){ 
                                    EE31Index = 13,
                                    MVCode = MVCode.Tw,
                                    MVCodeUS = MVCode.Tw
                                },
                                new(){ 
                                    EE31Index = 14,
                                    MVCode = MVCode.ICE_ABS,
                                    MVCodeUS = MVCode.ICE_ABS
                                },
                                new(){
                                    EE31Index = 16,
                                    MVCode = MVCode.ICE_POINT_TECH,
                                    MVCodeUS = MVCode.ICE_POINT_TECH
                                }
                            }
                        }
                    }
            };

            // Converters for firmware at or below _fwVersion104. They have the same special
            // treatments as the newer set, a smaller table 51 and a different Ts translation.
            CmdConvertersUntilFw104 = new EECmdConverters()
            {
                UseMVCodeInsteadOfEE31Index = false,
                CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
                {
                    { 52, new CmdSpecialTreatment{ MaxParams = 12 } },
                    { 103, new CmdSpecialTreatment{ MaxParams = 12 } }
                },
                // these settings are needed for a correct value transfer from the sensor
                CfgMVCodeTranslations =
                    new Dictionary<byte, IList<MVCodeTranslationData>>
                    {
                        {
                            51,
                            new List<MVCodeTranslationData>(capacity: 1)
                            {
                                new(){
                                    // The only entry in the older table 51. Index 7 has no
                                    // translation here, unlike in the newer set.
                                    EE31Index = 16,
                                    MVCode = MVCode.ICE_POINT_TECH,
                                    MVCodeUS = MVCode.ICE_POINT_TECH
                                }
                            }
                        },
                        {
                            103,
                            new List<MVCodeTranslationData>(capacity: 12)
                            {
                                new(){
                                    // Matches the newer table 103 entry for entry except at index
                                    // 7, which pairs Ts with TSF instead of W_TRANS_NO_OFFSET_F.
                                    EE31Index = 0,
                                    MVCode = MVCode.T,
                                    MVCodeUS = MVCode.TF
                                },
                                new(){
                                    EE31Index = 1,
                                    MVCode = MVCode.RH,
                                    MVCodeUS = MVCode.RH
                                },
                                new(){
                                    EE31Index = 2,
                                    MVCode = MVCode.TDEW_TECH,
                                    MVCodeUS = MVCode.TDEW_TECH_F
                                },
                                new(){
                                    EE31Index = 3,
                                    MVCode = MVCode.TDEW_PPM_H2O,
                                    MVCodeUS = MVCode.TDEW_PPM_H2O_F
                                },
                                new(){
                                    EE31Index = 4,
                                    MVCode = MVCode.TDEW_IND_TECH,
                                    MVCodeUS = MVCode.TDEW_IND_TECH_F
                                },                           
                                new(){
                                    EE31Index = 5,
                                    MVCode = MVCode.AH,
                                    MVCodeUS = MVCode.AH_F
                                },
                                new(){
                                    EE31Index = 6,
                                    MVCode = MVCode.AX,
                                    MVCodeUS = MVCode.AX_F
                                },
                                new(){ 
                                    EE31Index = 7,
                                    MVCode = MVCode.Ts,
                                    MVCodeUS = MVCode.TSF
                                },
                                new(){ 
                                    EE31Index = 8,
                                    MVCode = MVCode.Tss,
                                    MVCodeUS = MVCode.TSSF
                                },
                                new(){ 
                                    EE31Index = 13,
                                    MVCode = MVCode.Tw,
                                    MVCodeUS = MVCode.Tw
                                },
                                new(){ 
                                    EE31Index = 14,
                                    MVCode = MVCode.ICE_ABS,
                                    MVCodeUS = MVCode.ICE_ABS
                                },
                                new(){
                                    EE31Index = 16,
                                    MVCode = MVCode.ICE_POINT_TECH,
                                    MVCodeUS = MVCode.ICE_POINT_TECH
                                }
                            }
                        }
                    }
            };
        }
    }
}
