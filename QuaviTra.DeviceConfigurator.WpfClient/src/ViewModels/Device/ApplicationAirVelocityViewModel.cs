using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Represents a view model for a device application which calculates the air velocity
    /// </summary>
    public class ApplicationAirVelocityViewModel : ApplicationMediumDensityViewModelBase<ApplicationAirVelocityViewModel, ApplicationAirVelocity>
    {
        /// <summary>
        /// Receives the chosen tube shape so the choice persists between sessions; the constructor
        /// reads it back to preset ShapeRound.
        /// </summary>
        private readonly ApplicationSettings applicationSettings;
        private readonly ApplicationAirVelocity airVelocity;
        private float crossSection;
        private float diameter;
        private float width;
        private float height;
        private float kFactor;
        private TubeShape tubeShape;
        private ShapeUnits shapeUnit;
        /// <summary>
        /// Conversion constants between display units and the device unit (m²). 1 inch = 25.4 mm,
        /// so 1 in² = 0.00064516 m², and 1 m² = 1,000,000 mm².
        /// </summary>
        private const float FactorInchToMm = 25.4f;
        private const float FactorSqInchToSqM = 0.00064516f;
        private const float FactorSqMtoSqMm = 1000 * 1000f;
        private const float FactorSqMmtoSqM = 1 / FactorSqMtoSqMm;
        /// <summary>
        /// Input limits for a single dimension, given in mm and derived for inches. Example: 1 mm /
        /// 25.4 = about 0.039 in, 10000 mm / 25.4 = about 393.7 in.
        /// </summary>
        private const float MinInputMm = 1f;
        private const float MaxInputMm = 10000f;
        private const float MinInputInch = MinInputMm / FactorInchToMm;
        private const float MaxInputInch = MaxInputMm / FactorInchToMm;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationAirVelocityViewModel"/> class.
        /// </summary>
        /// <param name="airVelocity">The air velocity application.</param>
        /// <param name="applicationSettings">The application settings.</param>
        /// <exception cref="System.ArgumentNullException">airVelocity or applicationSettings is null.</exception>
        public ApplicationAirVelocityViewModel(ApplicationAirVelocity airVelocity, ApplicationSettings applicationSettings)
            : base(airVelocity)
        {
            this.airVelocity = airVelocity ?? throw new ArgumentNullException(nameof(airVelocity));
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
            kFactor = airVelocity.KFactor;
            // The device stores the area in m², while the view model always starts in mm, so the
            // area is scaled to mm² here. Example: 0.01 m² becomes 10000 mm².
            crossSection = airVelocity.AreaCrossSectionM2 * FactorSqMtoSqMm;
            shapeUnit = ShapeUnits.mm;
            // Both shapes are preset from the same area so that switching shapes keeps the area
            // unchanged. Example: 10000 mm² gives a diameter of about 112.8 mm, or a 100 x 100 mm
            // square.
            diameter = MathF.Sqrt(4 * crossSection / MathF.PI);
            width = MathF.Sqrt(crossSection);
            height = width;
            // This runs after the dimensions are set because the setter recalculates the area and
            // writes it back to the device from diameter, width and height.
            ShapeRound = applicationSettings.TubeShape == TubeShape.Round;
        }

        /// <summary>
        /// Gets the cross section (in mm²).
        /// </summary>
        /// <value>
        /// The cross section (in mm²).
        /// </value>
        public float CrossSection => crossSection;

        /// <summary>
        /// Gets the cross section label (depending on the selected shape unit).
        /// </summary>
        /// <value>
        /// The cross section label.
        /// </value>
        public string CrossSectionLabel => FromTranslation(shapeUnit == ShapeUnits.inch ? "SqInch" : "SqMm", nameof(CrossSectionLabel));

        /// <summary>
        /// Gets the input lower bound (based on the selected shape unit).
        /// </summary>
        /// <value>
        /// The input lower bound.
        /// </value>
        public float InputLowerBound => shapeUnit == ShapeUnits.mm ? MinInputMm : MinInputInch;

        /// <summary>
        /// Gets the input upper bound (based on the selected shape unit).
        /// </summary>
        /// <value>
        /// The input upper bound.
        /// </value>
        public float InputUpperBound => shapeUnit == ShapeUnits.mm ? MaxInputMm : MaxInputInch;

        /// <summary>
        /// Gets or sets the diameter value (depending on the selected shape unit).
        /// </summary>
        /// <value>
        /// The diameter value.
        /// </value>
        [DynamicRangeValidation(nameof(InputLowerBound), nameof(InputUpperBound), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public float Diameter
        {
            get
            {
                return diameter;
            }
            set
            {
                // Each dimension setter recalculates the area and pushes it to the device only
                // when the value actually changed.
                if (TrackSetProperty(ref diameter, value, nameof(Diameter)))
                {
                    UpdateCrossSection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the width value (depending on the selected shape unit).
        /// </summary>
        /// <value>
        /// The width value.
        /// </value>
        [DynamicRangeValidation(nameof(InputLowerBound), nameof(InputUpperBound), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                if (TrackSetProperty(ref width, value, nameof(Width)))
                {
                    UpdateCrossSection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the height value (depending on the selected shape unit).
        /// </summary>
        /// <value>
        /// The height value.
        /// </value>
        [DynamicRangeValidation(nameof(InputLowerBound), nameof(InputUpperBound), ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                if (TrackSetProperty(ref height, value, nameof(Height)))
                {
                    UpdateCrossSection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the k factor value.
        /// </summary>
        /// <value>
        /// The k factor value.
        /// </value>
        [Range(0, 100000, ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = "DefaultRangeValidationMessage")]
        public float KFactor
        {
            get
            {
                return kFactor;
            }
            set
            {
                if (TrackSetProperty(ref kFactor, value, nameof(KFactor)))
                {
                    airVelocity.KFactor = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the shape is round.
        /// </summary>
        /// <value>
        /// <c>true</c> if the shape is round; otherwise, <c>false</c> if the shape is rectangular.
        /// </value>
        public bool ShapeRound
        {
            get
            {
                return tubeShape == TubeShape.Round;
            }
            set
            {
                // Switching the shape recalculates the area from the other set of dimensions, so
                // the device area changes even when no dimension is edited.
                var newTubeShape = value == true ? TubeShape.Round : TubeShape.Square;
                if (TrackSetProperty(ref tubeShape, newTubeShape, nameof(ShapeRound)))
                {
                    UpdateCrossSection();
                    applicationSettings.TubeShape = newTubeShape;
                }
            }
        }

        /// <summary>
        /// Gets or sets the shape unit.
        /// </summary>
        /// <value>
        /// The shape unit.
        /// </value>
        public ShapeUnits ShapeUnit
        {
            get
            {
                return shapeUnit;
            }
            set
            {
                // SetProperty is used here instead of TrackSetProperty, so changing the display
                // unit alone is not recorded as a changed setting, although the recalculated area
                // is written to the model.
                if (SetProperty(ref shapeUnit, value, nameof(ShapeUnit)))
                {
                    ShapeUnitUpdated();
                }
            }
        }

        protected override string NameKey => "Applications_AirVelocity";

        /// <summary>
        /// Rescales the stored dimensions into the new unit, in place. This assumes there are only
        /// two units, so any value other than inch is treated as a change back to mm.
        /// </summary>
        private void ShapeUnitUpdated()
        {
            if (shapeUnit == ShapeUnits.inch)
            {
                width /= FactorInchToMm;
                height /= FactorInchToMm;
                diameter /= FactorInchToMm;
            }
            else
            {
                width *= FactorInchToMm;
                height *= FactorInchToMm;
                diameter *= FactorInchToMm;
            }
            // The area is recalculated in the new unit's square measure. The value sent to the
            // device stays the same apart from float rounding.
            UpdateCrossSection();
            // The bounds are raised before the dimensions so that validation of the rescaled
            // values runs against the new unit's limits.
            RaisePropertyChanged(() => InputLowerBound);
            RaisePropertyChanged(() => InputUpperBound);
            RaisePropertyChanged(() => Width);
            RaisePropertyChanged(() => Height);
            RaisePropertyChanged(() => Diameter);
            RaisePropertyChanged(() => CrossSectionLabel);
        }

        /// <summary>
        /// Computes the area in the current display unit's square measure and then converts it to
        /// m² for the device. Example: a 100 x 200 mm duct gives 20000 mm², which is 0.02 m².
        /// </summary>
        private void UpdateCrossSection()
        {
            crossSection = tubeShape == TubeShape.Round ? 
                diameter * diameter * MathF.PI / 4 : 
                width * height;
            if (shapeUnit == ShapeUnits.mm)
            {
                airVelocity.AreaCrossSectionM2 = crossSection * FactorSqMmtoSqM;
            }
            else
            {
                airVelocity.AreaCrossSectionM2 = crossSection * FactorSqInchToSqM;
            }
            RaisePropertyChanged(() => CrossSection);
        }
    }
}
