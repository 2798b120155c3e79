/*
 * Reads the device event log from seven fixed 64 KiB memory pages. Each page's 32-byte header is
 * dumped and decoded into a state first, and only Active or Full pages are then read in 240-byte
 * dumps split into 8-byte elements. An additional-information element is attached to the element
 * collected just before it when the ids match, and is marked orphaned otherwise. The result holds
 * non-orphaned elements first, each group in timestamp order, plus the header outcome of every
 * page.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Crc;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.EventLog;

public class EventLogPageMemory
{
	public static async Task<PagesResult> ReadAsync(IEE31Protocol protocol, Action<int>? progressUpdate)
	{
		var eventLogElements = new List<EventLogElement>();
		var pageResults = await ReadPageHeaders(protocol);

		// Pages whose header read failed or had a CRC mismatch carry a null state and drop out
		// here.
		var succeededPages = pageResults.Where(x => x.State?.HasFlag(PageState.Active) == true || x.State?.HasFlag(PageState.Full) == true);
		// Progress denominator: 0x10000 per page read, which covers the header bytes counted below
		// as well as the data.
		var totalSizeOfPagesToRead = succeededPages.Sum(x => x.Size);
		var totalBytesRead = 0;

		int lastProgressPercent = 0;
		foreach(var succeededPage in succeededPages)
		{
			// The data area follows the header: 65536 - 32 = 65504 bytes, starting at StartAddress
			// + 32.
			int bytesToRead = 65536 - 32;
			uint addressOffset = succeededPage.StartAddress + 32;

			// add page header size
			totalBytesRead += 32;

			while(bytesToRead > 0)
			{
				// At most 240 bytes (30 elements) per dump; 65504 is not a multiple of 240, so the
				// last dump is 224 bytes.
				int lenThisTime = Math.Min(4 * 60, bytesToRead);

				var memory = await protocol.GetMemoryDumpAsync(addressOffset, lenThisTime);
				memory.ThrowOnFailure();

				bytesToRead -= lenThisTime;
				addressOffset += (uint)lenThisTime;
				totalBytesRead += lenThisTime;

				// Truncated to an int, e.g. 272 of 65536 bytes gives 0%, so the callback fires
				// only when the whole percent changes.
				UpdateProgress((int)((double)totalBytesRead / totalSizeOfPagesToRead * 100.0), ref lastProgressPercent, progressUpdate);

				foreach(var element in memory.Bytes.Chunk(8))
				{
					var eventLogElement = new EventLogElement(element, succeededPage.ElementsType);

					// A non-empty element with a bad CRC still falls through and is added; an
					// empty one ends this page, because bytesToRead = 0 stops the outer loop after
					// the break.
					if(eventLogElement.CRCOk is false)
					{
						if(eventLogElement.Empty)
						{
							// stop reading of this page when we find the first empty element
							bytesToRead = 0;
							break;
						}
					}
					// check if the Flag is the AdditionalInfo
					else if(eventLogElement.Flags.HasFlag(ElementFlags.AdditionalInformation))
					{
						// The list spans all pages, so the match can cross a page boundary; only
						// the continuation's Timestamp field is kept.
						if(eventLogElements.Count > 0 && eventLogElements[^1].Id == eventLogElement.Id)
						{
							eventLogElements[^1].AdditionalInfos.Add(eventLogElement.Timestamp);
							continue;
						}

						// element is AdditionalInformation but no previous page element with same id byte exists
						eventLogElement.Orphaned = true;
					}

					eventLogElements.Add(eventLogElement);
				}
			}
		}

		return new PagesResult([.. eventLogElements.OrderBy(x => x.Orphaned).ThenBy(x => x.Timestamp)], [.. pageResults]);
	}

	/// <summary>
	/// Byte 2 holds the CRC-8, computed over bytes 0-1 and then, seeded with that result, over
	/// bytes 3-7, skipping the CRC byte itself.
	/// </summary>
	internal static bool CheckElementCRC8(byte[] element)
	{
		var crc8 = element[2];
		var part1 = Crc8PageMemory.Get(0, element[..2]);
		var crcDu = Crc8PageMemory.Get(part1, element[3..8]);

		return crc8 == crcDu;
	}

	private static async Task<IReadOnlyCollection<PageResult>> ReadPageHeaders(IEE31Protocol ee31)
	{
		var pageResults = new List<PageResult>();

		foreach(var page in Pages)
		{
			var pageModeResult = await ee31.GetMemoryDumpAsync(memoryOffset: page.StartAddress, nrOfBytes: 32);

			if(pageModeResult.Code != EECmdResultCode.Success)
			{
				// failed to determine page state
				pageResults.Add(PageResult.EE31Failure(page.StartAddress, page.Size, page.ElementsType, pageModeResult.Code));
				continue;
			}

			// loop over all page elements
			var state = PageState.Undefined;
			var crcMismatch = false;

			// The 32-byte header gives four elements; bytes 4-7 of each hold the state word, and
			// the states of all elements are OR-ed together.
			foreach(var element in pageModeResult.Bytes.Chunk(8))
			{
				var id = BitConverter.ToUInt16(element, 0);
				var type = element[3];
				var data = BitConverter.ToUInt32(element, 4);

				var pageState = data switch
				{
					0x00F27700 => PageState.Full,
					0x0AC716E0 => PageState.Active,
					0x3ECD6A7A => PageState.Receive,
					0xFFFFFFFF => PageState.Empty,
					_ => PageState.Undefined
				};

				// An element with a bad CRC marks the whole page as a CRC mismatch. Empty elements are not
				// CRC-checked.
				if(pageState != PageState.Empty && CheckElementCRC8(element) == false)
				{
					crcMismatch = true;
					break;
				}

				state |= pageState;
			}

			if(crcMismatch)
			{
				pageResults.Add(PageResult.CRC8Mismatch(page.StartAddress, page.Size, page.ElementsType));
				continue;
			}

			if(state.HasFlag(PageState.Active) || state.HasFlag(PageState.Full) || state.HasFlag(PageState.Empty))
			{
				pageResults.Add(new PageResult(page.StartAddress, page.Size, page.ElementsType, PageFailureCode.Ok, null, state));
			}
			else
			{
				pageResults.Add(PageResult.InvalidState(page.StartAddress, page.Size, page.ElementsType, state));
			}
		}

		return pageResults;
	}

	private static void UpdateProgress(int progressPercent, ref int lastProgressPercent, Action<int>? progressUpdate)
	{
		if(progressUpdate == null || progressPercent == lastProgressPercent)
		{
			return;
		}

		lastProgressPercent = progressPercent;
		_ = Task.Run(() => progressUpdate.Invoke(progressPercent)); // fire-and-forget because processing continues
	}

	/// <summary>
	/// Four pages hold Historic elements and three hold Sporadic ones, each starting with a 32-byte
	/// header.
	/// </summary>
	private static readonly (uint StartAddress, uint Size, ElementType ElementsType)[] Pages =
	[
		(0x60000, 0x10000, ElementType.Historic),
		(0x70000, 0x10000, ElementType.Historic),
		(0x80000, 0x10000, ElementType.Historic),
		(0x90000, 0x10000, ElementType.Historic),
		(0xA0000, 0x10000, ElementType.Sporadic),
		(0xB0000, 0x10000, ElementType.Sporadic),
		(0xC0000, 0x10000, ElementType.Sporadic),
	];
}
