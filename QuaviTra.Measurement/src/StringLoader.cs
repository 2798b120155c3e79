/*
 * Maps measurand codes and classes to display texts. MVCodeString asks MVEnumerator for the unit
 * text of a code. MVClassString first looks in a fixed table of class texts. Some keys in that
 * table are codes cast to classes. If a class is not in the table, it falls back to code names or
 * class names. Both methods are extension methods. The table is filled once at static
 * initialization and only read afterwards.
 */
namespace QuaviTra.Measurement
{
    #region Using Directives

    using System;
    using System.Collections.Generic;

    #endregion Using Directives

    /// <summary>
    /// Display texts of codes (units) and classes.
    /// </summary>
    public static class StringLoader
    {
        #region Private members

        /// <summary>
        /// The texts of the classes of the code table.
        /// </summary>
        private static readonly Dictionary<MVClass, string> _classTexts = new Dictionary<MVClass, string>
        {
            { MVClass.Temperature, "Temperature" },
            { MVClass.Humidity, "Relative humidity" },
            { MVClass.DewPoint, "Dew point" },
            { MVClass.FrostpointT_C, "Dew/frost point" },
            { (MVClass)MVCode.Tw__DEG_C, "Wet-bulb temperature" },
            { (MVClass)MVCode.e__MBAR, "Water vapour partial pressure" },
            { MVClass.AbsoluteHumidity, "Absolute humidity" },
            { (MVClass)MVCode.r__G_KG, "Mixing ratio" },
            { (MVClass)MVCode.h__KJ_KG, "Specific enthalpy" },
            { MVClass.WaterActivity, "Water activity" },
            { (MVClass)MVCode.Wv__PPM, "Water vapour volume concentration" },
            { (MVClass)MVCode.V__M_PER_SEC, "Velocity" },
            { (MVClass)MVCode.StdV__M_PER_SEC, "Standard velocity" },
            { MVClass.MassFlow_kg_h, "Mass flow" },
            { MVClass.ReferenceFlowRate, "Standard volume flow" },
            { MVClass.FlowRate, "Volume flow" },
            { (MVClass)MVCode.Qn__M3, "Standard volume" },
            { (MVClass)MVCode.Qn_r__M3, "Standard volume (resettable)" },
            { MVClass.Pressure100kPa, "Pressure" },
            { MVClass.Pressure, "Differential pressure" },
            { MVClass.CO2, "CO2" },
            { MVClass.VolumeFlowCalibrated, "Volume flow (calibrated)" },
            { MVClass.HighResolution, "High resolution" },
            { MVClass.Status, "Status" },
        };

        #endregion Private members

        #region Public methods

        /// <summary>
        /// Gets the unit text of a code (its name when the code has no unit in the code table).
        /// </summary>
        public static string MVCodeString(this MVCode code)
        {
            // When GetUnit returns null, the enum member name is used instead, so the result is
            // never null.
            return MVEnumerator.GetUnit(code) ?? code.ToString();
        }

        /// <summary>
        /// Gets the text of a class.
        /// </summary>
        public static string MVClassString(this MVClass mvClass)
        {
            string text;
            // The table is checked first, so a class value cast from a code, such as the wet-bulb
            // temperature entry, gets its text even if MVClass does not define that value.
            if (_classTexts.TryGetValue(mvClass, out text))
            {
                return text;
            }

            // A value that is not in the table and that MVClass does not define is read as a code,
            // but only if it lies in 1..254. In that case its MVCode name is returned. Zero,
            // negatives, 255 and above, and defined classes fall through.
            if (!Enum.IsDefined(typeof(MVClass), mvClass) && mvClass > 0 && (int)mvClass < 0xFF)
            {
                return ((MVCode)mvClass).ToString();
            }

            // A defined class without a table text returns its member name. Any other value
            // returns its number as text.
            return mvClass.ToString();
        }

        #endregion Public methods
    }
}
