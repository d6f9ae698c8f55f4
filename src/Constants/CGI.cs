/*
 * Holds the relative CGI endpoint path and the router shell commands, given with absolute paths,
 * for system log, kernel log and modem queries.
 */
namespace Prireto.Integration.OpenWRT.Constants
{
    public static class CGI
    {
        public const string CGI_BASE_URL = "cgi-bin/cgi-exec";
        public const string COMMAND_SYSTEM_LOGREAD = "/sbin/logread -e ^";
        public const string COMMAND_SYSTEM_DMESG = "/bin/dmesg -r";
        public const string COMMAND_MMCLI_LJ = "/usr/bin/mmcli -L -J";
        public const string COMMAND_MMCLI = "/usr/bin/mmcli";
    }
}
