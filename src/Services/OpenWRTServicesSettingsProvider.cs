using Prireto.Common.Core.Utils;
using Prireto.Integration.OpenWRT.Domain;

namespace Prireto.Integration.OpenWRT.Services;

/// <summary>
/// Reads the settings from a JSON file on every Get(), so a changed file takes effect on the next
/// call.
/// </summary>
public class OpenWRTServicesSettingsProvider : IOpenWRTServicesSettingsProvider
{
    private readonly string _settingsFilePath;

    public OpenWRTServicesSettingsProvider(string settingsFilePath)
    {
        _settingsFilePath = settingsFilePath;
    }

    public OpenWRTServicesSettings Get()
    {
        return MTJsonConvert.DeserializeObject<OpenWRTServicesSettings>(File.ReadAllText(_settingsFilePath))!;
    }
}
