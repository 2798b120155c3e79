/*
 * Edits a duct's cross-section for a device. The user enters either a diameter or a width and
 * height, in millimetres or inches, while the device object always receives millimetres and square
 * millimetres. InitializeViewModelAsync loads the device object, starts in millimetres and seeds
 * width and height from the stored area. The property setters then round the input, store the
 * display value and push the converted value into that same object. Switching ShapeUnit rescales
 * every stored display value, and SyncConfigurationAsync writes the object back to the device.
 * Initialization must run first, since the setters and UpdateCrossSection dereference
 * volFlowCrossSection.
 */
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features.VolFlowCrossSection;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;

using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    internal class CrossSectionViewModel : DeviceSubDetailViewModelBase<CrossSectionViewModel>
    {
        #region constants

        /// <summary>
        /// One inch is 25.4 mm: lengths are divided by this when showing inches and multiplied by
        /// it when converting back to millimetres.
        /// </summary>
        private const float FactorInchToMm = 25.4f;

        /// <summary>
        /// This is 25.4 squared, used for areas, so 1 in² = 645.16 mm².
        /// </summary>
        private const float FactorSqInchToSqMm = 645.16f;

        private const float MinInputMm = 1f;
        private const float MaxInputMm = 10000f;

        /// <summary>
        /// The inch limits are the millimetre limits divided by 25.4 (1 mm ≈ 0.03937 in, 10000 mm ≈
        /// 393.7 in), so both units allow the same physical range.
        /// </summary>
        private const float MinInputInch = 0.03937008f;
        private const float MaxInputInch = 393.7008f;

        #endregion constants

        #region fields

        /// <summary>
        /// Device-side object holding the values in millimetres; it is loaded in
        /// InitializeViewModelAsync, and the same instance is sent back in SyncConfigurationAsync.
        /// </summary>
        private IVolFlowCrossSection volFlowCrossSection;

        /// <summary>
        /// These four hold values in the currently selected unit, not always in millimetres;
        /// crossSection is in mm² or in².
        /// </summary>
        private float crossSection;
        private float diameter;
        private float width;
        private float height;

        private PipeDimensionType pipeDimensionType;

        private ShapeUnits shapeUnit;

        #endregion fields

        #region ctor

        public CrossSectionViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider) : base(device, userInteractionProvider)
        {
        }

        #endregion ctor

        #region public properties

        public float CrossSection => crossSection;

        public string CrossSectionLabel => FromTranslation(ShapeUnit == ShapeUnits.inch ? "SqInch" : "SqMm", "CrossSectionLabel");

        public override IEnumerable<HelpTextLine> HelpTextLines =>
        [
            new HelpTextHeaderLine
            {
                TextResourceKey = LabelKey
            },
            new HelpTextLine
            {
                TextResourceKey = "CrossSection_Description",
                IsAvailableFunc = () => true
            }
        ];

        /// <summary>
        /// The bounds follow the selected unit and feed the range validation on Diameter, Width and
        /// Height.
        /// </summary>
        public float InputLowerBound => ShapeUnit == ShapeUnits.mm ? MinInputMm : MinInputInch;

        public float InputUpperBound => ShapeUnit == ShapeUnits.mm ? MaxInputMm : MaxInputInch;

        [DynamicRangeValidation(nameof(InputLowerBound), nameof(InputUpperBound), nameof(ShapeRound), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float Diameter
        {
            get => diameter;
            set
            {
                // In mm the value is rounded to whole millimetres before it is stored, and the
                // device object is only updated when TrackSetProperty reports a change.
                if (TrackSetProperty(ref diameter, ApplyPrecision(value)))
                {
                    // The device always gets millimetres: a diameter of 4 in is written as 101.6
                    // mm.
                    volFlowCrossSection.DiameterMm = ShapeUnit == ShapeUnits.mm ? diameter : diameter * FactorInchToMm;
                }
            }
        }

        [DynamicRangeValidation(nameof(InputLowerBound), nameof(InputUpperBound), nameof(ShapeSquare), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float Height
        {
            get => height;
            set
            {
                if (TrackSetProperty(ref height, ApplyPrecision(value)))
                {
                    // Height and Width both go through UpdateCrossSection, which recomputes the
                    // area from width × height for a rectangular duct.
                    UpdateCrossSection();
                }
            }
        }

        public bool ShapeRound
        {
            get => pipeDimensionType == PipeDimensionType.Diameter;
            set
            {
                // True maps to a round duct (Diameter) and false to a rectangular one
                // (CrossSection); ShapeSquare reads the same field, so the two are always
                // opposites.
                PipeDimensionType tmpDimensionType = value ? PipeDimensionType.Diameter : PipeDimensionType.CrossSection;

                if (TrackSetProperty(ref pipeDimensionType, tmpDimensionType))
                {
                    volFlowCrossSection.DimensionType = tmpDimensionType;
                }
            }
        }

        public bool ShapeSquare => pipeDimensionType == PipeDimensionType.CrossSection;

        public ShapeUnits ShapeUnit
        {
            get => shapeUnit;
            set
            {
                // ShapeUnitUpdated relies on shapeUnit already holding the new unit to decide the
                // direction of conversion.
                if (SetProperty(ref shapeUnit, value))
                {
                    ShapeUnitUpdated();
                }
            }
        }

        [DynamicRangeValidation(nameof(InputLowerBound), nameof(InputUpperBound), nameof(ShapeSquare), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float Width
        {
            get => width;
            set
            {
                if (TrackSetProperty(ref width, ApplyPrecision(value)))
                {
                    UpdateCrossSection();
                }
            }
        }

        #endregion public properties

        #region protected properties

        protected override string LabelKey => "DeviceMenu_DuctCrossSection";

        #endregion protected properties

        #region public functions

        public override async Task InitializeViewModelAsync()
        {
            // The fields below are assigned directly rather than through the setters, so loading
            // neither rounds the diameter nor writes it back.
            volFlowCrossSection = await device.GetCrossSectionAsync();

            // Device values are in mm, so the view always starts in millimetres whatever unit was
            // shown before.
            shapeUnit = ShapeUnits.mm;

            crossSection = volFlowCrossSection.CrossSectionMm2;
            diameter = volFlowCrossSection.DiameterMm;

            // A square of the stored area seeds width and height, each rounded and held at least
            // at the lower bound: 10000 mm² gives 100 × 100, while 0 gives 1 × 1.
            width = ApplyPrecision(Math.Max(InputLowerBound, MathF.Sqrt(crossSection)));
            height = ApplyPrecision(Math.Max(InputLowerBound, crossSection / width));

            // This must be set before UpdateCrossSection, which checks it; for a rectangular duct
            // that call replaces the area with width × height, so 200 mm² becomes 14 × 14 = 196
            // mm².
            pipeDimensionType = volFlowCrossSection.DimensionType;

            UpdateCrossSection();
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync {name}:", nameof(CrossSectionViewModel));
            logger.LogInformation("{name}: {param}", nameof(IVolFlowCrossSection), volFlowCrossSection);

            // ClearChanges only runs after the device write completes, so a failed write leaves
            // the changes pending.
            await device.SetCrossSectionAsync(volFlowCrossSection);

            ClearChanges();

            logger.LogInformation("Sync {name} successfully completed", nameof(CrossSectionViewModel));
        }

        #endregion public functions

        #region private functions

        /// <summary>
        /// In mm this adds 0.5 and truncates, rounding to the nearest whole millimetre (12.4 → 12,
        /// 12.5 → 13); inch values keep their fractions.
        /// </summary>
        private float ApplyPrecision(float value) => shapeUnit == ShapeUnits.mm ? (int)(value + 0.5f) : value;

        /// <summary>
        /// Converts the stored display values to the unit just selected: switching to inches
        /// divides (width 100 mm → 3.937 in), and switching back multiplies. The results are not
        /// passed through ApplyPrecision.
        /// </summary>
        private void ShapeUnitUpdated()
        {
            if (shapeUnit == ShapeUnits.inch)
            {
                width /= FactorInchToMm;
                height /= FactorInchToMm;
                diameter /= FactorInchToMm;
                crossSection /= FactorSqInchToSqMm;
            }
            else
            {
                width *= FactorInchToMm;
                height *= FactorInchToMm;
                diameter *= FactorInchToMm;
                crossSection *= FactorSqInchToSqMm;
            }

            // A round duct keeps its area, so crossSection is converted above too and the area
            // written back stays the same in mm².
            UpdateCrossSection();

            // The fields were changed directly, so bindings are told to re-read the converted
            // values and the unit-dependent label.
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => Height);
            RaisePropertyChanged(() => Diameter);
            RaisePropertyChanged(() => CrossSectionLabel);
        }

        /// <summary>
        /// Keeps volFlowCrossSection.CrossSectionMm2 in step with the view. For a rectangular duct
        /// the area is recomputed first; in both shapes it is then converted to mm², and a round
        /// duct keeps the crossSection it already has.
        /// </summary>
        private void UpdateCrossSection()
        {
            if(pipeDimensionType == PipeDimensionType.CrossSection)
            {
                crossSection = width * height;
            }

            if (shapeUnit == ShapeUnits.mm)
            {
                volFlowCrossSection.CrossSectionMm2 = crossSection;
            }
            else
            {
                // In inches, a 4 in × 5 in duct gives 20 in², written as 12903.2 mm².
                volFlowCrossSection.CrossSectionMm2 = crossSection * FactorSqInchToSqMm;
            }

            RaisePropertyChanged(() => CrossSection);
        }

        #endregion private functions
    }
}
