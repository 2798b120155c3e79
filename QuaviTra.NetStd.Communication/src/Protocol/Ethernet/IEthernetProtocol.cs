using System;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.TransmissionLayer.UDP;

namespace QuaviTra.NetStd.Communication.Protocol.Ethernet;

/// <summary>
/// Interface IEthernetProtocol
/// Implements the <see cref="System.IDisposable" />
/// </summary>
public interface IEthernetProtocol : IDisposable {

	#region Methods

	/// <summary>
	/// Reads the json data asynchronous.
	/// </summary>
	/// <param name="baseUrl">The base URL.</param>
	/// <param name="filePath">The file path.</param>
	/// <returns>Task&lt;System.String&gt;.</returns>
	Task<string?> ReadJsonDataAsync (string baseUrl, string filePath);

	/// <summary>
	/// Cancels the pending requests.
	/// </summary>
	void CancelPendingRequests ();

	#endregion
}
