/*
 * Checks measurement math: dew point derived from temperature and humidity, Celsius-to-Fahrenheit
 * and mbar-to-psi conversion, refusal of conversions that do not exist, and conversion of
 * temperature differences.
 */
using QuaviTra.Measurement;

namespace QuaviTra.Tests.Measurement
{
    public class MeasurementTests
    {
        [Fact]
        public void TryGetMeasValue_DerivesDewPointFromDeviceTemperatureAndHumidity()
        {
            // T and RH are the device codes 1 and 10; Conversions' own names alias them.
            var inputs = new[] { new MeasValue(MVCode.T, MVOrigin.Measured, 20.0), new MeasValue(MVCode.RH, MVOrigin.Measured, 50.0) };

            Assert.True(Conversions.Instance.TryGetMeasValue(MVCode.Td__DEG_C, inputs, out var td));
            // 20 °C at 50 % RH gives a dew point of about 9.3 °C, compared to one decimal place.
            Assert.Equal(9.3, td.Value, 1);
            Assert.Equal(MVOrigin.Calculated, td.Origin);
        }

        [Fact]
        public void ConvertMeasurement_CelsiusToFahrenheit()
        {
            // 20 × 1.8 + 32 = 68.
            Assert.Equal(68.0, MVConverter.ConvertMeasurement(MVCode.TEMP__DEG_C, MVCode.TEMP__DEG_F, 20.0), 6);
        }

        [Fact]
        public void ConvertMeasurement_PressureToItsUSTwin()
        {
            MVCode us = MVEnumerator.EnsureUnitSystemUS(MVCode.Pressure__MBAR);

            Assert.Equal(MVCode.Pressure__PSI, us);
            // The standard atmosphere, 1013.25 mbar, is about 14.696 psi.
            Assert.Equal(14.696, MVCode.Pressure__MBAR.ConvertMeasurement(us, 1013.25), 3);
        }

        [Fact]
        public void ConvertMeasurement_WithoutConversion_ThrowsArgumentException()
        {
            // CO2 has a US twin but no conversion; pressure must not come from the 1013.25 mbar default.
            Assert.Throws<ArgumentException>(() => MVConverter.ConvertMeasurement(MVCode.CO2, MVCode.CO2_US, 400));
            Assert.Throws<ArgumentException>(() => new MeasValue(MVCode.T, MVOrigin.Value, 20, MVCode.Pressure__MBAR));
        }

        [Fact]
        public void EnsureMVCode_DifferenceValueDropsOffset()
        {
            // The last argument marks the value as a difference, so conversion scales without the
            // offset: 10 × 1.8 = 18, not 50.
            var diff = new MeasValue(MVCode.TEMP__DEG_C, MVOrigin.Value, 10.0, true);

            // Converts in place, changing both Code and Value.
            diff.EnsureMVCode(MVCode.TEMP__DEG_F);

            Assert.Equal(MVCode.TEMP__DEG_F, diff.Code);
            Assert.Equal(18.0, diff.Value, 6);
        }
    }
}
