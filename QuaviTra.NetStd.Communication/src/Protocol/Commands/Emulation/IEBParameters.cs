using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Security;
using QuaviTra.NetStd.Communication.Protocol.Ethernet.DataObjects;

namespace QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

/// <summary>
/// Abstraction interface to get EBParameters for emulation.
/// </summary>
internal interface IEBParameters {
	/// <summary>
	/// Gets the eBParameters.
	/// </summary>
	/// <value>The eBParameters.</value>
	public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; }
}
