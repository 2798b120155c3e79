using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using QuaviTra.NetStd.Crc;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;

namespace QuaviTra.NetStd.Devices.I2C
{
    /// <summary>
    /// Implemented by ASIC-based sensor modules and by display units that have no ASIC, so the
    /// callers can treat both the same way.
    /// </summary>
    internal interface II2CDevice {
		#region Properties
		/// <summary>
		/// Gets the I2C protocol instance used to access the device.
		/// </summary>
		/// <value>The I2C protocol instance.</value>
		II2CProtocol I2c { get; }

		/// <summary>
		/// Gets the unique ID of the I2C connection.
		/// </summary>
		/// <value>The unique ID of the I2C connection.</value>
		string I2cUniqueID { get; }

        /// <summary>
        /// Gets the model text.
        /// </summary>
        /// <value>The model text.</value>
        string ModelText { get; }

		/// <summary>
		/// Gets the serial number of the device.
		/// </summary>
		/// <value>The serial number of the device.</value>
		string Serial { get; }
		#endregion
		#region Functions
		/// <summary>
		/// Creates the <see cref="I2CDevice"/> with the specified <see cref="i2c"/> instance.
		/// </summary>
		/// <exception cref="ArgumentNullException"><see cref="i2c"/> is null.</exception>
		/// <param name="i2c">The <see cref="II2CProtocol"/> instance.</param>
		/// <returns>An instance of type <see cref="I2CDevice"/>.</returns>
		public static async Task<II2CDevice> CreateAsync(II2CProtocol i2c, string i2cUniqueID)
        {
            // An IOException or CrcException from either identification read means no ASIC
            // answered in the expected framing, so discovery falls back to probing for display
            // units.
            try
            {
                // The ASIC ID is read before the device identifier. If the first read fails, the
                // second one is never attempted.
                AsicID asicID = await AsicID.ReadAsync(i2c);
                DeviceIdentifier deviceIdentifier = await DeviceIdentifier.ReadAsync(i2c);
				// Several ASIC types share one driver class, so adding a new ASIC type usually
				// means adding only a case label here.
				switch (asicID.Type)
				{
					// HTE50x >>
					// EE210, KLEA HTE50x, EE21, EE211, HTE5xx, LanthanIII
					case AsicType.HTE005:
					case AsicType.HTE301:
					case AsicType.HTE701:
					case AsicType.HTE003:
					case AsicType.HTE004:
						return new HTEx(asicID, i2c, i2cUniqueID, deviceIdentifier);
					// HMWebDuctHT (DKG-007)
					case AsicType.HTE501:
						return new HTE501(asicID, i2c, i2cUniqueID, deviceIdentifier);
					case AsicType.HTE002:
						return new HTE002(asicID, i2c, i2cUniqueID, deviceIdentifier);
                    // <--

                    // TEE50x >>
                    // EE211X, TEE50x
					case AsicType.TEE301:
						return new TEEx(asicID, i2c, i2cUniqueID, deviceIdentifier);
					// HMWebDuctT (DKG-008)
					case AsicType.TEE501:
						return new TEE501(asicID, i2c, i2cUniqueID, deviceIdentifier);
					case AsicType.TEE002:
						return new TEE002(asicID, i2c, i2cUniqueID, deviceIdentifier);
					// <--

                    // TDE50X >>
                    // EE211D, TDEX
                    case AsicType.TDE501:
                    case AsicType.TDE502:
                        return new TDEx(asicID, i2c, i2cUniqueID, deviceIdentifier);
                    // <--
                    default:
						// An ASIC that answers with an unlisted type still gets a device object
						// rather than going to the non-ASIC fallback.
						return new UnknownAsicDevice(asicID, i2c, i2cUniqueID, deviceIdentifier);
				}
            }
            catch (IOException)
            {
                // Exceptions other than these two are passed on to the caller, and the fallback is
                // not tried for them.
                return await CreateNonAsicDevice(i2c, i2cUniqueID);
            }
            catch (CrcException)
            {
                return await CreateNonAsicDevice(i2c, i2cUniqueID);
            }
        }

        /// <summary>
        /// Create one of the "non ASIC" type-devices
		/// which are all no CRC types
        /// </summary>
        /// <returns>The non ASIC device.</returns>
        public static async Task<II2CDevice> CreateNonAsicDevice(II2CProtocol i2c, string i2cUniqueID)
        {
            // This can return null when no display type is recognised, so callers must handle a
            // null device.
            return await I2cLCD.TryCreate(i2c, i2cUniqueID);
        }

        #endregion
    }

    /// <summary>
    /// Representation of an LCD device without an ASIC
    /// </summary>
	internal abstract class I2cLCD : II2CDevice
    {
		#region Privates

		protected enum Register
		{
			Serial,
			FwRev,
			ModelText,
			Contrast,
			Backlight,
			Unit1,
			Unit2,
			ProdStep,
            WriteProtect,
            LowerRangeT,
            UpperRangeT,
            LowerRangeRH,
            UpperRangeRH,
            LowerRangeCO2,
            UpperRangeCO2,
            LowerRangeFlow,
            UpperRangeFlow,
            RangeVisualization,
            TakeHTELimits,
            RestrictDisplayToLimits,
			LowerRangeTd,
            UpperRangeTd
        }

		/// <summary>
		/// The value written to the write-protect register to lock it again after a write. A
		/// subclass may override it.
		/// </summary>
		protected virtual byte[] WriteProtectEnable { get; } = new byte[] { 0x00, 0x00, 0x00, 0x00 };
		/// <summary>
		/// The unlock sequence written to the write-protect register before any protected write. It
		/// is replaced as a whole, never byte by byte.
		/// </summary>
		protected virtual byte[] WriteProtectDisable { get; } = new byte[] { 0x5A, 0xE0, 0x58, 0xEC };

		/// <summary>
		/// Maps each logical register to that unit's bus address. Indexing a missing key throws
		/// KeyNotFoundException, so only the getters and setters guarded by a Supports check or
		/// TryGetValue are safe on every unit.
		/// </summary>
		protected abstract Dictionary<Register, byte> AvailableRegisters { get; }
		#endregion Privates
		#region Properties
		public string FirmwareRev { get; protected set; }
        public II2CProtocol I2c { get; protected set; }
        public string I2cUniqueID { get; protected set; }
        public string ModelText { get; protected set; }
        public DeviceIdentifier ParentDeviceIdentifier { get; set; }
        public int ProdStep { get; protected set; }
        public string Serial { get; protected set; }

        public virtual bool SupportsBacklightBrightness => AvailableRegisters.ContainsKey(Register.Backlight);
        public bool SupportsContrast => AvailableRegisters.ContainsKey(Register.Contrast);
        public virtual bool SupportsSecondLineDisabling => false;
        public bool SupportsRangeVisualization => AvailableRegisters.ContainsKey(Register.RangeVisualization);
		#endregion
		#region Functions

		/// <summary>
		/// The register stores half the brightness. For example, a raw 60 reads as 120. The byte
		/// cast wraps raw values above 127.
		/// </summary>
		public async Task<byte> GetBacklight() => (byte)((await ReadRegister(AvailableRegisters[Register.Backlight])) * 2);
		public async Task<byte> GetContrast() => await ReadRegister(AvailableRegisters[Register.Contrast]);
        public async Task<Common.Limit<float>> GetRange(MVCode measurand)
        {
            // Td shares the temperature range registers with T. Every other measurand uses the RH
            // registers.
            var reg = measurand switch
            {
                MVCode.Td => Register.LowerRangeT,
                MVCode.T => Register.LowerRangeT,
                _ => Register.LowerRangeRH
            };
            // Reads lower and upper as two consecutive 4-byte floats. The reversal turns the
            // device's byte order into the host's order, which also swaps which float sits at
            // offset 0.
            byte[] buff = (await ReadRegister(I2c, AvailableRegisters[reg], 8)).Reverse().ToArray();
            float lower = BitConverter.ToSingle(buff, 0);
            float upper = BitConverter.ToSingle(buff, 4);
            // The arguments are passed upper first, so this depends on Limit's parameter order.
            return new Common.Limit<float>(upper, lower);
        }
        /// <summary>
        /// Reads the unit 1.
        /// </summary>
        /// <returns>The unit 1.</returns>
        public async Task<MVCode> GetUnit1() => (MVCode)await ReadRegister(AvailableRegisters[Register.Unit1]);

        /// <summary>
        /// Reads the unit 2.
        /// </summary>
        /// <returns>The unit 2.</returns>
        public async Task<MVCode> GetUnit2() => (MVCode)await ReadRegister(AvailableRegisters[Register.Unit2]);

        /// <summary>
        /// A switched-off line 2 (unit NONE) means single-line mode; displays that cannot switch
        /// line 2 off always show two lines.
        /// </summary>
        public async Task<DisplayMode> GetDspMd() =>
            SupportsSecondLineDisabling && await GetUnit2() == MVCode.NONE ? DisplayMode.OneLine : DisplayMode.TwoLines;

        /// <summary>
        /// The unit system follows whatever unit is shown on line 1.
        /// </summary>
        public async Task<SIUSUnit> GetUnitSystemAsync() => MVEnumerator.GetUnitSystem(await GetUnit1());

        /// <summary>
        /// Guides to the limits option.
        /// </summary>
        /// <returns>Whether lines shall pend.
        /// Returns null If the device is not an allowed type.</returns>
        public async Task<bool?> GetRestrictDisplayToLimits() => await EvaluateOptionRegisterValue(Register.RestrictDisplayToLimits);

        /// <summary>
        /// Determines whether the sensors limits or the limits of hmp shall be used.
        /// </summary>
        /// <returns>Whether the sensors limits or the limits of hmp shall be used.
        /// Returns null If the device is not an allowed type.</returns>
        public async Task<bool?> GetUseSensorLimits() => await EvaluateOptionRegisterValue(Register.TakeHTELimits);

        /// <summary>
        /// Returns null when the unit has no range visualization register, or when no data point
        /// matched a shown unit.
        /// </summary>
        public async Task<bool?> ReadRangeVisualization(II2CProtocol parentDevice, IEnumerable<IDataPointConfiguration> dataPoints) {
            if (SupportsRangeVisualization == false) {
                return null;
            }

            var (isValid, rangeVisualization) = await UpdateDataPoints(parentDevice, dataPoints);
            if (isValid == false) {
                return null;
            }

            return rangeVisualization;
        }

        /// <summary>
        /// Halved before writing to match the stored scale. For example, 201 becomes 100, so odd
        /// values lose their lowest bit.
        /// </summary>
        public async Task SetBacklight(byte backlight) => await ProtectedWrite(AvailableRegisters[Register.Backlight], (byte)(backlight / 2));

        public async Task SetContrast(byte contrast) => await ProtectedWrite(AvailableRegisters[Register.Contrast], contrast);

        public async Task SetRange(MVCode measurand, Common.Limit<float> range)
        {
            // The same Td-to-T mapping as in GetRange, so a range written here is read back from
            // the same registers.
            Register regLower = measurand switch
            {
                MVCode.Td => Register.LowerRangeT,
                MVCode.T => Register.LowerRangeT,
                _ => Register.LowerRangeRH
            };
            Register regUpper = measurand switch
            {
                MVCode.Td => Register.UpperRangeT,
                MVCode.T => Register.UpperRangeT,
                _ => Register.UpperRangeRH
            };
            // Floats are written with their bytes reversed, the inverse of the conversion in
            // GetRange. Lower and upper are two separate protected writes, so each one gets its
            // own unlock and lock.
            await ProtectedWrite(AvailableRegisters[regLower], BitConverter.GetBytes(range.Lower).Reverse().ToArray());
            await ProtectedWrite(AvailableRegisters[regUpper], BitConverter.GetBytes(range.Upper).Reverse().ToArray());
        }

        /// <summary>
        /// Sets the device's unit 1.
        /// </summary>
        /// <param name="unit">The unit code.</param>
        public async Task SetUnit1(MVCode unit) => await ProtectedWrite(AvailableRegisters[Register.Unit1], (byte)unit);

        /// <summary>
        /// Sets the device's unit 2.
        /// </summary>
        /// <param name="unit">The unit code.</param>
        public async Task SetUnit2(MVCode unit) => await ProtectedWrite(AvailableRegisters[Register.Unit2], (byte)unit);

        /// <summary>
        /// Guides to the limits option.
        /// </summary>
        /// <param name="enable"> True if lines shall pend,
        /// false if a line won't be displayed</param>
        public async Task SetRestrictDisplayToLimits(bool enable) => await ProtectedWrite(AvailableRegisters[Register.RestrictDisplayToLimits], enable ? (byte)0x1 : (byte)0x0);

        /// <summary>
        /// Determines whether the sensors limits or the limits of hmp shall be used.
        /// </summary>
        /// <param name="enable"> True if the sensors limits shall be taken,
        /// false if hmp limits is taken instead</param>
        public async Task SetUseSensorLimits(bool enable) => await ProtectedWrite(AvailableRegisters[Register.TakeHTELimits], enable ? (byte)0x1 : (byte)0x0);
		#region static

		/// <summary>
		/// Creates one of the available LCD instances if the given device is available
		/// </summary>
		/// <returns>An instance of the discovered LCD device.</returns>
		public static async Task<I2cLCD> TryCreate(II2CProtocol i2c, string i2cUniqueID)
        {
			// Each display type is probed in turn. Any exception counts as "not this type", and
			// the next type is tried.
			try
			{
				// EE4x1 is probed before EE160, so a unit that would pass both probes is reported
				// as EE4x1.
				var eE4x1LCD = new EE4x1LCD();

				if(await eE4x1LCD.Initialize(i2c, i2cUniqueID))
				{
					return eE4x1LCD;
				}
			}
			catch
			{ }
			
			try
			{
				var eE160LCD = new EE160LCD();

				if(await eE160LCD.Initialize(i2c, i2cUniqueID))
				{
					return eE160LCD;
				}
			}
			catch
			{ }
			// Null means that neither display type answered its probe.
			return null;
        }

        protected abstract Task<bool> Initialize(II2CProtocol i2c, string i2cUniqueID);
        #endregion static
        /// <summary>
        /// Loads the warning limits and the warning-suppression flag into the data points that
        /// match the two shown units. Returns whether any data point matched.
        /// </summary>
        public async Task<(bool anyDataPoint, bool rangeVisualization)> UpdateDataPoints(II2CProtocol parentDevice, IEnumerable<IDataPointConfiguration> dataPoints) {
            var anyDataPoint = false;

            var unit1 = await GetUnit1();
            var unit2 = await GetUnit2();
            var rangeVisualization = await GetRangeVisualization();

            MVCode[] units = new MVCode[] { unit1, unit2 };
            foreach (var unit in units) {
                // When the second line can be disabled, a NULL unit is handled like T so that
                // temperature limits are still loaded.
                if (unit == MVCode.T || (SupportsSecondLineDisabling && unit == MVCode.NULL)) {
                    MVCode mvCodeToUse = MVCode.T;
                    var dataPointT = dataPoints.FirstOrDefault(x => x.Measurand == mvCodeToUse);
                    if (dataPointT != null) {
                        // T
                        var range = new Common.Limit<float>(float.MinValue, float.MaxValue);
                        // Use-sensor-limits can return null, meaning unsupported or an unexpected
                        // value. Only true reads the limits from the parent device. Anything else
                        // uses the display's own range registers.
                        if (await GetUseSensorLimits() == true) {
                            var limitData = await LimitT.ReadAsync(parentDevice);

                            range.Lower = limitData.lower;
                            range.Upper = limitData.upper;
                        }
                        else {
                            range = await GetRange(mvCodeToUse);
                        }

                        dataPointT.WarningMin = range.Lower;
                        dataPointT.WarningMax = range.Upper;
                        dataPointT.SuppressLiveValueWarning = !rangeVisualization;
                        anyDataPoint = true;
                    }
                    // other T
                    foreach (var dataPoint in dataPoints.Where(x => dataPointT != null && x.Measurand.GetClass() == MVClass.Temperature && x.Measurand != mvCodeToUse)) {
                        dataPoint.WarningMin = (float)Math.Round(MVConverter.ConvertMeasurement(mvCodeToUse, dataPoint.Measurand, (double)dataPointT.WarningMin), 1);
                        dataPoint.WarningMax = (float)Math.Round(MVConverter.ConvertMeasurement(mvCodeToUse, dataPoint.Measurand, (double)dataPointT.WarningMax), 1);
                        dataPoint.SuppressLiveValueWarning = !rangeVisualization;
                    }
                } else if (unit == MVCode.Td) {
                    var dataPointT = dataPoints.FirstOrDefault(x => x.Measurand == unit);
                    if (dataPointT != null) {
                        // T
                        var range = new Common.Limit<float>(float.MinValue, float.MaxValue);
                        if (await GetUseSensorLimits() == true) {
                            var limitData = await LimitT.ReadAsync(parentDevice);

                            // The sensor limits are given in T, so they are converted to Td and
                            // rounded to one decimal.
                            range.Lower = (float)Math.Round(MVConverter.ConvertMeasurement(MVCode.T, unit, limitData.lower), 1);
                            range.Upper = (float)Math.Round(MVConverter.ConvertMeasurement(MVCode.T, unit, limitData.upper), 1);
                        }
                        else {
                            range = await GetRange(unit);
                        }

                        dataPointT.WarningMin = range.Lower;
                        dataPointT.WarningMax = range.Upper;
                        dataPointT.SuppressLiveValueWarning = !rangeVisualization;
                        anyDataPoint = true;
                    }
                    // other T
                    foreach (var dataPoint in dataPoints.Where(x => dataPointT != null && x.Measurand.GetClass() == MVClass.Temperature && x.Measurand != unit)) {
                        dataPoint.WarningMin = (float)Math.Round(MVConverter.ConvertMeasurement(unit, dataPoint.Measurand, (double)dataPointT.WarningMin), 1);
                        dataPoint.WarningMax = (float)Math.Round(MVConverter.ConvertMeasurement(unit, dataPoint.Measurand, (double)dataPointT.WarningMax), 1);
                        dataPoint.SuppressLiveValueWarning = !rangeVisualization;
                    }
                } else if (unit == MVCode.RH) {
                    // RH
                    var dataPointRH = dataPoints.FirstOrDefault(x => x.Measurand == unit);
                    if (dataPointRH != null) {
                        var range = new Common.Limit<float>(float.MinValue, float.MaxValue);
                        if (await GetUseSensorLimits() == true) {
                            var limitData = await LimitRH.ReadAsync(parentDevice);

                            range.Lower = limitData.lower;
                            range.Upper = limitData.upper;
                        }
                        else {
                            range = await GetRange(unit);
                        }

                        dataPointRH.WarningMin = range.Lower;
                        dataPointRH.WarningMax = range.Upper;
                        dataPointRH.SuppressLiveValueWarning = !rangeVisualization;
                        anyDataPoint = true;
                    }
                }
            }

            return (anyDataPoint, rangeVisualization);
        }

		public async Task WriteRangeVisualization(bool rangeVisualization, bool skipWriteRangeRegister, IEnumerable<IDataPointConfiguration> displayLineDatapoints) {
			if (SupportsRangeVisualization == false) {
				return;
			}

			await SetRangeVisualization(rangeVisualization);
			if (skipWriteRangeRegister == false) {
                // Only the first T or Td data point is written. Both share the temperature range
                // registers.
                var dataPointT_feel = displayLineDatapoints.FirstOrDefault(x => x.Measurand == MVCode.T || x.Measurand == MVCode.Td);
                if (dataPointT_feel != null) {
                    var range = new Common.Limit<float>(dataPointT_feel.WarningMin, dataPointT_feel.WarningMax);
                    await SetRange(dataPointT_feel.Measurand, range);
                }
                var dataPointRH = displayLineDatapoints.FirstOrDefault(x => x.Measurand == MVCode.RH);
                if (dataPointRH != null) {
                    var range = new Common.Limit<float>(dataPointRH.WarningMin, dataPointRH.WarningMax);
                    await SetRange(dataPointRH.Measurand, range);
                }
			}
		}

		// CIGDUTIL-1048
		protected async Task WriteProtect(bool enable = true)
		{
            // Goes straight to WriteRegister, because going through ProtectedWrite would recurse.
            await WriteRegister(I2c, AvailableRegisters[Register.WriteProtect], enable ? WriteProtectEnable : WriteProtectDisable);
		}

		// CIGDUTIL-1048/1133 here reg is not checked before writing, defaults fall back is a big warning
		protected async Task ProtectedWrite(byte reg, byte data)
		{
            await ProtectedWrite(reg, new byte[] { data });
		}

		// CIGDUTIL-1048/1133 here reg is not checked before writing, defaults fall back is a big warning
		protected async Task ProtectedWrite(byte reg, byte[] data)
		{
			// The finally block locks the device again even when the write throws. An exception
			// from locking again replaces the original exception.
			try
			{
				await WriteProtect(false);

				await WriteRegister(I2c, reg, data);
			}
			finally
			{
				await WriteProtect(true);
			}
		}

		protected static async Task<byte[]> ReadRegister(II2CProtocol i2c, byte reg, int len)
        {
            // The trailing true is passed to every register read in this class.
            return await i2c.ReadAsync(reg, len, true);
        }

		protected async Task<byte> ReadRegister(byte reg)
        {
            byte[] buff = await I2c.ReadAsync(reg, 1, true);
            // Assumes the read returns at least one byte, otherwise an index exception is thrown.
            return buff[0];
        }

        private async Task<bool> GetRangeVisualization() =>
            (await ReadRegister(AvailableRegisters[Register.RangeVisualization])) != 0;

        private async Task SetRangeVisualization(bool enable) => await ProtectedWrite(AvailableRegisters[Register.RangeVisualization], enable ? (byte)0x1 : (byte)0x0);

		private static async Task WriteRegister(II2CProtocol i2c, byte reg, byte[] data)
		{
			await i2c.WriteAsync(reg, data);
			// Each write is followed by a fixed 10 ms wait before the next bus access, and the
			// lock, data and unlock writes each pay it.
			await Task.Delay(10);
        }

        /// <summary>
        /// / Evaluate the value of the given Register.
        /// </summary>
        /// <returns>The evaluated value.
        /// Returns null If the device is not an allowed type or the evaluation was not successfull.</returns>
        private async Task<bool?> EvaluateOptionRegisterValue(Register optionRegister) {
            if (!AvailableRegisters.TryGetValue(optionRegister, out byte registerValue)) {
                return null;
            }

            var readByte = await ReadRegister(registerValue);

            // Only 0 and 1 are valid. Any other byte is reported as null, the same as an
            // unsupported register.
            return readByte switch {
                0 => false,
                1 => true,
                _ => null
            };
        }
        #endregion
    }

    internal class MeasurementIntervalI2C : IMeasurementInterval {
        public string Label => Common.Globals.GetLocalizedString(AppResources.measInterval, null);
        public string Unit => Common.Globals.GetLocalizedString(AppResources.unit_Milliseconds, null);
        public double Value { get; set; }
        /// <summary>
        /// The interval is limited to 50 to 10000, in the milliseconds named by Unit.
        /// </summary>
        public Common.Limit<double> ValueLimit { get; } = new Common.Limit<double>(50, 10000);
    }
}
