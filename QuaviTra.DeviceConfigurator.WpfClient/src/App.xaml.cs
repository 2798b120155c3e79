/*
 * Starts the WPF application by reading appsettings.json, building the dependency-injection
 * container and loading saved settings. It then either runs a command-line firmware update and
 * exits, or sets the theme, logging, messenger subscriptions and main window. The order in
 * OnStartup matters: Configuration must exist before ConfigureServices reads sections from it, and
 * the provider must be built before settings, logging and the messenger can be resolved. As a
 * messenger receiver, App changes the main window's close behavior and keeps at most one help
 * window open. An exception escaping startup shows a message box and exits with code 1.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommandLine;
using QuaviTra.Downloader;
using QuaviTra.DeviceConfigurator.WpfClient.CommandLine;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.OEM;
using QuaviTra.DeviceConfigurator.WpfClient.Options;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog;
using QuaviTra.DeviceConfigurator.WpfClient.Windows;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Devices;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using NLog.Extensions.Logging;
using softaware.ViewPort.Messaging;

namespace QuaviTra.DeviceConfigurator.WpfClient
{
    public partial class App : IReceiver<SetApplicationCloseBehaviorMessage>,
                               IReceiver<ShowHelpMessage>,
                               IReceiver<BreadCrumbViewModelChanged>
    {
        /// <summary>
        /// Read for the version used by the update check and scanned for view-model types to
        /// register.
        /// </summary>
        private static readonly Assembly AppAssembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// Lets only one exception dialog open at a time. Exceptions raised while a dialog is open
        /// are still marked handled but are not shown.
        /// </summary>
        private bool isShowingError;

        /// <summary>
        /// Set in OnStartup and disposed in OnExit, so it is null before startup has built it.
        /// </summary>
        public ServiceProvider ServiceProvider { get; private set; }
        public IConfiguration Configuration { get; private set; }

        /// <summary>
        /// The assembly version, which the update check compares against the online release.
        /// </summary>
        public Version Version { get; set; }
        /// <summary>
        /// The single help window currently shown, or null. It is replaced or closed by the
        /// messages below.
        /// </summary>
        private HelpWindow HelpWindow { get; set; }

        public void Receive(SetApplicationCloseBehaviorMessage message)
        {
            // The message is ignored unless the main window is a MainWindow, whose OnClosing reads
            // this value.
            if (Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.CloseBehavior = message.CloseBehavior;
            }
        }

        public void Receive(ShowHelpMessage message)
        {
            // Any previous help window is closed first, so a new message replaces it instead of
            // stacking. A message with a null view model only closes it.
            this.HelpWindow?.Close();
            this.HelpWindow = null;
            if (message.HelpTextViewModel != null)
            {
                // Owning the window by the main window keeps it above the main window and closes
                // it along with it.
                this.HelpWindow = new HelpWindow()
                {
                    DataContext = message.HelpTextViewModel,
                    Owner = App.Current.MainWindow
                };
                this.HelpWindow.Show();
            }
        }

        public void Receive(BreadCrumbViewModelChanged message)
        {
            // Navigating to another breadcrumb closes the help window so it never shows text for
            // the previous page.
            this.HelpWindow?.Close();
            this.HelpWindow = null;
        }

        /// <summary>
        /// Runs the callback synchronously on the UI thread after aligning that thread's cultures
        /// with the WPFLocalizeExtension culture chosen in MainWindow. The default thread cultures
        /// are set too, so threads created afterwards inherit it.
        /// </summary>
        public static void CultureAwareDispatcherInvoke(Action callback)
        {
            App.Current.Dispatcher.Invoke(() =>
            {
                // Cultures are overwritten only when either one differs from the localization
                // culture.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture != WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture ||
                    System.Threading.Thread.CurrentThread.CurrentCulture != WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture)
                {
                    System.Globalization.CultureInfo.CurrentCulture = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture;
                    System.Globalization.CultureInfo.CurrentUICulture = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture;

                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture;
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture;
                }
                // A null callback is allowed; the call then only synchronizes the culture.
                callback?.Invoke();
            });
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Disposing the provider also disposes disposable singletons it created, such as the
            // device managers.
            this.ServiceProvider?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// An override, so it must be async void: no caller observes its exceptions, and the
        /// try/catch is what reports startup failures.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Must run first, because ConfigureServices binds options from this configuration.
                this.ConfigureAppSettings();

                this.Version = AppAssembly.GetName().Version;

                var services = new ServiceCollection();
                this.ConfigureServices(services);
                this.ServiceProvider = services.BuildServiceProvider();

                var appSettings = this.ServiceProvider.GetRequiredService<ApplicationSettings>();
                // Settings are loaded before the command-line check, because the EnableCLI flag
                // comes from them.
                await appSettings.LoadAsync();

                // The command-line path needs both the flag and at least one argument. With no
                // arguments the normal UI starts even when the flag is enabled.
                if (appSettings.FWUpdateDevSettings?.EnableCLI == true && e.Args?.Length > 0)
                {
                    // Captures the parser's help and error text so it can be shown in a message
                    // box.
                    StringWriter parserHelpWriter = new();
                    Parser parser = new(with =>
                    {
                        with.HelpWriter = parserHelpWriter;
                    });

                    // Stays null when parsing fails. After the warning is shown, startup then
                    // continues into the normal UI.
                    CmdBase runCmd = null;
                    parser.ParseArguments<FwUpdateCmdOptions>(e.Args).
                           WithParsed(o =>
                           {
                               // The firmware update options are bound straight from
                               // configuration, not through IOptions.
                               runCmd = new FwUpdateCmd()
                               {
                                   Options = o,
                                   FwUpdateAppOptions = Configuration.GetSection("FirmwareUpdateOptions").Get<FirmwareUpdateOptions>()
                               };
                           }).
                           WithNotParsed(errors =>
                           {
                               MessageBox.Show(parserHelpWriter.ToString(), "Command line arguments", MessageBoxButton.OK, MessageBoxImage.Warning);
                           });

                    if (runCmd != null)
                    {
                        await runCmd.RunAsync();
                        // The main window is never shown on this path.
                        Current.Shutdown();
                        return;
                    }
                }

                // Runs before MainWindow is resolved, because its constructor reads styles from
                // these application resources.
                this.SetTheme();

                NLog.LogManager.Setup().LoadConfigurationFromSection(this.Configuration, "NLog");
                // Hands the NLog-backed factory registered in ConfigureServices to the
                // communication library's logging.
                QuaviTra.NetStd.Communication.Logging.LogManager.SetLoggerFactory(
                    this.ServiceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>());

                var messenger = this.ServiceProvider.GetRequiredService<IMessenger>();
                messenger.Register<SetApplicationCloseBehaviorMessage>(this);
                messenger.Register<ShowHelpMessage>(this);
                messenger.Register<BreadCrumbViewModelChanged>(this);

                // Attached only after the command-line path. Earlier exceptions reach the catch
                // block below instead.
                Current.DispatcherUnhandledException += this.UnhandledExceptionHandler;

                // MainWindow and the view models are transient, so each resolve creates a new
                // instance.
                var mainWindow = this.ServiceProvider.GetRequiredService<MainWindow>();
                var mainViewModel = this.ServiceProvider.GetRequiredService<MainViewModel>();

                LocalizationProvider.Setup();

                // OnStartup runs on the UI thread, so this Invoke executes the port scan inline
                // before the window is shown.
                Current.Dispatcher.Invoke(() =>
                {
                    mainViewModel.DeviceSelectionViewModel.PortScan();
                });
                mainWindow.DataContext = mainViewModel;
                mainWindow.Show();
                // The async lambda yields a Task that is awaited, so the update check runs only
                // after the window is visible.
                await Current.Dispatcher.Invoke(async () =>
                {
                    try
                    {
                        await this.CheckForAppDownloadsAsync();
                    }
                    catch (Exception updateExc)
                    {
                        // The application is already running, so a failed update check must not end it.
                        NLog.LogManager.GetCurrentClassLogger().Warn(updateExc, "Update check failed.");
                    }
                });
            }
            catch (Exception exc)
            {
                // Only one level of inner exception is appended. An outer "A" wrapping inner "B"
                // shows "A", a newline and "B"; deeper causes are dropped.
                var errorMessage = exc.Message;
                if (!string.IsNullOrEmpty(exc.InnerException?.Message))
                {
                    errorMessage += Environment.NewLine + exc.InnerException.Message;
                }

                MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Current.Shutdown(1);
            }
        }

        private void ConfigureAppSettings()
        {
            // The file is looked up in the current working directory. If it is missing, Build
            // throws, and OnStartup reports the error and exits.
            this.Configuration = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                .Build();
        }

        private void ConfigureServices(IServiceCollection services)
        {
            // Registers IHttpClientFactory, which hands out a new HttpClient on each resolve.
            services.AddHttpClient();

            services.AddTransient<MainWindow>();

            // Every concrete class whose full name starts with the ViewModels namespace is
            // registered under its own type. This includes sub-namespaces such as
            // ViewModels.Dialog.
            foreach (var typeInfo in AppAssembly.DefinedTypes.Where(
                             a => a.IsClass && !a.IsAbstract && a.FullName.StartsWith("QuaviTra.DeviceConfigurator.WpfClient.ViewModels")))
            {
                services.AddTransient(typeInfo.UnderlyingSystemType);
            }

            // The factory runs once, on first resolve. ShowEmulationDevices is read at that
            // moment, and later changes to the setting are not seen.
            services.AddSingleton<EEDeviceManager>(serviceProvider =>
            {
                var httpClient = serviceProvider.GetRequiredService<HttpClient>();
                // The 300 ms timeout affects only this client instance, because each resolve gets
                // its own HttpClient.
                httpClient.Timeout = TimeSpan.FromMilliseconds(300);

                return new EEDeviceManager(
                    serviceProvider.GetRequiredService<Settings.ApplicationSettings>().ShowEmulationDevices,
                    httpClient,
                    false);
            });
            services.AddSingleton<QuaviTra.DeviceConfigurator.Services.Interfaces.IComDeviceManager, QuaviTra.DeviceConfigurator.Services.ComDeviceManager>();
            services.AddSingleton<IMessenger, Messenger>();

            // These sections are bound lazily and read through IOptions when first requested.
            services.Configure<FirmwareUpdateOptions>(this.Configuration.GetSection("FirmwareUpdateOptions"));
            services.Configure<AppDownloaderOptions>(this.Configuration.GetSection("AppDownloaderOptions"));
            services.Configure<Auth0Options>(this.Configuration.GetSection("Auth0Options"));

            // Storage is transient but ApplicationSettings is a singleton, so one settings object
            // is shared app-wide.
            services.AddTransient<ISettingsStorage, LocalFileSettingsStorage>();
            services.AddSingleton<ApplicationSettings>();

            services.AddSingleton<DeviceService>();
            services.AddSingleton<IDialogService, DialogService>();
            services.AddSingleton<QuaviTra.DeviceConfigurator.Services.Interfaces.ISyncDeviceConfiguration, QuaviTra.DeviceConfigurator.Services.SyncManager>();
            services.AddSingleton<UserInteraction.IUserInteractionProvider, UserInteraction.UserInteractionProvider>();
            services.AddSingleton<Auth0WebView2Service>();
            services.AddSingleton<Auth0ClientService>();

            // Supplies the ILoggerFactory that OnStartup passes to the communication library.
            services.AddLogging(builder =>
            {
                builder.AddNLog();
            });
        }

        private async void UnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Set before the first await, because the dispatcher reads it as soon as the handler
            // yields. Without it, the exception would end the application.
            e.Handled = true;

            if (this.isShowingError == false)
            {
                this.isShowingError = true;
                await this.ServiceProvider.GetService<IDialogService>().OpenDialogAsync(new ExceptionDialogViewModel(e.Exception));
                // Cleared only after the dialog closes, which allows the next exception to be
                // shown.
                this.isShowingError = false;
            }
        }

        private async Task CheckForAppDownloadsAsync()
        {
            var options = this.ServiceProvider.GetRequiredService<IOptions<AppDownloaderOptions>>()?.Value;
            var downloader = new AppDownloader(options.OnlineUpdateUrl, options.LocalPath);

            // The app id comes from OEMLoader, so OEM builds look for updates of their own app.
            var updateInfo = await downloader.CheckForAppUpdateAsync(OEMLoader.Instance.AppIdForUpdate, this.Version, options.ContainerName);
            if (updateInfo.FoundNewVersion)
            {
                // The update dialog appears only when a newer version was found.
                await this.ServiceProvider.GetRequiredService<IDialogService>().OpenUpdateVersionDialogAsync(downloader, updateInfo);
            }
        }

        /// <summary>
        /// Applies only to OEM builds. The default theme dictionary is swapped for the OEM's
        /// AppTheme.xaml, and the custom color theme for one built from that file's Primary and
        /// Secondary colors. For other builds nothing changes.
        /// </summary>
        private void SetTheme()
        {
            // SingleOrDefault expects at most one match and throws if there are two.
            var eeTheme = this.Resources.MergedDictionaries.SingleOrDefault(x => x.Source?.OriginalString == "Resources/QuaviTraTheme.xaml");
            var oemCulture = this.Resources.MergedDictionaries.SingleOrDefault(x => x is CustomColorTheme);

            ResourceDictionary oemTheme = null;
            CustomColorTheme primaryTheme = null;

            if (OEMLoader.Instance.IsOEM)
            {
                // The path is built from the OEM name. For a name "Foo", it is
                // "/QuaviTra.DeviceConfigurator.WpfClient;component/OEM/Foo/AppTheme.xaml".
                oemTheme = LoadComponent(new Uri("/QuaviTra.DeviceConfigurator.WpfClient;component/OEM/" + OEMLoader.Instance.OEMName + "/AppTheme.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                primaryTheme = new CustomColorTheme
                {
                    BaseTheme = BaseTheme.Light,
                    PrimaryColor = oemTheme["Primary"] as System.Windows.Media.Color?,
                    SecondaryColor = oemTheme["Secondary"] as System.Windows.Media.Color?
                };
            }

            // Lookups prefer later merged dictionaries, so the OEM theme at index 0 can still be
            // overridden by the dictionaries after it.
            if (eeTheme != null && oemTheme != null)
            {
                this.Resources.MergedDictionaries.Remove(eeTheme);
                this.Resources.MergedDictionaries.Insert(0, oemTheme);
            }

            if (oemCulture != null && primaryTheme != null)
            {
                this.Resources.MergedDictionaries.Remove(oemCulture);
                this.Resources.MergedDictionaries.Insert(1, primaryTheme);
            }
        }
    }
}
