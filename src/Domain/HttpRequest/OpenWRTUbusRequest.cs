/*
 * Builds the JSON-RPC 2.0 body for a ubus call, with a fixed id of 1 and method "call". The
 * constructor packs token, service, method and arguments into params in that order, and the
 * receiving side reads them by position.
 */
using Prireto.Common.Core.Utils;
using System.Text.Json.Serialization;

namespace Prireto.Integration.OpenWRT.Domain.HttpRequest
{
	public class OpenWRTUbusRequest
	{
		[JsonPropertyName("jsonrpc")]
		public string jsonrpc { get; set; } = "2.0";

		[JsonPropertyName("id")]
		public int id { get; set; } = 1;

		[JsonPropertyName("method")]
		public string method { get; set; } = "call";

		[JsonPropertyName("params")]
		public object[] @params { get; set; }

		public OpenWRTUbusRequest(string ubusToken, string service, string method, object arguments)
		{
			@params = new object[] { ubusToken, service, method, arguments };
		}
		public string ToJson()
		{
			return MTJsonConvert.SerializeJsonObject(this, true, "");
		}
	}
}
