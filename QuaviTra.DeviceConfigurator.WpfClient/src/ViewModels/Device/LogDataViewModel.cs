/*
 * Presents a device's stored measurement log and exports a chosen part of it to a CSV file.
 * InitializeViewModelAsync fetches the log info, sets the date range to the full log and builds
 * two sorted lists of selectable measurands. While the view is selected, a one-second timer
 * refreshes the memory and sampling figures. ReadDataAsync pauses that timer, attaches a progress
 * handler and passes the path, optional UTC range, step and selected measurands to the device.
 * Start, cancel and file-picker commands are enabled or disabled through IsReading,
 * SelectedFilePath and the measurand selections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using MoreLinq;
using softaware.ViewPort.Commands;
using softaware.ViewPort.UserInteraction;
using IUserInteractionProvider = QuaviTra.DeviceConfigurator.WpfClient.UserInteraction.IUserInteractionProvider;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Detail page for the LogDataDownload feature; it has no settings of its own to write back to
    /// the device.
    /// </summary>
    public class LogDataViewModel : DeviceDetailViewModelBase
    {
        private readonly IUserInteractionProvider userInteractionProvider;
        private readonly IDialogService dialogService;
        private readonly ILogger<LogDataViewModel> logger;

        /// <summary>
        /// Latest log info from the device; the timer replaces it, and the read progress event is
        /// attached to it.
        /// </summary>
        private ILogDataDownload logData;
        /// <summary>
        /// When true, the export passes no date limits and so covers the whole log.
        /// </summary>
        private bool allData = true;
        /// <summary>
        /// Holds both the date and the time of the range start; FromDate and FromTime each edit one
        /// half of it.
        /// </summary>
        private DateTime fromDate;
        private DateTime toDate;
        private DateTime oldestSampleUTC;
        private DateTime youngestSampleUTC;
        /// <summary>
        /// Passed unchanged to the device read as its step argument; starts at 1.
        /// </summary>
        private ushort stepWith = 1;
        private string selectedFilePath;
        private bool isReading;
        private int readingProgress;
        private int memoryUsagePercent;
        private uint samplingRateSec;
        /// <summary>
        /// A new source is created for each read; CancelReadData signals it.
        /// </summary>
        private CancellationTokenSource readLogCancelationTokenSource;

        public LogDataViewModel(
            IUserInteractionProvider userInteractionProvider,
            IDialogService dialogService,
            IComDeviceManager deviceManager,
            ILogger<LogDataViewModel> logger)
            : base(deviceManager)
        {
            this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

            // Start is possible only when no read is running, a target file is chosen and at least
            // one measurand in either list is selected.
            StartReadLogDataCommand = new AsyncCommand(ReadDataAsync,
                () => !IsReading && SelectedFilePath != null && (
                    MainMeasurands.Any(x => x.IsSelected) || Measurands.Any(x => x.IsSelected)));

            CancelReadLogDataCommand = new Command(CancelReadData,
                () => IsReading);

            OpenFilePickerCommand = new AsyncCommand(OpenFilePickerAsync,
                () => !IsReading);

            SelectAllMeasurandsCommand = new Command(() => ChangeMeasurandSelection(true));

            SelectNoneMeasurandsCommand = new Command(() => ChangeMeasurandSelection(false));
        }

        public IReadOnlyCollection<SelectableViewModel<MVCode>> MainMeasurands { get; set; } = Array.Empty<SelectableViewModel<MVCode>>();

        public IReadOnlyCollection<SelectableViewModel<MVCode>> Measurands { get; set; } = Array.Empty<SelectableViewModel<MVCode>>();

        /// <summary>
        /// Built anew on each get: a header from LabelKey, then a description line that is always
        /// shown.
        /// </summary>
        public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
        {
            new HelpTextHeaderLine
            {
                TextResourceKey = LabelKey
            },
            new HelpTextLine
            {
                TextResourceKey = "LogData_Description",
                IsAvailableFunc = () => true
            }
        };

        /// <summary>
        /// Log export only reads from the device, so this page does not take part in syncing.
        /// </summary>
        public override bool IsSyncAllowed => false;

        public int MemoryUsagePercent
        {
            get => memoryUsagePercent;
            set => SetProperty(ref memoryUsagePercent, value);
        }

        public uint SamplingRateSec
        {
            get => samplingRateSec;
            set => SetProperty(ref samplingRateSec, value);
        }

        public DateTime OldestSampleUTC
        {
            get => oldestSampleUTC;
            set => SetProperty(ref oldestSampleUTC, value);
        }

        public DateTime YoungestSampleUTC
        {
            get => youngestSampleUTC;
            set => SetProperty(ref youngestSampleUTC, value);
        }

        public bool AllData
        {
            get => allData;
            set => SetProperty(ref allData, value);
        }

        public DateTime FromDate
        {
            get => fromDate;
            set
            {
                // Replaces only the calendar day and keeps the stored time of day, e.g. stored
                // 08:15:30 plus a picked day at 00:00 gives that day at 08:15:30. Milliseconds are
                // dropped.
                fromDate = new DateTime(value.Year, value.Month, value.Day, fromDate.Hour, fromDate.Minute, fromDate.Second);
                RaisePropertyChanged();
            }
        }

        public DateTime FromTime
        {
            get => fromDate;
            set
            {
                // Replaces only the time of day and keeps the stored day; paired with the FromDate
                // setter, so a date picker and a time picker can edit one value.
                fromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, value.Hour, value.Minute, value.Second);
                RaisePropertyChanged();
            }
        }

        public DateTime ToDate
        {
            get => toDate;
            set
            {
                // Same day-only update as FromDate, applied to the range end.
                toDate = new DateTime(value.Year, value.Month, value.Day, toDate.Hour, toDate.Minute, toDate.Second);
                RaisePropertyChanged();
            }
        }

        public DateTime ToTime
        {
            get => toDate;
            set
            {
                // Same time-only update as FromTime, applied to the range end.
                toDate = new DateTime(toDate.Year, toDate.Month, toDate.Day, value.Hour, value.Minute, value.Second);
                RaisePropertyChanged();
            }
        }

        public ushort StepWith
        {
            get => stepWith;
            set => SetProperty(ref stepWith, value);
        }

        public int ReadingProgress
        {
            get => readingProgress;
            set => SetProperty(ref readingProgress, value);
        }

        public string SelectedFilePath
        {
            get => selectedFilePath;
            set
            {
                SetProperty(ref selectedFilePath, value);
                // Picking a file can make the start command runnable, so its state is checked
                // again.
                StartReadLogDataCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsReading
        {
            get => isReading;
            set
            {
                SetProperty(ref isReading, value);
                // Reading state gates start, cancel and file picking, so all three commands are
                // told to check again.
                StartReadLogDataCommand.RaiseCanExecuteChanged();
                (CancelReadLogDataCommand as Command)?.RaiseCanExecuteChanged();
                (OpenFilePickerCommand as AsyncCommand)?.RaiseCanExecuteChanged();
            }
        }

        public AsyncCommand StartReadLogDataCommand { get; private set; }

        public ICommand CancelReadLogDataCommand { get; private set; }

        public ICommand OpenFilePickerCommand { get; private set; }

        public ICommand SelectAllMeasurandsCommand { get; private set; }

        public ICommand SelectNoneMeasurandsCommand { get; private set; }

        protected override string LabelKey => "DeviceMenu_LogData";

        protected override DeviceFeature[] RequiredDeviceFeatures => new[]
        {
            DeviceFeature.LogDataDownload
        };

        public override void InitializeViewModel()
        {
            // The stats refresh runs once per second while the timer is on.
            UpdateTimerIntervalMs = 1000;
        }

        public override async Task InitializeViewModelAsync()
        {
            logData = await Device.GetLogDataInfoAsync();
            UpdateStats();
            // The range starts out as the full stored log. The UTC values are shown as local time
            // here and later converted back with ToUniversalTime, which treats them as local time
            // because the setters leave their Kind Unspecified.
            var oldestLocal = logData.OldestSampleUTC.ToLocalTime();
            var youngestLocal = logData.YoungestSampleUTC.ToLocalTime();
            // Date is set before time: each setter keeps the other half of the stored value, so
            // the two calls together copy the full oldest timestamp.
            FromDate = oldestLocal;
            FromTime = oldestLocal;
            ToDate = youngestLocal;
            ToTime = youngestLocal;
            // Main measurands and the others go into two lists, each sorted by its class-and-code
            // text, which is also the label shown.
            MainMeasurands = logData.AvailableMeasurands.Where(m => m.IsMainMeasurand)
                .Select(m => new
                {
                    Measurand = m.Measurand,
                    ClassAndCode = MeasurandViewModel.ClassAndCodeString(m.Measurand)
                })
                .OrderBy(m => m.ClassAndCode)
                .Select(m => new SelectableViewModel<MVCode>(m.Measurand, m.ClassAndCode))
                .ToList();

            Measurands = logData.AvailableMeasurands.Where(m => !m.IsMainMeasurand)
                .Select(m => new
                {
                    Measurand = m.Measurand,
                    ClassAndCode = MeasurandViewModel.ClassAndCodeString(m.Measurand)
                })
                .OrderBy(m => m.ClassAndCode)
                .Select(m => new SelectableViewModel<MVCode>(m.Measurand, m.ClassAndCode))
                .ToList();

            // Selection changes in either list must re-check whether Start can run, because its
            // condition reads IsSelected.
            MainMeasurands.ForEach(x => x.PropertyChanged += MeasurandsPropertyChanged);
            Measurands.ForEach(x => x.PropertyChanged += MeasurandsPropertyChanged);
            // The measurand lists are now filled, so the start command's enabled state may have
            // changed.
            StartReadLogDataCommand.RaiseCanExecuteChanged();
        }

        public override Task SyncConfigurationAsync(ILogger logger)
        {
            return Task.CompletedTask;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Detaches the selection handlers attached during initialization.
                MainMeasurands.ForEach(x => x.PropertyChanged -= MeasurandsPropertyChanged);
                Measurands.ForEach(x => x.PropertyChanged -= MeasurandsPropertyChanged);
                readLogCancelationTokenSource?.Dispose();
            }
        }

        /// <summary>
        /// Periodic refresh only updates the stats; the chosen range and measurand lists stay as
        /// set.
        /// </summary>
        protected override async Task UpdateTimerElapsedAsync()
        {
            logData = await Device.GetLogDataInfoAsync();
            UpdateStats();
        }

        protected override void SelectDetailView()
        {
            UpdateTimerEnabled = true;
        }

        protected override void DeselectDetailView()
        {
            UpdateTimerEnabled = false;
        }

        private void MeasurandsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectableViewModel<MVCode>.IsSelected))
            {
                StartReadLogDataCommand.RaiseCanExecuteChanged();
            }
        }

        private async Task ReadDataAsync()
        {
            // Pauses the periodic refresh during the read so that logData, which holds the
            // progress handler, is not replaced before the finally block detaches it.
            UpdateTimerEnabled = false;

            readLogCancelationTokenSource = new CancellationTokenSource();
            IsReading = true;
            try
            {
                // Main measurands come first in the list sent to the device, followed by the other
                // selected ones.
                var measurands = MainMeasurands.Where(m=>m.IsSelected).Select(m => m.Value).ToList();
                measurands.AddRange(
                    Measurands.Where(m=>m.IsSelected).Select(m=>m.Value));

                logData.UpdateProgressEvent += UpdateReadLogProgressEvent;

                // With AllData set, both range limits are null; otherwise the local range is
                // turned back to UTC before it is passed on.
                await Device.ReadLogDataAsync(
                    SelectedFilePath,
                    AllData ? null : FromDate.ToUniversalTime(),
                    AllData ? null : ToDate.ToUniversalTime(),
                    StepWith,
                    measurands.ToArray(),
                    readLogCancelationTokenSource.Token);

                await dialogService.OpenInformationDialogAsync(Resources.Strings.Strings.LogData_DownloadSuccessfully);
            }
            catch (Exception ex)
            {
                // Any error from the read ends in a logged error and a failure dialog; the finally
                // block still resets the state.
                logger.LogError(ex, "Read log data error");
                await dialogService.OpenErrorDialogAsync(Resources.Strings.Strings.LogData_DownloadFailed);
            }
            finally
            {
                // Detaches progress, clears IsReading so the commands update, and resumes the
                // timer on every outcome.
                logData.UpdateProgressEvent -= UpdateReadLogProgressEvent;
                IsReading = false;
                UpdateTimerEnabled = true;
            }
        }

        private void CancelReadData()
        {
            // Does nothing before the first read or when cancellation was already requested.
            if (readLogCancelationTokenSource != null && !readLogCancelationTokenSource.IsCancellationRequested)
            {
                readLogCancelationTokenSource.Cancel();
            }
        }

        private async Task OpenFilePickerAsync()
        {
            // Without a previous choice the dialog suggests "<device name>_log.csv" and no folder;
            // after one it reuses that file's name and folder.
            var initialFileName = $"{Device.DeviceName}_log.csv";
            string directory = null;
            if (SelectedFilePath != null)
            {
                initialFileName = System.IO.Path.GetFileName(SelectedFilePath);
                directory = System.IO.Path.GetDirectoryName(SelectedFilePath);
            }

            var filePickerResult = await userInteractionProvider.GetFileToWriteAsync(
                initialFileName,
                directory,
                new FileType("CSV", ".csv"));

            // A null result keeps the earlier path.
            if (filePickerResult != null)
            {
                SelectedFilePath = filePickerResult.Path;
            }
        }

        private void UpdateReadLogProgressEvent(object sender, int e)
        {
            // Device progress value goes straight to the bound ReadingProgress property.
            ReadingProgress = e;
        }

        /// <summary>
        /// Backs both select-all and select-none; each IsSelected change raises the handler that
        /// re-checks Start.
        /// </summary>
        private void ChangeMeasurandSelection(bool isSelected)
        {
            foreach (var measurand in MainMeasurands)
            {
                measurand.IsSelected = isSelected;
            }

            foreach (var measurand in Measurands)
            {
                measurand.IsSelected = isSelected;
            }
        }

        private void UpdateStats()
        {
            // Copies the latest device figures into the bound properties; the sample times stay in
            // UTC here.
            MemoryUsagePercent = logData.MemoryUsagePercent;
            SamplingRateSec = logData.SamplingRateSec;
            OldestSampleUTC = logData.OldestSampleUTC;
            YoungestSampleUTC = logData.YoungestSampleUTC;
        }
    }
}
