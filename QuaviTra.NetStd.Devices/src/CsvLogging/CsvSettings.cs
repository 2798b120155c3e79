using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace QuaviTra.NetStd.Devices.CsvLogging
{
    /// <summary>
    /// Configurable settings for Csv logger instance
    /// </summary>
    public class CsvSettings : INotifyPropertyChanged
    {

        /// <summary>
        /// Event notifies something has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// settings preselected timestamp format w/ local decimal seperator as time stamp format placeholder
        /// </summary>
        [JsonIgnore]
        public const string LocalTimeStampFormat = "dd.MM.yyyy HH:mm:ss.ff";

        /// <summary>
        /// settings preselected timestamp format w/ english decimal seperator as time stamp format placeholder
        /// </summary>
        [JsonIgnore]
        public const string EnglishTimeStampFormat = "M\\/d\\/yyyy HH:mm:ss.ff";

        /// <summary>
        /// settings preselected seperator semicolon (;)
        /// </summary>
        [JsonIgnore]
        public const string Semicolon = ";";

        /// <summary>
        /// settings preselected seperator tab (\t)
        /// </summary>
        [JsonIgnore]
        public const string Tab = "\t";

        /// <summary>
        /// what is displayed for the Tab value to indicate it in ui textbox
        /// </summary>
        [JsonIgnore]
        public const string TabText = "TAB";


        /// <summary>
        /// seconds to choose as read interval for new events
        /// </summary>
        [JsonIgnore]
        public static int[] AvailableIntervalSeconds => new int[10]
        {
            1,
            2,
            5,
            10,
            15,
            30,
            60,
            120,
            300,
            600
        };


        private string _timeStampFormat;
        private string _decimalSeperator;
        private string _fieldSeperator;
        private int _intervalSeconds;
        private bool _writeHeader;
        private bool _maxRecordingHoursOn;
        private int _maxRecordingHours;

        /// <summary>
        /// Format of the timestamp to be used. @see EnglishTimeStampFormat / @see LocalTimeStampFormat for examples
        /// </summary>
        public String TimeStampFormat
        {
            // The dots in LocalTimeStampFormat are literal. EnglishTimeStampFormat escapes its
            // slashes so they stay '/' instead of the culture's date separator.
            get { return _timeStampFormat; }
            set
            {
                SetProperty(ref _timeStampFormat, value);
            }
        }

        /// <summary>
        /// Decimal seperator to be used
        /// </summary>
        public string DecimalSeperator
        {
            get
            {
                return _decimalSeperator;
            }
            set
            {
                SetProperty(ref _decimalSeperator, value);
            }
        }

        /// <summary>
        /// Gets the decimal seperator from the english culture
        /// </summary>
        [JsonIgnore]
        public static String EnglishDecimalSeperator
        {
            get
            {
                try
                {
                    // Fixed "en" culture, so the result does not depend on the machine's culture.
                    // "." is returned if the lookup throws.
                    return ENCulture.NumberFormat.NumberDecimalSeparator;
                }
                catch
                {
                    return ".";
                }
            }
        }


        /// <summary>
        /// Seperator to be used between fields
        /// </summary>
        public string FieldSeperator
        {
            get { return _fieldSeperator; }
            set
            {
                SetProperty(ref _fieldSeperator, value);
            }
        }

        /// <summary>
        /// Interval between data aquisitions in seconds
        /// </summary>
        public int IntervalSeconds
        {
            get
            {
                return _intervalSeconds;
            }

            set
            {
                // Any value outside AvailableIntervalSeconds becomes 1; for example, 3 is stored
                // as 1. The constructors assign the field directly and skip this check.
                if (!AvailableIntervalSeconds.Contains(value))// out dated settings use 1s instead
                {
                    value = 1;
                }
                SetProperty(ref _intervalSeconds, value);
            }
        }

        /// <summary>
        /// gets the decimal seperator from the local/default thread culture
        /// </summary>
        [JsonIgnore]
        public static String LocalDecimalSeperator
        {
            get
            {
                try
                {
                    // Read at the time of the call. The default constructor stores the result, so
                    // a later culture change does not alter existing settings.
                    return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                }
                catch
                {
                    return ",";
                }
            }
        }

        /// <summary>
        /// True if header should be written, false otherwise
        /// </summary>
        public bool WriteHeader
        {
            get
            {
                return _writeHeader;
            }

            set
            {
                // CsvDataGenerator clears this on its own copy once the header decision is made.
                SetProperty(ref _writeHeader, value);
            }
        }

        /// <summary>
        /// true if max hours are used for recording, false if recording is forever limitless
        /// </summary>
        public bool MaxRecordingHoursOn
        {
            get
            {
                return _maxRecordingHoursOn;
            }
            set
            {
                SetProperty(ref _maxRecordingHoursOn, value);
            }
        }

        /// <summary>
        /// 2days are preset to not overburden newby user enough
        /// </summary>
        public int MaxRecordingHours
        {
            get
            {
                return _maxRecordingHours;
            }
            set
            {
                SetProperty(ref _maxRecordingHours, value);
            }
        }


        /// <summary>
        /// Creates new csv settings
        /// </summary>
        public CsvSettings()
        {
            // Defaults: local timestamp format, current-culture decimal separator, semicolon, 1 s
            // interval, header on, limit off with 48 hours, matching the generator's fallback.
            _timeStampFormat = LocalTimeStampFormat;
            _decimalSeperator = LocalDecimalSeperator;
            _fieldSeperator = Semicolon;
            _intervalSeconds = 1;
            _writeHeader = true;
            _maxRecordingHoursOn = false;
            _maxRecordingHours = 48;

        }

        /// <summary>
        /// Creates new settings with the provided data
        /// </summary>
        /// <param name="writeHeader">true if header should written</param>
        /// <param name="fieldSeperator">seperator between fields</param>
        /// <param name="dezSeperator">decimal seperator to be used</param>
        /// <param name="intervalSeconds">interval between readings /saves in seconds</param>
        /// <param name="maxRecordingHoursOn">if maximum recording time is on</param>
        /// <param name="maxRecordingHours">max hours to record in total</param>
        /// <param name="timeStampFormat">custom,english or local time stamp format</param>
        public CsvSettings(bool writeHeader, string fieldSeperator, string dezSeperator, int intervalSeconds, bool maxRecordingHoursOn, int maxRecordingHours, string timeStampFormat = LocalTimeStampFormat)
        {
            _decimalSeperator = dezSeperator;
            _fieldSeperator = fieldSeperator;
            _intervalSeconds = intervalSeconds;
            _timeStampFormat = timeStampFormat;
            _writeHeader = writeHeader;
            _maxRecordingHoursOn = maxRecordingHoursOn;
            _maxRecordingHours = maxRecordingHours;
        }

        /// <summary>
        /// copy ctor creates a new settings from provided other 
        /// </summary>
        /// <param name="other">settings to copy from</param>
        public CsvSettings(CsvSettings other)
        {
            // Copies fields directly, so no PropertyChanged is raised, IntervalSeconds is not
            // validated, and subscribers of the other instance are not carried over.
            this._timeStampFormat = other._timeStampFormat;
            this._decimalSeperator = other._decimalSeperator;
            this._fieldSeperator = other._fieldSeperator;
            this._intervalSeconds = other._intervalSeconds;
            this._writeHeader = other._writeHeader;
            this._maxRecordingHoursOn = other._maxRecordingHoursOn;
            this._maxRecordingHours = other._maxRecordingHours;
        }

        private static readonly System.Globalization.CultureInfo ENCulture = new System.Globalization.CultureInfo("en");


        private bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The event is raised only on a real change and after the field is updated, so
            // handlers read the new value. The return value tells whether anything changed.
            if (!field.Equals(value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

                return true;
            }

            return false;

        }
    }
}
