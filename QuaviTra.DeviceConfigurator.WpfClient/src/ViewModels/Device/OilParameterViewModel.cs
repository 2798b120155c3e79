/*
 * Holds one oil parameter set, a description and coefficients A to E, for display and editing,
 * with bounds used by range validation. Sets from the device, flagged by isDeviceParam, write
 * edits through TrackSetProperty, while other sets use plain SetProperty. Default sets can be
 * neither edited nor deleted, and device sets are editable only while InputsUnlocked is true.
 * CanBeDeleted and CanBeEdited are re-raised whenever the flags they depend on change. All
 * constructors funnel into the first one, which stores the index and bounds and can preset C, D
 * and E to zero.
 */
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using System.ComponentModel.DataAnnotations;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class OilParameterViewModel : LocalizationViewModelBase<OilParameterViewModel>
    {
        #region private fields

        private string description;

        private float paramA;
        private float paramB;
        /// <summary>
        /// C, D and E stay null unless the matching flag passed to the constructors is true.
        /// </summary>
        private float? paramC;
        private float? paramD;
        private float? paramE;

        private bool isDeviceParam;
        private bool isSelected;

        private bool inputsUnlocked;
        private int index;

        #endregion private fields

        #region ctor

        /// <summary>
        /// For a new, user-created set that is neither from the device nor a default; C, D or E
        /// start at 0 when their preset flag is set and stay null otherwise.
        /// </summary>
        public OilParameterViewModel(int index, float lowerBound, float upperBound, bool presetC, bool presetD, bool presetE)
        {
            this.index = index;
            this.isDeviceParam = false;
            IsDefaultParameter = false;

            ParamLowerBound = lowerBound;
            ParamUpperBound = upperBound;

            if(presetC)
            {
                paramC = 0;
            }
            if(presetD)
            {
                paramD = 0;
            }
            if(presetE)
            {
                paramE = 0;
            }
        }

        /// <summary>
        /// Settings loaded this way are never default sets, because isDefaultParam is passed as
        /// false.
        /// </summary>
        public OilParameterViewModel(int index, OilParameterSettings settings, bool isDeviceParam, float lowerBound, float upperBound, bool hasC, bool hasD, bool hasE)
            : this(index, settings.description, settings.a, settings.b, settings.c, settings.d, settings.e, lowerBound, upperBound, isDeviceParam, false, hasC, hasD, hasE)
        {
        }

        /// <summary>
        /// The bounds are taken from the device's ValueLimit, so validation uses the device's own
        /// range.
        /// </summary>
        public OilParameterViewModel(int index, NetStd.Devices.Features.IWaterContentParamsAB waterContentParams, bool isDeviceParam, bool isDefaultParam, bool hasC, bool hasD, bool hasE)
            : this(index, waterContentParams.OilDescription, waterContentParams.A, waterContentParams.B, waterContentParams.C, waterContentParams.D, waterContentParams.E, waterContentParams.ValueLimit.Lower, waterContentParams.ValueLimit.Upper, isDeviceParam, isDefaultParam, hasC, hasD, hasE)
        {
        }

        /// <summary>
        /// The chained constructor first presets the flagged coefficients to 0, then this body
        /// overwrites them with the given values, so a flagged coefficient passed as null ends up
        /// null. Unflagged coefficients stay null whatever is passed.
        /// </summary>
        private OilParameterViewModel(int index, string description, float a, float b, float? c, float? d, float? e, float lowerBound, float upperBound, bool isDeviceParam, bool isDefaultParam, bool hasC, bool hasD, bool hasE)
            : this(index, lowerBound, upperBound, hasC, hasD, hasE)
        {
            this.isDeviceParam = isDeviceParam;
            IsDefaultParameter = isDefaultParam;

            this.description = description;
            this.paramA      = a;
            this.paramB      = b;

            if (hasC)
            {
                this.paramC = c;
            }

            if (hasD)
            {
                this.paramD = d;
            }

            if (hasE)
            {
                this.paramE = e;
            }
        }

        #endregion ctor

        #region properties

        /// <summary>
        /// Device sets and default sets are never deletable.
        /// </summary>
        public bool CanBeDeleted => !isDeviceParam && !IsDefaultParameter;

        /// <summary>
        /// Default sets are never editable, and device sets only while InputsUnlocked is true.
        /// </summary>
        public bool CanBeEdited => !IsDefaultParameter && (!isDeviceParam || inputsUnlocked);

        [DisplayFormat(ConvertEmptyStringToNull = false)]
        public string Description
        {
            get => description;
            set
            {
                // Edits to a device set go through TrackSetProperty, while other sets use plain
                // SetProperty; A to E repeat the same split.
                if (isDeviceParam)
                {
                    TrackSetProperty(ref description, value);
                    return;
                }

                SetProperty(ref description, value);
            }
        }

        [DynamicRangeValidation(nameof(ParamLowerBound), nameof(ParamUpperBound), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float A
        {
            get => paramA;
            set
            {
                if (isDeviceParam)
                {
                    TrackSetProperty(ref paramA, value);
                    return;
                }

                SetProperty(ref paramA, value);
            }
        }

        [DynamicRangeValidation(nameof(ParamLowerBound), nameof(ParamUpperBound), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float B
        {
            get => paramB;
            set
            {
                if (isDeviceParam)
                {
                    TrackSetProperty(ref paramB, value);
                    return;
                }

                SetProperty(ref paramB, value);
            }
        }

        [DynamicRangeValidation(nameof(ParamLowerBound), nameof(ParamUpperBound), true, ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float? C
        {
            get => paramC;
            set
            {
                if (isDeviceParam)
                {
                    TrackSetProperty(ref paramC, value);
                    return;
                }

                SetProperty(ref paramC, value);
            }
        }

        [DynamicRangeValidation(nameof(ParamLowerBound), nameof(ParamUpperBound), true, ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float? D
        {
            get => paramD;
            set
            {
                if (isDeviceParam)
                {
                    TrackSetProperty(ref paramD, value);
                    return;
                }

                SetProperty(ref paramD, value);
            }
        }

        [DynamicRangeValidation(nameof(ParamLowerBound), nameof(ParamUpperBound), true, ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float? E
        {
            get => paramE;
            set
            {
                if (isDeviceParam)
                {
                    TrackSetProperty(ref paramE, value);
                    return;
                }

                SetProperty(ref paramE, value);
            }
        }

        public int LineNr { get; }

        /// <summary>
        /// Builds a new snapshot from the current field values on every read.
        /// </summary>
        public OilParameterSettings ParameterSettings => new(description, paramA, paramB, paramC, paramD, paramE);

        public int Index 
        {
            get => index;
            set => SetProperty(ref index, value); 
        }

        public bool IsDeviceParameter
        {
            get => isDeviceParam;
            set
            {
                // Only a switch to true is handled here: assigning false is ignored, and
                // ClearIsDeviceParameter is the way to clear the flag. Becoming a device set also
                // deselects the set.
                if (value && TrackSetProperty(ref isDeviceParam, value))
                {
                    IsSelected = false;

                    RaisePropertyChanged(() => CanBeDeleted);
                    RaisePropertyChanged(() => CanBeEdited);
                }
            }
        }

        public bool IsDefaultParameter { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public bool InputsUnlocked
        {
            get => inputsUnlocked;
            set
            {
                // CanBeEdited depends on this flag, so it is re-raised.
                if (SetProperty(ref inputsUnlocked, value))
                {
                    RaisePropertyChanged(() => CanBeEdited);
                }
            }
        }

        /// <summary>
        /// These are read by name from the DynamicRangeValidation attributes on A to E.
        /// </summary>
        public float ParamLowerBound { get; set; }

        public float ParamUpperBound { get; set; }

        #endregion properties

        #region public functions

        public void ClearIsDeviceParameter()
        {
            // The clearing is tracked under the IsDeviceParameter name. The set then becomes
            // deletable and, unless it is a default, editable.
            if (TrackSetProperty(ref isDeviceParam, false, nameof(IsDeviceParameter)))
            {
                RaisePropertyChanged(() => CanBeDeleted);
                RaisePropertyChanged(() => CanBeEdited);
            }
        }

        #endregion public functions        
    }
}
