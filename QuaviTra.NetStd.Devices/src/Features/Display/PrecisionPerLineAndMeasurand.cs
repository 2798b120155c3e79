/*
 * Reads and writes the display precision of each line that has a selected data point, and does
 * nothing when the settings offer no precisions. Lines are numbered from 1 over that filtered
 * sequence, so a line skipped during the read still uses up its number, and read and write address
 * the same device line.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.Display;

internal class PrecisionPerLineAndMeasurand
{
	public static async Task ReadAsync(IEE31Protocol ee31, IReadOnlyCollection<IDisplayWindowLine> lines, IDisplaySettings settings)
	{
		if(settings.HasAvailablePrecisions == false)
		{
			return;
		}

		foreach(var (line, lineIndex) in GetLines(lines).Select((line, index) => (line, index + 1)))
		{
			var availablePrecisions = settings.GetAvailablePrecisions(line.SelectedDataPoint!.Measurand);
			if(availablePrecisions.Length == 0)
			{
				continue;
			}

			var getCmdResult = await ee31.SendCommandAsync(new GetDisplayLinePrecisionCmdParams(lineIndex));
			if(getCmdResult.Code == EECmdResultCode.Success)
			{
				// A device value outside the range is pulled to the nearest allowed end, e.g. 5
				// with {0,1,2} gives 2; a failed read keeps the line's old value.
				line.Precision = Convert.ToByte(Math.Clamp(getCmdResult.Precision, availablePrecisions.Min(), availablePrecisions.Max()));
			}
		}
	}

	public static async Task WriteAsync(IEE31Protocol ee31, IReadOnlyCollection<IDisplayWindowLine> lines, IDisplaySettings settings)
	{
		if(settings.HasAvailablePrecisions == false)
		{
			return;
		}

		foreach(var (precision, lineIndex) in GetLines(lines).Select((line, index) => (line.Precision, index + 1)))
		{
			(await ee31.SendCommandAsync(new SetDisplayLinePrecisionCmdParams(lineIndex, precision))).ThrowOnFailure();
		}
	}

	private static IEnumerable<IDisplayWindowLine> GetLines(IReadOnlyCollection<IDisplayWindowLine> lines)
		=> lines.Where(x => x.SelectedDataPoint != null);
}
