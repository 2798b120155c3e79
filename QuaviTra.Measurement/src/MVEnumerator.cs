namespace QuaviTra.Measurement
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion Using Directives

    /// <summary>
    /// The code table: class, unit system and SI/US twin of the measurand codes. Codes without an
    /// entry are neutral: a class of their own, no unit system, no twin.
    /// </summary>
    public static class MVEnumerator
    {
        #region Private members

        /// <summary>
        /// One row of the code table.
        /// </summary>
        private sealed class CodeInfo
        {
            public MVClass Class;
            public SIUSUnit UnitSystem;
            public MVCode Twin;
            public string Unit;
        }

        /// <summary>
        /// The code table, in table order (the base code of a class comes first).
        /// </summary>
        private static readonly Dictionary<MVCode, CodeInfo> _codes = new Dictionary<MVCode, CodeInfo>();

        /// <summary>
        /// The codes of the table in table order.
        /// </summary>
        private static readonly List<MVCode> _order = new List<MVCode>();

        #endregion Private members

        #region Constructor

        static MVEnumerator()
        {
            const SIUSUnit SI = SIUSUnit.SI;
            const SIUSUnit US = SIUSUnit.US;
            const SIUSUnit None = SIUSUnit.Custom;

            // Quantities Conversions can convert: base code first, then SI codes, then US codes.
            Add(MVClass.Temperature, MVCode.TEMP__DEG_C, SI, MVCode.TEMP__DEG_F, "°C");
            Add(MVClass.Temperature, MVCode.TEMP__DEG_F, US, MVCode.TEMP__DEG_C, "°F");
            Add(MVClass.Temperature, MVCode.TEMP__DEG_K, SI, MVCode.TEMP__DEG_F, "K");

            Add(MVClass.Humidity, MVCode.RH__PCT, None, MVCode.RH__PCT, "%RH");
            Add(MVClass.Humidity, MVCode.PctS__PCT, None, MVCode.PctS__PCT, "%S");

            Add(MVClass.DewPoint, MVCode.Td__DEG_C, SI, MVCode.Td__DEG_F, "°C");
            Add(MVClass.DewPoint, MVCode.Td__DEG_F, US, MVCode.Td__DEG_C, "°F");
            Add(MVClass.DewPoint, MVCode.Td__DEG_K, SI, MVCode.Td__DEG_F, "K");

            Add(MVClass.FrostpointT_C, MVCode.TdTf__DEG_C, SI, MVCode.TdTf__DEG_F, "°C");
            Add(MVClass.FrostpointT_C, MVCode.TdTf__DEG_F, US, MVCode.TdTf__DEG_C, "°F");
            Add(MVClass.FrostpointT_C, MVCode.TdTf__DEG_K, SI, MVCode.TdTf__DEG_F, "K");

            Add((MVClass)MVCode.Tw__DEG_C, MVCode.Tw__DEG_C, SI, MVCode.Tw__DEG_F, "°C");
            Add((MVClass)MVCode.Tw__DEG_C, MVCode.Tw__DEG_F, US, MVCode.Tw__DEG_C, "°F");
            Add((MVClass)MVCode.Tw__DEG_C, MVCode.Tw__DEG_K, SI, MVCode.Tw__DEG_F, "K");

            Add((MVClass)MVCode.e__MBAR, MVCode.e__MBAR, SI, MVCode.e__PSI, "mbar");
            Add((MVClass)MVCode.e__MBAR, MVCode.e__PSI, US, MVCode.e__MBAR, "psi");

            Add(MVClass.AbsoluteHumidity, MVCode.dv__G_M3, SI, MVCode.dv__GR_FT3, "g/m³");
            Add(MVClass.AbsoluteHumidity, MVCode.dv__GR_FT3, US, MVCode.dv__G_M3, "gr/ft³");

            Add((MVClass)MVCode.r__G_KG, MVCode.r__G_KG, SI, MVCode.r__GR_LB, "g/kg");
            Add((MVClass)MVCode.r__G_KG, MVCode.r__GR_LB, US, MVCode.r__G_KG, "gr/lb");

            Add((MVClass)MVCode.h__KJ_KG, MVCode.h__KJ_KG, SI, MVCode.h__BTU_LB, "kJ/kg");
            Add((MVClass)MVCode.h__KJ_KG, MVCode.h__BTU_LB, US, MVCode.h__KJ_KG, "BTU/lb");
            Add((MVClass)MVCode.h__KJ_KG, MVCode.h__FT_LBF_LB, US, MVCode.h__KJ_KG, "ft·lbf/lb");

            Add(MVClass.WaterActivity, MVCode.aw__1, None, MVCode.aw__1, "aw");

            Add((MVClass)MVCode.Wv__PPM, MVCode.Wv__PPM, None, MVCode.Wv__PPM, "ppm");

            Add((MVClass)MVCode.V__M_PER_SEC, MVCode.V__M_PER_SEC, SI, MVCode.V__FT_PER_MIN, "m/s");
            Add((MVClass)MVCode.V__M_PER_SEC, MVCode.V__FT_PER_MIN, US, MVCode.V__M_PER_SEC, "ft/min");

            Add((MVClass)MVCode.StdV__M_PER_SEC, MVCode.StdV__M_PER_SEC, SI, MVCode.StdV__FT_PER_MIN, "m/s");
            Add((MVClass)MVCode.StdV__M_PER_SEC, MVCode.StdV__FT_PER_MIN, US, MVCode.StdV__M_PER_SEC, "ft/min");

            Add(MVClass.MassFlow_kg_h, MVCode.MassFl__KG_H, SI, MVCode.MassFl__KG_H, "kg/h");
            Add(MVClass.MassFlow_kg_h, MVCode.MassFl__KG_MIN, SI, MVCode.MassFl__KG_MIN, "kg/min");
            Add(MVClass.MassFlow_kg_h, MVCode.MassFl__KG_SEC, SI, MVCode.MassFl__KG_SEC, "kg/s");

            Add(MVClass.ReferenceFlowRate, MVCode.StdVolFl__M3_H, SI, MVCode.StdVolFl__FT3_MIN, "m³/h");
            Add(MVClass.ReferenceFlowRate, MVCode.StdVolFl__M3_MIN, SI, MVCode.StdVolFl__FT3_MIN, "m³/min");
            Add(MVClass.ReferenceFlowRate, MVCode.StdVolFl__M3_SEC, SI, MVCode.StdVolFl__FT3_MIN, "m³/s");
            Add(MVClass.ReferenceFlowRate, MVCode.StdVolFl__L_MIN, SI, MVCode.StdVolFl__FT3_MIN, "l/min");
            Add(MVClass.ReferenceFlowRate, MVCode.StdVolFl__L_SEC, SI, MVCode.StdVolFl__FT3_MIN, "l/s");
            Add(MVClass.ReferenceFlowRate, MVCode.StdVolFl__FT3_MIN, US, MVCode.StdVolFl__M3_H, "ft³/min");

            Add(MVClass.FlowRate, MVCode.VolFl__M3_HOUR, SI, MVCode.VolFl__FT3_MIN, "m³/h");
            Add(MVClass.FlowRate, MVCode.VolFl__M3_MIN, SI, MVCode.VolFl__FT3_MIN, "m³/min");
            Add(MVClass.FlowRate, MVCode.VolFl__M3_SEC, SI, MVCode.VolFl__FT3_MIN, "m³/s");
            Add(MVClass.FlowRate, MVCode.VolFl__L_SEC, SI, MVCode.VolFl__FT3_MIN, "l/s");
            Add(MVClass.FlowRate, MVCode.VolFl__FT3_MIN, US, MVCode.VolFl__M3_HOUR, "ft³/min");

            Add((MVClass)MVCode.Qn__M3, MVCode.Qn__M3, SI, MVCode.Qn__FT3, "m³");
            Add((MVClass)MVCode.Qn__M3, MVCode.Qn__FT3, US, MVCode.Qn__M3, "ft³");

            Add((MVClass)MVCode.Qn_r__M3, MVCode.Qn_r__M3, SI, MVCode.Qn_r__FT3, "m³");
            Add((MVClass)MVCode.Qn_r__M3, MVCode.Qn_r__FT3, US, MVCode.Qn_r__M3, "ft³");

            Add(MVClass.Pressure100kPa, MVCode.Pressure__MBAR, SI, MVCode.Pressure__PSI, "mbar");
            Add(MVClass.Pressure100kPa, MVCode.Pressure__BAR, SI, MVCode.Pressure__PSI, "bar");
            Add(MVClass.Pressure100kPa, MVCode.Pressure__PSI, US, MVCode.Pressure__MBAR, "psi");

            Add(MVClass.Pressure, MVCode.DiffPressure__Pa, SI, MVCode.DiffPressure__INH2O, "Pa");
            Add(MVClass.Pressure, MVCode.DiffPressure__kPa, SI, MVCode.DiffPressure__INH2O, "kPa");
            Add(MVClass.Pressure, MVCode.DiffPressure__MBAR, SI, MVCode.DiffPressure__INH2O, "mbar");
            Add(MVClass.Pressure, MVCode.DiffPressure__MMH2O, SI, MVCode.DiffPressure__INH2O, "mmH2O");
            Add(MVClass.Pressure, MVCode.DiffPressure__INH2O, US, MVCode.DiffPressure__Pa, "inH2O");

            // SI/US code pairs of the devices (no conversion known).
            Add(MVClass.CO2, MVCode.CO2, SI, MVCode.CO2_US, "ppm");
            Add(MVClass.CO2, MVCode.CO2_US, US, MVCode.CO2, "ppm");
            Add((MVClass)MVCode.FrostpointT_F, MVCode.FrostpointT_F, SI, MVCode.FrostpointT_F_US, null);
            Add((MVClass)MVCode.FrostpointT_F, MVCode.FrostpointT_F_US, US, MVCode.FrostpointT_F, null);
            Add((MVClass)MVCode.PressureP, MVCode.PressureP, SI, MVCode.PressureP_US, null);
            Add((MVClass)MVCode.PressureP, MVCode.PressureP_US, US, MVCode.PressureP, null);
            Add((MVClass)MVCode.ActualCO2Concentation_3_Level, MVCode.ActualCO2Concentation_3_Level, SI, MVCode.ActualCO2Concentation_3_Level_US, null);
            Add((MVClass)MVCode.ActualCO2Concentation_3_Level, MVCode.ActualCO2Concentation_3_Level_US, US, MVCode.ActualCO2Concentation_3_Level, null);
            Add((MVClass)MVCode.ActualCO2Concentation_4_Level, MVCode.ActualCO2Concentation_4_Level, SI, MVCode.ActualCO2Concentation_4_Level_US, null);
            Add((MVClass)MVCode.ActualCO2Concentation_4_Level, MVCode.ActualCO2Concentation_4_Level_US, US, MVCode.ActualCO2Concentation_4_Level, null);
            Add((MVClass)MVCode.ActualCO2Concentation_4_Level, MVCode.TSF, US, MVCode.ActualCO2Concentation_4_Level, null);
            Add((MVClass)MVCode.FrostpointT_C_dt, MVCode.FrostpointT_C_dt, SI, MVCode.FrostpointT_C_dt_US, null);
            Add((MVClass)MVCode.FrostpointT_C_dt, MVCode.FrostpointT_C_dt_US, US, MVCode.FrostpointT_C_dt, null);
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Gets the class of a code.
        /// </summary>
        public static MVClass GetClass(this MVCode code)
        {
            CodeInfo info;
            return _codes.TryGetValue(code, out info) ? info.Class : (MVClass)code;
        }

        /// <summary>
        /// Gets the distinct codes of a class, the base code first.
        /// </summary>
        public static IEnumerable<MVCode> GetCodesOfClass(this MVClass mvClass)
        {
            List<MVCode> codes = _order.Where(x => _codes[x].Class == mvClass).ToList();
            if (codes.Count == 0 && mvClass > 0 && (int)mvClass < 0xFF && Enum.IsDefined(typeof(MVCode), (byte)mvClass) && !_codes.ContainsKey((MVCode)mvClass))
            {
                codes.Add((MVCode)mvClass);
            }

            return codes;
        }

        /// <summary>
        /// Gets the base code of a class (None when the class has no code).
        /// </summary>
        public static MVCode GetFirstCodeOfClass(this MVClass mvClass)
        {
            return GetCodesOfClass(mvClass).FirstOrDefault();
        }

        /// <summary>
        /// Gets the SI code of a US code; other codes are returned unchanged.
        /// </summary>
        public static MVCode EnsureUnitSystemSI(MVCode code)
        {
            CodeInfo info;
            return _codes.TryGetValue(code, out info) && info.UnitSystem == SIUSUnit.US ? info.Twin : code;
        }

        /// <summary>
        /// Gets the US code of an SI code; other codes are returned unchanged.
        /// </summary>
        public static MVCode EnsureUnitSystemUS(MVCode code)
        {
            CodeInfo info;
            return _codes.TryGetValue(code, out info) && info.UnitSystem == SIUSUnit.SI ? info.Twin : code;
        }

        /// <summary>
        /// Gets the unit system of a code: SI, US, or Custom for a code without one.
        /// </summary>
        public static SIUSUnit GetUnitSystem(this MVCode code)
        {
            CodeInfo info;
            return _codes.TryGetValue(code, out info) ? info.UnitSystem : SIUSUnit.Custom;
        }

        /// <summary>
        /// Determines whether two codes are of different classes.
        /// </summary>
        public static bool IsDifferentClass(this MVCode code, MVCode other)
        {
            return GetClass(code) != GetClass(other);
        }

        /// <summary>
        /// Determines whether one code is SI and the other US.
        /// </summary>
        public static bool IsDifferentUnitSystem(MVCode code, MVCode other)
        {
            SIUSUnit a = GetUnitSystem(code);
            SIUSUnit b = GetUnitSystem(other);
            return a != b && a != SIUSUnit.Custom && b != SIUSUnit.Custom;
        }

        /// <summary>
        /// Determines whether a code is an SI code.
        /// </summary>
        public static bool IsUnitSystemSI(MVCode code)
        {
            return GetUnitSystem(code) == SIUSUnit.SI;
        }

        /// <summary>
        /// Determines whether a code is a US code.
        /// </summary>
        public static bool IsUnitSystemUS(MVCode code)
        {
            return GetUnitSystem(code) == SIUSUnit.US;
        }

        /// <summary>
        /// Determines whether a code is an SI code or has no unit system.
        /// </summary>
        public static bool IsUnitSystemSIorNeutral(MVCode code)
        {
            return GetUnitSystem(code) != SIUSUnit.US;
        }

        /// <summary>
        /// Gets the unit text of a code in the table, else null.
        /// </summary>
        internal static string GetUnit(MVCode code)
        {
            CodeInfo info;
            return _codes.TryGetValue(code, out info) ? info.Unit : null;
        }

        #endregion Public methods

        #region Private methods

        private static void Add(MVClass mvClass, MVCode code, SIUSUnit unitSystem, MVCode twin, string unit)
        {
            _codes.Add(code, new CodeInfo { Class = mvClass, UnitSystem = unitSystem, Twin = twin, Unit = unit });
            _order.Add(code);
        }

        #endregion Private methods
    }
}
