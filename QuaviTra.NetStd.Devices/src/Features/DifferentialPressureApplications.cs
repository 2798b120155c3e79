/*
 * Maps the device's differential-pressure settings onto a set of application objects. Reading
 * fetches the k-factor, medium density, cross-section area and filter limits. It copies each value
 * into every available application that exposes that parameter, then resolves the selected
 * application from a mode-configuration byte. Writing sends only the parameters of the selected
 * application, then stores its Id in that same mode byte. AvailableApplications must be assigned
 * before either call.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
  internal class DifferentialPressureApplications : IDifferentialPressureApplications, IDeviceFeature
  {
    public DeviceFeature Type => DeviceFeature.DifferentialPressureApplications;
    /// <summary>
    /// This property is static, so it is shared by all instances and by TryGetApplicationIdAsync.
    /// Changing it moves the mode index for every one of them.
    /// </summary>
    public static byte EE31_0xD5_Idx { get; set; } = 1;

    public IReadOnlyCollection<IDifferentialPressureApplication> AvailableApplications { get; set; } = null!;
    public IDifferentialPressureApplication SelectedApplication { get; set; } = null!;

    /// <summary>
    /// Returns null when the command fails. It returns VolumeFlowRate when the byte is not a
    /// defined ApplicationId, and otherwise returns the byte cast to ApplicationId.
    /// </summary>
    public static async Task<ApplicationId?> TryGetApplicationIdAsync(IEE31Protocol ee31)
    {
      var result = await ee31.GetModeConfAsync(new GetModeConfCmdParams(EE31_0xD5_Idx));
      if (result.Code == EECmdResultCode.Success)
      {
        if (!Enum.IsDefined(typeof(ApplicationId), result.Value.Byte))
          return ApplicationId.VolumeFlowRate; //the default...
        return (ApplicationId)result.Value.Byte;
      }

      return null;
    }

    /// <summary>
    /// All four parameter groups are fetched whether or not any application uses them. A failed
    /// fetch throws before any application is updated.
    /// </summary>
    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
      var kFactor = await ee31.GetKFactorAsync();
      kFactor.ThrowOnFailure();
      var mediumDensity = await ee31.GetMediumDensityAsync();
      mediumDensity.ThrowOnFailure();
      var crossSection = await ee31.GetAreaCrossSectionAsync();
      crossSection.ThrowOnFailure();
      var filterValues = await ee31.GetFilterLimitAsync();
      filterValues.ThrowOnFailure();

      foreach (var app in AvailableApplications)
      {
        if (app is IApplicationKFactor hasKFactor)
          hasKFactor.KFactor = kFactor.KFactor;
        if (app is IApplicationMediumDensity hasMediumDensity)
          hasMediumDensity.MediumDensity = mediumDensity.MediumDensity;
        if (app is IApplicationMediumDensityWithStdConditions hasStandardConditions)
        {
          // For example, with StandardMediumDensity 1.2 and a device value of 1.20005, the
          // difference of 0.00005 is below 0.0001. StandardConditions becomes true and
          // MediumDensity is set to exactly 1.2. This overrides the assignment on the line just
          // before.
          hasStandardConditions.StandardConditions = Math.Abs(mediumDensity.MediumDensity - hasStandardConditions.StandardMediumDensity) < 0.0001;
          hasStandardConditions.MediumDensity = hasStandardConditions.StandardConditions
            ? hasStandardConditions.StandardMediumDensity
            : mediumDensity.MediumDensity;
        }
        if (app is IApplicationAreaCrossSection hasCrossSection)
          hasCrossSection.AreaCrossSectionM2 = crossSection.AreaCrossSection;
        if (app is IApplicationFilterValues hasFilterValues)
        {
          hasFilterValues.FilterChangeValuePa = filterValues.FilterChangeValue;
          hasFilterValues.FilterNewValuePa = filterValues.FilterNewValue;
        }
      }

      var selection = await ee31.GetModeConfAsync(new GetModeConfCmdParams(EE31_0xD5_Idx));
      selection.ThrowOnFailure();
      // SingleOrDefault leaves the selection null when no available application matches the byte,
      // and it throws if two applications share that Id.
      SelectedApplication = AvailableApplications.SingleOrDefault(x => (byte)x.Id == selection.Value.Byte)!;
    }

    /// <summary>
    /// Parameters belonging to applications that are not selected are never sent. Nullable locals
    /// record which setters apply, and each command throws on failure before the next one runs.
    /// </summary>
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
      float? kFactor = null;
      float? mediumDensity = null;
      float? areaCrossSectionM2 = null;
      float? filterChange = null;
      float? filterNew = null;

      if (SelectedApplication is IApplicationKFactor hasKFactor)
        kFactor = hasKFactor.KFactor;
      if (SelectedApplication is IApplicationMediumDensity hasMediumDensity)
        mediumDensity = hasMediumDensity.MediumDensity;
      // With standard conditions set, StandardMediumDensity is sent in place of the value taken
      // from MediumDensity just above.
      if (SelectedApplication is IApplicationMediumDensityWithStdConditions hasStandardConditions)
        mediumDensity = hasStandardConditions.StandardConditions
          ? hasStandardConditions.StandardMediumDensity
          : hasStandardConditions.MediumDensity;
      if (SelectedApplication is IApplicationAreaCrossSection hasCrossSection)
        areaCrossSectionM2 = hasCrossSection.AreaCrossSectionM2;

      if (SelectedApplication is IApplicationFilterValues hasFilterValues)
      {
        filterChange = hasFilterValues.FilterChangeValuePa;
        filterNew = hasFilterValues.FilterNewValuePa;
      }

      if (kFactor != null)
      {
        var kFactorResult = await ee31.SetKFactorAsync(new SetKFactorCmdParams(kFactor.Value));
        kFactorResult.ThrowOnFailure();
      }

      if (mediumDensity != null)
      {
        var densityResult = await ee31.SetMediumDensityAsync(new SetMediumDensityCmdParams(mediumDensity.Value));
        densityResult.ThrowOnFailure();
      }

      if (areaCrossSectionM2 != null)
      {
        var crossSectionResult = await ee31.SetAreaCrossSectionAsync(new SetAreaCrossSectionCmdParams(areaCrossSectionM2.Value));
        crossSectionResult.ThrowOnFailure();
      }

      // The filter limits travel in one command, so they are written only when both values are
      // present.
      if (filterChange != null && filterNew != null)
      {
        var filterLimitResult = await ee31.SetFilterLimitAsync(new SetFilterLimitCmdParams(filterChange.Value, filterNew.Value));
        filterLimitResult.ThrowOnFailure();
      }

      // The selection is written last, after all of its parameters have been stored successfully.
      var result = await ee31.SetModeConfAsync(new SetModeConfCmdParams(EE31_0xD5_Idx, new EE31Value { Byte = (byte)SelectedApplication.Id }));
      result.ThrowOnFailure();
    }
  }
}
