/*
 * Packs a firmware version into one uint as major * 1,000,000 + minor * 1,000 + revision, and
 * converts it to and from text. The splitting and building methods are inverses only while minor
 * and revision stay below 1000.
 */
namespace QuaviTra.NetStd.Devices.Common
{
    internal static class VersionFormat
    {
        const uint UpperBoundary = 1000000;
        const uint LowerBoundary = 1000;

        /// <summary>
        /// Example: 2003015 splits into 2, 3, 15 and is shown as "2.3.15".
        /// </summary>
        public static string FormatFirmwareVersionForDisplay(uint coded)
        {
            SplitFirmwareVersionCoded(coded, out var major, out var minor, out var revision);
            return FormatFirmwareVersionForDisplay(major, minor, revision);
        }

        public static string FormatFirmwareVersionForDisplay(uint major, uint minor, uint revision)
        {
            string result;
            // A zero revision is left out, so 2003000 is shown as "2.3".
            if (revision != 0)
            {
                result = $"{major}.{minor}.{revision}";
            }
            else
            {
                result = $"{major}.{minor}";
            }

            return result;
        }

        /// <summary>
        /// A minor of 1000 or more carries into major when built, so it does not survive a round
        /// trip.
        /// </summary>
        public static void SplitFirmwareVersionCoded(uint coded, out uint major, out uint minor, out uint revision)
        {
            major = coded / UpperBoundary;
            coded %= UpperBoundary;
            minor = coded / LowerBoundary;
            coded %= LowerBoundary;
            revision = coded;
        }

        /// <summary>
        /// uint arithmetic; in an unchecked context a major above 4294 wraps around.
        /// </summary>
        public static uint BuildFirmwareVersionCoded(uint major, uint minor, uint revision = 0)
        {
            return major * UpperBoundary + minor * LowerBoundary + revision;
        }

        public static uint BuildFirmwareVersionCoded(string value)
        {
            uint major = 0;
            uint minor = 0;
            uint revision = 0;

            // Turns "1.2 Rev. 3" into "1.2.3" before splitting; a null value throws
            // NullReferenceException here.
            value = value.Replace(" Rev. ", ".");

            var split = value.Split('.');
            int counter = 0;
            foreach (var s in split)
            {
                counter++;

                switch (counter)
                {
                    case 1:
                        // A part that fails to parse becomes 0, so "x.4" builds as 0.4. Parts
                        // after the third are ignored.
                        uint.TryParse(s, out major);
                        break;
                    case 2:
                        uint.TryParse(s, out minor);
                        break;
                    case 3:
                        uint.TryParse(s, out revision);
                        break;
                    default:
                        break;
                }
            }

            return BuildFirmwareVersionCoded(major, minor, revision);
        }
    }
}
