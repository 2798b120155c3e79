/*
 * Keeps the settings as indented JSON in a single file inside a PCS10 folder under the user's
 * local application data. Reading creates that folder, so saving relies on a read having happened
 * first.
 */
using System.Text.Json;

namespace QuaviTra.DeviceConfigurator.WpfClient.Settings
{
    public class LocalFileSettingsStorage : ISettingsStorage
    {
        private const string ApplicationSettingsFileName = "appSettings.pcs";

        readonly JsonSerializerOptions options = new() { WriteIndented = true };

        public static string ApplicationDataPath
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "PCS10"
                    );
            }
        }

        public async Task<ApplicationSettings?> GetApplicationSettingsAsync()
        {
            Directory.CreateDirectory(ApplicationDataPath);

            var file = Path.Combine(ApplicationDataPath, ApplicationSettingsFileName);
            if (!File.Exists(file))
            {
                // No file yet means a first start; LoadAsync then writes defaults.
                return null;
            }
            var contents = await File.ReadAllTextAsync(file);
            // Malformed content throws JsonException here, which this class does not catch.
            return JsonSerializer.Deserialize<ApplicationSettings>(contents);
        }

        public async Task SaveApplicationSettingsAsync(ApplicationSettings applicationSettings)
        {
            // Overwrites the whole file; does not create the folder.
            await File.WriteAllTextAsync(Path.Combine(ApplicationDataPath, ApplicationSettingsFileName), JsonSerializer.Serialize(applicationSettings, options));
        }
    }
}
