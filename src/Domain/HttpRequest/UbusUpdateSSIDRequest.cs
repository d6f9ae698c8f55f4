/*
 * Defines the request bodies for SSID, WPA key and Wi-Fi rate changes. The SSID and WPA requests
 * inherit caller identity and router address from a shared base, while the rate request carries
 * only the two rates.
 */
using System.Text.Json.Serialization;

namespace Prireto.Integration.OpenWRT.Domain.HttpRequest
{
	public class UbustRouterBaseRequest
	{
		[JsonPropertyName("xAuthUser")]
		public string XAuthUser { get; set; } = string.Empty;

		[JsonPropertyName("ipAddress")]
		public string IPAddress { get; set; } = string.Empty;
	}
	public class UbusUpdateSSIDRequest: UbustRouterBaseRequest
	{
		[JsonPropertyName("newSSID")]
		public string NewSSID { get; set; } = string.Empty;
	}

	public class UbusUpdateWiFiBandwithRequest
    {
		[JsonPropertyName("uploadRate")]
		public string UploadRate { get; set; }
        [JsonPropertyName("downloadRate")]
        public string DownloadRate { get; set; }
    }

    public class UbusUpdateWPARequest : UbustRouterBaseRequest
	{
		[JsonPropertyName("newWPAKey")]
		public string NewWPAKey { get; set; } = string.Empty;
	}

}
