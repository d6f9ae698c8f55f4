/*
 * Declares the router operations the rest of the program calls, most of them addressed by an
 * xAuthUser and a host. They cover status and board reads, interface and wireless listings, log
 * reads, modem and Wi-Fi details, SSID, WPA key and bandwidth changes, reboot, ping, and
 * landing-page file listing, download and upload. Every result comes wrapped in Response<T>. Two
 * members break the pattern: the router list takes no arguments, and the statistics call takes
 * only an array of addresses.
 */
using Prireto.Common.Core;
using Prireto.Common.Network.Utils;
using Prireto.Integration.Fortigate.Domain;
using Prireto.Integration.OpenWRT.Domain;
using Prireto.Integration.OpenWRT.Domain.HttpResponse;
using Prireto.Integration.OpenWRT.Domain.HttpResponse.UbusSystemBoard;
using Renci.SshNet;
using System.Collections.Generic;

namespace Prireto.Integration.OpenWRT.Services
{
    public interface IOpenWRTServices
    {
		Task<Response<IList<VPNConnection>>> GetlistRouterAsync();
        Task<Response<UbusInfoResultDataResponse>> GetSystemInfoAsync(string xAuthUser, string host);
        Task<Response<UbusBoardResultDataResponse>> GetSystemBoardAsync(string xAuthUser, string host);
        Task<Response<NetworkInterfaceResultResponse>> GetNetworkInterfaceAsync(string xAuthUser, string host);
		Task<Response<UbusWirelessRadioResponse>> GetWirelessDevicesAsync(string xAuthUser, string host);
        Task<Response<UbusRouterDetailResponse>> GetRouterDetailAsync(string xAuthUser, string host);
        Task<Response<UbusRouterReportResponse>> GetRouterReportAsync(string xAuthUser, string host);
		Task<Response<bool>> UpdateSSIDAsync(string xAuthUser, string host, string newSSID);
        Task<Response<bool>> RebootRouterAsync(string xAuthUser, string host);
        Task<Response<PingInfo>> PingRouterAsync(string xAuthUser, string host);

        Task<Response<string[]>> GetSystemLogAsync(string xAuthUser, string host);

		Task<Response<string[]>> GetKernelLogAsync(string xAuthUser, string host);

		/// <summary>
		/// modemIndex defaults to the first modem, and passing an open SshClient lets the call
		/// reuse a connection the caller already holds.
		/// </summary>
		Task<Response<CGIModemDetailsResponse>> GetModemDetailAsync(string xAuthUser, string host, int modemIndex = 0, SshClient client = null);
		Task<Response<CGIModemWifiBandwithResponse>> GetWiFiBandwidthAsync (string xAuthUser, string host);
		Task<Response<bool>> UpdateWifiBandwidthAsync(string xAuthUser,string host, string uploadRate, string downloadRate);
		Task<Response<CGIModemWiFiDetailsResponse>> GetWiFiDetailsAsync(string xAuthUser, string host, SshClient client = null);

		Task<Response<string[]>> GetLandingPageFilesAsync(string xAuthUser, string host);

		Task<Response<byte[]>> DownloadLandingPageFileAsync(string xAuthUser, string host, string path);

		Task<Response<bool>> UploadLandingPageFileAsync(string xAuthUser, string host, string localFilePath, string remoteFilePath);
		Task<Response<bool>> UpdateWPAAsync(string xAuthUser, string host, string newWPA);

		/// <summary>
		/// Takes addresses only, with no xAuthUser, and returns the details as an array.
		/// </summary>
		Task<Response<UbusRouterDetailResponse[]>> GetRouterStatisticAsync(string[] IPs);
    }
}
