/*
 * Gathers the constants shared by the OpenWRT integration: the ubus endpoint and port, reply
 * words, timeouts, the landing-page folder, error messages, and the ubus service and method names
 * placed into JSON-RPC calls. Each one is compile-time const, so its value is inlined into any
 * assembly that uses it and only takes effect there after that assembly is rebuilt.
 */
namespace Prireto.Integration.OpenWRT.Constants
{
    public static class OpenWRT
    {
        public const string SERVER_NAME_EMANGO = "EMANGO";
        public const string USERNAME_ROOT = "root";
        public const string UBUS_TEST_VCG_IP = "203.0.113.3";
        public const string UBUS_DEFAULT_XAUTHUSER = "DEFAULT";

        /// <summary>
        /// Relative path of the ubus JSON-RPC endpoint; it has no leading slash, so it is joined
        /// onto a host base address rather than used on its own.
        /// </summary>
        public const string UBUS_BASE_URL = "ubus";
        public const int UBUS_DEFAULT_PORT = 80;

        public const string UBUS_EMPTY_SESSION = "00000000000000000000000000000000";
        public const string UBUS_SUCCESS = "Success";
        public const string UBUS_YES = "Yes";
        public const string UBUS_NO = "No";

        public const int DEFAULT_TIMEOUT = 10;
        public const int DEFAULT_CANCELLATIONTOKEN_TIMEOUT = 20;
        public const int UBUS_DAY_IN_SECONDS = 3600;
        /// <summary>
        /// Lower bound on a new WPA key's length, the same 8 characters that the WPA passphrase
        /// standard requires.
        /// </summary>
        public const int UBUS_MINIMUM_WPA_CHARACTER = 8;

        /// <summary>
        /// Landing-page files live under this folder. Every relative path a caller passes is
        /// appended to it, and listed paths have it stripped off again. The trailing slash lets
        /// file names be appended directly.
        /// </summary>
        public const string LANDING_PAGE_BASE_URL = "/opt/mnp/webfas/htdocs/";
        /// <summary>
        /// Fixed error texts. Because they are plain strings, any code that compares against them
        /// must match their spelling and case exactly.
        /// </summary>
        public const string ERROR_USER_SETTINGS_NOT_FOUND = "User settings not found";
        public const string ERROR_FAILED_OBTAIN_RPC_SESSION = "Failed to obtain RPC session";
        public const string ERROR_NO_HTTP_RESPONSE = "No HTTP response";
        public const string ERROR_UNKNOWN_FAILURE = "Unknown failure";
        public const string ERROR_NO_RESPONSE_CONTENT = "No response content";
        public const string ERROR_FAILED_DESERIALIZE = "Failed to deserialize the result data";
        public const string ERROR_NO_DATA_FOUND = "No data found";
        public const string ERROR_UNKNOWN = "Unknown";
        public const string ERROR_FAILED_TO_CONNECT = "Failed to connect";

        /// <summary>
        /// ubus object names, passed as the service element of a call's params.
        /// </summary>
        public const string SERVICENAME_SESSION = "session";
        public const string SERVICENAME_SYSTEM = "system";
        public const string SERVICENAME_NETWORK_INTERFACE = "network.interface";
        public const string SERVICENAME_LUCI_RPC = "luci-rpc";
        public const string SERVICENAME_UCI = "uci";

        /// <summary>
        /// ubus method names on those objects, passed as the method element after the service name.
        /// </summary>
        public const string METHOD_DUMP = "dump";
        public const string METHOD_REBOOT = "reboot";
        public const string METHOD_APPLY = "apply";
        public const string METHOD_CONFIRM = "confirm";
        public const string METHOD_SET = "set";
        public const string METHOD_LOGIN = "login";
        public const string METHOD_BOARD = "board";
        public const string METHOD_INFO = "info";
        public const string METHOD_GET_WIRELESS_DEVICES = "getWirelessDevices";
        public const string METHOD_GET_NETWORK_DEVICES = "getNetworkDevices";
        public const string METHOD_GET = "get";
    }
}
