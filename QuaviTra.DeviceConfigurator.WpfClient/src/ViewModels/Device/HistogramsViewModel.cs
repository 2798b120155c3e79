using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Histograms;

using Microsoft.Extensions.Logging;

using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
  /// <summary>
  /// Provides a histogram category.
  /// </summary>
  internal class HistogramCategoryViewModel
  {
    /// <summary>
    /// Gets or sets the name of the histogram category.
    /// </summary>
    public string? Category { get; set; }

    /// <summary>
    /// Gets or sets the histogram view models of the histogram category.
    /// </summary>
    public required IReadOnlyCollection<HistogramViewModel> HistogramViewModels { get; init; }
  }

  /// <summary>
  /// View Model for <see cref="QuaviTra.DeviceConfigurator.WpfClient.Views.Device.HistogramsView"/>.
  /// </summary>
  internal class HistogramsViewModel : DeviceDetailAuthViewModelBase
  {
    private readonly IDialogService dialogService;
    private readonly IUserInteractionProvider userInteractionProvider;
    private IHistogramFeature? histogramFeature;

    /// <summary>
    /// Initializes a new instance of the <see cref="HistogramsViewModel" /> class.
    /// </summary>
    /// <param name="deviceManager">Manages all recently connected devices.</param>
    /// <param name="auth0Client">The c# client wrapper for the Auth0 api.</param>
    /// <param name="dialogService">The dialog service to interact with the UI.</param>
    /// <param name="userInteractionProvider">Interaction with the User.</param>
    public HistogramsViewModel(IComDeviceManager deviceManager, Auth0ClientService auth0Client,
                               IDialogService dialogService, IUserInteractionProvider userInteractionProvider) : base(deviceManager, auth0Client)
    {
      this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
      this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));

      RefreshCommand = new AsyncCommand(RefreshHistogramViewModels);
      ExportHistogramsCommand = new AsyncCommand(ExportHistogramsCommandHandler);
    }

    /// <inheritdoc/>
    public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
    {
        new HelpTextHeaderLine
        {
          TextResourceKey = LabelKey
        },
        new HelpTextLine
        {
              TextResourceKey = nameof(ResourceStrings.Histograms_Description),
              IsAvailableFunc = () => true
        }
    };

    /// <summary>
    /// Gets or sets the histogram categories.
    /// </summary>
    public IReadOnlyCollection<HistogramCategoryViewModel> HistogramCategories { get; set; }

    /// <summary>
    /// Gets a value indicating whether the current device supports synchonization.
    /// </summary>
    public override bool IsSyncAllowed => false;

    /// <summary>
    /// Gets or sets the command to refresh the histogram view model.
    /// </summary>
    public AsyncCommand RefreshCommand { get; set; }

    /// <summary>
    /// Gets or sets the command to export all histograms.
    /// </summary>
    public AsyncCommand ExportHistogramsCommand { get; set; }

    /// <inheritdoc/>
    protected override string LabelKey => nameof(ResourceStrings.DeviceMenu_Histograms);

    /// <inheritdoc/>
    protected override DeviceFeature[] RequiredDeviceFeatures => [DeviceFeature.Histogram];

    /// <inheritdoc/>
    public override void InitializeViewModel()
    {
    }

    /// <inheritdoc/>
    public override async Task InitializeViewModelAsync()
    {
      await RefreshHistogramViewModels();
    }

    /// <inheritdoc/>
    public override Task SyncConfigurationAsync(ILogger logger)
    {
      return Task.CompletedTask;
    }

    /// <summary>
    /// Refreshes all histogram view models.
    /// </summary>
    private async Task RefreshHistogramViewModels()
    {
      try
      {
        IsLoading = true;

        histogramFeature = await Device!.GetHistogramsAsync();

        // The categories are rebuilt on each refresh; a histogram whose Type has several flags set
        // appears in each matching category.
        HistogramCategories =
        [
          GetHistogramCategory(HistogramType.RH, Strings.Histogram_Title_Probe_RH),
          GetHistogramCategory(HistogramType.T, Strings.Histogram_Title_Probe_T),
          GetHistogramCategory(HistogramType.ElectronicBoard, Strings.Histogram_Title_PCB)
        ];

        // The setter does not raise change notification, so the view is notified here.
        RaisePropertyChanged(() => HistogramCategories);
      }
      finally
      {
        // Any exception propagates to the caller, but the loading indicator is still cleared.
        IsLoading = false;
      }
    }

    /// <summary>
    /// Gets the histogram category.
    /// </summary>
    /// <param name="typeBits">The <see cref="HistogramType"/> should be assigned to this category.</param>
    /// <param name="categoryTitle">The title of the category.</param>
    /// <returns>An <see cref="HistogramCategoryViewModel"/>.</returns>
    private HistogramCategoryViewModel GetHistogramCategory(HistogramType typeBits, string categoryTitle)
    {
      return new HistogramCategoryViewModel
      {
        Category = categoryTitle,
        HistogramViewModels = histogramFeature!.Histograms.Where(x => x.Type.HasFlag(typeBits)).Select(x => new HistogramViewModel(x, dialogService, RefreshHistogramViewModels)).ToArray()
      };
    }

    /// <summary>
    /// Handles the export histogram command.
    /// </summary>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Exception gets visualized")]
    private async Task ExportHistogramsCommandHandler()
    {
      var folderPath = await userInteractionProvider.GetFolderAsync().ConfigureAwait(true);

      if (folderPath != null)
      {
        try
        {
          IsLoading = true;

          // Uses the feature from the last refresh; IOException is shown with its message, any
          // other exception in the exception dialog.
          await histogramFeature!.Export(folderPath, Device!.SerialNumber.Value).ConfigureAwait(true);

          await dialogService.OpenInformationDialogAsync(Strings.DeviceInformation_ExportSuccess).ConfigureAwait(true);
        }
        catch (IOException ex)
        {
          await dialogService.OpenInformationDialogAsync(Strings.Histograms_ExportFailed + Environment.NewLine + ex.Message).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
          await dialogService.OpenExceptionDialogAsync(ex).ConfigureAwait(true);
        }
        finally
        {
          IsLoading = false;
        }
      }
    }
  }
}
