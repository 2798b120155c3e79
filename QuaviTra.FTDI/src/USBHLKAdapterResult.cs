namespace QuaviTra.FTDI
{
	using FT_STATUS = FTD2XX_NET.FTDI.FT_STATUS;

	/// <summary>
	/// Defines the possible I2C operation result statuses based on operation results from the native library.
	/// </summary>
	public enum I2CStatus
	{
		/// <summary>
		/// The I2C operation was successful, data for the operation is valid.
		/// </summary>
		Success = 0,
		/// <summary>
		/// Slave responded with NACK, data for the operation is invalid.
		/// </summary>
		Nak = 1,
		/// <summary>
		/// I2C operation failed
		/// </summary>
		Failed = 2,
		/// <summary>
		/// Library is not initialized
		/// </summary>
		NotInitialized = 3
	}

	/// <summary>
	/// Informations about the result of a USBHLKAdapter operation.
	/// If operation was successful, the member IsOk is returning 'true' and indicates that the read data is valid.
	/// If operation failed, the member IsOk is returning 'false', ErrorMessage contains the error message of the failed operation.
	/// If the operation's result ist 'Nak', the member IsNak is returning 'true' and means that I2C connection sent NAK to indicate that slave device do not want to return any data.
	/// </summary>
	public record USBHLKAdapterResult(I2CStatus I2CStatus, FT_STATUS FTStatus, string ErrorMessage)
	{
		/// <summary>
		/// Gets a USBHLLKAdapterResult instance that indicates success. 
		/// Read operation was successful and data is valid.
		/// </summary>
		public static USBHLKAdapterResult Ok
		{
			get
			{
				// A new instance is built on every read. Because this is a record, results compare
				// by value, so equality with Ok still holds.
				return new USBHLKAdapterResult(I2CStatus.Success, FT_STATUS.FT_OK, string.Empty);
			}
		}

		/// <summary>
		/// Gets whether the operation was successful (True) or not (False).
		/// In case of success the read data in DataBuffer are valid; otherwise the operation failed and ErrorMessage is set.
		/// </summary>
		public bool IsOk
		{
			get
			{
				// All three must agree: status Success or NotInitialized, driver FT_OK, and a null
				// or empty ErrorMessage. A Nak or Failed status is never OK, even with FT_OK and
				// no message.
				return (this.I2CStatus == I2CStatus.Success || this.I2CStatus == I2CStatus.NotInitialized) && this.FTStatus == FT_STATUS.FT_OK && string.IsNullOrEmpty(this.ErrorMessage);
			}
		}

		/// <summary>
		/// Gets True, if operation is not OK because the slave sent NAK to indicate that it doesn't want to send back any data.
		/// </summary>
		public bool IsNak
		{
			get
			{
				// A Nak that comes with a driver error is neither IsNak nor IsOk, so it shows up
				// only as a failure.
				return this.I2CStatus == I2CStatus.Nak && this.FTStatus == FT_STATUS.FT_OK;
			}
		}
	}
}
