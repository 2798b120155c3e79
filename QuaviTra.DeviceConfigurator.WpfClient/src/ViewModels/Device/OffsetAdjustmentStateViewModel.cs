/*
 * Tracks the phase of an offset adjustment as a stored state plus two flags that a view can bind
 * to. TransitionTo is the one place that changes them: it sets the flags for the target state,
 * stores the state, and then raises CurrentState. Reset returns to Start through it.
 * IsAdjustmentStarted is computed from both flags, so each flag setter also raises that name.
 */
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class OffsetAdjustmentStateViewModel : NotifyPropertyChanged
    {
        private AdjustmentState currentState;
        private bool isAdjustmentFinished;
        private bool isStabilizationRunning;

        public OffsetAdjustmentStateViewModel()
        {
            currentState = AdjustmentState.Start;
        }

        public bool IsAdjustmentFinished
        {
            get { return isAdjustmentFinished; }
            // IsAdjustmentStarted is derived from this flag, so its change notification is raised
            // here as well.
            private set
            {
                SetProperty(ref isAdjustmentFinished, value);
                RaisePropertyChanged(nameof(IsAdjustmentStarted));
            }
        }
        public bool IsStabilizationRunning
        {
            get { return isStabilizationRunning; }
            private set
            {
                SetProperty(ref isStabilizationRunning, value);
                RaisePropertyChanged(nameof(IsAdjustmentFinished));
                RaisePropertyChanged(nameof(IsAdjustmentStarted));
            }
        }

        public AdjustmentState CurrentState { get { return currentState; } }

        /// <summary>
        /// True only while both flags are false, which after TransitionTo means Start;
        /// Stabilization and Finished both make it false.
        /// </summary>
        public bool IsAdjustmentStarted { get { return !IsStabilizationRunning && !IsAdjustmentFinished; } }

        /// <summary>
        /// Any enum value other than Start, Stabilization or Finished leaves both flags as they
        /// were and only updates CurrentState.
        /// </summary>
        public void TransitionTo(AdjustmentState state)
        {
            switch (state)
            {
                case AdjustmentState.Stabilization:
                    IsStabilizationRunning = true;
                    break;
                case AdjustmentState.Finished:
                    // Stabilization is cleared before Finished is set, so each setter raises its
                    // notifications on the new pair of values.
                    IsStabilizationRunning = false;
                    IsAdjustmentFinished = true;
                    break;
                case AdjustmentState.Start:
                    IsAdjustmentFinished = false;
                    IsStabilizationRunning = false;
                    break;
            }

            currentState = state;
            RaisePropertyChanged(nameof(CurrentState));
        }

        public void Reset()
        {
            TransitionTo(AdjustmentState.Start);
        }
    }
}
