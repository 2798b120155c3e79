/*
 * Lets the user run an output simulation on the device for a chosen duration, with per-measurand
 * overrides. InitializeViewModelAsync must run first, because it loads the simulation object that
 * MinutesUpperBound, the timer refresh and both command handlers use. The base class's update
 * timer then polls the device's remaining duration once per second. That value drives IsRunning
 * and turns Minutes and Seconds into a live countdown. When the device stops, those fields revert
 * to the duration last started. Start and Stop availability is re-evaluated whenever the running
 * state or a duration field changes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using softaware.ViewPort.Commands;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using System.Collections.Generic;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class OutputSimulationViewModel
        : LocalizationViewModelBase<OutputSimulationViewModel>
        , IPersistableExpander
    {
        private readonly IEEDevice device;
        private readonly ApplicationSettings applicationSettings;
        private IOutputSimulation outputSimulation;
        private int seconds;
        /// <summary>
        /// Together with lastStartMinutes, holds the duration sent by the last Start, so the fields
        /// can be restored when the device reports it has finished.
        /// </summary>
        private int lastStartSeconds;
        private bool isRunning;
        /// <summary>
        /// Defaults to one minute, so an untouched form starts a 60-second simulation.
        /// </summary>
        private int minutes = 1;
        private int lastStartMinutes = 1;
        private bool isEnabled = true;

        public OutputSimulationViewModel(
            IEEDevice device,
            ApplicationSettings applicationSettings
        )
        {
            this.device = device ?? throw new ArgumentNullException(nameof(device));
            this.applicationSettings = applicationSettings ??
                throw new ArgumentNullException(nameof(applicationSettings));

            StartCommand = new AsyncCommand(StartCommandHandler, () =>
            {
                // Start stays disabled while a run is active or while the duration fields or any
                // override fail validation.
                return !IsRunning && !HasError;
            });
            StopCommand = new AsyncCommand(StopCommandHandler, () =>
            {
                return IsRunning;
            });

            // Restores whether the expander was open, defaulting to collapsed.
            Expanded = applicationSettings
                .GetExpanderState(ExpanderId, false);
        }

        public bool Expanded { get; set; }
        public string ExpanderId => nameof(OutputSimulationViewModel);

        public override bool HasError
        {
            get {
                if (base.HasError)
                    return true;

                // Invalid measurand overrides also block the Start command, not only the duration
                // fields.
                return MeasurandOverrides
                    .Any(x => x.HasError);
            }
        }

        public bool IsRunning
        {
            get => isRunning;
            set
            {
                if (SetProperty(ref isRunning, value))
                {
                    // The polling timer runs only while a simulation is active, though SelectView
                    // can also switch it on.
                    UpdateTimerEnabled = value;
                    UpdateButtons();
                }
            }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public int MinutesLowerBound => 0;
        /// <summary>
        /// Integer division drops leftover seconds, e.g. a 150-second maximum allows at most 2
        /// minutes.
        /// </summary>
        public int MinutesUpperBound => outputSimulation.MaxDurationSec / 60;

        [DynamicRangeValidation(
            nameof(MinutesLowerBound),
            nameof(MinutesUpperBound),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public int Minutes
        {
            get => minutes;
            set
            {
                if (SetProperty(ref minutes, value))
                {
                    UpdateButtons();
                }
            }
        }

        public IEnumerable<MeasurandOverrideViewModel> MeasurandOverrides
        {
            get;
            set;
        }

        public int SecondsUpperBound => 59;
        public int SecondsLowerBound => 0;

        [DynamicRangeValidation(
            nameof(SecondsLowerBound),
            nameof(SecondsUpperBound),
            ErrorMessageResourceType = typeof(Strings),
            ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public int Seconds
        {
            get => seconds;
            set
            {
                if (SetProperty(ref seconds, value))
                {
                    UpdateButtons();
                }
            }
        }

        public AsyncCommand StartCommand { get; }
        public AsyncCommand StopCommand { get; }


        public void DeselectView()
        {
            // Stops device polling while the view is hidden; SelectView resumes it.
            UpdateTimerEnabled = false;
        }

        public void SelectView()
        {
            UpdateTimerEnabled = true;
        }


        public async Task InitializeViewModelAsync()
        {
            UpdateTimerIntervalMs = 1000;

            outputSimulation = await device.GetOutputSimulationAsync();
            // Materialized once, so HasError and StartCommandHandler work on the same instances.
            MeasurandOverrides = outputSimulation
                .MeasurandOverrides
                .Select(x => new MeasurandOverrideViewModel(x))
                .ToArray();

            // Reads the current state immediately, so an already running simulation shows without
            // waiting a timer tick.
            await UpdateDurationAsync();

        }

        protected override async Task UpdateTimerElapsedAsync()
        {
            await UpdateDurationAsync();
        }

        private async Task UpdateDurationAsync()
        {
            var currentDurationSec = await outputSimulation.GetCurrentDurationSecAsync();
            var stateWasRunning = IsRunning;
            // Any positive remaining duration counts as running; zero means stopped.
            IsRunning = currentDurationSec > 0;
            if (IsRunning)
            {
                // Shows the remaining time as a countdown, e.g. 125 seconds becomes 2 minutes and
                // 5 seconds.
                Minutes = currentDurationSec / 60;
                Seconds = currentDurationSec % 60;
            }
            else if (stateWasRunning)
            {
                // Werte behalten, wenn es vorher (d.h. vor der Timer-Aktualisierung) lief,
                // aber die Aktualisierung ergibt, dass das Gerät nicht (mehr) läuft
                Minutes = lastStartMinutes;
                Seconds = lastStartSeconds;
            }
        }

        private async Task StartCommandHandler()
        {
            // Sends the combined total in seconds, e.g. 2 minutes 5 seconds gives 125, together
            // with the current override values.
            await outputSimulation.StartAsync(
                (ushort)(minutes * 60 + seconds),
                MeasurandOverrides
                    .Select(x => x.MeasurandOverride)
                    .ToArray()
            );
            lastStartMinutes = minutes;
            lastStartSeconds = seconds;
            // Marks the run at once so the buttons and the polling timer update before the first
            // poll confirms it.
            IsRunning = true;
        }

        private async Task StopCommandHandler()
        {
            // IsRunning is left unchanged here; the next poll reads zero, clears it and restores
            // the last started duration.
            await outputSimulation.StopAsync();
        }

        private void UpdateButtons()
        {
            StartCommand.RaiseCanExecuteChanged();
            StopCommand.RaiseCanExecuteChanged();
        }
    }
}
