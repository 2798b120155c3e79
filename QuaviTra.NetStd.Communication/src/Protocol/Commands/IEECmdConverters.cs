using System.Collections.Generic;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Interface IEECmdConverters: measurand translations and per-command treatments of a protocol
/// </summary>
public interface IEECmdConverters {

	#region Properties

	/// <summary>
	/// Gets or sets the translations "field index => MVCode" of the device configuration.
	/// </summary>
	Dictionary<byte, IList<MVCodeTranslationData>> CfgMVCodeTranslations { get; set; }

	/// <summary>
	/// Gets or sets the command special treatments.
	/// </summary>
	IDictionary<byte, CmdSpecialTreatment> CmdSpecialTreatments { get; set; }

	/// <summary>
	/// Gets or sets the unit system.
	/// </summary>
	SIUSUnit SIUS { get; set; }

	/// <summary>
	/// Gets or sets whether indexes are passed through as MVCode values.
	/// </summary>
	bool UseMVCodeInsteadOfEE31Index { get; set; }

	#endregion

	#region Methods

	/// <summary>
	/// Returns the special treatment for a command, creating it if needed.
	/// </summary>
	CmdSpecialTreatment LookupOrCreateCmdSpecialTreatment (byte cmd);

	/// <summary>
	/// Maps an EE31 measurand index to a MVCode.
	/// </summary>
	MVCode MVIndexToMVCode (byte ee31MVIdx, bool force = false);

	/// <summary>
	/// Maps a MVCode to an EE31 measurand index.
	/// </summary>
	byte MVCodeToEE31MVIndex (MVCode mvCode, bool force = false);

	#endregion
}
