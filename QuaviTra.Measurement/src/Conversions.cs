/*
 * Converts measurement values between SI and US units and derives humidity quantities such as dew
 * point, vapor pressure and vapor density from temperature and relative humidity. Callers use the
 * shared object from Instance. ApplyUnitConversionStrategy or ConvertMeasValueToUnitSystem chooses
 * SI or US from a strategy, a device SI/US setting or the current culture. ConvertMeasValueToSI
 * and ConvertMeasValueToUS then pick the target code and hand off to ConvertMeasValueIfNeeded,
 * which calls TryGetMeasValue. That method gathers inputs into one base unit per quantity, using
 * double.MaxValue as a "not available" marker, and then converts to the requested code or computes
 * it through the private Calc_ helpers. Apart from the lazily created instance, no state is kept
 * between calls.
 */
namespace QuaviTra.Measurement
{
    #region Using Directives

    using System;

    #endregion Using Directives

    /// <summary>
    /// Allows the conversion from one measurement unit to another
    /// </summary>
    public class Conversions
    {
        #region Private members

        /// <summary>
        /// The singleton instance
        /// </summary>
        private static Conversions _instance;

        /// <summary>
        /// The lock object for instance creation
        /// </summary>
        private static readonly Object _lock_instance = new Object();

        /// <summary>
        /// Marker value (double.MaxValue) for a value that is not available.
        /// </summary>
        private const double _floatMax = 1.7976931348623157E+308;

        #endregion  Private members

        #region Public static Properties

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static Conversions Instance
        {
            // The object is created on the first read, and every later read returns that same
            // object. The lock is taken on every read, so two threads that read at the same time
            // cannot both see null and each create an instance.
            get
            {
                lock (_lock_instance)
                {
                    if (null == _instance)
                    {
                        _instance = new Conversions();
                    }
                }

                // The field is read after the lock is released. It is only ever set from null to
                // an object and never reset, so this returns the instance created above or by an
                // earlier call.
                return _instance;
            }
        }
        #endregion // Public static Properties

        #region Public methods

        /// <summary>
        /// Applies the unit conversion strategy.
        /// device unit overrules the language setting.
        /// </summary>
        /// <param name="conversionStrategy">The conversion strategy.</param>
        /// <param name="sius">The sius.</param>
        /// <param name="mvToConvert">The measurement value to convert.</param>
        /// <returns>-</returns>
        public MeasValue ApplyUnitConversionStrategy(UnitConversionStrategy conversionStrategy, SIUSUnit sius, MeasValue mvToConvert)
        {
            // Every strategy ends in one of three outcomes: conversion to SI, conversion to US, or
            // the input object returned unchanged. A strategy value with no case goes to default
            // and is returned unchanged as well.
            switch(conversionStrategy)
            {
                case UnitConversionStrategy.DeviceOverLanguageSetting:
                    // Here the device setting wins when it is known. Undefined defers to the
                    // culture check, SI converts to SI, and every other device value, including
                    // US, converts to US.
                    if (sius == SIUSUnit.Undefined)
                    {
                        return ConvertMeasValueByAppLanguage(mvToConvert);
                    }
                    else
                    {
                        if (sius == SIUSUnit.SI)
                        {
                            return ConvertMeasValueToSI(mvToConvert);
                        }
                        else
                        {
                            // This branch is reached by any device value other than Undefined and
                            // SI.
                            return ConvertMeasValueToUS(mvToConvert);
                        }
                    }

                // Unlike the strategy above, an Undefined device setting is not replaced by the
                // culture. The value is passed through as it is.
                case UnitConversionStrategy.DeviceSetting:
                    if (sius == SIUSUnit.SI)
                    {
                        return ConvertMeasValueToSI(mvToConvert);
                    }
                    else if (sius == SIUSUnit.US)
                    {
                        return ConvertMeasValueToUS(mvToConvert);
                    }
                    else
                    {
                        // The same object is returned, not a new one, so callers may receive the
                        // very instance they passed in.
                        return mvToConvert;
                    }

                case UnitConversionStrategy.LanguageSetting:
                    // The device setting is ignored entirely and only the current culture decides.
                    return ConvertMeasValueByAppLanguage(mvToConvert);

                case UnitConversionStrategy.FixedSI:
                    // The target system is always SI, whatever the device or culture says.
                    return ConvertMeasValueToSI(mvToConvert);

                case UnitConversionStrategy.FixedUS:
                    return ConvertMeasValueToUS(mvToConvert);

                default:
                    return mvToConvert;
            }
        }
        
        /// <summary>
        /// Converts a MeasValue depending on the apps current language.
        /// </summary>
        /// <param name="mvToConvert">The measurement value to convert.</param>
        /// <returns>-</returns>
        public MeasValue ConvertMeasValueByAppLanguage(MeasValue mvToConvert)
        {
            // Only the language part of CurrentCulture is compared, not the region or the UI
            // culture. Cultures such as en-US and en-GB both give "en" and select US units. Every
            // other language, for example de-DE giving "de", selects SI.
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "en")
            {
                return ConvertMeasValueToUS(mvToConvert);
            }
            else
            {
                return ConvertMeasValueToSI(mvToConvert);
            }
        }

        /// <summary>
        /// Converts a MeasValue into the given unit system
        /// </summary>
        /// <param name="mvToConvert">The measurement value to convert.</param>
        /// <param name="targetUnitSystem">Target unit system.</param>
        /// <returns>-</returns>
        public MeasValue ConvertMeasValueToUnitSystem(MeasValue mvToConvert, SIUSUnit targetUnitSystem)
        {
            // Uses the same mapping as the DeviceSetting strategy: SI and US convert, and any
            // other value returns the input object unchanged.
            switch (targetUnitSystem)
            {
                case SIUSUnit.SI:
                    return ConvertMeasValueToSI(mvToConvert);

                case SIUSUnit.US:
                    return ConvertMeasValueToUS(mvToConvert);

                default:
                    return mvToConvert;
            }
        }

        /// <summary>
        /// Converts a MeasValue into its SI unit equivalent.
        /// </summary>
        /// <param name="mvToConvert">The measurement value to convert.</param>
        /// <returns></returns>
        public MeasValue ConvertMeasValueToSI(MeasValue mvToConvert)
        {
            MeasValue mvConverted;
            // The code returned by MVEnumerator.EnsureUnitSystemSI for the input's code serves two
            // purposes. It is the target passed to the conversion, and it is the code given to the
            // NaN value returned when no conversion is possible.
            MVCode mvcSI = MVEnumerator.EnsureUnitSystemSI(mvToConvert.Code);

            // NaN here stands for an ordinary finite input. Positive or negative infinity,
            // double.MaxValue (the not-available marker) and double.MinValue are copied in, and
            // any of them makes the test below take the NaN path.
            double fInfIndicator = double.NaN;
            if (mvToConvert != null)
            {
                if (double.IsInfinity(mvToConvert.Value))
                {
                    fInfIndicator = mvToConvert.Value;
                }
                else if (mvToConvert.Value == Conversions._floatMax)
                {
                    fInfIndicator = Conversions._floatMax;
                }
                else if (mvToConvert.Value == double.MinValue)
                {
                    fInfIndicator = double.MinValue;
                }
            }

            // Every case that cannot be converted ends the same way: a NaN input, an infinite or
            // MaxValue/MinValue input, or a failed lookup all return a new MeasValue with the
            // target code, origin Any, value NaN and flag false. Because || short-circuits, the
            // conversion is only attempted for finite values, and that is the only path on which
            // mvConverted is read. For example, a +Infinity °F value comes back as NaN under the
            // SI code, not as an infinite °C value.
            if (   double.IsNaN(mvToConvert.Value)       // if we have a value already return that 
                || !double.IsNaN(fInfIndicator)         // if we have the infinity sign return that
                || !ConvertMeasValueIfNeeded(mvcSI, mvToConvert, out mvConverted)        // else try to convert
               )
            {
                return new MeasValue(mvcSI, MVOrigin.Any, double.NaN, false);
            }

            // When the input's code already equals the target, this can be the input object
            // itself, because TryGetMeasValue returns a matching entry directly.
            return mvConverted;
        }

        /// <summary>
        /// Converts a MeasValue into its US unit equivalent.
        /// </summary>
        /// <param name="mvToConvert">The measurement value to convert.</param>
        /// <returns></returns>
        public MeasValue ConvertMeasValueToUS(MeasValue mvToConvert)
        {
            MeasValue mvConverted;
            // Despite its name, mvcSI holds the code chosen by EnsureUnitSystemUS. It is both the
            // target of the conversion and the code of the NaN result on failure.
            MVCode mvcSI = MVEnumerator.EnsureUnitSystemUS(mvToConvert.Code);

            double fInfIndicator = double.NaN;
            if (mvToConvert != null)
            {
                if (double.IsInfinity(mvToConvert.Value))
                {
                    fInfIndicator = mvToConvert.Value;
                }
                else if (mvToConvert.Value == Conversions._floatMax)
                {
                    fInfIndicator = Conversions._floatMax;
                }
                else if (mvToConvert.Value == double.MinValue)
                {
                    fInfIndicator = double.MinValue;
                }
            }

            // The rules match ConvertMeasValueToSI: a NaN input, an infinite or MaxValue/MinValue
            // input, or a failed conversion all yield NaN with the US code and origin Any.
            if (   double.IsNaN(mvToConvert.Value)       // if we have a value already return that 
                || !double.IsNaN(fInfIndicator)         // if we have the infinity sign return that
                || !ConvertMeasValueIfNeeded(mvcSI, mvToConvert, out mvConverted)        // else try to convert
               )
            {
                return new MeasValue(mvcSI, MVOrigin.Any, double.NaN, false);
            }

            return mvConverted;
        }

        /// <summary>
        /// Tries the get measurement value of the searched enumerator type based on an actual measurement value.
        /// For example if a "Td (°C)" is requested, but only a "RH (%)" value is available it will be calculated directly in the given unity.
        /// </summary>
        /// <param name="mvcDesired">The desired unit.</param>
        /// <param name="mvSource">The measurement value with the origin data.</param>
        /// <param name="mvResult">The result.</param>
        /// <returns></returns>
        public bool ConvertMeasValueIfNeeded(MVCode mvcDesired, MeasValue mvSource, out MeasValue mvResult)
        {
            // A null source skips the relabel test and goes straight to the general lookup below.
            if (mvSource != null)
            {
                // RH and PctS, both in percent, are swapped by relabeling only. The number is kept
                // and only the code changes, so RH 45 % becomes PctS 45 %. The new object is built
                // from mvSource and then has its Code set, so mvSource keeps its own code.
                if(   ( mvSource.Code == MVCode.PctS__PCT && mvcDesired == MVCode.RH__PCT )
                   || ( mvSource.Code == MVCode.RH__PCT && mvcDesired == MVCode.PctS__PCT )
                   )
                {
                    MeasValue mvChange = new MeasValue(mvSource);
                    mvChange.Code = mvcDesired;
                    mvResult = mvChange;
                    return true;
                }
            }

            // Every other pair goes through the general lookup as a one-element array. A null
            // source stays in the array and is skipped there, so the call fails unless the target
            // is a pressure code, which is answered from the 1013.25 mbar default.
            MeasValue[] arMV = new MeasValue[1];
            arMV[0] = mvSource;
            return TryGetMeasValue(mvcDesired, arMV, out mvResult);
        }

        /// <summary>
        /// Tries the get measurement value of the searched enumerator type based on an actual measurement value.
        /// For example if a "Td (°C)" is requested, but only a "RH (%)" value is available it will be calculated directly in the given unity.
        /// Relative (difference) values are converted without offset.
        /// </summary>
        /// <param name="nUnit">The n unit.</param>
        /// <param name="arMeasVals">The ar measure vals.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public bool TryGetMeasValue(MVCode nUnit, MeasValue[] arMeasVals, out MeasValue result)
        {
            // This is the default air pressure in mbar. The humidity calculations use it, and it
            // is returned for pressure targets when no pressure input is given. Unlike the other
            // accumulators, it does not start at the missing marker.
            double fatmPres_mbar = 1013.25;
            // Each remaining accumulator holds one quantity in a single base unit: °C, %, mbar,
            // m/s, g/m³, g/kg, kJ/kg, kg/h, m³/h, m³/min, m³ or Pa. Each starts at the _floatMax
            // marker, meaning no input yet, and every availability test below is an exact
            // comparison against that marker.
            double ftemp_C = Conversions._floatMax;
            double frh_P = Conversions._floatMax;
            double fe_mbar = Conversions._floatMax;
            double fTd_C = Conversions._floatMax;
            double fTdTf_C = Conversions._floatMax;
            double fTw_C = Conversions._floatMax;
            double fdv_g_m3 = Conversions._floatMax;
            double fr_g_kg = Conversions._floatMax;
            double fh_kJ_kg = Conversions._floatMax;
            double fv_m_per_sec = Conversions._floatMax;
            double fstdv_m_per_sec = Conversions._floatMax;
            double fmaxv_m_per_sec = Conversions._floatMax;
            double fmassfl_kg_per_h = Conversions._floatMax;
            double fstdVolfl_m3_per_h = Conversions._floatMax;
            double fVolfl_m3_per_min = Conversions._floatMax;
            double fq_n_r_m3 = Conversions._floatMax;
            double fq_n_m3  = Conversions._floatMax;
            double fdp_Pa = Conversions._floatMax;

            // result stays null whenever the method returns false.
            result = null;

            // A single relative entry turns the whole call into a difference conversion. Every
            // temperature input and output then drops the 32 and 273.15 offsets, no matter which
            // entry carried the flag. This pass has to run first because the collecting pass below
            // already applies the offsets while it reads.
            bool bRelativeValue = false;
            foreach (MeasValue mv in arMeasVals)
            {
                if (mv != null && mv.IsRelativeValue)
                {
                    bRelativeValue = true;
                    break;
                }
            }

            // This pass collects inputs into the base-unit accumulators. An entry in the base unit
            // always overwrites, while an entry in another unit only fills an accumulator that is
            // still empty. So a base-unit value wins regardless of array order, and among the
            // other units the first one wins. Pressure and differential pressure are the
            // exception: every unit overwrites, so the last such entry in the array is used.
            foreach (MeasValue mv in arMeasVals)
            {
                if (mv != null)
                {
                    // An entry already in the requested code is returned as the same object with
                    // its own origin, and any later entries are not read. No Calculated wrapper is
                    // created in this case.
                    if (mv.Code == nUnit)
                    {
                        result = mv;
                        return true;
                    }

                    switch (mv.Code)
                    {
                        case MVCode.TEMP__DEG_C:
                            ftemp_C = mv.Value;
                            break;

                        case MVCode.TEMP__DEG_F:
                            // Example: 68 °F gives (68 − 32) / 1.8 = 20 °C. As a relative value,
                            // 18 °F gives 18 / 1.8 = 10 °C.
                            if (ftemp_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    ftemp_C = mv.Value / 1.8;
                                }
                                else
                                {
                                    ftemp_C = (mv.Value - 32.0) / 1.8;
                                }
                            }
                            break;

                        case MVCode.TEMP__DEG_K:
                            // A Kelvin difference equals a Celsius difference, so a relative value
                            // is copied as it is. As an absolute value, 293.15 K gives 20 °C.
                            if (ftemp_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    ftemp_C = mv.Value;
                                }
                                else
                                {
                                    ftemp_C = mv.Value - 273.15;
                                }
                            }
                            break;

                        case MVCode.RH__PCT:
                            frh_P = mv.Value;
                            break;

                        case MVCode.V__M_PER_SEC:
                            fv_m_per_sec = mv.Value;
                            break;
                        case MVCode.V__FT_PER_MIN:
                            // Example: 200 ft/min × 0.00508 = 1.016 m/s. The output case divides
                            // by the same factor.
                            if(fv_m_per_sec == Conversions._floatMax)
                            {
                                fv_m_per_sec = mv.Value * 0.00508; // FPM to m/s
                            }
                            break;
                        case MVCode.StdV__M_PER_SEC:
                            fstdv_m_per_sec = mv.Value;
                            break;

                        case MVCode.StdV__FT_PER_MIN:
                            // This divides by 196.8503937, the factor the StdV__FT_PER_MIN output
                            // case multiplies by, so 196.85 ft/min gives about 1 m/s.
                            if(fstdv_m_per_sec == Conversions._floatMax)
                            {
                                fstdv_m_per_sec = mv.Value / 196.8503937; // Ft_Min/Min to m/s
                            }
                            break;

                        case MVCode.e__MBAR:
                            fe_mbar = mv.Value;
                            break;
                        case MVCode.e__PSI:
                            // The psi value is scaled by 68.947572 to give mbar, the inverse of
                            // the e__PSI output case. For example, 0.169 psi gives about 11.65
                            // mbar.
                            if(fe_mbar == Conversions._floatMax)
                            {
                                fe_mbar = mv.Value * 68.947572;
                            }
                            break;

                        case MVCode.Td__DEG_C:
                            fTd_C = mv.Value;
                            break;
                        // The dew point cases follow the same offset rules as air temperature.
                        // They fill fTd_C, and the Td outputs prefer that value over calculating
                        // one from temperature and humidity.
                        case MVCode.Td__DEG_F:
                            if (fTd_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    fTd_C = mv.Value / 1.8;
                                }
                                else
                                {
                                    fTd_C = (mv.Value - 32.0) / 1.8;
                                }
                            }
                            break;
                        case MVCode.Td__DEG_K:
                            if (fTd_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    fTd_C = mv.Value;
                                }
                                else
                                {
                                    fTd_C = mv.Value - 273.15;
                                }
                            }
                            break;

                        case MVCode.TdTf__DEG_C:
                            fTdTf_C = mv.Value;
                            break;
                        // These cases fill fTdTf_C with the same offset rules, and a supplied
                        // value again wins over Calc_TdTf_C.
                        case MVCode.TdTf__DEG_F:
                            if (fTdTf_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    fTdTf_C = mv.Value / 1.8;
                                }
                                else
                                {
                                    fTdTf_C = (mv.Value - 32.0) / 1.8;
                                }
                            }
                            break;
                        case MVCode.TdTf__DEG_K:
                            if (fTdTf_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    fTdTf_C = mv.Value;
                                }
                                else
                                {
                                    fTdTf_C = mv.Value - 273.15;
                                }
                            }
                            break;

                        case MVCode.Tw__DEG_C:
                            fTw_C = mv.Value;
                            break;
                        // These cases fill fTw_C with the same offset rules, and a supplied value
                        // wins over the search in Calc_Tw_C.
                        case MVCode.Tw__DEG_F:
                            if (fTw_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    fTw_C = mv.Value / 1.8;
                                }
                                else
                                {
                                    fTw_C = (mv.Value - 32.0) / 1.8;
                                }
                            }
                            break;
                        case MVCode.Tw__DEG_K:
                            if (fTw_C == Conversions._floatMax)
                            {
                                if (bRelativeValue)
                                {
                                    fTw_C = mv.Value;
                                }
                                else
                                {
                                    fTw_C = mv.Value - 273.15;
                                }
                            }
                            break;

                        case MVCode.dv__G_M3:
                            fdv_g_m3 = mv.Value;
                            break;
                        case MVCode.dv__GR_FT3:
                            // This divides by 0.436995, the factor the dv__GR_FT3 output case
                            // multiplies by, so 4.37 gr/ft³ gives about 10 g/m³.
                            if (fdv_g_m3 == Conversions._floatMax)
                            {
                                fdv_g_m3 = (mv.Value / 0.436995);
                            }
                            break;

                        case MVCode.r__G_KG:
                            fr_g_kg = mv.Value;
                            break;
                        case MVCode.r__GR_LB:
                            // This divides by 7, the inverse of the r__GR_LB output: 70 gr/lb
                            // gives 10 g/kg.
                            if (fr_g_kg == Conversions._floatMax)
                            {
                                fr_g_kg = mv.Value / 7.0;
                            }
                            break;

                        case MVCode.h__KJ_KG:
                            fh_kJ_kg = mv.Value;
                            break;
                        case MVCode.h__FT_LBF_LB:
                            // This divides by 334.551959, the inverse of the h__FT_LBF_LB output
                            // case.
                            if (fh_kJ_kg == Conversions._floatMax)
                            {
                                fh_kJ_kg = mv.Value / 334.551959;
                            }
                            break;
                        case MVCode.h__BTU_LB:
                            // The BTU/lb rule is affine and also uses the mixing ratio in kg/kg.
                            // That ratio comes from fr_g_kg only when an r entry appeared earlier
                            // in the array; otherwise 0 is used, so the result depends on entry
                            // order. This is the inverse of the h__BTU_LB output: with no ratio,
                            // 29.18 BTU/lb gives (29.18 − 7.6847) / 0.4299 ≈ 50 kJ/kg.
                            if (fh_kJ_kg == Conversions._floatMax)
                            {
                                double fxr_kg_kg = 0.0;
                                if( fr_g_kg != Conversions._floatMax )
                                {
                                    fxr_kg_kg = fr_g_kg / 1000;
                                }
                                fh_kJ_kg = (mv.Value - 14.208006114455 * fxr_kg_kg - 7.68472341645170) / 0.429922926709142;
                            }
                            break;

                        case MVCode.MassFl__KG_H:
                            fmassfl_kg_per_h = mv.Value;
                            break;
                        case MVCode.MassFl__KG_MIN:
                            // Mass flow uses kg/h as its base. For example, 2 kg/min × 60 = 120
                            // kg/h, and 0.5 kg/s × 3600 = 1800 kg/h.
                            if (fmassfl_kg_per_h == Conversions._floatMax)
                            {
                                fmassfl_kg_per_h = mv.Value * 60;
                            }
                            break;
                        case MVCode.MassFl__KG_SEC:
                            if (fmassfl_kg_per_h == Conversions._floatMax)
                            {
                                fmassfl_kg_per_h = mv.Value * 3600.0;
                            }
                            break;

                        case MVCode.StdVolFl__M3_H:
                            fstdVolfl_m3_per_h = mv.Value;
                            break;
                        case MVCode.StdVolFl__M3_MIN:
                            // Standard volume flow uses m³/h as its base: 2 m³/min × 60 = 120
                            // m³/h.
                            if (fstdVolfl_m3_per_h == Conversions._floatMax)
                            {
                                fstdVolfl_m3_per_h = mv.Value * 60;
                            }
                            break;
                        case MVCode.StdVolFl__L_MIN:
                            // Liters per minute become m³/h through m³/s: 120 l/min / 60000 × 3600
                            // = 7.2 m³/h.
                            if (fstdVolfl_m3_per_h == Conversions._floatMax)
                            {
                                fstdVolfl_m3_per_h = mv.Value / 60000.0 * 3600.0;
                            }
                            break;
                        case MVCode.StdVolFl__L_SEC:
                            // Example: 2 l/s / 1000 × 3600 = 7.2 m³/h.
                            if (fstdVolfl_m3_per_h == Conversions._floatMax)
                            {
                                fstdVolfl_m3_per_h = mv.Value / 1000.0 * 3600.0;
                            }
                            break;
                        case MVCode.StdVolFl__FT3_MIN:
                            // This divides by 2118.8819931 and then scales by 3600. The
                            // StdVolFl__FT3_MIN output case undoes this with the same two factors.
                            if (fstdVolfl_m3_per_h == Conversions._floatMax)
                            {
                                fstdVolfl_m3_per_h = mv.Value / 2118.8819931 * 3600.0;
                            }
                            break;
                        case MVCode.StdVolFl__M3_SEC:
                            if (fstdVolfl_m3_per_h == Conversions._floatMax)
                            {
                                fstdVolfl_m3_per_h = mv.Value * 3600.0;
                            }
                            break;

                        case MVCode.VolFl__M3_MIN:
                            fVolfl_m3_per_min = mv.Value;
                            break;
                        case MVCode.VolFl__FT3_MIN:
                            // Volume flow uses m³/min as its base, unlike standard volume flow.
                            // For example, 120 m³/h / 60 = 2 m³/min, and 1 l/s / 1000 × 60 = 0.06
                            // m³/min.
                            if (fVolfl_m3_per_min == Conversions._floatMax)
                            {
                                fVolfl_m3_per_min = mv.Value / 2118.8819931 * 60.0;
                            }
                            break;
                        case MVCode.VolFl__M3_HOUR:
                            if (fVolfl_m3_per_min == Conversions._floatMax)
                            {
                                fVolfl_m3_per_min = mv.Value / 60.0;
                            }
                            break;
                        case MVCode.VolFl__L_SEC:
                            if (fVolfl_m3_per_min == Conversions._floatMax)
                            {
                                fVolfl_m3_per_min = mv.Value / 1000.0 * 60.0;
                            }
                            break;
                        case MVCode.VolFl__M3_SEC:
                            if (fVolfl_m3_per_min == Conversions._floatMax)
                            {
                                fVolfl_m3_per_min = mv.Value * 60.0;
                            }
                            break;

                        case MVCode.Qn_r__M3:
                            fq_n_r_m3 = mv.Value;
                            break;

                        case MVCode.Qn_r__FT3:
                            // This divides by 35.3146662, and the Qn_r__FT3 output multiplies by
                            // the same factor, so a round trip returns the input value.
                            if (fq_n_r_m3 == Conversions._floatMax)
                            {
                                fq_n_r_m3 = mv.Value / 35.3146662;
                            }
                            break;

                        case MVCode.Qn__M3:
                            fq_n_m3 = mv.Value;
                            break;
                        case MVCode.Qn__FT3:
                            // This uses the same factor as Qn_r, applied to the separate fq_n_m3
                            // accumulator.
                            if (fq_n_m3 == Conversions._floatMax)
                            {
                                fq_n_m3 = mv.Value / 35.3146662;
                            }
                            break;

                        case MVCode.Pressure__MBAR:
                            // Pressure entries replace the 1013.25 default and each other without
                            // checking whether a value is already set, so the last pressure entry
                            // in the array is the one used. For example, 1.2 bar becomes 1200
                            // mbar.
                            fatmPres_mbar = mv.Value;
                            break;
                        case MVCode.Pressure__PSI:
                            fatmPres_mbar = mv.Value * 68.947572;
                            break;
                        case MVCode.Pressure__BAR:
                            fatmPres_mbar = mv.Value * 1000.0;
                            break;

                        case MVCode.DiffPressure__Pa:
                            // Differential pressure is kept in Pa, and like pressure each entry
                            // overwrites. For example, 2 mbar gives 200 Pa, 1.5 kPa gives 1500 Pa,
                            // and 10 mmH2O gives 98.0665 Pa.
                            fdp_Pa = mv.Value;
                            break;
                        case MVCode.DiffPressure__kPa:
                            fdp_Pa = mv.Value * 1000;
                            break;
                        case MVCode.DiffPressure__MBAR:
                            fdp_Pa = mv.Value * 100;
                            break;
                        case MVCode.DiffPressure__INH2O:
                            fdp_Pa = mv.Value * 249.08890833333;
                            break;
                        case MVCode.DiffPressure__MMH2O:
                            fdp_Pa = mv.Value * 9.80665;
                            break;
                    }
                }
            }

            // This switch produces the requested code from the accumulators. Every result is a new
            // MeasValue with origin Calculated, even when the number needed no change, for example
            // a °C target fed from a °F input. A case whose accumulator is empty and cannot be
            // calculated breaks out, and the method returns false. Codes without a case also
            // return false.
            switch (nUnit)
            {
                case MVCode.TEMP__DEG_C:
                    if (ftemp_C != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, ftemp_C, false);
                        return true;
                    }
                    break;
                case MVCode.TEMP__DEG_F:
                    // This is the reverse of the input rule: 20 °C gives 20 × 1.8 + 32 = 68 °F, or
                    // 36 °F when the 20 is a difference.
                    if (ftemp_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, ftemp_C * 1.8, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, (ftemp_C * 1.8) + 32.0, false);
                        }
                        return true;
                    }
                    break;
                case MVCode.TEMP__DEG_K:
                    // A relative value needs no offset, since a difference of 20 °C equals a
                    // difference of 20 K. As an absolute value, 20 °C gives 293.15 K.
                    if (ftemp_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, ftemp_C, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, ftemp_C + 273.15, false);
                        }
                        return true;
                    }
                    break;

                case MVCode.V__M_PER_SEC:
                    if (fv_m_per_sec != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fv_m_per_sec, false);
                        return true;
                    }
                    break;
                case MVCode.V__FT_PER_MIN:
                    // Example: 1.016 m/s / 0.00508 = 200 ft/min.
                    if (fv_m_per_sec != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fv_m_per_sec / 0.00508, false);
                        return true;
                    }
                    break;

                case MVCode.StdV__M_PER_SEC:
                    if (fstdv_m_per_sec != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdv_m_per_sec, false);
                        return true;
                    }
                    break;
                case MVCode.StdV__FT_PER_MIN:
                    if (fstdv_m_per_sec != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdv_m_per_sec * 196.8503937, false);
                        return true;
                    }
                    break;

                case MVCode.e__MBAR:
                    // Vapor pressure is taken from the input when present; otherwise it is
                    // computed from temperature, relative humidity and pressure. Calc_e_mbar
                    // writes straight into fe_mbar, and nothing after this case reads that
                    // accumulator again.
                    if (fe_mbar != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fe_mbar, false);
                        return true;
                    }
                    else
                    {
                        if (this.Calc_e_mbar(out fe_mbar, ftemp_C, frh_P, fatmPres_mbar))
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fe_mbar, false);
                            return true;
                        }
                    }
                    break;
                case MVCode.e__PSI:
                    // Example: 11.66 mbar / 68.947572 ≈ 0.169 psi.
                    if (fe_mbar != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fe_mbar / 68.947572, false);
                        return true;
                    }
                    else
                    {
                        if (this.Calc_e_mbar(out fe_mbar, ftemp_C, frh_P, fatmPres_mbar))
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fe_mbar / 68.947572, false);
                            return true;
                        }
                    }
                    break;

                case MVCode.Td__DEG_C:
                    // A supplied dew point wins. Otherwise Calc_Td_C derives one, reusing fe_mbar
                    // when a vapor pressure was supplied and computing it when not.
                    if (fTd_C != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fTd_C, false);
                        return true;
                    }
                    else
                    {
                        double value;
                        if (this.Calc_Td_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, value, false);
                            return true;
                        }
                    }
                    break;
                case MVCode.Td__DEG_F:
                    // A calculated dew point comes back in °C and gets the same offset rule as a
                    // supplied one. With the relative flag set, 32 is not added.
                    if (fTd_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTd_C * 1.8, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, (fTd_C * 1.8) + 32.0, false);
                        }
                        return true;
                    }
                    else
                    {
                        double value;
                        if (this.Calc_Td_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            if (bRelativeValue)
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value * 1.8, false);
                            }
                            else
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, (value * 1.8) + 32.0, false);
                            }
                            return true;
                        }
                    }
                    break;
                case MVCode.Td__DEG_K:
                    if (fTd_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTd_C, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTd_C + 273.15, false);
                        }
                        return true;
                    }
                    else
                    {
                        double value;
                        if (this.Calc_Td_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            if (bRelativeValue)
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value, false);
                            }
                            else
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value + 273.15, false);
                            }
                            return true;
                        }
                    }
                    break;

                case MVCode.Tw__DEG_C:
                    // A supplied Tw wins. Otherwise Calc_Tw_C searches for it in °C, so the °F and
                    // K cases below convert its result with the usual offset rules.
                    if (fTw_C != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fTw_C, false);
                        return true;
                    }
                    else
                    {
                        double value;
                        if (Calc_Tw_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, value, false);
                            return true;
                        }
                    }
                    break;
                case MVCode.Tw__DEG_F:
                    if (fTw_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTw_C * 1.8, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, (fTw_C * 1.8) + 32.0, false);
                        }
                        return true;
                    }
                    else
                    {
                        double value;
                        if (Calc_Tw_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            if (bRelativeValue)
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value * 1.8, false);
                            }
                            else
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, (value * 1.8) + 32.0, false);
                            }
                            return true;
                        }
                    }
                    break;
                case MVCode.Tw__DEG_K:
                    if (fTw_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTw_C, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTw_C + 273.15, false);
                        }
                        return true;
                    }
                    else
                    {
                        double value;
                        if (Calc_Tw_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            if (bRelativeValue)
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value, false);
                            }
                            else
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value + 273.15 , false);
                            }
                            return true;
                        }
                    }
                    break;

                case MVCode.dv__G_M3:
                    // A supplied density wins. Otherwise Calc_dv_g_m3 derives it from vapor
                    // pressure and temperature.
                    if (fdv_g_m3 != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fdv_g_m3, false);
                        return true;
                    }
                    else
                    {
                        double value;
                        if (this.Calc_dv_g_m3(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, value, false);
                            return true;
                        }
                    }
                    break;
                case MVCode.dv__GR_FT3:
                    // The same factor converts both a supplied and a calculated density. For
                    // example, 8.62 g/m³ × 0.436995 ≈ 3.77 gr/ft³.
                    if (fdv_g_m3 != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fdv_g_m3 * 0.436995, false);
                        return true;
                    }
                    else
                    {
                        double value;
                        if (this.Calc_dv_g_m3(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, value * 0.436995, false);
                            return true;
                        }
                    }
                    break;

                case MVCode.r__G_KG:
                    // Mixing ratio is only converted here, never calculated from temperature and
                    // humidity, so without an r input the call fails.
                    if (fr_g_kg != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fr_g_kg, false);
                        return true;
                    }
                    break;
                case MVCode.r__GR_LB:
                    if (fr_g_kg != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fr_g_kg * 7.0, false);
                        return true;
                    }
                    break;

                case MVCode.h__KJ_KG:
                    // Enthalpy is likewise only converted from a supplied h value and never
                    // calculated.
                    if (fh_kJ_kg != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fh_kJ_kg, false);
                        return true;
                    }
                    break;
                case MVCode.h__FT_LBF_LB:
                    if (fh_kJ_kg != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fh_kJ_kg * 334.551959, false);
                        return true;
                    }
                    break;
                case MVCode.h__BTU_LB:
                    // Example: 50 kJ/kg with a 10 g/kg ratio gives 0.4299 × 50 + 7.6847 + 14.208 ×
                    // 0.01 ≈ 29.32 BTU/lb. Without a ratio input, 0 kg/kg is used and the result
                    // is about 29.18.
                    if (fh_kJ_kg != Conversions._floatMax)
                    {
                        double fx_kg_kg = 0.0;
                        if (fr_g_kg != Conversions._floatMax)
                        {
                            fx_kg_kg = fr_g_kg / 1000;
                        }
                        result = new MeasValue(nUnit, MVOrigin.Calculated, 0.429922926709142 * fh_kJ_kg + 7.68472341645170 + 14.208006114455 * fx_kg_kg, false);
                        return true;
                    }
                    break;

                case MVCode.TdTf__DEG_C:
                    // A supplied TdTf value wins; otherwise Calc_TdTf_C derives one from the same
                    // four inputs as the dew point.
                    if (fTdTf_C != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fTdTf_C, false);
                        return true;
                    }
                    else
                    {
                        double value;
                        if (Calc_TdTf_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, value, false);
                            return true;
                        }
                    }
                    break;
                case MVCode.TdTf__DEG_F:
                    if (fTdTf_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTdTf_C * 1.8, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, (fTdTf_C * 1.8) + 32.0, false);
                        }
                        return true;
                    }
                    else
                    {
                        double value;
                        if (Calc_TdTf_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            if (bRelativeValue)
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value * 1.8, false);
                            }
                            else
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, (value * 1.8) + 32.0, false);
                            }
                            return true;
                        }
                    }
                    break;
                case MVCode.TdTf__DEG_K:
                    if (fTdTf_C != Conversions._floatMax)
                    {
                        if (bRelativeValue)
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTdTf_C, false);
                        }
                        else
                        {
                            result = new MeasValue(nUnit, MVOrigin.Calculated, fTdTf_C + 273.15, false);
                        }
                        return true;
                    }
                    else
                    {
                        double value;
                        if (Calc_TdTf_C(out value, ftemp_C, frh_P, fe_mbar, fatmPres_mbar))
                        {
                            if (bRelativeValue)
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value, false);
                            }
                            else
                            {
                                result = new MeasValue(nUnit, MVOrigin.Calculated, value + 273.15, false);
                            }
                            return true;
                        }
                    }
                    break;

                case MVCode.aw__1:
                    // Water activity is relative humidity as a fraction: 45 % gives 0.45.
                    if (frh_P != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, frh_P / 100.0, false);
                        return true;
                    }
                    break;
                case MVCode.Wv__PPM:
                    // This gives the volume ratio in ppm from vapor pressure over the current
                    // pressure, which defaults to 1013.25 mbar. Only a supplied vapor pressure is
                    // used here; unlike the e cases, none is computed. For example, 11.66 mbar
                    // gives 11.66 / 1013.25 × 10^6 ≈ 11,508 ppm.
                    if (fe_mbar != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, (fe_mbar / fatmPres_mbar) * 1000000.0, false);
                        return true;
                    }
                    break;

                case MVCode.MassFl__KG_H:
                    if (fmassfl_kg_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fmassfl_kg_per_h, false);
                        return true;
                    }
                    break;
                case MVCode.MassFl__KG_MIN:
                    // Example: 120 kg/h / 60 = 2 kg/min.
                    if (fmassfl_kg_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fmassfl_kg_per_h / 60.0, false);
                        return true;
                    }
                    break;
                case MVCode.MassFl__KG_SEC:
                    if (fmassfl_kg_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fmassfl_kg_per_h / 3600.0, false);
                        return true;
                    }
                    break;

                case MVCode.StdVolFl__M3_H:
                    if (fstdVolfl_m3_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdVolfl_m3_per_h, false);
                        return true;
                    }
                    break;
                case MVCode.StdVolFl__M3_MIN:
                    if (fstdVolfl_m3_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdVolfl_m3_per_h / 60.0, false);
                        return true;
                    }
                    break;
                case MVCode.StdVolFl__L_MIN:
                    // This is the inverse of the input rule: 7.2 m³/h / 3600 × 60000 = 120 l/min.
                    if (fstdVolfl_m3_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdVolfl_m3_per_h / 3600.0 * 60000.0, false);
                        return true;
                    }
                    break;
                case MVCode.StdVolFl__L_SEC:
                    if (fstdVolfl_m3_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdVolfl_m3_per_h / 3600.0 * 1000.0, false);
                        return true;
                    }
                    break;
                case MVCode.StdVolFl__FT3_MIN:
                    if (fstdVolfl_m3_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdVolfl_m3_per_h / 3600.0 * 2118.8819931, false);
                        return true;
                    }
                    break;
                case MVCode.StdVolFl__M3_SEC:
                    if (fstdVolfl_m3_per_h != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fstdVolfl_m3_per_h / 3600.0, false);
                        return true;
                    }
                    break;

                case MVCode.VolFl__M3_MIN:
                    if (fVolfl_m3_per_min != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fVolfl_m3_per_min, false);
                        return true;
                    }
                    break;
                case MVCode.VolFl__FT3_MIN:
                    // Example: 2 m³/min / 60 × 2118.8819931 ≈ 70.6 ft³/min.
                    if (fVolfl_m3_per_min != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fVolfl_m3_per_min / 60.0 * 2118.8819931, false);
                        return true;
                    }
                    break;
                case MVCode.VolFl__M3_HOUR:
                    if (fVolfl_m3_per_min != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fVolfl_m3_per_min * 60.0, false);
                        // Example: 2 m³/min × 60 = 120 m³/h.
                        return true;
                    }
                    break;
                case MVCode.VolFl__L_SEC:
                    if (fVolfl_m3_per_min != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fVolfl_m3_per_min / 60.0 * 1000.0, false);
                        return true;
                    }
                    break;
                case MVCode.VolFl__M3_SEC:
                    if (fVolfl_m3_per_min != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fVolfl_m3_per_min / 60.0, false);
                        return true;
                    }
                    break;

                case MVCode.Qn_r__M3:
                    if (fq_n_r_m3 != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fq_n_r_m3, false);
                        return true;
                    }
                    break;
                case MVCode.Qn_r__FT3:
                    if (fq_n_r_m3 != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fq_n_r_m3 * 35.3146662, false);
                        return true;
                    }
                    break;

                case MVCode.Qn__M3:
                    if (fq_n_m3 != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fq_n_m3, false);
                        return true;
                    }
                    break;
                case MVCode.Qn__FT3:
                    if (fq_n_m3 != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fq_n_m3 * 35.3146662, false);
                        return true;
                    }
                    break;

                case MVCode.Pressure__MBAR:
                    // Because the accumulator starts at 1013.25, the pressure targets succeed even
                    // with no pressure input and return the default, which is about 1.013 bar or
                    // 14.7 psi.
                    if (fatmPres_mbar != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fatmPres_mbar, false);
                        return true;
                    }
                    break;
                case MVCode.Pressure__PSI:
                    if (fatmPres_mbar != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fatmPres_mbar / 68.947572, false);
                        return true;
                    }
                    break;
                case MVCode.Pressure__BAR:
                    if (fatmPres_mbar != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fatmPres_mbar / 1000.0, false);
                        return true;
                    }
                    break;

                case MVCode.DiffPressure__Pa:
                    // Unlike pressure, fdp_Pa starts at the marker, so these targets need a
                    // differential-pressure input.
                    if (fdp_Pa != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fdp_Pa, false);
                        return true;
                    }
                    break;
                case MVCode.DiffPressure__kPa:
                    if (fdp_Pa != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fdp_Pa / 1000.0, false);
                        return true;
                    }
                    break;
                case MVCode.DiffPressure__MBAR:
                    if (fdp_Pa != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fdp_Pa / 100.0, false);
                        return true;
                    }
                    break;
                case MVCode.DiffPressure__INH2O:
                    if (fdp_Pa != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fdp_Pa / 249.08890833333, false);
                        return true;
                    }
                    break;
                case MVCode.DiffPressure__MMH2O:
                    if (fdp_Pa != Conversions._floatMax)
                    {
                        result = new MeasValue(nUnit, MVOrigin.Calculated, fdp_Pa / 9.80665, false);
                        return true;
                    }
                    break;
            }
            // This is reached when the target code has no case, or when its accumulator is empty
            // and any calculation failed. result is still null.
            return false;
        }

        #endregion  Public methods

        #region Private methods

        /// <summary>
        /// Computes the actual vapor pressure in mbar from air temperature, relative humidity and
        /// pressure. If any of the three is the marker, it returns false and leaves the out value
        /// at the marker. The saturation pressure comes from an exponential formula with one
        /// constant set below 50 °C and another from 50 °C up. That is scaled by RH / 100, and the
        /// result is limited to between 0.00001 mbar and the given pressure.
        /// </summary>
        private bool Calc_e_mbar(out double pfe_mbar, double fTemp_C, double fRH, double fPres_mbar)
        {
            double fSatVapPress_mbar;
            double fe_mbar;

            // The out value is set first so it is assigned on the early-return path too.
            pfe_mbar = Conversions._floatMax;

            if (fTemp_C == Conversions._floatMax || fRH == Conversions._floatMax || fPres_mbar == Conversions._floatMax)
            {
                return false;
            }

            // Get e_mbar (actual vapor pressure)
            double fT = fTemp_C;
            double fP = fPres_mbar;

            if (fT < 50.0)
            {
                // Example: 20 °C gives 6.112 × exp(17.62 × 20 / 263.12) ≈ 6.112 × 3.816 ≈ 23.33
                // mbar.
                fSatVapPress_mbar = 6.112 * Math.Exp((17.62 * fT) / (fT + 243.12));
            }
            else
            {
                fSatVapPress_mbar = 5.95 * Math.Exp((16.819 * fT) / (fT + 227.3163));
            }

            // RH is in percent, so 50 % at 20 °C gives 0.01 × 50 × 23.33 ≈ 11.66 mbar.
            fe_mbar = 0.01 /*%*/ * fRH * fSatVapPress_mbar;
            // The cap keeps the vapor pressure no higher than the total pressure. The floor keeps
            // 0 % or negative RH from producing zero or a negative value, whose logarithm the dew
            // point helpers take.
            if (fe_mbar > fP)
            {
                fe_mbar = fP;
            }
            else
            {
                if (fe_mbar < 0.00001)
                {
                    fe_mbar = 0.00001; // mbar
                }
            }

            pfe_mbar = fe_mbar;
            return true;
        }

        /// <summary>
        /// Derives the dew point in °C by inverting the saturation formula from Calc_e_mbar on the
        /// vapor pressure. Temperature and RH are required even when a vapor pressure is supplied.
        /// Pressure only matters when the vapor pressure has to be computed first.
        /// </summary>
        private bool Calc_Td_C(out double pfTd, double fTemp_C, double fRH, double fe_mbar, double fPres_mbar)
        {
            double fTd;

            pfTd = Conversions._floatMax;

            if (fTemp_C == Conversions._floatMax || fRH == Conversions._floatMax)
            {
                return false;
            }

            // A supplied vapor pressure is reused as is. Otherwise it is computed, and the method
            // fails if Calc_e_mbar fails.
            if (fe_mbar == Conversions._floatMax )
            {
                if( !this.Calc_e_mbar(out fe_mbar, fTemp_C, fRH, fPres_mbar) )
                {
                    return false;
                }
            }

            // Get Td
            double fvapP = fe_mbar;
            double fT = fTemp_C;

            // The constant set is chosen by the air temperature, not by the dew point. Example:
            // 11.66 mbar at 20 °C gives ln(11.66 / 6.112) ≈ 0.646, so Td ≈ 243.12 × 0.646 / (17.62
            // − 0.646) ≈ 9.25 °C.
            if (fT < 50.0)
            {
                fTd = 243.12 * Math.Log(fvapP / 6.112) / (17.62 - Math.Log(fvapP / 6.112));
            }
            else
            {
                fTd = 227.3163 * Math.Log(fvapP / 5.95) / (16.819 - Math.Log(fvapP / 5.95));
            }

            // Results above 180 °C become 180 °C. Otherwise the dew point is capped at the air
            // temperature and then floored at −80 °C. The 180 branch does not apply the cap at air
            // temperature.
            if (fTd > 180.0)
            {
                fTd = 180.0;
            }
            else
            {
                if (fTd > fT)
                {
                    fTd = fT;
                }
                else
                {
                    if (fTd < -80.0)
                    {
                        fTd = -80.0;
                    }
                }
            }

            pfTd = fTd;
            return true;
        }

        /// <summary>
        /// Finds Tw in °C by bisection. It searches for the temperature T whose saturation
        /// pressure, minus a correction that grows with pressure and with (air temperature − T),
        /// equals the actual vapor pressure. Temperature and RH are required, and the vapor
        /// pressure is computed when it was not supplied. The method returns true once the
        /// preconditions pass, even if the search hits its iteration limit.
        /// </summary>
        private bool Calc_Tw_C(out double pfTw, double fTemp_C, double fRH, double fe_mbar, double fPres_mbar)
        {
            double p_vap_mbar_try;

            double fTw = 0.0;
            double fk1, fk2, fk3;
            double eTry, eTry_s;
            double T = 0.0, Tp1, Tm1;
            double ftemp;

            pfTw = Conversions._floatMax;

            if (fTemp_C == Conversions._floatMax || fRH == Conversions._floatMax)
            {
                return false;
            }

            // A supplied vapor pressure is used directly. Otherwise Calc_e_mbar must succeed,
            // which also requires a pressure value.
            if (fe_mbar == Conversions._floatMax && !this.Calc_e_mbar(out fe_mbar, fTemp_C, fRH, fPres_mbar))
            {
                return false;
            }

            p_vap_mbar_try = fe_mbar;
            double fT = fTemp_C;
            double fPatm_mbar = fPres_mbar;
            double T_C = fT;

            // The search bracket runs from −80 °C up to one degree above the air temperature.
            Tp1 = T_C + 1.0;
            Tm1 = -80.0;
            eTry_s = 1.1 * fPatm_mbar;

            // The target vapor pressure is floored at 0.0001 mbar before the search.
            if (p_vap_mbar_try < 0.0001)
            {
                eTry = 0.0001;
            }
            else
            {
                eTry = p_vap_mbar_try;
            }

            bool bAgain = true;
            int n = 0;
            // At most 50 halvings are made. Each one evaluates the midpoint and moves whichever
            // bound keeps the root inside the bracket. If the tolerance is never met, the last
            // midpoint is used.
            while (bAgain && n < 50)
            {
                n++;
                T = 0.5 * (Tp1 + Tm1);

                // The saturation pressure at the trial T uses two constant sets split at 50 °C, as
                // in Calc_e_mbar.
                if (T < 50.0)
                {
                    fk1 = 6.112;
                    fk2 = 17.62;
                    fk3 = 243.12;
                    fk1 = fk1 * Math.Exp((fk2 * T) / (fk3 + T));
                }
                else
                {
                    fk1 = 5.95;
                    fk2 = 16.819;
                    fk3 = 227.3136;
                    fk1 = fk1 * Math.Exp((fk2 * T) / (fk3 + T));
                }

                // The subtracted term is 0.000648 × (1 + 0.000944 × T) × pressure × (air
                // temperature − T), so it is zero when T equals the air temperature. At 1013.25
                // mbar and a 5 °C gap it is about 3.3 mbar.
                eTry_s = fk1 - 0.000648 * (1.0 + 0.000944 * T) * fPatm_mbar * (T_C - T);

                // When the target is at or above the trial value, the root lies at a higher T, so
                // the lower bound moves up; otherwise the upper bound moves down. The loop stops
                // when the gap is under 0.1 % of the target or under 0.001 mbar.
                if (eTry >= eTry_s)
                {
                    Tm1 = T;
                    if ((eTry - eTry_s) < 0.001 * eTry || (eTry - eTry_s) < 0.001)
                    {
                        bAgain = false;
                    }
                }
                else
                {
                    Tp1 = T;
                    if ((eTry_s - eTry) < 0.001 * eTry || (eTry_s - eTry) < 0.001)
                    {
                        bAgain = false;
                    }
                }
            }

            // The result is clamped to 0–100 °C, so a search that ends below 0 °C reports 0 °C.
            if (T < 0.0)
            {
                T = 0.0;
            }
            else
            {
                if (T > 100.0)
                {
                    T = 100.0;
                }
            }

            ftemp = T;
            fTw = ftemp;
            pfTw = fTw;
            return true;
        }

        /// <summary>
        /// Derives vapor density in g/m³ as e × 216.67 / (273.15 + T). Temperature and RH are
        /// required even when e is supplied, and pressure is needed only when e is computed. For
        /// example, 11.66 mbar at 20 °C gives 11.66 × 216.67 / 293.15 ≈ 8.62 g/m³.
        /// </summary>
        private bool Calc_dv_g_m3(out double pfdv, double fTemp_C, double fRH, double fe_mbar, double fPres_mbar)
        {
            double fdv;

            pfdv = Conversions._floatMax;

            if (fTemp_C == Conversions._floatMax || fRH == Conversions._floatMax)
            {
                return false;
            }

            if (fe_mbar == Conversions._floatMax && !this.Calc_e_mbar(out fe_mbar, fTemp_C, fRH, fPres_mbar))
            {
                return false;
            }

            // Get dv (absolute vapor density)
            double e_mbar = fe_mbar;
            double T = fTemp_C;

            fdv = e_mbar * 216.67 / (273.15 + T);        // [g/m³]

            pfdv = fdv;
            return true;
        }

        /// <summary>
        /// Computes TdTf in °C. A first value comes from a second constant set (272.62, 22.46). If
        /// that value is above 0.01 °C, it is replaced by Calc_Td_C's result for the same inputs;
        /// the preconditions checked here already cover that call, so it succeeds. At or below 0.01
        /// °C, the first value is capped at the air temperature and floored at −80 °C.
        /// </summary>
        private bool Calc_TdTf_C(out double pfTdTf, double fTemp_C, double fRH, double fe_mbar, double fPres_mbar)
        {
            double fTdTf;

            pfTdTf = Conversions._floatMax;

            if (fTemp_C == Conversions._floatMax || fRH == Conversions._floatMax)
            {
                return false;
            }

            if (fe_mbar == Conversions._floatMax && !this.Calc_e_mbar(out fe_mbar, fTemp_C, fRH, fPres_mbar))
            {
                return false;
            }

            // Get Td/Tf
            double fvapP = fe_mbar;
            double fT = fTemp_C;

            // Example: 11.66 mbar gives 272.62 × 0.646 / (22.46 − 0.646) ≈ 8.07, which is above
            // 0.01, so the dew point of about 9.25 °C is used instead.
            fTdTf = 272.62 * Math.Log(fvapP / 6.112) / (22.46 - Math.Log(fvapP / 6.112));
            if (fTdTf > 0.01)
            {
                this.Calc_Td_C(out fTdTf, fTemp_C, fRH, fe_mbar, fPres_mbar);
            }
            else
            {
                // Example: 2 mbar gives ln(2 / 6.112) ≈ −1.117, so the value is 272.62 × −1.117 /
                // 23.577 ≈ −12.9 °C. That lies inside both limits and is kept.
                if (fTdTf > fT)
                {
                    fTdTf = fT;
                }
                else
                {
                    if (fTdTf < -80.0)
                    {
                        fTdTf = -80.0;
                    }
                }
            }

            pfTdTf = fTdTf;
            return true;
        }

        #endregion  Private methods
    }
}
