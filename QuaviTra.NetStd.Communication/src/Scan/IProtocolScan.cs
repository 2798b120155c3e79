/*
 * One asynchronous scan pass that yields a ProtocolScanResult, with a settable TimeoutMs in
 * milliseconds.
 */
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Communication.Scan;
internal interface IProtocolScan {
	int TimeoutMs { get; set; }
	Task<ProtocolScanResult> ScanAsync ();
}
