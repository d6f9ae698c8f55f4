/*
 * Declares the single source of OpenWRTServicesSettings for the services.
 */
using Prireto.Integration.OpenWRT.Domain;

namespace Prireto.Integration.OpenWRT.Services
{
    public interface IOpenWRTServicesSettingsProvider
    {
        OpenWRTServicesSettings Get();
    }
}
