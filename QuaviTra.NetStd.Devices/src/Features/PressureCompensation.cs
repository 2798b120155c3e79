using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
	/// <summary>
	/// Device feature that switches pressure compensation through one mode configuration entry
	/// whose index and on/off values are settable properties.
	/// </summary>
	internal class PressureCompensation
		: IPressureCompensation, IDeviceFeature
	{
		public DeviceFeature Type => DeviceFeature.PressureCompensation;

		public bool Enabled { get; set; }

		public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
		{
            var info = await ee31.GetModeConfAsync(new GetModeConfCmdParams(EE31_0xD5_Idx));
            info.ThrowOnFailure();
            // Any non-zero byte reads as enabled, so a device value other than the configured
            // enabled value still counts as on.
            Enabled = info.Value.Byte != 0;
		}

		public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
		{
            // Writes exactly one of the two configured values; a failed write throws and leaves
            // Enabled unchanged.
            var result = await ee31.SetModeConfAsync(new SetModeConfCmdParams(EE31_0xD5_Idx,
                Enabled ? EE31_0xD5_EnabledValue : EE31_0xD5_DisabledValue));

            result.ThrowOnFailure();
		}

		/// <summary>
		/// Mode conf index.
		/// Current firmware manual (ℹ️ D001604_QuaviTra-EE31-Protocol_V2.1.pdf)
		/// <see href="Software/Docs/D001604_QuaviTra-EE31-Protocol_V2.1.pdf"/>
		/// </summary>
		public byte EE31_0xD5_Idx { get; set; } = 0x8f;

		/// <summary>
		/// Value is supposed to enable the <see cref="PressureCompensation"/> <br/>
		/// Current firmware manual (ℹ️ D001604_QuaviTra-EE31-Protocol_V2.1.pdf)
		/// <see href="Software/Docs/D001604_QuaviTra-EE31-Protocol_V2.1.pdf"/>
		/// </summary>
		public EE31Value EE31_0xD5_EnabledValue { get; set; } = new EE31Value { Byte = 0b0000_0010 };

		/// <summary>
		/// Value is supposed to disable the <see cref="PressureCompensation"/> <br/>
		/// Current firmware manual (ℹ️ D001604_QuaviTra-EE31-Protocol_V2.1.pdf)
		/// <see href="Software/Docs/D001604_QuaviTra-EE31-Protocol_V2.1.pdf"/>
		/// </summary>
		public EE31Value EE31_0xD5_DisabledValue { get; set; } = new EE31Value { Byte = 0b0000_0000 };
	}
}
