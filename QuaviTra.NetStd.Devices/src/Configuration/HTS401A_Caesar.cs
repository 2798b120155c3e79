namespace QuaviTra.NetStd.Devices.Configuration
{
	using QuaviTra.Measurement;

	/// <summary>
	/// Holds device configuration for the HTS401A, generation 5.x.
	/// </summary>
	internal class HTS401A_Caesar : HTS401A_Meldetec
	{
		/// <inheritdoc />
		public override string ModelText => $"{nameof(DeviceType.HTS401A)}-Caesar";
	} // class HTS401A_Caesar
}
