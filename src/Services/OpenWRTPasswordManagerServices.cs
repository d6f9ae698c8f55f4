/*
 * Resolves the username and password for an incoming auth user from the provided settings. For the
 * EMANGO server, the credentials are derived from the user name itself. For any other server, the
 * matching registered user is looked up, falling back to the DEFAULT entry. Missing settings, or
 * no matching entry, end in an exception.
 */
using System;
using System.Linq;
using Prireto.Integration.OpenWRT.Domain;
using Prireto.Integration.OpenWRT.Interfaces;

namespace Prireto.Integration.OpenWRT.Services;

public class OpenWRTPasswordManagerServices : IOpenWRTPasswordManagerServices
{
    private readonly IOpenWRTServicesSettingsProvider _settingsProvider;

    public OpenWRTPasswordManagerServices(IOpenWRTServicesSettingsProvider settingsProvider)
    {
        _settingsProvider = settingsProvider;
    }

    public AuthCredentials GetCredentials(string xAuthUser)
    {
        var setting = _settingsProvider.Get();
        var serverName = setting?.ServerName;
        var registeredUser = new OpenWRTRegisteredUser();
        {
            if (setting is null)
            {
                throw new Exception("User settings not found");
            }

            // The lookup is an exact, case-sensitive match on XAuthUser, and FirstOrDefault takes
            // the first entry if names repeat.
            if (serverName != "EMANGO")
            {
                registeredUser = setting.RegisteredUser?.FirstOrDefault(x => x.XAuthUser == xAuthUser);
                if (registeredUser is null)
                {
                    registeredUser = setting.RegisteredUser?.FirstOrDefault(x => x.XAuthUser == "DEFAULT");
                    if (registeredUser is null)
                    {
                        throw new Exception("User settings not found");
                    }
                }
            }
        }

        if (serverName == "EMANGO")
        {
            // Example: user "KEYalice" with OperatorKey "KEY" yields the fixed prefix followed by
            // "alice"; Replace strips every occurrence of the key, not just a leading one.
            return new AuthCredentials
            {
                Username = xAuthUser,
                Password = "<PASSWORD_PREFIX>" + xAuthUser.Replace(setting.OperatorKey, string.Empty)
            };
        }

        // registeredUser is non-null here, because the non-EMANGO path throws when neither the
        // named nor the DEFAULT entry is found.
        return new AuthCredentials { Username = registeredUser.Username, Password = registeredUser.Password };
    }
}
