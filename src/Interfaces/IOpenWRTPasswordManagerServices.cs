/*
 * Declares the lookup that maps a caller's xAuthUser to login credentials.
 */
using Prireto.Common.Core;
using Prireto.Integration.OpenWRT.Domain;

namespace Prireto.Integration.OpenWRT.Interfaces
{
    public interface IOpenWRTPasswordManagerServices
    {
        AuthCredentials GetCredentials(string xAuthUser);
    }
}
